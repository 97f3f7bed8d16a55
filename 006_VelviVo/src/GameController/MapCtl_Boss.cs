/*
 * Runs a boss mission as a series of waves. currentWave starts at 0, and each NextWave call
 * advances it, updates the "wave/MaxWave" counter and spawns that wave's planes from the level's
 * wave list. Waves below MaxWave spawn 0.5 s after their wave banner; the final wave shows the
 * boss announcement and spawns its planes plus the boss at once. When an "AIDestroy" event leaves
 * no enemy of the player, the next wave is scheduled after the message delays, or after the last
 * wave the mission completes. Player destruction or surrender fails the mission.
 */
using UnityEngine;
using Dravinix;
using Dravinix.ObscuredTypes;
using static Game;
using Photon;

namespace GameController
{
	public class MapCtl_Boss : MapModeBasicCtl {
        /// <summary>
        /// Stays 0 until the first NextWave call, then counts waves from 1.
        /// </summary>
        public ObscuredInt currentWave;

        private Map_BossData bossData;
        
		private void Start()
        {
            AddListener();
            MissionStart();
        }

        private void OnDestroy()
        {
            RemoveListener();
        }

        protected override void InitLevelData()
        {
            bossData = CfgDataCollection.GetMapBossDataMgr().GetBossData((int)missionID);
            basicLevelData = bossData;
        }

        protected override void MissionStart()
        {
            base.MissionStart();
            InitLevelData();

            // The first wave is scheduled after the intro message times.
            Invoke("NextWave", BattlefieldMsgNotifier.FirstWaveWaitTime + BattlefieldMsgNotifier.InfoTotalTime + BattlefieldMsgNotifier.WaveStartDelayTime);

            CreatePlayer();

            int time = bossData.time;
            FightTimeMgr.Inst.Timing(time);

            UIMsgAtStart();
        }

        void UIMsgAtStart()
        {
            BattlefieldMsgNotifier.Inst.RepeatUpdateDisplayTime();

            // The counter already reads "1/MaxWave" because the first NextWave call sets
            // currentWave to 1.
            BattlefieldMsgNotifier.Inst.InitFightStatus("Icon_Wave", 1 + "/" + bossData.MaxWave);

            string bossName = LocalizeUtils.GetBossName((int)missionID);
            string info = LocalizeUtils.GetGameModeInfo(GameMode, bossName);
            BattlefieldMsgNotifier.Inst.DelayShowGameMode(bossName, info);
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

        void NextWave()
        {
            // The isFighting check means a pending Invoke that fires after the mission has ended
            // does nothing.
            if (!isFighting)
                return;

            currentWave += 1;
            BattlefieldMsgNotifier.Inst.UpdateFightStatus(currentWave + "/" + bossData.MaxWave);

            // With MaxWave 3, the calls that reach waves 1 and 2 show a banner and spawn after 0.5
            // s, and wave 3 announces and spawns the boss. A value past MaxWave spawns nothing.
            if (currentWave < bossData.MaxWave)
            {
                BattlefieldMsgNotifier.Inst.ShowWaveInfo(currentWave);

                DelayCreateAI();
            }
            else if (currentWave == bossData.MaxWave)
            {
                string bossName = LocalizeUtils.GetBossName((int)missionID);
                string info = LanguageManager.GetValue("BossComing", bossName);
                string title = string.Format("{0} {1}", LanguageManager.GetValue("Wave"), currentWave);
                BattlefieldMsgNotifier.Inst.ShowGameInfoUseGameModeRes(title, info);

                CreateAI();
            }
        }

        private void DelayCreateAI()
        {
            Invoke("CreateAI", 0.5f);
        }

        private void CreateAI()
        {
            // Wave N reads waveList[N - 1], so waveList needs at least MaxWave entries.
            AiWave aiWave = bossData.waveList[currentWave - 1];
            int unitIdx = 0;
            // unitIdx runs across all entries of the wave, so each plane gets its own spawn slot;
            // entries with amounts 3 and 2 use slots 1–5.
            for (int i = 0; i < aiWave.unitList.Count; i++)
            {
                AiWaveUnit unit = aiWave.unitList[i];
                for (int j = 0; j < unit.amount; j++)
                {
                    UnitPos unitPos = new UnitPos(SpecificType.AerialVehicles, unit.level);
                    unitPos.camp = Camp.EnemySideByPlayer;
                    unitPos.position = CfgDataCollection.GetBirthPointCfgData().GetAIPoint(BattlefieldUnitsMgr.Inst.PlayerPosition, GameMode, terrain, unitIdx + 1);
                    unitPos.angle = Quaternion.LookRotation(BattlefieldUnitsMgr.Inst.PlayerPosition - unitPos.position).eulerAngles;

                    Game.CloudContainer.CreateUnit(unitPos);

                    unitIdx++;
                }
            }

            if (currentWave == bossData.MaxWave)
            {
                int bossId = bossData.bossID;
                UnitPos unitPos = new UnitPos(SpecificType.Boss, bossId);
                unitPos.camp = Camp.EnemySideByPlayer;
                unitPos.alias = LocalizeUtils.GetBossName((int)missionID);
                // The boss takes spawn slot 1, the same slot as the wave's first plane.
                unitPos.position = CfgDataCollection.GetBirthPointCfgData().GetAIPoint(BattlefieldUnitsMgr.Inst.PlayerPosition, GameMode, terrain, 1);
                Vector3 player = BattlefieldUnitsMgr.Inst.PlayerPosition;
                // Copying the spawn height into the player's position keeps the boss's facing
                // level, turning it only around the vertical axis.
                player.y = unitPos.position.y;
                unitPos.angle = Quaternion.LookRotation(player - unitPos.position).eulerAngles;

                Game.CloudContainer.CreateUnit(unitPos);
            }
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

        void OnAIDestroyByMission(UnitManager unitManager)
        {
            // Only grants the reward; wave progress is handled in OnAIDestroy.
            RewardAfterAiDestroy(unitManager);
        }

        void OnAIDestroy()
        {
            // Reacts only when no enemy of the player remains, so a wave ends with its last unit,
            // which on the final wave includes the boss.
            if (!BattlefieldUnitsMgr.Inst.IsPlayerEnemyExist())
            {
                if (currentWave < bossData.MaxWave)
                {
                    // The banner is shown for the XP time plus the fixed wait. The next wave adds
                    // the info and start delays on top of that, so it starts after the banner.
                    BattlefieldMsgNotifier.Inst.ShowWaveCompeleteInfo(currentWave, BattlefieldMsgNotifier.XpTotalTime + BattlefieldMsgNotifier.WaveFixedWaitTime);
                    Invoke("NextWave", BattlefieldMsgNotifier.XpTotalTime + BattlefieldMsgNotifier.WaveFixedWaitTime + BattlefieldMsgNotifier.InfoTotalTime + BattlefieldMsgNotifier.WaveStartDelayTime);
                }
                else
                {
                    MissionCompleted();
                }
            }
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
