/*
 * Runs a local wave mission. Start subscribes to battle messages and starts the mission, which
 * spawns the player plane and schedules the first NextWave after the intro delays. NextWave moves
 * the wave counter forward and shows a wave or boss banner. Half a second later, CreateAI spawns
 * that wave's aircraft and any boss around the player. Each AI-destroyed message checks whether
 * any enemy is left; when none is, the wave is recorded and NextWave is scheduled again, until the
 * counter passes MaxWave and the mission is won. Player destruction or surrender ends it as a
 * loss, and FinishFight cancels every pending invoke.
 */
using Launch;
using Photon;
using UnityEngine;
using Dravinix;
using Dravinix.Base;
using Dravinix.ObscuredTypes;
using VelviVo;
using Invoker = Dravinix.Invoker;

namespace GameController
{
    /// <summary>
    /// 杜鲁赦模式控制控制器
    /// </summary>
    public class GameCtl_DrGhost : BaseMissionController
    {
        /// <summary>
        /// Starts at 0 and is incremented before any use, so config lookups and the HUD see wave
        /// numbers starting at 1.
        /// </summary>
        private ObscuredInt currentWave;
        /// <summary>
        /// Set by NextWave and read later by the delayed CreateAI and ShowBossDialog calls, so it
        /// must stay the current wave until the next NextWave replaces it.
        /// </summary>
        private DrGhostMissionWave curWaveData;

        void Start()
        {
            // Listeners must be in place before MissionStart so no destroy message is missed;
            // OnDestroy removes the same four.
            AddListener();
            MissionStart();
        }

        void OnDestroy()
        {
            RemoveListener();
        }

        void Update()
        {
        }

        protected override void MissionStart()
        {
            base.MissionStart();

            CreatePlayer();

            // Invoke takes the method name as a string, so renaming NextWave breaks this without a
            // compile error; the delay adds up the intro wait times so the first wave starts after
            // the mode banner.
            Invoke("NextWave", BattlefieldMsgNotifier.FirstWaveWaitTime + BattlefieldMsgNotifier.InfoTotalTime + BattlefieldMsgNotifier.WaveStartDelayTime);

            UIMsgAtStart();
        }

        private void UIMsgAtStart()
        {
            // The HUD shows wave 1 straight away, even though NextWave has not yet raised
            // currentWave from 0.
            BattlefieldMsgNotifier.Inst.InitFightStatus("Icon_Wave", "1");
            BattlefieldMsgNotifier.Inst.UpdateFightStatus("1");
            string modeName = LanguageManager.GetValue("DrGhost");
            string modeInfo = LocalizeUtils.GetGameModeInfo(GameMode);
            BattlefieldMsgNotifier.Inst.DelayShowGameMode(modeName, modeInfo);
            BattlefieldMsgNotifier.Inst.UpdateTime(0);
            MonoSingletonAC<FightTimeMgr>.Inst.Timing();
            BattlefieldMsgNotifier.Inst.RepeatUpdateDisplayTime();
        }

        private void CreatePlayer()
        {
            string planeName = ProfileMgr.PlaneProfile.CurrentPlane;
            string eggName = ProfileMgr.LocalUserProfile.GetEggPlane(planeName);
            string cannonTrimName = ProfileMgr.WeaponProfile.ActiveCannonTrim;
            string missileTrimName = ProfileMgr.WeaponProfile.ActiveMissileTrim;
            string bombName = ProfileMgr.WeaponProfile.ActiveBombTrim;

            // Spawn position and facing both come from birth point config keyed by game mode and
            // terrain.
            Vector3 point = CfgDataCollection.GetBirthPointCfgData().GetPlayerPoint(GameMode, terrain);
            Vector3 eulerAngles = CfgDataCollection.GetBirthPointCfgData().GetPlayerAngle(GameMode, terrain);
            Game.CloudContainer.CreatePlayerPlane(planeName, eggName, cannonTrimName, missileTrimName, bombName,
                point, eulerAngles, 1);
        }
        private void NextWave()
        {
            // Stops the wave chain once the fight is no longer active, even if an Invoke slipped
            // through.
            if (!isFighting)
            {
                return;
            }
            currentWave++;
            // Example with MaxWave 5: calls one to five spawn waves, and the sixth call, with
            // currentWave at 6, falls through to a win.
            if (currentWave <= CfgDataCollection.GetDrGhostMissionCfgData().MaxWave)
            {
                BattlefieldMsgNotifier.Inst.UpdateFightStatus(currentWave + "");
                //显示本波文本信息和可以轻敌技能
                curWaveData = CfgDataCollection.GetDrGhostMissionCfgData().GetWaveData(currentWave);
                // A positive bossID picks the localized boss banner instead of the plain wave
                // banner.
                if (curWaveData.bossID > 0)
                {
                    string modeName = LanguageManager.GetValue("DrGhost");
                    string bossComingText = LanguageManager.GetValue("BossComing", modeName);
                    string waveString = string.Format("{0} {1}", LanguageManager.GetValue("Wave"), currentWave);
                    BattlefieldMsgNotifier.Inst.ShowGameInfoUseGameModeRes(waveString, bossComingText);
                }
                else
                {
                    BattlefieldMsgNotifier.Inst.ShowWaveInfo(currentWave);
                }
                // The return means FinishFight is reached only after the counter has passed
                // MaxWave.
                DelayCreateAI();
                return;
            }
            FinishFight(GameResult.Win);
        }

