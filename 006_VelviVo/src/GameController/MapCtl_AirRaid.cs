/*
 * Runs an air-raid mission: it loads the level data, spawns the player, and after the intro
 * messages spawns the fixed ground units and a first batch of enemy planes. Ground units are
 * placed from per-terrain coordinate tables, and the first unit's position becomes the anchor for
 * every plane spawn. Each "AIDestroyByMission" event grants the reward, adds to a per-type kill
 * tally that drives the on-screen counters, and may queue a replacement plane from a limited
 * budget. The mission completes once every target type reaches its required count, and fails if
 * the player is destroyed or surrenders.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Game;
using Photon;
using Dravinix;
using Dravinix.ObscuredTypes;


namespace GameController
{
    public class MapCtl_AirRaid : MapModeBasicCtl
    {
        private Map_AirRaidData levelData;

        // [special_type, 需击杀的数目] // 出场就存在的环境单位也算入
        private Dictionary<SpecificType, int> targetAmt;

        private Dictionary<SpecificType, ObscuredInt> killedAmt = new Dictionary<SpecificType, ObscuredInt>(); // 已击杀的数量
        private ObscuredInt restAiPlaneAmt; // 剩余要创建的AI机数量

        Vector3 aiBasePoint = Vector3.zero; // 计算AI机创建的点，用第一个创建的环境单位的点作为基准点

        private void Awake()
        {

        }

        private void Start()
        {
            // Listeners are added before MissionStart, so events raised while the mission is being
            // set up are already handled.
            AddListener();
            MissionStart();
        }

        private void OnDestroy()
        {
            RemoveListener();
        }

        protected override void InitLevelData()
        {
            levelData = CfgDataCollection.GetMapAirRaidDataMgr().GetAirRaidData((int)missionID);
            basicLevelData = levelData;
        }

        protected override void MissionStart()
        {
            base.MissionStart();
            InitLevelData();
            // The level data's dictionary is used as is, and its enumeration order decides which
            // status slot each target type gets, both in UIMsgAtStart and in AddKilledAmt.
            targetAmt = levelData.tagetAmt;
            restAiPlaneAmt = levelData.aiPlaneMaxAmt;

            // The delay adds up the notifier's first-wave wait, info display and wave start delay,
            // so enemies appear only after the opening messages.
            float aiCreateDelayTime = BattlefieldMsgNotifier.FirstWaveWaitTime + BattlefieldMsgNotifier.InfoTotalTime + BattlefieldMsgNotifier.WaveStartDelayTime;
            StartCoroutine("CreateInitAi", aiCreateDelayTime);

            FightTimeMgr.Inst.Timing(levelData.time);

            CreatePlayer();

            UIMsgAtStart();
        }

        void UIMsgAtStart()
        {
            BattlefieldMsgNotifier.Inst.RepeatUpdateDisplayTime();

            SpecificType type1 = SpecificType.RadarUnit;
            SpecificType type2 = SpecificType.RadarUnit;
            int amt1 = 0;
            int amt2 = 0;

            int idx = 0;
            // Each target type gets the status slot at its position in targetAmt, starting at
            // "0/required", and the first two pairs are kept for the intro text. For example,
            // {RadarUnit: 3, AntiaircraftGun: 2} shows "0/3" in slot 0 and "0/2" in slot 1.
            foreach (KeyValuePair<SpecificType, int> pair in targetAmt)
            {
                string iconName = string.Empty;
                switch (pair.Key)
                {
                    case SpecificType.RadarUnit:
                        iconName = "Icon_Radar";
                        break;

                    case SpecificType.AntiaircraftGun:
                        iconName = "Icon_Anti-aircraft_guns";
                        break;

                    case SpecificType.MissileTruck:
                        iconName = "Icon_Anti-aircraft_empty_missile";
                        break;

                    default:
                        iconName = "Icon_Score";
                        break;
                }

                BattlefieldMsgNotifier.Inst.InitFightStatus(idx, iconName, "0/" + pair.Value);

                idx++;
                if (idx == 1)
                {
                    type1 = pair.Key;
                    amt1 = pair.Value;
                }
                else if (idx == 2)
                {
                    type2 = pair.Key;
                    amt2 = pair.Value;
                }
            }

            string modeName = LocalizeUtils.GetGameModeName(GameMode);
            string info = string.Empty;
            // Exactly one target type uses the one-target text. Any other count, including zero or
            // more than two, uses the two-target text, filled from the first two recorded pairs or
            // from their RadarUnit/0 defaults.
            if (idx == 1)
            {
                string n1 = LanguageManager.GetValue("EtcUnit_" + type1);
                info = LanguageManager.GetValue("Map_AirRaid_Info1", amt1, n1);
            }

            else
            {
                string n1 = LanguageManager.GetValue("EtcUnit_" + type1);
                string n2 = LanguageManager.GetValue("EtcUnit_" + type2);
                info = LanguageManager.GetValue("Map_AirRaid_Info2", amt1, n1, amt2, n2);
            }
           
            BattlefieldMsgNotifier.Inst.DelayShowGameMode(modeName, info);
        }

        void CreatePlayer()
        {
            bool useTrialPlane = GameRoomMgr.Inst.IsPlaneTrial;
            string planeCode = useTrialPlane ? GameRoomMgr.Inst.TrialPlaneCode : ProfileMgr.PlaneProfile.CurrentPlane;
            string eggPlane = ProfileMgr.LocalUserProfile.GetEggPlane(planeCode);
            string cannonTrim = ProfileMgr.WeaponProfile.ActiveCannonTrim;
            string missileTrim = ProfileMgr.WeaponProfile.ActiveMissileTrim;
            string bombTrim = ProfileMgr.WeaponProfile.ActiveBombTrim;
            Vector3 pos = CfgDataCollection.GetBirthPointCfgData().GetPlayerPoint(GameMode, terrain);
            Vector3 angle = CfgDataCollection.GetBirthPointCfgData().GetPlayerAngle(GameMode, terrain);

            Game.CloudContainer.CreatePlayerPlane(planeCode, eggPlane, cannonTrim, missileTrim, bombTrim, pos, angle, 1, useTrialPlane);
        }

        IEnumerator CreateInitAi(float delay)
        {
            // Ground units come first because CreateOneAiPlane spawns around aiBasePoint, which
            // CreateEtcAI sets. Yielding on each nested coroutine waits for it to finish.
            yield return Yielders.GetWaitForSeconds(delay);
            yield return StartCoroutine("CreateEtcAI", 0);
            yield return StartCoroutine("CreateAIPlaneWave");
        }

        // 创建出场就存在的AI机
        IEnumerator CreateAIPlaneWave()
        {
            // Spawns up to aiPlaneInitAmt planes, one per frame, each taking one unit from the
            // shared budget, and stops early if the budget runs out. With aiPlaneMaxAmt 5 and
            // aiPlaneInitAmt 3, three planes spawn and 2 remain for replacements.
            for (int i = 0; i < levelData.aiPlaneInitAmt; i++)
            {
                if (restAiPlaneAmt <= 0)
                    yield break;

                CreateOneAiPlane(i + 1);
                restAiPlaneAmt--;
                yield return Yielders.EndOfFrame;
            }
        }

        private void CreateOneAiPlane(int idx)
        {            
            UnitPos unitPos = new UnitPos(SpecificType.AerialVehicles, levelData.aiPlaneLev);
            unitPos.camp = Camp.EnemySideByPlayer; // PVP的AI机是黄色标识
            // idx picks the spawn slot around aiBasePoint, and the plane is turned to face the
            // player's position at the moment of creation.
            unitPos.position = CfgDataCollection.GetBirthPointCfgData().GetAIPoint(aiBasePoint, GameMode, TerrainName.Unknown, idx);
            unitPos.angle = Quaternion.LookRotation(BattlefieldUnitsMgr.Inst.PlayerPosition - unitPos.position).eulerAngles;

            Game.CloudContainer.CreateUnit(unitPos);
        }

        void CreateAiPlaneDelay()
        {
            // Replacement planes always use spawn slot 1.
            CreateOneAiPlane(1);
            TextManager.Inst.ShowNewEnemyComing();
        }

        IEnumerator CreateEtcAI(float delay)
        {
            yield return Yielders.GetWaitForSeconds(delay);

            TerrainName scene = GameRoomMgr.Inst.TerrainName;
            List<MapAirRaidUnitCoordMgr.EtcUnitPack> packList = CfgDataCollection.GetMapAirRaidUnitCoordMgr().GetEtcUnitPackList((int)missionID);
            foreach (var pack in packList)
            {
                IList<int> coordIdxList = pack.GetCoordIdxList(scene);
                foreach (var idx in coordIdxList)
                {
                    // Coordinate indexes of zero or below are skipped.
                    if (idx > 0)
                    {
                        Coord coord = CfgDataCollection.GetEtcUnitCoordCfgData().GetUnitCoord(scene, pack.unitType, idx);

                        UnitPos unitPos = new UnitPos(pack.unitType, pack.unitLev);
                        unitPos.camp = Camp.EnemySideByPlayer;
                        unitPos.position = coord.Position;
                        unitPos.angle = coord.Angle;
                        // A coordinate exactly at the origin leaves the anchor unset, so a later
                        // unit's position takes its place.
                        if (aiBasePoint == Vector3.zero)
                            aiBasePoint = coord.Position;

                        // Units whose type is a kill target are given unitFlag 1.
                        if (targetAmt.ContainsKey(unitPos.specificType))
                            unitPos.unitFlag = 1;

                        Game.CloudContainer.CreateUnit(unitPos);
                        yield return Yielders.GetWaitForSeconds(0.1f);
                    }
                }
            }
        }

        // 增加已击杀数量
        void AddKilledAmt(SpecificType sType)
        {
            // Every destroyed type is counted, planes included, but only the types in targetAmt
            // affect the counters and completion.
            if (killedAmt.ContainsKey(sType))
            {
                killedAmt[sType]++;
            }
            else
            {
                killedAmt[sType] = 1;
            }

            // UI提示击杀数量
            int msgIdx = 0;
            bool allEtcKilled = true;
            // Refreshes each target slot in the same order UIMsgAtStart used, so slot indexes line
            // up. With {RadarUnit: 2}, the first radar kill shows "1/2" and the second shows "2/2"
            // and completes the mission. An empty targetAmt completes on the first kill.
            foreach (KeyValuePair<SpecificType, int> pair in targetAmt)
            {
                int killedCount = 0;
                if (killedAmt.ContainsKey(pair.Key))
                    killedCount = killedAmt[pair.Key];

                if (killedCount < pair.Value)
                    allEtcKilled = false;

                BattlefieldMsgNotifier.Inst.UpdateFightStatus(msgIdx, killedCount + "/" + pair.Value);
                msgIdx++;
            }

            if (allEtcKilled)
            {
                MissionCompleted();
            }
        }

        private void AddListener()
        {
            // Must stay paired with RemoveListener, which OnDestroy calls with the same event
            // names and handlers.
            Messenger.AddListener("AIDestroy", OnAIDestroy);
            Messenger<UnitManager>.AddListener("AIDestroyByMission", OnAIDestroyByMission);
            Messenger.AddListener("PlayerDestroy", OnPlayerDestroy);
            Messenger.AddListener("Surrender", OnSurrender);
            Messenger<UnitManager>.AddListener("AIUnitInit", OnAIUnitInit);
        }

        private void RemoveListener()
        {
            Messenger.RemoveListener("AIDestroy", OnAIDestroy);
            Messenger<UnitManager>.RemoveListener("AIDestroyByMission", OnAIDestroyByMission);
            Messenger.RemoveListener("PlayerDestroy", OnPlayerDestroy);
            Messenger.RemoveListener("Surrender", OnSurrender);
            Messenger<UnitManager>.RemoveListener("AIUnitInit", OnAIUnitInit);
        }

        void OnAIUnitInit(UnitManager unitManager)
        {
        }

        void OnAIDestroyByMission(UnitManager unitManager)
        {
            RewardAfterAiDestroy(unitManager);
            AddKilledAmt(unitManager.SpecificType);

            // A destroyed plane queues a replacement 3 s later while budget remains. The budget is
            // reduced now rather than when the plane appears, so several losses within the delay
            // cannot schedule more planes than restAiPlaneAmt allows.
            if (unitManager.SpecificType == SpecificType.AerialVehicles && restAiPlaneAmt > 0)
            {
                Invoke("CreateAiPlaneDelay", 3.0f);
                restAiPlaneAmt--;
            }
        }

        void OnAIDestroy()
        {
           
        }

        void OnPlayerDestroy()
        {
            MissionFailed();
        }

        void OnSurrender()
        {
            MissionFailed();
        }

    }
}
