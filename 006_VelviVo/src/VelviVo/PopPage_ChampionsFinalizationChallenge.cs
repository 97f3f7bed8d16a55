/*
 * Drives a pop-up page for the Champions League finalization stage. OnBringIn reads the config
 * item, game mode and title from the page parameters and fills the UI-bound properties. It then
 * starts a once-per-second check of the remaining battle time and subscribes to
 * "ConfirmChoosePlane"; OnDismiss must undo both. Refresh resolves the plane saved for the current
 * mode and opens the chooser when none fits. OnTapFight runs a series of checks, then either
 * starts a group auto-match or hands the plane to CLGroupMgr, depending on the mode.
 */
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using Dravinix.Base.EF5;
using Dravinix.Realtime;

namespace VelviVo
{
    public class PopPage_ChampionsFinalizationChallenge : AbstractPage
    {
        /// <summary>
        /// Comes from the page parameters. If it is still null, RefershPerSecond falls back to the
        /// active season and closes the page when there is none.
        /// </summary>
        ChampionsLeagueCfgItem cfgItem = null;
        /// <summary>
        /// Picks the branch OnTapFight takes and is the key under which the plane choice is saved
        /// and read.
        /// </summary>
        GameMode curGameMode;
        /// <summary>
        /// Each public property forwards to a UIBinding.Property backing field declared at the end
        /// of the class.
        /// </summary>
        public string TopIcon { get => _privateTopIconProperty.GetValue(); set => _privateTopIconProperty.SetValue(value, false); }
        public string Title { get => _privateTitleProperty.GetValue(); set => _privateTitleProperty.SetValue(value, false); }
        public string LeftTime { get => _privateLeftTimeProperty.GetValue(); set => _privateLeftTimeProperty.SetValue(value, false); }
        public bool IsEnd { get => _privateIsEndProperty.GetValue(); set => _privateIsEndProperty.SetValue(value, false); }
        public string Des { get => _privateDesProperty.GetValue(); set => _privateDesProperty.SetValue(value, false); }
        public string PlaneRequireTip { get => _privatePlaneRequireTipProperty.GetValue(); set => _privatePlaneRequireTipProperty.SetValue(value, false); }

        public int CurWin { get => _privateCurWinProperty.GetValue(); set => _privateCurWinProperty.SetValue(value, false); }
        public int MaxFai { get => _privateMaxFaiProperty.GetValue(); set => _privateMaxFaiProperty.SetValue(value, false); }
        public int CurFai { get => _privateCurFaiProperty.GetValue(); set => _privateCurFaiProperty.SetValue(value, false); }

        public string PlaneName { get => _privatePlaneNameProperty.GetValue(); set => _privatePlaneNameProperty.SetValue(value, false); }

        public override void OnCreate()
        {

        }
        public override void OnRefresh()
        {
            Refresh();
        }

        public void Refresh()
        {
            // Reads the plane saved for this game mode, which may be an egg code as stored by the
            // chooser callback.
            var planeCode = ProfileMgr.LocalUserProfile.GetChoosePlane_ChampionsLeague(curGameMode, true);
            var category = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(planeCode);
            // A saved plane ranked above the season limit is dropped. For example, with a limit of
            // 3 and a saved plane of category 4, planeCode becomes empty and the chooser opens.
            if (category > cfgItem.MaxUsePlaneCategory)//机型不可以选择
            {
                planeCode = "";
            }
            // This assignment goes through the property setter, which also derives the real and
            // egg codes.
            curChoosedPlane = planeCode;
            if (string.IsNullOrEmpty(planeCode))//未选择机型，则跳出选机型
            {
                // The chooser is scheduled through the Invoker with a 0.5 second delay rather than
                // called directly.
                MonoSingletonAC<Invoker>.Inst.InvokeDelay(OnTapChoosePlane, 0.5f, 0);
            }
            // Runs even when no plane is chosen, so the displayed name is rebuilt from an empty
            // code.
            PlaneName = LocalizeUtils.GetPlaneName(curChoosedPlane, "");
        }
        string _curChosedPlane;
        /// <summary>
        /// The setter keeps curChoosedRealPlaneCode and curChosedEggPlaneCode in step with the raw
        /// choice. OnTapFight matches and checks with the derived real code.
        /// </summary>
        string curChoosedPlane
        {
            get { return _curChosedPlane; }
            set
            {
                _curChosedPlane = value;
                curChoosedRealPlaneCode = PlaneCodeMgr.GetRealPlaneCode(_curChosedPlane, out curChosedEggPlaneCode);
            }

        }