        private void DelayCreateAI()
        {
            //延时0.5s才创建ai
            Invoke("CreateAI", 0.5f);
        }

        void CreateAI()
        {
            // Doubles as the spawn index passed to GetAIPoint as spawnedCount + 1, so indices
            // start at 1, and as the count of regular aircraft checked at the end.
            int spawnedCount = 0;
            //新波次应该产生的敌机
            AiWave curWave = curWaveData.wave;
            for (int index = 0; index < curWave.unitList.Count; index++)
            {
                AiWaveUnit waveUnit = curWave.unitList[index];
                for (int j = 0; j < waveUnit.amount; j++)
                {
                    UnitPos unitPos = new UnitPos(SpecificType.Aircraft, waveUnit.level);
                    unitPos.camp = Camp.Red;
                    unitPos.position = CfgDataCollection.GetBirthPointCfgData().GetAIPoint(
                        MonoSingleton<BattlefieldUnitsMgr>.Inst.PlayerPosition,
                        GameMode, terrain, spawnedCount + 1);
                    // Each aircraft is turned to face the player's position at spawn time,
                    // including pitch.
                    unitPos.angle = Quaternion.LookRotation(MonoSingleton<BattlefieldUnitsMgr>.Inst.PlayerPosition - unitPos.position).eulerAngles;
                    Game.CloudContainer.CreateUnit(unitPos);
                    spawnedCount++;
                }
            }

            //生成ltalex
            if (curWaveData.bossID > 0)
            {
                // The boss asks for spawn index 1, the same index given to the first regular
                // aircraft.
                int aiId = curWaveData.bossID;
                UnitPos unitPos = new UnitPos(SpecificType.Ltalex, aiId);
                unitPos.camp = Camp.Red;
                unitPos.alias = LanguageManager.GetValue("DrGhost");
                unitPos.position = CfgDataCollection.GetBirthPointCfgData().GetAIPoint(
                    MonoSingleton<BattlefieldUnitsMgr>.Inst.PlayerPosition,
                    GameMode, terrain, 1);
                var playerPos = MonoSingleton<BattlefieldUnitsMgr>.Inst.PlayerPosition;
                // Copying the boss's height into the target makes it face the player level,
                // turning only in yaw.
                playerPos.y = unitPos.position.y;
                unitPos.angle = Quaternion.LookRotation(playerPos - unitPos.position).eulerAngles;
                Game.CloudContainer.CreateUnit(unitPos);
                // The boss dialog opens one second after the boss is created.
                Invoke("ShowBossDialog", 1);
            }
            // spawnedCount counts only regular aircraft, so a boss-only wave also takes this path;
            // WaveCompleteOrMissionFinish advances only when no enemy is left.
            if (spawnedCount == 0)
            {
                Debug.LogWarning("DrGhost " + curWaveData.waveIndex + "  did not config NPC!");
                WaveCompleteOrMissionFinish();
            }
        }

