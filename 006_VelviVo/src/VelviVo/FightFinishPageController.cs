/*
 * Runs the end-of-battle sequence. GameOver starts two coroutines together: one pauses time after
 * 3 real seconds, and ShowOverPage drives the rest. ShowOverPage plays any victory story dialog
 * and optional infinite-battle tips, shows the result banner and waits for result data. It then
 * opens a mode-specific result page and any level-up page. Every wait uses real time or unscaled
 * frame time, so the time scale does not affect it. IsBlocked is true while ShowOverPage runs, and
 * BattleManager.OverPageReady is set on both the result-page path and the error-dialog path.
 */
namespace VelviVo
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using Dravinix;
    using Dravinix.Base;
    using UnityEngine.UI;
    using GameController;
    using Dravinix.Base.EF5;
    using Photon;

    public class FightFinishPageController : MonoSingletonAC<FightFinishPageController>
    {
        /// <summary>
        /// Set true at the start of ShowOverPage; set false only at its end and in Construct.
        /// </summary>
        public bool IsBlocked { get; private set; }

        public void GameOver()
        {
            // Both coroutines start in the same frame, so the time pause lands 3 real seconds
            // later, in the middle of ShowOverPage's own waits.
            StartCoroutine(PauseTimeDelay());
            StartCoroutine(ShowOverPage());
        }

        private IEnumerator PauseTimeDelay()
        {
            yield return Yielders.GetWaitForSecondsRealtime(3f);
            TimeEx.PauseTime();
        }

        IEnumerator ShowOverPage()
        {
            // Mode, act mode and result are read once here, so later changes in FightStatusDataMgr
            // do not change which page is shown.
            var gameMode = FightStatusDataMgr.GameMode;
            var actMode = FightStatusDataMgr.ActMode;
            var result = FightStatusDataMgr.GameResult;
            
            IsBlocked = true;

            yield return StartCoroutine(CheckStoryPage());

            // Each of the three infinite-battle controller types supplies its own tips text. An
            // empty text skips both the 1 second pause and the message.
            if (GameModeHelper.IsInfiniteBattleMode(gameMode))
            {
                string tips = "";
                if (BattlefieldMgr.Inst.GameController is InfiniteBattleCampFlagController)
                {
                    tips = (BattlefieldMgr.Inst.GameController as InfiniteBattleCampFlagController).GetGameOverTips();
                }
                else if (BattlefieldMgr.Inst.GameController is InfiniteBattleSingleScuffleController)
                {
                    tips = (BattlefieldMgr.Inst.GameController as InfiniteBattleSingleScuffleController).GetGameOverTips();
                }
                else if (BattlefieldMgr.Inst.GameController is InfiniteBattleFleetStrikeController)
                {
                    tips = (BattlefieldMgr.Inst.GameController as InfiniteBattleFleetStrikeController).GetGameOverTips();
                }

                if (!string.IsNullOrEmpty(tips))
                {
                    yield return Yielders.GetWaitForSecondsRealtime(1f);
                    TextManager.Inst.ShowInfiniteBattleGameOverMsg(tips);
                }
            }

            // Leaves 2 seconds for the tips or the final moments of play to be seen before all
            // text is cleared and the banner replaces it.
            yield return Yielders.GetWaitForSecondsRealtime(2f);
            
            TextManager.Inst.HideAll();
            
            ShowGameResultBanner();
            
            Messenger<bool>.Broadcast ("ToggleHUD", false);

            // Each wait is capped at 10 real seconds. If the data never arrives, the loop exits
            // with GameOverDataReady still false and the error-dialog branch runs.
            var waitTime = 0f;
            while (!BattleManager.Inst.GameOverDataReady && waitTime < 10f)
            {
                yield return null;
                waitTime += Time.unscaledDeltaTime;
            }

            waitTime = 0f;
            // Waits for the banner opened by ShowGameResultBanner to close, again for at most 10
            // seconds.
            while (PageMgr.IsPageActive("PopPage_GameOverMsgPage") && waitTime < 10f)
            {
                yield return null;
                waitTime += Time.unscaledDeltaTime;
            }

            BattleManager.Inst.OnlineGameOverComplete();
            
            //gameover page animation...
            if (BattleManager.Inst.GameOverDataReady)
            {
                PopPage_GameOverPage gameOverPage = null;
                // Picks the result page by mode. Versus modes show the level-challenge page when
                // the act mode is not Normal, and the listed map modes record the map position as
                // completed on a win.
                switch (gameMode)
                {
                    case GameMode.PHOTON_VER_1V1:
                    case GameMode.PHOTON_VER_2V2:
                    case GameMode.PHOTON_VER_4V4:
                        gameOverPage = PageHepler.ShowGameOverPage(actMode == ActMode.Normal ? "PopPage_GameOverVersus" : "PopPage_GameOverLevelChallenge");
                        break;
                    case GameMode.PHOTON_INFINITE_BATTLE_CAMPFLAG:
                    case GameMode.PHOTON_INFINITE_BATTLE_SINGLESCUFFLE:
                    case GameMode.PHOTON_INFINITE_BATTLE_FLEETSTRIKE:
                        gameOverPage = PageHepler.ShowGameOverPage("PopPage_GameOverInfiniteBattle");
                        break;
                    case GameMode.Map_Boss:
                    case GameMode.Map_Spy:
                    case GameMode.Map_Pilotless:
                    case GameMode.Map_Blitz:
                    case GameMode.Map_Survival:
                    case GameMode.Map_Sweep:
                    case GameMode.Map_Defence:
                    case GameMode.Map_Duel:
                    case GameMode.Map_AirRaid:
                    case GameMode.Tutorial:
                    case GameMode.TutorialMission:
                    case GameMode.DrGhost:
                        gameOverPage = PageHepler.ShowGameOverPage("PopPage_GameOverMap");
                        if (result == GameResult.Win)
                        {
                            SGData.Put("CompleteMission", FightStatusDataMgr.MapPosId, SGData.DataScope.Game);
                        }
                        break;
                    case GameMode.ColSato:
                        gameOverPage = PageHepler.ShowGameOverPage("PopPage_GameOverColSato");
                        break;
                    case GameMode.LtGenVictor:
                        gameOverPage = PageHepler.ShowGameOverPage("PopPage_GameOverLtGenVictor");
                        break;
                    case GameMode.CLG_SC:
                    case GameMode.CLG_BB:
                    case GameMode.CLG_SDW:
                        gameOverPage = PageHepler.ShowGameOverPage("PopPage_GameOverLimitActivity");
                        break;
                    case GameMode.ChampionsLeague_CampFlag:
                    case GameMode.ChampionsLeague_SingleScuffle:
                    case GameMode.ChampionsLeague_FleetStrike:
                        gameOverPage = PageHepler.ShowGameOverPage("PopPage_GameOverChampionsLeague");
                        break;
                    case GameMode.TerritoryWar:
                        gameOverPage = PageHepler.ShowGameOverPage("PopPage_GameOverTerritory");
                        break;
                    default:
                        // An unlisted mode only logs an error. gameOverPage stays null, so the
                        // animation wait is skipped but the 0.5 second padding and the rest still
                        // run.
                        Debug.LogError(gameMode.ToString() + " 结束界面未制作.");
                        break;
                }
                float timeFlag = Time.realtimeSinceStartup;
                if (gameOverPage != null)
                {
                    while (!gameOverPage.IsAnimationFinished)
                    {
                        yield return null;
                    }
                }

                // Pads the page animation to at least 0.5 seconds: a 0.2 s animation adds 0.3 s,
                // while a 0.8 s animation gives a negative value and no extra wait.
                float timeOverflow = Time.realtimeSinceStartup - timeFlag;
                float supplementTime = 0.5f - timeOverflow;
                if (supplementTime > 0f)
                {
                    yield return Yielders.GetWaitForSecondsRealtime(supplementTime);
                }

                yield return StartCoroutine(CheckLevelUpPage());
            }
            else
            {
                // Without result data the player gets an error dialog whose button returns to the
                // level. The sequence does not wait for that dialog to close.
                DialogPage.Show("Error", "CalculateGameResultError", null, "Ok", () =>
                {
                    LevelManager.BackToLevel2();
                });
            }

            //不管界面如何表现，最后一定要将结果界面状态设置为 Ready，以便主循环逻辑继续处理.
            SetOverPageReady();
            // Online games request a profile update through GameWatchdog; offline games post the
            // result through BattleManager.
            if (BattleContext.IsOnlineGame())
            {
                GameWatchdog.SeekEvent_RequestUpdateUserProfile();
            }
            else
            {
                BattleManager.Inst.DoPostGameResult();
            }
            IsBlocked = false;
        }

        /// <summary>
        /// On a win, records victories against the named story opponents in SGData. For
        /// Mission_KillBoss with dialog lines, it also shows the boss dialog and waits until its
        /// finish callback clears isDialogActive. The final yield adds one more frame before the
        /// caller continues.
        /// </summary>
        private IEnumerator CheckStoryPage()
        {
            bool isDialogActive = false;
            var gameMode = FightStatusDataMgr.GameMode;
            if (FightStatusDataMgr.GameResult == GameResult.Win)
            {
                if (gameMode == GameMode.Mission_KillBoss)
                {
                    int missionIndex = FightStatusDataMgr.MissionID;
                    List<DialogText> tempList = CfgDataCollection.GetStoryDramaCfgData().GetKillBossDialogText(missionIndex);
                    if (tempList.Count > 0)
                    {
                        isDialogActive = true;
                        // One real second passes before the boss dialog appears.
                        yield return StartCoroutine(YieldTime(1));
                        var tmpPageParam = PageParam.Hash("dialogText", tempList,
                                                          "block", true,
                                                          "alpha", 0.8f);
                        tmpPageParam["leftFigure"] = FigureTextureEnum.EAC;
                        tmpPageParam["rightFigure"] = UIDataUtils.GetBossFigure(FightStatusDataMgr.MapPosId);
                        PageAdapter.ShowStoryDialog(tmpPageParam, () => { isDialogActive = false; });
                    }
                    // Recorded whether or not any dialog lines exist.
                    SGData.Put("DefeateBoss", FightStatusDataMgr.MapPosId, SGData.DataScope.Game);
                }
                else if (gameMode == GameMode.ColSato)
                {
                    SGData.Put("Mark_DefeateColSato", FightStatusDataMgr.MissionID, SGData.DataScope.Game);
                }
                else if (gameMode == GameMode.LtGenVictor)
                {
                    SGData.Put("Mark_DefeateLtGenVictor", FightStatusDataMgr.MissionID, SGData.DataScope.Game);
                }
            }
            while (isDialogActive)
            {
                yield return null;
            }
            yield return null;
        }

        /// <summary>
        /// Builds the banner from localized keys, checked in this order: infinite battle, PVP or
        /// CLG, TerritoryWar, Tutorial, then all other modes. A PVP win looks up "Result_Win", and
        /// a lost Tutorial shows "GAMEOVER" rather than "Result_MapFailed".
        /// </summary>
        private void ShowGameResultBanner()
        {
            string bannerText = "";
            var gameMode = FightStatusDataMgr.GameMode;
            var gameResult = FightStatusDataMgr.GameResult;
            if (GameModeHelper.IsInfiniteBattleMode(gameMode))
            {
                bannerText = LanguageManager.GetValue("GAMEOVER");
            }
            else if (BattleContext.IsPVPOrCLGMode)
            {
                bannerText = LanguageManager.GetValue("Result_" + gameResult.ToString());
            }
            else if (gameMode == GameMode.TerritoryWar)
            {
                bannerText = LocalizeUtils.GetTerritoryWarResult(gameResult, BattleContext.CurrentPlayerTerritoryRole);
            }
			else if (gameMode == GameMode.Tutorial)
			{
				bannerText = gameResult == GameResult.Win ? LanguageManager.GetValue ("Result_MapComplete") : LanguageManager.GetValue ("GAMEOVER");
			}
            else
            {
                bannerText = gameResult == GameResult.Win ? LanguageManager.GetValue("Result_MapComplete") : LanguageManager.GetValue("Result_MapFailed");
            }

            var msgParam = PageParam.Hash("text", bannerText,
                                            "color", Color.white);
            PageMgr.ShowPopPage("PopPage_GameOverMsgPage", msgParam);
        }

        /// <summary>
        /// Fires the upgrade event, then waits one frame so a level-up page can open. It then waits
        /// while an existing PopPage_LevelUpPage is shown, and returns at once if none exists.
        /// </summary>
        private IEnumerator CheckLevelUpPage()
        {
            GameWatchdog.SeekEvent_PlayerUpgrade();

            yield return null;

            AbstractPage page = PageMgr.GetExistedPage("PopPage_LevelUpPage");
            if (page != null)
            {
                while (page.Shown)
                {
                    yield return null;
                }
            }
        }

        private void SetOverPageReady()
        {
            BattleManager.Inst.OverPageReady = true;
        }

        /// <summary>
        /// Waits frame by frame until needTime real seconds have passed since the call, regardless
        /// of time scale.
        /// </summary>
        private IEnumerator YieldTime(float needTime)
        {
            float beginTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - beginTime < needTime )
            {
                yield return null;
            }
        }

        protected override void Construct()
        {
            // GetType().ToString() gives the full type name, including the VelviVo namespace.
            gameObject.name = GetType().ToString();

            IsBlocked = false;
        }

        protected override void Release()
        {
        }
    }
}
