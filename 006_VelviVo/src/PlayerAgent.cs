/*
 * Player unit in a networked battle. It exposes actor properties such as level, nickname and
 * player id as read-only views, and keeps the chosen plane and weapons. Init reads spectator
 * status and the loadout from the first unit data. Each UpdateUnitData swaps the plane when its
 * code changes, passes the data to the base, rebuilds the buff list from JSON and starts InitBoot
 * when an object is needed. InitBoot waits for the battlefield, picks a local, virtual or mirror
 * creation path and marks the agent ready to sync once a bridge exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Photon;
using Photon.Pun;
using UnityEngine;
using Dravinix;
using Dravinix.Base.EF5;
using Dravinix.MiniJSON;

public sealed class PlayerAgent : PlaneAgent
{

    #region Property

    [ShowInInspector]
    public int Level { get { return ActorProperties.Get((byte)CustomPropertyType.Level, 0); } }

    [ShowInInspector]
    public string Avatar { get { return ActorProperties.Get((byte)CustomPropertyType.Avatar, (string)null); } }

    [ShowInInspector]
    public int Medal { get { return ActorProperties.Get((byte)CustomPropertyType.Medal, 0); } }

    [ShowInInspector]
    public string TeamName { get { return ActorProperties.Get((byte)CustomPropertyType.TeamName, (string)null); } }

    [ShowInInspector]
    public string TeamAvatar { get { return ActorProperties.Get((byte)CustomPropertyType.TeamAvatar, (string)null); } }

    /// <summary>
    /// 玩家编号
    /// </summary>
    public int PlayerId { get { return ActorProperties.Get((byte)CustomPropertyType.PlayerId, 0); } }

    /// <summary>
    /// 玩家Tag
    /// </summary>
    public string PlayerTag { get { return TagUtils.Encode(PlayerId, 9); } }

    public string[] StrengthenEquip { get { return ActorProperties.Get((byte)CustomPropertyType.StrengthenEquip, (string[])null); } }

    /// <summary>
    /// 高级机
    /// </summary>
    public int[] Premium { get { return ActorProperties.Get((byte)CustomPropertyType.Premium, (int[])null); } }

    [ShowInInspector]
    public string NickName { get { return ActorProperties.Get((byte)CustomPropertyType.NickName, ""); } }

    /// <summary>
    /// 所选飞机
    /// </summary>
    [ShowInInspector]
    public string Plane { get; set; }

    /// <summary>
    /// 蛋机
    /// </summary>
    [ShowInInspector]
    public string EggPlaneCode { get; set; }

    /// <summary>
    /// 所选枪炮
    /// </summary>
    [ShowInInspector]
    public string Cannon { get; set; }

    /// <summary>
    /// 所选导弹
    /// </summary>
    [ShowInInspector]
    public string Missile { get; set; }

    /// <summary>
    /// 所选炸弹
    /// </summary>
    [ShowInInspector]
    public string Bomb { get; set; }

    /// <summary>
    /// 是否观战者
    /// </summary>
    [ShowInInspector]
    public bool IsSpectator { get; private set; }
    
    /// <summary>
    /// Replaced whole whenever an update carries a non-empty DisplayBuffs string; read by
    /// GetLatestDisplayBuff.
    /// </summary>
    private readonly List<DisplayBuffData> DisplayBuffList = new List<DisplayBuffData>();

    public bool IsInactive
    {
        // Virtual players are never reported inactive; others are looked up in BattlefieldMgr by
        // hash code.
        get { return !IsVirtual && BattlefieldMgr.Inst.IsInactive(HashCode); }
    }
    #endregion

    public override bool NeedSync
    {
        // False only for the local player's own spectator agent; every other agent syncs.
        get { return IsSpectator is false || !IsMyself; }
    }

    #region Boot

    public override void Init(byte hashCode, IDictionary<byte, object> unitData)
    {
        // A missing key reads as 0, which means not a spectator. IsSpectator is set before
        // base.Init runs, so it is already in place during that call.
        int isSpectator = unitData.Get((byte)CustomPropertyType.IsSpectator, 0);
        IsSpectator = isSpectator == 1;

        base.Init(hashCode, unitData);

        if (IsSpectator)
        {
            // Only ever set to true here, never cleared.
            GameRoomMgr.Inst.HasSpectator = true;
        }

        Plane = unitData.Get((byte)UnitDataKeyCode.Plane, (string)null);
        EggPlaneCode = unitData.Get((byte)UnitDataKeyCode.EggPlaneCode, (string)null);

        var cannonProperty = unitData.Get<CannonProperty>((byte)UnitDataKeyCode.Cannon, null);
        // A missing weapon property leaves the weapon name null; the same holds for missile and
        // bomb.
        Cannon = cannonProperty?.WeaponName;

        var missileProperty = unitData.Get<MissileProperty>((byte)UnitDataKeyCode.Missile, null);
        Missile = missileProperty?.WeaponName;

        var bombProperty = unitData.Get<BombProperty>((byte)UnitDataKeyCode.Bomb, null);
        Bomb = bombProperty?.WeaponName;
    }

    public override void UpdateUnitData(IDictionary<byte, object> data)
    {
        // Runs first, so a changed plane code calls DestroyBridge before the Bridge checks below
        // decide whether to boot.
        ChangeNewPlane(data);
        base.UpdateUnitData(data);
        UpdatePlaneBuffInfo(data);

        // InitBoot checks Bridge again after waiting, so it only creates an object if none exists
        // by then.
        if (NeedCreateObj && Bridge == null)
        {
            StartCoroutine(InitBoot());
        }

        if (IsMyself)
        {
            if (!NeedCreateObj && Bridge == null)
            {
                PhotonHelper.ClearLastPhotonRoom();
                CameraManager.Inst.ChangeToTempCamera(false);
            }
        }

        // SyncReady becomes true as soon as any bridge exists and is not reset here.
        if (Bridge != null && !SyncReady)
        {
            SyncReady = true;
        }
    }

    void ChangeNewPlane(IDictionary<byte, object> data)
    {
        // Updates without a ZJ key leave the plane and egg plane code untouched.
        if (!data.ContainsKey((byte)UnitDataKeyCode.ZJ))
        {
            return;
        }

        var newZJ = data.Get((byte)UnitDataKeyCode.ZJ, (string)null);
        // Set even when the plane code is unchanged; a missing key gives an empty string.
        EggPlaneCode = data.Get((byte)UnitDataKeyCode.EggPlaneCode, "");
        // The same code keeps the current bridge; only a different code tears it down.
        if (Plane == newZJ)
        {
            return;
        }

        Plane = newZJ;

        DestroyBridge();
    }

    private IEnumerator InitBoot()
    {
        while (!GameRoomMgr.Inst.FinishLoadBattlefield)
        {
            yield return null;
        }

        // Spectators get no scene object and are marked ready at once; the local spectator enters
        // free watch.
        if (IsSpectator)
        {
            SyncReady = true;
            if (IsMyself)
            {
                WatchFightMgr.Inst.EnterFreeWatchState();
            }

            yield break;
        }

        if (IsMyself)
        {
            yield return null;
        }

        if (Bridge == null)
        {
            Coord coord = (Coord)UnitData[(byte)UnitDataKeyCode.Coord];
            if (NeedCollectPosError)
            {
                // Only values above 50000 on an axis count, so large negative values pass. An
                // offending position is reported with the nickname, and only the master client
                // moves it to x and z in [-2500, 2500) at height 2000.
                if (Coord.Position.x > 50000 || Coord.Position.y > 50000 ||
                    Coord.Position.z > 50000)
                {
                    GA.GameAnalysis.GA_BattlePosError(Coord.Position,
                        ActorProperties[(byte)CustomPropertyType.NickName].ToString());

                    if (PhotonNetwork.IsMasterClient)
                    {
                        coord.Position = new Vector3(UnityEngine.Random.Range(-2500, 2500), 2000, UnityEngine.Random.Range(-2500, 2500));
                    }
                }
                
            }

            // Start pose, nickname and Enable 0 are written into UnitData before any creation
            // path, and each path hands UnitData to GameObjectCreator.
            UnitData[(byte)UnitDataKeyCode.StartPos] = coord.Position;
            UnitData[(byte)UnitDataKeyCode.StartAngle] = coord.Angle;
            UnitData[(byte)UnitDataKeyCode.NickName] = NickName;
            UnitData[(byte)UnitDataKeyCode.Enable] = 0;
            
            // IsMyself is checked first, so the local player never takes the virtual path.
            if (IsMyself)
            {
                InitBoot_LocalPlayer();
            }
            else if (IsVirtual)
            {
                // A virtual player without a plane gets no bridge, so SyncReady stays false and a
                // later update can boot again.
                InitBoot_VirtualPlayer();
            }
            else
            {
                InitBoot_MirrorPlayer();
            }

            if (Bridge != null)
            {
                Bridge.UpdateUnitData();
                SyncReady = true;
            }
        }
    }

    private void InitBoot_LocalPlayer()
    {
        UnitData[(byte)UnitDataKeyCode.SpecificType] = SpecificType.LocalPlayer;
        UnitHierarchyKeeper keeper = GameObjectCreator.CreateLocalPlayer(UnitData);
        keeper.name = "LocalPlayer_" + HashCode + "(" + NickName + ")[" + Camp + "][InfiniteCamp_" + InfiniteBattleCamp + "]";
        // Bridge and PlaneBridge refer to the same object; only the local player gets a
        // LocalPlayerBridge.
        Bridge = PlaneBridge = new LocalPlayerBridge(this, keeper);
    }

    private void InitBoot_VirtualPlayer()
    {
        UnitData[(byte)UnitDataKeyCode.SpecificType] = SpecificType.VirtualPlayer;
        if (string.IsNullOrEmpty(Plane))
        {
            return;
        }

        UnitHierarchyKeeper keeper = GameObjectCreator.CreateVirtualPlayer(UnitData);
        keeper.name = "VirtualPlayer_" + HashCode + "(" + NickName + ")[" + Camp + "][InfiniteCamp_" + InfiniteBattleCamp + "]";
        Bridge = PlaneBridge = new PlaneBridge(this, keeper);
    }

    private void InitBoot_MirrorPlayer()
    {
        // Mirror players are also tagged SpecificType.LocalPlayer, while their keeper comes from
        // CreateMirrorPlayer.
        UnitData[(byte)UnitDataKeyCode.SpecificType] = SpecificType.LocalPlayer;
        UnitHierarchyKeeper keeper = GameObjectCreator.CreateMirrorPlayer(UnitData);
        keeper.name = "MirrorPlayer_" + HashCode + "(" + NickName + ")[" + Camp + "][InfiniteCamp_" + InfiniteBattleCamp + "]";
        Bridge = PlaneBridge = new PlaneBridge(this, keeper);
    }

    #endregion

    #region Life Cycle

    void OnDisable()
    {
    }

    #endregion

    #region
    public void SetAutoRepair(AutoRepairState state)
    {
        // Does nothing when no target rect exists for this hash code.
        var targetRect = TargetRectMgr.Inst.GetTargetRect(HashCode);
        if (targetRect) targetRect.SetAutoRepair(state);
    }
    #endregion

    #region BuffTime

    /// <summary>
    /// Returns the entry of the given type with the largest BuffEndTime, or null if none matches.
    /// Because the test is &gt;=, a tie goes to the later entry: end times 4000, 6000 and 6000 pick
    /// the third.
    /// </summary>
    private DisplayBuffData GetLatestDisplayBuff(DisplayBuffType buffType)
    {
        DisplayBuffData latestDisplayBuffData = null;

        foreach (DisplayBuffData item in DisplayBuffList)
        {
            if (item.BuffType != buffType)
            {
                continue;
            }
            int endTime = latestDisplayBuffData?.BuffEndTime ?? 0;
            if (item.BuffEndTime >= endTime)
            {
                latestDisplayBuffData = item;
            }
        }

        return latestDisplayBuffData;
    }

    /// <returns>是否该BUFF是否还在持续</returns>
    public bool IsBuffActive(DisplayBuffType buffType, out DisplayBuffData latestData, out int leftSecond, out float progress)
    {
        leftSecond = 0;
        progress = 0;
        latestData = GetLatestDisplayBuff(buffType);

        if (latestData != null)
        {
            // Trace: end time 5500 and now 3000 give 2.5, so leftSecond is 3; with SustainTime 5,
            // progress is 0.5. A past end time clamps to 0, giving false.
            int nowTime = BattlefieldMgr.ServerTimestamp;
            float leftRemainingMilliSeconds = Mathf.Max(0, latestData.BuffEndTime - nowTime) / 1000f;
            leftSecond = Mathf.CeilToInt(leftRemainingMilliSeconds);
            progress = latestData.SustainTime > 0 ? leftRemainingMilliSeconds / latestData.SustainTime : 0;
        }

        return leftSecond > 0;
    }

    void UpdatePlaneBuffInfo(IDictionary<byte, object> data)
    {
        var displayBuffs = data.Get((byte)UnitDataKeyCode.DisplayBuffs, (string)null);
        if (!string.IsNullOrEmpty(displayBuffs))
        {
            // Cleared only when the string is non-empty, so an update without buffs keeps the old
            // list; JSON that is not a list clears it and adds nothing.
            DisplayBuffList.Clear();
            if (Json.Deserialize(displayBuffs) is List<object> deserialized && deserialized.Count > 0)
            {
                foreach (var item in deserialized)
                {
                    // Non-object entries are skipped. A missing key inside an object throws from
                    // the dictionary indexer.
                    if (item is Dictionary<string, object> itemState)
                    {
                        var state = new DisplayBuffData
                        {
                            ProviderHashCode = Convert.ToByte(itemState["ProviderHashCode"]),
                            BuffType = (DisplayBuffType)Convert.ToByte(itemState["BuffType"]),
                            BuffEndTime = Convert.ToInt32(itemState["BuffEndTime"]),
                            SustainTime = Convert.ToSingle(itemState["SustainTime"]),
                        };
                        DisplayBuffList.Add(state);
                    }
                }
            }
        }
    }
    #endregion
}
