/*
 * Runs a wave-based survival mission. After an opening delay it raises the wave counter and, half
 * a second later, spawns that wave's enemy planes around the player. Each time no enemy of the
 * player is left, it queues the next wave, and clearing the last wave completes the mission. Kill
 * rewards, losing the plane, surrendering and the inherited timeout check all end in the base
 * class's single result path. The wave counter and the loaded level data are the state shared
 * between these scheduled calls.
 */
namespace GameController
{
    using static Game;
    using UnityEngine;
    using Dravinix;
    using Dravinix.ObscuredTypes;

    public class MapCtl_Survival : MapModeBasicCtl
    {
        Map_SurvivalData survivalData;
        /// <summary>
        /// Starts at 0, so the status first reads "0/MaxWave". NextWave raises it before each wave,
        /// making it the 1-based number of the wave in play.
        /// </summary>
        public ObscuredInt currentWave;

        private void Start()
        {
            // Each subscription here is paired with a removal in RemoveListener, which OnDestroy
            // calls, so a new message must be added to both lists.
            AddListener();
            MissionStart();
        }

        private void OnDestroy()
        {
            RemoveListener();
        }

        protected override void InitLevelData()
        {
            survivalData = CfgDataCollection.GetMapSurvivalDataMgr().GetSurvivalData((int)this.missionID);
            // The same record is exposed to the base class, which reads its reward scale when
            // paying for kills; it has to be loaded before the timer and UI below read
            // survivalData.
            basicLevelData = survivalData;
        }

        protected override void MissionStart()
        {
            base.MissionStart();

            InitLevelData();
            // The first wave waits for the opening notices. NextWave is invoked by name, so
            // renaming that method breaks this call without a compile error.
            Invoke ("NextWave", BattlefieldMsgNotifier.FirstWaveWaitTime + BattlefieldMsgNotifier.InfoTotalTime + BattlefieldMsgNotifier.WaveStartDelayTime);
            int time = survivalData.time;

            // Starts the countdown. When it runs out, the base class's Update treats it as a
            // failed mission.
            MonoSingletonAC<FightTimeMgr>.Inst.Timing((float)time);

            CreatePlayer();

            UIMsgAtStart();
        }

        private void UIMsgAtStart()
        {
            MonoSingletonAC<BattlefieldMsgNotifier>.Inst.RepeatUpdateDisplayTime();
            MonoSingletonAC<BattlefieldMsgNotifier>.Inst.InitFightStatus("Icon_Wave", currentWave + "/" + survivalData.MaxWave);

            string modeName = LocalizeUtils.GetGameModeName(GameMode);
            string modeInfo = LocalizeUtils.GetGameModeInfo(GameMode, survivalData.MaxWave);
            MonoSingletonAC<BattlefieldMsgNotifier>.Inst.DelayShowGameMode(modeName, modeInfo); 
        }

        private void CreatePlayer()
        {
            // A trial plane from the game room takes precedence over the profile's current plane;
            // the style and weapon trims still come from the local profile.
            bool isTrialPlane = MonoSingletonAC<Photon.GameRoomMgr>.Inst.IsPlaneTrial;
            string planeCode = isTrialPlane ?
                MonoSingletonAC<Photon.GameRoomMgr>.Inst.TrialPlaneCode :
                ProfileMgr.PlaneProfile.CurrentPlane;
            string planeStyleCode = ProfileMgr.LocalUserProfile.GetEggPlane(planeCode);
            string cannonTrim = ProfileMgr.WeaponProfile.ActiveCannonTrim;
            string missileTrim = ProfileMgr.WeaponProfile.ActiveMissileTrim;
            string bombTrim = ProfileMgr.WeaponProfile.ActiveBombTrim;
            Vector3 birthPosition = CfgDataCollection.GetBirthPointCfgData().GetPlayerPoint(
                GameMode, terrain);
            Vector3 birthAngle = CfgDataCollection.GetBirthPointCfgData().GetPlayerAngle(
                GameMode, terrain);

            // The plane gets a single life. PlayerDestroy is handled as an immediate failure.
            Game.CloudContainer.CreatePlayerPlane(planeCode, planeStyleCode, 
                cannonTrim, missileTrim, bombTrim, 
                birthPosition, birthAngle, lifeCount: 1, planeTrial: isTrialPlane);
        }

