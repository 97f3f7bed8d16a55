/*
 * Runs a mission where the player must destroy a set number of target-flagged AI planes and
 * target-flagged drones. After the intro delay it spawns a first wave of planes, then drones, one
 * per frame, and flags some of each as targets. Every destruction of either kind schedules a
 * replacement of that kind three seconds later. Only flagged units raise the kill counts, and the
 * mission completes once both kill targets are reached. Player destruction or surrender fails it.
 * The plane and drone paths mirror each other with their own counters and caps.
 */
using System.Collections;
using UnityEngine;
using Dravinix;
using Photon;
using Dravinix.ObscuredTypes;

namespace GameController
{
    public class MapCtl_Pilotless : MapModeBasicCtl
    {

        /// <summary>
        /// Config row set by InitLevelData; it supplies unit counts, levels, target caps and the
        /// time limit.
        /// </summary>
        private Map_PilotlessData pilotlessData;
        private ObscuredInt targetPlaneCnt;
        private ObscuredInt currentKillPlaneCnt;
        private ObscuredInt targetPlilotlessCnt;
        private ObscuredInt currentKillPilotlessCnt;
        /// <summary>
        /// Flagged units alive right now. The count rises when a flagged unit is created and drops
        /// when one is destroyed, and together with the kill counts it limits how many more targets
        /// can appear.
        /// </summary>
        private ObscuredInt existTargetPlaneCnt;
        private ObscuredInt existTargetPlilotlessCnt;

        protected void Awake()
        {

        }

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
            pilotlessData = CfgDataCollection.GetMapPilotlessDataMgr().GetPilotlessData((int)missionID);
            basicLevelData = pilotlessData;
        }

        protected override void MissionStart()
        {
            base.MissionStart();
            InitLevelData();


            targetPlaneCnt = pilotlessData.targetPlaneAmt;
            targetPlilotlessCnt = pilotlessData.targetPilotlessAmt;
            currentKillPlaneCnt = 0;
            currentKillPilotlessCnt = 0;
            existTargetPlaneCnt = 0;
            existTargetPlilotlessCnt = 0;

            CreatePlayer();

            FightTimeMgr.Inst.Timing(pilotlessData.time);
            float createWaitTime = BattlefieldMsgNotifier.FirstWaveWaitTime + BattlefieldMsgNotifier.InfoTotalTime + BattlefieldMsgNotifier.WaveStartDelayTime;
            // Coroutine started by name after the combined notifier delays; the string must match
            // CreateFirstWave exactly.
            StartCoroutine("CreateFirstWave", createWaitTime);

            UIMsgAtStart();
        }

        private void UIMsgAtStart()
        {
            BattlefieldMsgNotifier.Inst.RepeatUpdateDisplayTime();
            // Two status slots, planes first and then drones, each starting at 0 out of its
            // target, e.g. "0/5".
            BattlefieldMsgNotifier.Inst.InitFightStatus("Plane_Versus_E", "0/" + targetPlaneCnt, "Icon_UAV", "0/" + targetPlilotlessCnt);

            string title = LocalizeUtils.GetGameModeName(GameMode);
            string content = LocalizeUtils.GetGameModeInfo(GameMode, targetPlaneCnt, targetPlilotlessCnt);
            BattlefieldMsgNotifier.Inst.DelayShowGameMode(title, content);
        }

        /// <summary>
        /// Waits once, then runs the plane wave to its end before starting the drone wave, so every
        /// first-wave plane is created before any drone.
        /// </summary>
        private IEnumerator CreateFirstWave(float delay)
        {
            yield return Yielders.GetWaitForSeconds(delay);
            yield return StartCoroutine(CreateFirstWave_AIPlane(0));
            yield return StartCoroutine(CreateFirstWave_Pilotless(0));
        }

        private IEnumerator CreateFirstWave_AIPlane(float delay)
        {
            yield return Yielders.GetWaitForSeconds(delay);
            for (int i = 0; i < pilotlessData.aiPlaneAmt; i++)
            {
                CreateOneAiPlane(true);
                yield return null;
            }
        }

        private void CreateOneAiPlane(bool firstWave)
        {
            UnitPos enemyPlaneInfo = new UnitPos(SpecificType.AIPlane, pilotlessData.aiPlaneLev);

            enemyPlaneInfo.camp = Camp.RedCamp;
            // The spawn index passed is the current enemy unit count, so it grows with the number
            // of enemies already present.
            enemyPlaneInfo.position = CfgDataCollection.GetBirthPointCfgData().GetAIPoint(BattlefieldUnitsMgr.Inst.PlayerPosition, GameMode, terrain, BattlefieldUnitsMgr.Inst.EnemyUnitCount);
            enemyPlaneInfo.angle = Quaternion.LookRotation(BattlefieldUnitsMgr.Inst.PlayerPosition - enemyPlaneInfo.position).eulerAngles;
            bool isTargetPlane = false;
            // In the first wave a plane is flagged while fewer than aiTgtPlaneInitAmt flagged
            // planes exist. Later a plane is flagged only while live targets stay below
            // aiTgtPlaneMaxAmt and live targets plus kills stay below the target. With target 5,
            // max 2, 1 alive and 3 killed, 1 < 2 and 4 < 5 hold, so it is flagged; with 2 alive it
            // is not.
            if (firstWave)
            {
                if (existTargetPlaneCnt < pilotlessData.aiTgtPlaneInitAmt)
                {
                    isTargetPlane = true;
                }
            }
            else
            {
                if (existTargetPlaneCnt < pilotlessData.aiTgtPlaneMaxAmt && existTargetPlaneCnt + currentKillPlaneCnt < targetPlaneCnt)
                {
                    isTargetPlane = true;
                }
            }
            if (isTargetPlane)
            {
                // Inside this branch the flag is always 1; unflagged planes keep UnitPos's own
                // default.
                enemyPlaneInfo.unitFlag = isTargetPlane ? 1 : 0;
                existTargetPlaneCnt++;
            }
            Game.CloudContainer.CreateUnit(enemyPlaneInfo);
        }

