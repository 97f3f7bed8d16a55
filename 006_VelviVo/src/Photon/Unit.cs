/*
 * Abstract networked battle unit kept in step through byte-keyed dictionaries. Init sets identity,
 * camp, type, total lives and actor properties from the creation data; a unit without actor
 * properties counts as virtual and not the local player. UpdateUnitData drops stale updates by
 * their CoreTimestamp, merges the rest into UnitData, refreshes the cached stats and coordinates,
 * writes the IsMirror, IsMyself and IsVirtual flags back, then tells the Bridge to refresh.
 * Derived classes assign Bridge.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;

using Dravinix;
using Dravinix.Base.EF5;
using Dravinix.Effect;
using Dravinix.GameFramework;
using Dravinix.LifetimeBaseInterface;
using Dravinix.Logic;
using Dravinix.Photon;
using Dravinix.Realtime;


namespace Photon
{
    public abstract class Unit : MonoBehaviour
    {
        [ShowInInspector]
        public byte HashCode { get; private set; }
        public byte ParentHashCode { get; private set; }
        public PhotonUnitType UnitType;
        [ShowInInspector]
        public bool IsVirtual { get; private set; }
        /// <summary>
        /// 对应单位的UnityObject或者TransformGlobal
        /// </summary>
        public UnitBridge Bridge { get; protected set; }
        /// <summary>
        /// 是否存活
        /// </summary>
        [ShowInInspector]
        public bool IsAlive { get { return HP > 0; } }
        /// <summary>
        /// 分数
        /// </summary>
        [ShowInInspector]
        public int Score { get; private set; }
        /// <summary>
        /// 阵营
        /// </summary>
        [ShowInInspector]
        public Dravinix.Camp Camp { get; private set; }
        /// <summary>
        /// 无限战斗阵营
        /// </summary>
        [ShowInInspector]
        public int InfiniteBattleCamp { get; private set; }
        /// <summary>
        /// 血量
        /// </summary>
        [ShowInInspector]
        public float HP { get; private set; }
        /// <summary>
        /// 坐标信息
        /// </summary>
        [ShowInInspector]
        public Coord Coord { get; protected set; }

        /// <summary>
        /// 击杀次数
        /// </summary>
        [ShowInInspector]
        public byte KillCount { get; private set; }
        /// <summary>
        /// 死亡次数
        /// </summary>
        [ShowInInspector]
        public byte DieCount { get; private set; }
        /// <summary>
        /// 剩余生命次数
        /// </summary>
        [ShowInInspector]
        public byte LifeCount { get; private set; }
        /// <summary>
        /// 全部生命数
        /// </summary>
        [ShowInInspector]
        public byte TotalLifeCount { get; private set; }

        public Dictionary<byte, object> ActorProperties;
        public bool IsMyself { get; private set; }
        /// <summary>
        /// 信息同步到本地时是否用插值过渡
        /// </summary>
		public bool IsMirror
        {
            get
            {
                // Virtual units and non-player units are mirrored on every client except the
                // master; a player unit is mirrored everywhere except on its own client.
                if (IsVirtual)
                {
                    return !PhotonNetwork.IsMasterClient;
                }
                switch (UnitType)
                {
                    case PhotonUnitType.Player:
                        return !IsMyself;
                    default:
                        return !PhotonNetwork.IsMasterClient;
                }

            }
        }

        /// <summary>
        /// 存活或者命数大于0
        /// </summary>
        protected bool NeedCreateObj
        {
            // True while HP is above 0, or when dead with lives left; for example, HP 0 with
            // LifeCount 2 still needs an object.
            get{ return IsAlive || (!IsAlive && LifeCount > 0); }
        }

        /// <summary>
        /// 命数小于等于0或者命数等于1但是血量为0
        /// </summary>
        public bool IsDie
        {
            // Example: LifeCount 1 with HP 0 counts as dead, LifeCount 2 with HP 0 does not, and
            // LifeCount 0 is dead regardless of HP.
            get { return LifeCount <= 0 || (LifeCount == 1 && HP <= 0); }
        }

        /// <summary>
        /// Accumulated state: each update overwrites only the keys it carries, so other values
        /// persist across partial updates.
        /// </summary>
        public Dictionary<byte, object> UnitData = new Dictionary<byte, object>();
        
        public virtual void Init(byte hashCode, IDictionary<byte, object> unitData)
        {
            HashCode = hashCode;
            ParentHashCode = unitData.Get<byte>((byte)UnitDataKey.ParentHashcode);
            Camp = unitData.Get<Dravinix.Camp>(ParameterKey.CampIndex);
            InfiniteBattleCamp = unitData.GetInt<byte>((byte)UnitDataKey.InfiniteBattleCamp);
            UnitType = unitData.Get<PhotonUnitType>((byte) UnitDataKey.PhotonUnitType);
            TotalLifeCount = unitData.Get<byte>((byte)UnitDataKey.TotalLifeCount);
            // Actor properties are read from key 0 of the creation data.
            ActorProperties = unitData.Get<Dictionary<byte, object>>((byte)0);
            if (ActorProperties != null)
            {
                IsVirtual = ActorProperties.Get(ParameterKey.IsVirtual ,false);
                // Local-player test: the actor's ActiveId compared with this client's realtime id.
                IsMyself = ActorProperties.Get(ParameterKey.ActiveId, (string)null) == RealtimeMgr.Inst.ClientId;
            }
            else
            {
                // Without actor properties the unit counts as virtual, and an empty dictionary
                // replaces null so later lookups on ActorProperties have an object to use.
                IsVirtual = true;
                IsMyself = false;
                ActorProperties = new Dictionary<byte, object>();
            }
        }

        /// <summary> 主线程收到网络信息 </summary>
        public virtual void UpdateUnitData(IDictionary<byte, object> data)
        {
            // Stale data is rejected before anything is merged, leaving UnitData and the cached
            // stats unchanged.
            if (!CheckDataSequence(data))
                return;

            foreach (var keyval in data)
            {
                UnitData[keyval.Key] = keyval.Value;
            }
            
            if (data.ContainsKey(UnitDataKey.ActorProperties))
            {
                // Actor properties are replaced as a whole, not merged key by key.
                ActorProperties = data.Get<Dictionary<byte, object>>(UnitDataKey.ActorProperties);
            }
            
            // Stats are re-read from the merged UnitData rather than from data, so fields absent
            // from this update keep their previous values.
            GetUnitVal();

            // Written after GetUnitVal, so Bridge.UpdateUnitData finds current flags in UnitData.
            UnitData[UnitDataKey.IsMirror] = IsMirror;
            UnitData[ParameterKey.IsMyself] = IsMyself;
            UnitData[ParameterKey.IsVirtual] = IsVirtual;

            if (Bridge != null)
                Bridge.UpdateUnitData();
        }

        public virtual void DestroyBridge()
        {
            if (Bridge != null)
            {
                Bridge.Destroy();
                Bridge = null;
            }
        }

        void GetUnitVal()
        {
            KillCount = UnitData.Get<byte>(UnitDataKey.KillCount);
            DieCount = UnitData.Get<byte>(UnitDataKey.DieCount);
            LifeCount = UnitData.Get<byte>(UnitDataKey.LifeCount);
            HP = UnitData.Get<float>(UnitDataKey.HP);
            Score = UnitData.Get<int>(UnitDataKey.BattleScore);
            Coord = UnitData.Get<Coord>(UnitDataKey.Coord);

            //服务器打印坐标偏移数据
            if (NeedCollectPosError)
            {
                // Only coordinates above 50000 on some axis are reported, with ActorProperties key
                // 7 as text or empty. On the master client the unit is also moved to a random x
                // and z in [-2500, 2500) at height 2000, keeping its angle.
                if (Coord.Position.x > 50000 || Coord.Position.y > 50000 || Coord.Position.z > 50000)
                {
                    GA.GameAnalysis.GA_BattlePosError(Coord.Position, ActorProperties.ContainsKey(7) ? ActorProperties[7].ToString() : string.Empty);
                    if(PhotonNetwork.IsMasterClient)
                    {
                        var pos = new Vector3(UnityEngine.Random.Range(-2500, 2500),2000,UnityEngine.Random.Range(-2500, 2500));
                        Coord = new Coord(pos, Coord.Angle);
                    }
                }
            }
        }
       

        /// <summary> 协程中发来的数据必须是最新的，过时的数据不用，是过去的数据就返回 false 反之返回 true </summary>
        private bool CheckDataSequence(IDictionary<byte, object> data)
        {
            // Updates without a CoreTimestamp are always accepted.
            if (data.ContainsKey(UnitDataKey.CoreTimestamp))
            {
                var dataSequence = (short)data[UnitDataKey.CoreTimestamp];
            
                // The first timestamp seen becomes the baseline and is accepted.
                if (!_sequenceInited)
                {
                    _coreDataSequence = dataSequence;
                    _sequenceInited = true;
                }

                // Only same-sign values are compared. For example, previous 100 and new 90 is
                // rejected, but previous 32000 and new -32000 is accepted because the signs
                // differ, letting the short counter continue after it overflows into negatives.
                if (Math.Sign(dataSequence) == Math.Sign(_coreDataSequence) && dataSequence < _coreDataSequence)
                {
                    Debugger.LogErrorFormat("Hashcode({0}) 收到过时的数据! CoreData.UpdateTimestamp({1}) data.UpdateTimestamp({2}) Time : {3}",
                        HashCode, _coreDataSequence, dataSequence,Time.realtimeSinceStartup);
                    return false;
                }
                else
                {
                    _coreDataSequence = dataSequence;
                }
                // The key is removed from the caller's dictionary, so the timestamp is never
                // merged into UnitData.
                data.Remove(UnitDataKey.CoreTimestamp);
            }
            
            return true;
        }

        private int _coreDataSequence = 0;
        private bool _sequenceInited = false;
        /// <summary>
        /// Static switch shared by all units; turns on the out-of-range position check in
        /// GetUnitVal.
        /// </summary>
        public static bool NeedCollectPosError = true;
    }
}
