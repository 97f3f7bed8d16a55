/*
 * Runs a spy mission. The player's plane is created from the profile and then re-tuned to the
 * mission's spy-plane level. After the intro delay, one AI plane is spawned for each entry in the
 * configured list. The mission completes as soon as an AI destruction leaves no enemy of the
 * player on the field. It fails on player destruction or surrender, and no replacement units are
 * spawned.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;
using Photon;

namespace GameController
{
    public class MapCtl_Spy : MapModeBasicCtl
    {

        /// <summary>
        /// Config row set by InitLevelData; it supplies the time limit, the player plane level, and
        /// the AI list and level.
        /// </summary>
        private Map_SpyData spyData;

        protected void Start()
        {
            AddListener();
            MissionStart();
        }
        protected void OnDestroy()
        {
            RemoveListener();
        }

        protected override void InitLevelData()
        {
            spyData = CfgDataCollection.GetMapSpyDataMgr().GetSpyData((int)missionID);
            basicLevelData = spyData;
        }

        protected override void MissionStart()
        {
            base.MissionStart();
            InitLevelData();
            // FirstWave is scheduled by name before the player is created, but it runs only after
            // the summed notifier delays, when the player position it uses for spawn points is
            // available.
            Invoke("FirstWave", BattlefieldMsgNotifier.FirstWaveWaitTime + BattlefieldMsgNotifier.InfoTotalTime + BattlefieldMsgNotifier.WaveStartDelayTime);
            CreatePlayer();
            var time = spyData.time;
            FightTimeMgr.Inst.Timing(time);
        }

        private void CreatePlayer()
        {
            // 获取创建数据
            var isTrialPlane = GameRoomMgr.Inst.IsPlaneTrial;
            string currentPlaneCode = isTrialPlane ? GameRoomMgr.Inst.TrialPlaneCode : ProfileMgr.PlaneProfile.CurrentPlane;
            string naviCode = ProfileMgr.LocalUserProfile.GetEggPlane(currentPlaneCode);
            string cannonCode = ProfileMgr.WeaponProfile.ActiveCannonTrim;
            string missileCode = ProfileMgr.WeaponProfile.ActiveMissileTrim;
            string bombCode = ProfileMgr.WeaponProfile.ActiveBombTrim;

            Vector3 birthPosition = CfgDataCollection.GetBirthPointCfgData().GetPlayerPoint(GameMode, terrain);
            Vector3 birthAngle = CfgDataCollection.GetBirthPointCfgData().GetPlayerAngle(GameMode, terrain);

            Game.CloudContainer.CreatePlayerPlane(currentPlaneCode, naviCode, cannonCode, missileCode, bombCode, birthPosition, birthAngle, 1, isTrialPlane);

            // Runs right after creation so the spy-level properties replace the ones the plane was
            // created with.
            ResetPlayerPlaneData();
        }

        private void ResetPlayerPlaneData()
        {
            // Overwrites the plane's properties for spyData.playerPlaneLev, then re-initialises
            // agility, speed control and lock-on parameters. The refresh calls come after the
            // property change.
            PlayerPlaneAction ppa = BattlefieldUnitsMgr.Inst.Player.GetComponent<PlayerPlaneAction>();

            PropertyCfg.ConfigSpyPlane(spyData.playerPlaneLev, ppa.PlaneProperty);
            ppa.ExeOrder.playerControl.speedControl.InitAgilityData();
            ppa.ExeOrder.speedControl.StartOfSpeedControl();
            ppa.RefreshTargetLockerManagerPara();
        }

        /// <summary>
        /// Only the count of aiPlaneList is used. Each entry spawns one AIPlane at the shared
        /// aiPlaneLev, with spawn indices 1 to Count, facing the player.
        /// </summary>
        private void FirstWave()
        {
            List<string> aiPlaneList = spyData.aiPlaneList;
            int aiLev = spyData.aiPlaneLev;
            for (int i = 0; i < aiPlaneList.Count; i++)
            {
                var unitInfo = new UnitPos(SpecificType.AIPlane, aiLev);
                unitInfo.camp = Camp.RedCamp;
                unitInfo.position = CfgDataCollection.GetBirthPointCfgData().GetAIPoint(BattlefieldUnitsMgr.Inst.PlayerPosition, GameMode, terrain, i + 1);
                unitInfo.angle = Quaternion.LookRotation(BattlefieldUnitsMgr.Inst.PlayerPosition - unitInfo.position).eulerAngles;
                Game.CloudContainer.CreateUnit(unitInfo);
            }
            // The display-time refresh starts here when the wave appears, not at mission start.
            BattlefieldMsgNotifier.Inst.RepeatUpdateDisplayTime();
        }

        private void AddListener()
        {
            Messenger.AddListener("AIDestroy", OnAIDestroy);
            Messenger<UnitManager>.AddListener("AIDestroyByMission", OnAIDestroyByMission);
            Messenger.AddListener("PlayerDestroy", OnPlayerDestroy);
            Messenger.AddListener("Surrender", OnSurrender);
        }

        private void RemoveListener()
        {
            Messenger.RemoveListener("AIDestroy", OnAIDestroy);
            Messenger<UnitManager>.RemoveListener("AIDestroyByMission", OnAIDestroyByMission);
            Messenger.RemoveListener("PlayerDestroy", OnPlayerDestroy);
            Messenger.RemoveListener("Surrender", OnSurrender);
        }

        private void OnAIDestroyByMission(UnitManager unitManager)
        {
            RewardAfterAiDestroy(unitManager);
        }

        private void OnAIDestroy()
        {
            // Completion is checked on each AI destruction by asking whether any enemy of the
            // player remains, not by a kill count.
            bool bExist = BattlefieldUnitsMgr.Inst.IsPlayerEnemyExist();
            if (!bExist)
            {
                MissionCompleted();
            }
        }

        private void OnPlayerDestroy()
        {
            // 任务失败
            MissionFailed();
        }

        private void OnSurrender()
        {
            MissionFailed();
        }
    }
}