        void NextWave()
        {
            // Does nothing once the fight is over, so a late scheduled wave cannot raise the
            // counter or spawn enemies.
            if (isFighting == false)
            {
                return;
            }

            currentWave++;
            MonoSingletonAC<BattlefieldMsgNotifier>.Inst.UpdateFightStatus(currentWave + "/" + survivalData.MaxWave);
            MonoSingletonAC<BattlefieldMsgNotifier>.Inst.ShowWaveInfo(currentWave);
            DelayCreateAI();
        }

        void DelayCreateAI()
        {
            // Called by name. CancelInvoke in the base class's Finish drops this pending spawn if
            // the mission ends within the half second.
            Invoke("CreateAI", 0.5f);
        }

        void CreateAI()
        {
            // currentWave is 1-based, so wave 1 reads waveList[0]; the list needs at least MaxWave
            // entries.
            AiWave curWave = survivalData.waveList[currentWave - 1];
            // Runs across all unit entries of the wave. With amounts 2 and 3, GetAIPoint receives
            // the spawn indices 1 to 5.
            int unitIdx = 0;

            for (int i = 0; i < curWave.unitList.Count; i++)
            {
                AiWaveUnit unit = curWave.unitList[i];
                for (int j = 0; j < unit.amount; j++)
                {
                    UnitPos pos = new UnitPos(SpecificType.AIPlane, unit.level);
                    pos.camp = Camp.Red;
                    pos.position = CfgDataCollection.GetBirthPointCfgData().GetAIPoint(
                        MonoSingleton<BattlefieldUnitsMgr>.Inst.PlayerPosition,
                        GameMode, terrain, unitIdx + 1);
                    // Each enemy is turned to face the player's position at the moment it spawns.
                    pos.angle = Quaternion.LookRotation(
                        MonoSingleton<BattlefieldUnitsMgr>.Inst.PlayerPosition 
                        - pos.position).eulerAngles;
                    Game.CloudContainer.CreateUnit(pos);
                    unitIdx++;
                }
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

        private void OnAIDestroyByMission(UnitManager unitManager)
        {
            RewardAfterAiDestroy(unitManager);
        }

        /// <summary>
        /// Wave progress is driven by this argumentless event, while rewards come from the separate
        /// AIDestroyByMission event.
        /// </summary>
        private void OnAIDestroy()
		{
            if (MonoSingleton<BattlefieldUnitsMgr>.Inst.IsPlayerEnemyExist() == false)
            {
                // With MaxWave 3, clearing wave 1 or 2 schedules the next wave. Clearing wave 3
                // leaves currentWave equal to MaxWave, which completes the mission.
                if (currentWave < survivalData.MaxWave)
                {
                    MonoSingletonAC<BattlefieldMsgNotifier>.Inst.ShowWaveCompeleteInfo(currentWave, BattlefieldMsgNotifier.XpTotalTime + BattlefieldMsgNotifier.WaveFixedWaitTime);
                    // The next wave waits for the wave-complete notice, then for the usual notice
                    // and start delays, so this gap is longer than the opening one.
                    Invoke("NextWave", BattlefieldMsgNotifier.XpTotalTime + BattlefieldMsgNotifier.WaveFixedWaitTime + BattlefieldMsgNotifier.InfoTotalTime + BattlefieldMsgNotifier.WaveStartDelayTime);
                }
                else
				{
					MissionCompleted();
				}
			}
        }

		/// <summary>
		/// Losing the plane and surrendering both fail the mission; the base class records only the
		/// first result of the fight.
		/// </summary>
		private void OnPlayerDestroy()
		{
            MissionFailed();
        }

        private void OnSurrender()
		{
            MissionFailed();
        }
	}
}
