/*
 * Base class for mission controllers. MissionStart fades the screen in and caches the battle
 * manager plus the room's mode, terrain and mission id from GameRoomMgr. It then reports the
 * battle start to BattleEventsCollector, clears the missile-lock table and starts a coroutine that
 * broadcasts "GameStart" once a PlaneActionBase exists. Subclasses build on MissionStart and may
 * fill CollectBattleStatus.
 */
using System.Collections;
using Photon;
using UnityEngine;
using Dravinix;
using Dravinix.ObscuredTypes;
using Dravinix.Base.EF5;

using BattleMgr = Dravinix.BattleManager;

namespace GameController
{
    public abstract class BaseMissionController : MonoBehaviour
    {
        protected ObscuredInt missionID { get; set; }
        protected BattleMgr battleMgr;
        
        protected bool isFighting;
        protected GameMode GameMode;
        protected TerrainName terrain;

        protected virtual void MissionStart()
        {
            MonoSingleton<FadeControl>.Inst.ToTransparent(); 
            battleMgr = BattleMgr.Inst;
            GameMode = MonoSingletonAC<GameRoomMgr>.Inst.GameMode;
            terrain = MonoSingletonAC<GameRoomMgr>.Inst.TerrainName;
            isFighting = true;
            missionID = MonoSingletonAC<GameRoomMgr>.Inst.MissionID;
            
            // A plane trial uses the room's trial plane code, otherwise the profile's current
            // plane. The egg plane is looked up from whichever code was chosen, and both are
            // passed to StartBattle.
            var planeCode = MonoSingletonAC<GameRoomMgr>.Inst.IsPlaneTrial ? MonoSingletonAC<GameRoomMgr>.Inst.TrialPlaneCode : ProfileMgr.PlaneProfile.CurrentPlane;
            var eggPlaneCode = ProfileMgr.LocalUserProfile.GetEggPlane(planeCode);

            BattleEventsCollector.Inst.StartBattle(GameMode, terrain, missionID, planeCode, eggPlaneCode, MonoSingletonAC<GameRoomMgr>.Inst.MapPosId);

            BattleContext.MissileLockedPlayerDict.Clear();

            // Started by string name, so the coroutine method's name must stay identical to this
            // string.
            StartCoroutine("WaitForCreatePlayer");
        }

        IEnumerator WaitForCreatePlayer()
        {
            // Polls once per frame until any PlaneActionBase is present in the scene.
            while (!FindObjectOfType<PlaneActionBase>())
            {
                yield return null;
            }
            // One further frame passes after the plane is found, so "GameStart" is broadcast on a
            // later frame than the one where the plane first appears.
            yield return null;
            Messenger.Broadcast("GameStart");
        }

        /// <summary>
        /// Empty by default; subclasses may add their own entries to battleInfo.
        /// </summary>
        public virtual void CollectBattleStatus(System.Collections.Generic.Dictionary<string, object> battleInfo)
        {

        }
    }
}