        public override void OnBringIn()
        {
            TopIcon = "Play-inRround_TopBg";
            // cfgItem must be set before the Des and PlaneRequireTip lines and before Refresh,
            // because each of them reads MaxUsePlaneCategory.
            cfgItem = Param.Get<ChampionsLeagueCfgItem>("cfgItem");
            Title = LocalizeUtils.ToTitleUpper(Param.Get<string>("title"));
            curGameMode = Param.Get<GameMode>("gameMode");

            Des = LanguageManager.GetValue("ChallengeRuleTip", cfgItem.MaxUsePlaneCategory);
            PlaneRequireTip = LanguageManager.GetValue("PlaneAvailable", cfgItem.MaxUsePlaneCategory);

            CurWin = ProfileMgr.ChampionsLeagueProfile.TodayWinCnt;
            // The loss limit is a constant 5 here, not a config value. It is shown next to today's
            // loss count.
            MaxFai = 5;
            CurFai = ProfileMgr.ChampionsLeagueProfile.TodayLoseCnt;


            // Starts the timer by method name. The same string must reach CancelInvoke in
            // OnDismiss, or the timer keeps running after the page is dismissed.
            InvokeRepeating("RefershPerSecond", 0, 1);
            Refresh();
            // Refresh re-runs when "ConfirmChoosePlane" is broadcast. OnDismiss removes this
            // listener so repeated bring-ins do not stack handlers.
            Messenger.AddListener("ConfirmChoosePlane", OnConfirmChoosePlane);
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            CancelInvoke("RefershPerSecond");
            Messenger.RemoveListener("ConfirmChoosePlane", OnConfirmChoosePlane);
        }
        void OnConfirmChoosePlane()
        {
            Refresh();
        }
        private void RefershPerSecond()
        {
            if (cfgItem == null)
            {
                cfgItem = CfgDataCollection.GetChampionsLeagueCfgData().CheckActiveSeason();
            }
            // For this reference type, default means null, so this catches a config that is still
            // missing after the season lookup.
            if (cfgItem == default)
            {
                OnTapClose();
                return;
            }
            // Outside the finalization stage the page only flags the end and leaves LeftTime at
            // its last value.
            if (!cfgItem.IsInFinalization())
            {
                IsEnd = true;
                return;
            }
            var min = 0;
            // The window check uses today's joined battle index. When it passes, min holds the
            // remaining time, which is formatted as long units and highlighted in white.
            if (!cfgItem.IsInFinalizationBattleTime(out min, ProfileMgr.ChampionsLeagueProfile.TodayJoinedBattleIndex, false))
            {
                IsEnd = true;
            }
            else
            {
                IsEnd = false;
                LeftTime = LocalizeUtils.FormatStringHighlight(TimeFormatter.FormatTime(min, TimeFormatter.TimeUnitType.Long), "#ffffff");
            }
        }
        public void OnTapChoosePlane()
        {
            // The chooser gets the season's category limit and the current choice. Its callback
            // saves the egg code in preference to the plane code, and an empty plane code saves
            // nothing.
            PageHepler.ChoosePlane(curGameMode, ActMode.Regular, this.cfgItem.MaxUsePlaneCategory, curChoosedPlane, (planeCode, eggPlaneCode) =>
            {
                if (!string.IsNullOrEmpty(planeCode))
                {
                    ProfileMgr.LocalUserProfile.SetChoosePlane_ChampionsLeague(curGameMode, string.IsNullOrEmpty(eggPlaneCode) ? planeCode : eggPlaneCode);
                }
            });
        }

