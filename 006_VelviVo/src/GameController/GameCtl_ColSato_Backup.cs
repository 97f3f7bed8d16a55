/*
 * Single-player ColSato controller that runs waves locally. MissionStart loads level data,
 * schedules the first wave after the HUD intro delays, spawns the player, summons an optional
 * partner after 5 seconds, and starts the fight timer. Each wave spawns NPCs from the wave config;
 * the final wave also spawns a boss and shows a dialog. Whenever an AI is destroyed and no enemies
 * remain, the wave is recorded and the next one is scheduled, or the mission completes. Timeout or
 * surrender fails the mission, and FinishFight guards against ending twice.
 */
using System.Collections.Generic;
using static Game;
using Photon;
using Dravinix;
using Dravinix.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using VelviVo;
using Random = UnityEngine.Random;

namespace GameController
{
    public class GameCtl_ColSato_Backup : BaseMissionController
    {
        protected OfficerMissionLevelData levelData;
        /// <summary>
        /// One-based wave number. It is 0 before the first wave, and waveList is indexed as
        /// currentWave - 1.
        /// </summary>
        public ObscuredInt currentWave;

        #region Basic

        private void Start()
        {
            // Listeners are registered before MissionStart, so destroy and surrender messages are
            // caught from the first spawn.
            AddListener();

            MissionStart();
        }

        private void Update()
        {
            // Checked every frame. The isFighting guard in FinishFight and enabled = false keep a
            // timeout from ending the mission repeatedly.
            if (FightTimeMgr.Inst.IsTimeOut())
            {
                MissionFailed();
            }
        }

        private void OnDestroy()
        {
            RemoveListener();
        }

        /// <summary>
        /// Virtual so derived controllers can load level data differently. It must run before
        /// anything reads levelData.
        /// </summary>
        protected virtual void InitLevelData()
        {
            levelData = CfgDataCollection.GetColSatoMissionCfgData().GetLevelData((int)missionID);
        }

        protected override void MissionStart()
        {
            base.MissionStart();
            // This has to come before the Invoke calls and levelData.time below, since they read
            // levelData.
            InitLevelData();


            //生成进攻的AI
            Invoke("NextWave",
                BattlefieldMsgNotifier.FirstWaveWaitTime
                + BattlefieldMsgNotifier.InfoTotalTime //弹出波次信息
                + BattlefieldMsgNotifier.WaveStartDelayTime //弹出第一波次
            );

            //生成玩家飞机
            CreatePlayer();

            //5秒钟后召唤队友
            Invoke("CreatePartner", 5f);

            //战斗时间
            int time = levelData.time;
            // The fight duration comes straight from levelData.time.
            FightTimeMgr.Inst.Timing(time);

            UIMsgAtStart();
        }

        private void UIMsgAtStart()
        {
            BattlefieldMsgNotifier.Inst.RepeatUpdateDisplayTime();

            BattlefieldMsgNotifier.Inst.InitFightStatus("Icon_Wave", 1 + "/" + levelData.MaxWave);
            string modeName = LanguageManager.GetValue("LcSato");
            string gameModeInfo = LocalizeUtils.GetGameModeInfo(GameMode, modeName);
            BattlefieldMsgNotifier.Inst.DelayShowGameMode(modeName, gameModeInfo);
        }

        #endregion

        #region CreatePlayer

        private void CreatePlayer()
        {
            // The plane and weapon trims come from the local profiles, and the spawn position and
            // angle come from birth-point config keyed by mode and terrain.
            string curPlane = ProfileMgr.PlaneProfile.CurrentPlane;
            string eggPlane = ProfileMgr.LocalUserProfile.GetEggPlane(curPlane);

            var weaponPro = ProfileMgr.WeaponProfile;
            string cannonTrim = weaponPro.ActiveCannonTrim;
            string missileTrim = weaponPro.ActiveMissileTrim;
            string bombTrim = weaponPro.ActiveBombTrim;

            Vector3 pos = CfgDataCollection.GetBirthPointCfgData().GetPlayerPoint(GameMode, terrain);
            Vector3 eulerAngles = CfgDataCollection.GetBirthPointCfgData().GetPlayerAngle(GameMode, terrain);

            Game.CloudContainer.CreatePlayerPlane(curPlane, eggPlane, cannonTrim, missileTrim, bombTrim, pos, eulerAngles);
        }