        private void ShowBossDialog()
        {
            // The drama is looked up by the config's waveIndex, not by currentWave.
            var texts = CfgDataCollection.GetStoryDramaCfgData().GetDrama_DrGhostWave(curWaveData.waveIndex);
            // A wave with no configured lines shows no dialog.
            if (texts.Count <= 0)
            {
                return;
            }
            PageAdapter.ShowStoryDialogSmall(PageParam.Hash(
                "dialogText", texts,
                "leftFigure", FigureTextureEnum.Grand_Dr_Ghost,
                "autoContinue", true,
                "allowSkip", false,
                "activeCollider", false,
                "alpha", 0f
            ));
        }

        private void WaveCompleteOrMissionFinish()
        {
            //判断是否还有敌机 没有则下一波
            if (!MonoSingleton<BattlefieldUnitsMgr>.Inst.IsPlayerEnemyExist())
            {
                // Guards against scheduling another wave after FinishFight has already run.
                if (!isFighting)
                {
                    return;
                }
                // Skips the pass-wave event for wave 0, before any wave has started.
                if (currentWave > 0)
                {
                    Singleton<BattleEventsCollector>.Inst.AddEvent_PassWave(currentWave);
                }
                //波次完成信息
                BattlefieldMsgNotifier.Inst.ShowWaveCompeleteInfo(currentWave, BattlefieldMsgNotifier.XpTotalTime + BattlefieldMsgNotifier.WaveFixedWaitTime);
                // The first part of the delay matches the time the completion info is shown; the
                // rest repeats the intro and start delays that the first wave also waits for.
                Invoke("NextWave", BattlefieldMsgNotifier.XpTotalTime + BattlefieldMsgNotifier.WaveFixedWaitTime + BattlefieldMsgNotifier.InfoTotalTime + BattlefieldMsgNotifier.WaveStartDelayTime);
            }
        }

        private void FinishFight(GameResult result)
        {
            if (!isFighting)
            {
                return;
            }
            // Clearing the flag first means only the first result counts; a surrender after the
            // player is destroyed returns early.
            isFighting = false;
            // CancelInvoke removes all pending NextWave, CreateAI and ShowBossDialog calls on this
            // behaviour.
            CancelInvoke();
            StopAllCoroutines();
            //任务结果                
            Singleton<BattleEventsCollector>.Inst.AddEvent_MissionResult(result);
            //结算弹出窗口
            battleMgr.CalcGameResult_Local();
        }

        #region 侦听游戏事件
        void AddListener()
        {
            // AIDestroy carries no payload, so the handler can only check whether enemies are
            // left; rewards come through AIDestroyByMission.
            Messenger.AddListener("AIDestroy", OnAIDestroy);
            Messenger<UnitManager>.AddListener("AIDestroyByMission", OnAIDestroyByMission);
            Messenger.AddListener("PlayerDestroy", OnPlayerDestroy);
            Messenger.AddListener("Surrender", OnSurrender);
        }

        void RemoveListener()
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
        /// 击毁AI后的处理
        /// </summary>
        protected void RewardAfterAiDestroy(UnitManager unitManager)
        {
            //AI队列存在问题
            if (unitManager == null)
            {
                return;
            }
            if (!isFighting)
            {
                return;
            }
            int goldReward = 0;
            if (unitManager.UnitType == UnitType.AIPlane)
            {
                int aiId = ((INpcAction)unitManager.Action).AIId;
                Singleton<BattleEventsCollector>.Inst.AddEvent_UnitDestroy_AIPlane(aiId);
                goldReward = CfgDataCollection.GetAIPlaneGoldCfgData().GetAIPlaneGold(aiId);
            }
            // A gold value of 0 from config shows no reward popup.
            if (goldReward > 0)
            {
                BattlefieldMsgNotifier.Inst.DisplayRewardGold(goldReward);
            }
        }

        /// <summary>
        /// 一架AI被摧毁 所有AI被摧毁
        /// </summary>
        private void OnAIDestroy()
        {
            // Called for every destroyed AI; the wave ends only when the last enemy is gone.
            WaveCompleteOrMissionFinish();
        }

        private void OnPlayerDestroy()
        {
            //玩家飞机被摧毁
            FinishFight(GameResult.Lose);
        }

        private void OnSurrender()
        {
            //任务失败
            FinishFight(GameResult.Lose);
        }
        #endregion
    }
}