        string curChoosedRealPlaneCode;
        string curChosedEggPlaneCode;
        /// <summary>
        /// Checks run in a fixed order: versus page already open, reputation, a plane chosen, plane
        /// usable, then the mode-specific rules.
        /// </summary>
        public void OnTapFight()
        {
            if (PageMgr.IsPageActive(global::VelviVo.PageName.PopPage_Versus))
            {
                return;
            }
            if (!PageHepler.CheckReputation())
            {
                return;
            }
            if (string.IsNullOrEmpty(curChoosedPlane))
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("ChoosePlaneFirst"), Color.white);
                return;
            }
            // An unusable plane always reopens the chooser. The "test plane ended" tip is shown
            // only when the plane is an experience plane.
            if (!ProfileMgr.PlaneProfile.IsPlaneUsable(curChoosedRealPlaneCode, true))
            {
                if (ProfileMgr.SeasonManualProfile.IsExperiencePlane(curChoosedRealPlaneCode))
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("TestFeaturedPlaneEndedMsg", LocalizeUtils.GetPlaneName(curChoosedRealPlaneCode, "")));
                }
                OnTapChoosePlane();
                return;
            }

            if (curGameMode == GameMode.ChampionsLeague)
            {
                if (cfgItem == default)
                {
                    OnTapClose();
                    return;
                }
                if (IsEnd)
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("TodayChallengeEnded"));
                    return;
                }
                if (ProfileMgr.ChampionsLeagueProfile.CanChampionsLeagueMatch())
                {
                    MonoSingletonAC<TutorialMgr>.Inst.StopWork(true);
                    // The category is checked again at fight time on the real code, after the
                    // daily match allowance.
                    if (CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(curChoosedRealPlaneCode) > cfgItem.MaxUsePlaneCategory)
                    {
                        MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("PlaneAvailable", cfgItem.MaxUsePlaneCategory));
                        return;
                    }
                    // Matching completes asynchronously. A failure shows a connection dialog.
                    // Success opens the versus page with AutoStart and the group type CLGroupMgr
                    // reports.
                    CLGroupMgr.GroupAutoMatch(curGameMode, curChoosedRealPlaneCode, curChosedEggPlaneCode)
                        .OnCommandComplete((t) =>
                        {
                            if (!t.Success)
                            {
                                DialogPage.Show(
                                    LanguageManager.GetValue("ConnectFailed"),
                                    LanguageManager.GetValue("ConnectFailedMsg"),
                                    string.Empty,
                                    LanguageManager.GetValue("Ok"));
                                return;
                            }
                            PageMgr.ShowBasePage(global::VelviVo.PageName.PopPage_Versus, PageParam.Hash("AutoStart", true, "ChampionsLeagueGroupType", CLGroupMgr.MatchGroupType));
                        });

                }
                else
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("TodayChallengeEnded"));
                }
            }
            else if (curGameMode == GameMode.TheEliteKnockout || curGameMode == GameMode.EpicsKnockout)
            {
                // Knockout modes do not match here. The page closes and only the plane is handed
                // to CLGroupMgr.
                if (cfgItem == default)
                {
                    OnTapClose();
                    return;
                }
                OnTapClose();
                MonoSingleton<CLGroupMgr>.Inst.ChangePlane(curChoosedRealPlaneCode, curChosedEggPlaneCode);
            }
        }

        public void OnTapInfo()
        {
            // Entries alternate as title key then body. The first body is already localized with
            // the season id and category limits, and the second is passed as a key.
            string[] dataArr = {
            "KnockOutMatchRule",LanguageManager.GetValue("KnockOutMatchRuleIntro",cfgItem.SeasonId,cfgItem.MaxUsePlaneCategory, PlaneCategory._500,cfgItem.MaxUsePlaneCategory),
            "KnockOutScoreRule","KnockOutScoreRuleMsg"
            };
            PageMgr.ShowPopPage(global::VelviVo.PageName.PopPage_Info, PageParam.Hash(
                "dataArr", dataArr, "title", LanguageManager.GetValue("KnockOutRulesTitle")
                ));
        }

        /// <summary>
        /// Backing stores for the bound properties above. Each is created once per page instance
        /// and never replaced.
        /// </summary>
        private readonly UIBinding.Property<string> _privateTopIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateLeftTimeProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<bool> _privateIsEndProperty = new UIBinding.Property<bool>();
        private readonly UIBinding.Property<string> _privateDesProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privatePlaneRequireTipProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<int> _privateCurWinProperty = new UIBinding.Property<int>();
        private readonly UIBinding.Property<int> _privateMaxFaiProperty = new UIBinding.Property<int>();
        private readonly UIBinding.Property<int> _privateCurFaiProperty = new UIBinding.Property<int>();
        private readonly UIBinding.Property<string> _privatePlaneNameProperty = new UIBinding.Property<string>();
    }
}