        private void CreatePartner()
        {
            // A partner is summoned only when collaborate > 0. It spawns in Camp.Two with unit
            // code "S08" at AI birth slot 1 near the player, rotated to face the player.
            if (levelData.collaborate > 0)
            {
                UnitPos unitPos = new UnitPos(SpecificType.Player, 4444);
                unitPos.unitCode = "S08";
                unitPos.camp = Camp.Two;
                unitPos.alias = "队友!";

                unitPos.position = CfgDataCollection.GetBirthPointCfgData().GetAIPoint(BattlefieldUnitsMgr.Inst.PlayerPosition, GameMode, terrain, 1);
                unitPos.angle = Quaternion.LookRotation(BattlefieldUnitsMgr.Inst.PlayerPosition - unitPos.position).eulerAngles;

                Game.CloudContainer.CreateUnit(unitPos);
            }
        }

        #endregion

        #region CreateAI

        private void NextWave()
        {
            if (!isFighting) return;

            // The guard above means a NextWave still pending after the fight ends returns without
            // advancing.
            currentWave++;

            BattlefieldMsgNotifier.Inst.UpdateFightStatus(currentWave + "/" + levelData.MaxWave);

            // Waves below the max show info and spawn 0.5 seconds later. The final wave shows the
            // boss text and spawns at once. A wave past the max does nothing.
            if (currentWave < levelData.MaxWave)
            {
                BattlefieldMsgNotifier.Inst.ShowWaveInfo(currentWave);
                DelayCreateAI();
            }
            else if (currentWave == levelData.MaxWave)
            {
                string missionName = LanguageManager.GetValue("LcSato");
                string bossComing = LanguageManager.GetValue("BossComing", missionName);
                string waveNumber = string.Format("{0} {1}", LanguageManager.GetValue("Wave"), currentWave);
                BattlefieldMsgNotifier.Inst.ShowGameInfoUseGameModeRes(waveNumber, bossComing);
                CreateAI();
            }
        }

        private void DelayCreateAI()
        {
            Invoke("CreateAI", 0.5f);
        }

        private void CreateAI()
        {
            // For example, currentWave 1 reads waveList[0].
            AiWave aiWaveData = levelData.waveList[currentWave - 1];

            // count gives each spawned NPC its own birth slot starting at 1. For example, amounts
            // [2, 3] use slots 1 through 5.
            int count = 0;
            for (int i = 0; i < aiWaveData.unitList.Count; i++)
            {
                AiWaveUnit aiWaveUnit = aiWaveData.unitList[i];

                for (int j = 0; j < aiWaveUnit.amount; j++)
                {
                    UnitPos unitPos = new UnitPos(SpecificType.NPC, aiWaveUnit.level);
                    unitPos.camp = Camp.One;

                    unitPos.position = CfgDataCollection.GetBirthPointCfgData().GetAIPoint(BattlefieldUnitsMgr.Inst.PlayerPosition, GameMode, terrain, count + 1);
                    unitPos.angle = Quaternion.LookRotation(BattlefieldUnitsMgr.Inst.PlayerPosition - unitPos.position).eulerAngles;

                    Game.CloudContainer.CreateUnit(unitPos);
                    count++;
                }
            }

            if (currentWave == levelData.MaxWave)
            {
                int bossID = levelData.bossID;

                // The boss uses birth slot 1, the same slot as the first NPC of the wave.
                UnitPos unitPos = new UnitPos(SpecificType.Boss, bossID);
                unitPos.camp = Camp.One;
                unitPos.alias = LanguageManager.GetValue("LcSato");

                unitPos.position = CfgDataCollection.GetBirthPointCfgData().GetAIPoint(BattlefieldUnitsMgr.Inst.PlayerPosition, GameMode, terrain, 1);

                Vector3 targetPos = BattlefieldUnitsMgr.Inst.PlayerPosition;
                // Matching the target's height to the spawn height makes the boss face the player
                // horizontally, with no pitch.
                targetPos.y = unitPos.position.y;
                unitPos.angle = Quaternion.LookRotation(targetPos - unitPos.position).eulerAngles;

                Game.CloudContainer.CreateUnit(unitPos);

                // The boss dialog opens 1 second after the boss is created.
                this.Invoke("ShowBossDialog", 1f);
            }
        }

        private void ShowBossDialog()
        {
            List<DialogText> dialogText = CfgDataCollection.GetStoryDramaCfgData().GetDrama_ColSato((int)missionID);
            if (dialogText.Count <= 0) return;

            PageAdapter.ShowStoryDialogSmall
            (
                PageParam.Hash
                (
                    "dialogText", dialogText,
                    "leftFigure", FigureTextureEnum.RajSato,
                    "autoContinue", true,
                    "allowSkip", true,
                    "activeCollider", false,
                    "alpha", 0f
                )
            );
        }