        /// <summary>
        /// Called by Invoke from OnAIDestroyByMission, so the name string there must match.
        /// </summary>
        private void CreateOneAiPlaneDelay()
        {
            CreateOneAiPlane(false);
            TextManager.Inst.ShowNewEnemyComing();
        }

        private IEnumerator CreateFirstWave_Pilotless(float delay)
        {
            yield return Yielders.GetWaitForSeconds(delay);
            for (int i = 0; i < pilotlessData.pilotlessPlaneAmt; i++)
            {
                CreateOnePilotless(true);
                yield return null;
            }
        }

        /// <summary>
        /// Same rules as CreateOneAiPlane with the drone counters and caps: pilotlessTgtInitAmt for
        /// the first wave, then pilotlessTgtMaxAmt and targetPlilotlessCnt.
        /// </summary>
        private void CreateOnePilotless(bool firstWave)
        {
            UnitPos pilotlessInfo = new UnitPos(SpecificType.PilotDrone, pilotlessData.pilotlessPlaneLev);

            pilotlessInfo.camp = Camp.RedCamp;
            pilotlessInfo.position = CfgDataCollection.GetBirthPointCfgData().GetAIPoint(BattlefieldUnitsMgr.Inst.PlayerPosition, GameMode, terrain, BattlefieldUnitsMgr.Inst.EnemyUnitCount);
            pilotlessInfo.angle = Quaternion.LookRotation(BattlefieldUnitsMgr.Inst.PlayerPosition - pilotlessInfo.position).eulerAngles;
            bool isTargetPlane = false;
            if (firstWave)
            {
                if (existTargetPlilotlessCnt < pilotlessData.pilotlessTgtInitAmt)
                {
                    isTargetPlane = true;
                }
            }
            else
            {
                if (existTargetPlilotlessCnt < pilotlessData.pilotlessTgtMaxAmt && existTargetPlilotlessCnt + currentKillPilotlessCnt < targetPlilotlessCnt)
                {
                    isTargetPlane = true;
                }
            }
            if (isTargetPlane)
            {
                pilotlessInfo.unitFlag = isTargetPlane ? 1 : 0;
                existTargetPlilotlessCnt++;
            }
            Game.CloudContainer.CreateUnit(pilotlessInfo);
        }

        private void CreateOnePilotlessDelay()
        {
            CreateOnePilotless(false);
            TextManager.Inst.ShowNewEnemyComing();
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

            // 创建有人机
            Game.CloudContainer.CreatePlayerPlane(currentPlaneCode, naviCode, cannonCode, missileCode, bombCode, birthPosition, birthAngle, 1, isTrialPlane);
        }

        private void UpdateFightStatus()
        {
            BattlefieldMsgNotifier.Inst.UpdateFightStatus(currentKillPlaneCnt + "/" + targetPlaneCnt, currentKillPilotlessCnt + "/" + targetPlilotlessCnt);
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

        /// <summary>
        /// Handles all counting for this mode. The unit's SpecificType selects planes or drones.
        /// UnitFlag 1 marks a target, whose destruction counts as a kill and frees a target slot.
        /// Every destroyed plane or drone is replaced after 3 seconds, flagged or not, while other
        /// types only grant the reward.
        /// </summary>
        private void OnAIDestroyByMission(UnitManager unitManager)
        {
            RewardAfterAiDestroy(unitManager);
            switch (unitManager.SpecificType)
            {
                case SpecificType.PilotDrone:
                    if (unitManager.UnitFlag == 1)
                    {
                        currentKillPilotlessCnt++;
                        existTargetPlilotlessCnt--;
                    }
                    Invoke("CreateOnePilotlessDelay", 3);
                    break;
                case SpecificType.AIPlane:
                    if (unitManager.UnitFlag == 1)
                    {
                        currentKillPlaneCnt++;
                        existTargetPlaneCnt--;
                    }
                    Invoke("CreateOneAiPlaneDelay", 3);
                    break;
                default:
                    break;
            }
            UpdateFightStatus();

            // Both targets must be met; with a drone target of 0 only plane kills matter, since 0
            // >= 0 holds from the start.
            if (currentKillPlaneCnt >= targetPlaneCnt && currentKillPilotlessCnt >= targetPlilotlessCnt)
            {
                MissionCompleted();
            }
        }

        /// <summary>
        /// Does nothing in this mode; kills are counted on the AIDestroyByMission event instead.
        /// </summary>
        private void OnAIDestroy()
        {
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