        #endregion

        #region TA

        /// <summary>
        /// Only AIPlane kills award gold and log a destroy event; other unit types and kills after
        /// the fight has ended give nothing.
        /// </summary>
        private void RewardAfterAiDestroy(UnitManager unitManager)
        {
            if (unitManager == null)
            {
                return;
            }

            if (!isFighting) return;

            int gold = 0;

            if (unitManager.UnitType == UnitType.AIPlane)
            {
                int aiId = ((INpcAction)unitManager.Action).AIId;
                gold = CfgDataCollection.GetAIPlaneGoldCfgData().GetAIPlaneGold(aiId);
                BattleEventsCollector.Inst.AddEvent_UnitDestroy_AIPlane(aiId);
            }

            if (gold > 0)
            {
                BattlefieldMsgNotifier.Inst.DisplayRewardGold(gold);
            }
        }

        #endregion

        #region

        private void MissionCompleted()
        {
            FinishFight(Dravinix.Base.GameResult.Victory);
        }

        private void MissionFailed()
        {
            FinishFight(Dravinix.Base.GameResult.Failure);
        }

        private void FinishFight(Dravinix.Base.GameResult result)
        {
            // Ends at most once; timeout, surrender and completion all route through here.
            if (!isFighting) return;

            isFighting = false;

            BattleEventsCollector.Inst.AddEvent_MissionResult(result);

            // Cancels every pending Invoke (NextWave, CreateAI, CreatePartner, ShowBossDialog) and
            // all coroutines before the local result is calculated. enabled = false then stops the
            // timeout check in Update.
            CancelInvoke();
            StopAllCoroutines();
            battleMgr.CalcGameResult_Local();
            enabled = false;
        }

        #endregion

        #region Listen to Unit Messenger

        private void AddListener()
        {
            Messenger.AddListener("AIDestroy", OnAIDestroy);
            Messenger<UnitManager>.AddListener("AIDestroyByMission", OnAIDestroyByMission);

            Messenger.AddListener("PlayerDestroy", OnPlayerDestroy);

            Messenger.AddListener("Surrender", OnSurrender);

            Messenger<byte, byte>.AddListener("UnitDie", UnitDie);
        }

        private void RemoveListener()
        {
            Messenger.RemoveListener("AIDestroy", OnAIDestroy);
            Messenger<UnitManager>.RemoveListener("AIDestroyByMission", OnAIDestroyByMission);

            Messenger.RemoveListener("PlayerDestroy", OnPlayerDestroy);

            Messenger.RemoveListener("Surrender", OnSurrender);

            Messenger<byte, byte>.RemoveListener("UnitDie", UnitDie);

        }

        private static void UnitDie(byte hashCode, byte lifeCount)
        {
            if (BattlefieldMgr.Inst.Player != null && hashCode== BattlefieldMgr.Inst.Player.HashCode)
            {
                PhotonHelper.ClearLastPhotonRoom();
            }
        }

        private void OnAIDestroyByMission(UnitManager unitManager)
        {
            RewardAfterAiDestroy(unitManager);
        }

        private void OnAIDestroy()
        {
            // Runs on every AI destroy but acts only once no player enemies remain.
            if (!BattlefieldUnitsMgr.Inst.IsPlayerEnemyExist())
            {
                BattleEventsCollector.Inst.AddEvent_PassWave(currentWave);

                if (currentWave < levelData.MaxWave)
                {
                    BattlefieldMsgNotifier.Inst.ShowWaveCompeleteInfo(currentWave, BattlefieldMsgNotifier.XpTotalTime + BattlefieldMsgNotifier.WaveFixedWaitTime);

                    // The next wave waits for the completion display, a fixed gap, the wave info
                    // and the start delay, summed.
                    Invoke("NextWave",
                        BattlefieldMsgNotifier.XpTotalTime + BattlefieldMsgNotifier.WaveFixedWaitTime +
                        BattlefieldMsgNotifier.InfoTotalTime + BattlefieldMsgNotifier.WaveStartDelayTime);
                }
                else
                {
                    MissionCompleted();
                }
            }
        }

        /// <summary>
        /// Player destruction is ignored; the mission ends only by timeout, surrender or clearing
        /// all waves.
        /// </summary>
        private void OnPlayerDestroy()
        {
        }

        private void OnSurrender()
        {
            MissionFailed();
        }

        #endregion
    }
}
