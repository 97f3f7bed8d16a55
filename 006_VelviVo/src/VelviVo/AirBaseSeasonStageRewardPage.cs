/*
 * Shows a season ranking page. On bring-in it reads the current score and the score remembered
 * from the last visit, turns each into a stage, level and progress fraction through the stage
 * reward config, and fills the bound title, level and icon properties. RefreshList then fills the
 * reward list, setting a current-score bar and a best-score bar on each item, and scrolls to a
 * chosen item one frame later. The bars animate only when the remembered score sits in a different
 * stage and is lower than the current one. The current score is then saved as the remembered
 * score. A repeating TimeDown call, started in OnBringIn and cancelled in OnDismiss, keeps the
 * countdown text current.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class AirBaseSeasonStageRewardPage : AbstractPage
    {
        public UnityEngine.UI.ScrollRect scrollRect;
        public string Title
        {
            get
            {
                return _privateTitleProperty.GetValue();
            }
            set
            {
                _privateTitleProperty.SetValue(value);
            }
        }
        public string SeasonTitle
        {
            get
            {
                return _privateSeasonTitleProperty.GetValue();
            }
            set
            {
                _privateSeasonTitleProperty.SetValue(value);
            }
        }
        public string SeasonTime
        {
            get
            {
                return _privateSeasonTimeProperty.GetValue();
            }
            set
            {
                _privateSeasonTimeProperty.SetValue(value);
            }
        }
        public string CurLevel
        {
            get
            {
                return _privateCurLevelProperty.GetValue();
            }
            set
            {
                _privateCurLevelProperty.SetValue(value);
            }
        }
        public string CurLevelIcon
        {
            get
            {
                return _privateCurLevelIconProperty.GetValue();
            }
            set
            {
                _privateCurLevelIconProperty.SetValue(value);
            }
        }
        public string CurLevelProgress
        {
            get
            {
                return _privateCurLevelProgressProperty.GetValue();
            }
            set
            {
                _privateCurLevelProgressProperty.SetValue(value);
            }
        }
        public UIBinding.Collection<AirBaseSeasonStageRewardItem> RewardList
        {
            get
            {
                return _privateRewardList;
            }
        }
        public override void OnBringIn()
        {
            Title = Dravinix.LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("SeasonRanking"));
            // The theme text is filled with the season id and the localized season name for that
            // same id.
            SeasonTitle = LanguageManager.GetValue("BattlePassTheme", Dravinix.ProfileMgr.AirbaseSeasonProfile.ServerSeasonId, Dravinix.LocalizeUtils.GetAirBaseSeasonName(Dravinix.ProfileMgr.AirbaseSeasonProfile.ServerSeasonId));
            int curScore = Dravinix.ProfileMgr.AirbaseSeasonProfile.SeasonScore;
            CurLevelProgress = $"{curScore}";
            int curLevelId, curLevel;
            float curProgress;
            // GetProgress maps a score to a level id, a level and a fraction of progress inside
            // that level; here the level picks the title and the icon.
            Dravinix.CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().GetProgress(curScore, out curLevelId, out curLevel, out curProgress);
            CurLevel = Dravinix.LocalizeUtils.GetAirBaseLevelTitle(curLevel);
            CurLevelIcon = Dravinix.UIDataUtils.GetAirBaseSeasonLevelIcon(curLevel);
            // This is the score stored at the end of the previous bring-in, so the comparison
            // below asks whether the stage changed since then.
            int lastScore = Dravinix.ProfileMgr.LocalUserProfile.LastSeasonScore;
            int lastLevelId, lastLevel;
            float lastProgress;
            Dravinix.CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().GetProgress(lastScore, out lastLevelId, out lastLevel, out lastProgress);
            // A different stage passes the old score so RefreshList can animate up from it; the
            // same stage passes the current score twice, so needTween is false and the bars are
            // set at once.
            if (lastLevelId != curLevelId)
            {
                RefreshList(lastScore, curScore);
            }
            else
            {
                RefreshList(curScore, curScore);
            }
            // Saved only after the list is built, because RefreshList needs the old value first;
            // the next visit compares against this score.
            Dravinix.ProfileMgr.LocalUserProfile.LastSeasonScore = curScore;

            // TimeDown runs at once and then every second. Unity finds it by its string name, so
            // renaming the method stops the countdown without a compile error.
            InvokeRepeating("TimeDown", 0.0f, 1.0f);
        }

        public override void OnCreate()
        {
        }

        public override void OnDismiss(bool destroyed)
        {
            // Stops the repeating TimeDown started in OnBringIn, so SeasonTime stops updating once
            // the page is dismissed.
            CancelInvoke("TimeDown");
            base.OnDismiss(destroyed);
        }

        private void RefreshList(int lastScore, int curScore)
        {
            float lastProgress;
            // True only when OnBringIn passed a lower old score, which happens only in the
            // changed-stage case.
            bool needTween = lastScore < curScore;
            int lastLevelId, curLevelId, curProgressLevel;
            float curProgress;
            // curProgressLevel is overwritten by the next call; only the two level ids and the two
            // fractions are used.
            Dravinix.CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().GetProgress(lastScore, out lastLevelId, out curProgressLevel, out lastProgress);
            Dravinix.CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().GetProgress(curScore, out curLevelId, out curProgressLevel, out curProgress);
            // The animation starts from 0 when the stage went up, because the old fraction belongs
            // to an earlier stage. For example, 0.8 in stage 2 moving to 0.3 in stage 3 tweens
            // from 0 to 0.3. It also starts from 0 whenever the old fraction is larger than the
            // new one.
            if (lastLevelId < curLevelId)
            {
                lastProgress = 0;
            }
            else if (lastProgress > curProgress)
            {
                lastProgress = 0;
            }
            int maxLevelId, maxLevel;
            float maxProgress;
            // The same score-to-stage mapping, applied to the season's best score, drives the
            // second bar on each item.
            Dravinix.CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().GetProgress(Dravinix.ProfileMgr.AirbaseSeasonProfile.SeasonMaxScore, out maxLevelId, out maxLevel, out maxProgress);
            List<Dravinix.AirBaseSeasonRewardCfgItem> rewards = Dravinix.CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().GetAllSeasonRewardCfgItems();
            int i = 0;
            string prePointerPic = "";
            int midRedirectIndex = -1;
            int redirectIndex = -1;
            // Each reward falls into one of three cases. If it lies in a later stage than the
            // current one, its bar is 0. If its RequireScore is met, its bar is 1. Otherwise its
            // bar is the current stage fraction, which is tweened when needTween is true.
            foreach (Dravinix.AirBaseSeasonRewardCfgItem item in rewards)
            {
                AirBaseSeasonStageRewardItem uiItem = UIBinding.UIBindingHelper.GetItem(i, RewardList);
                if (item.SeasonLevelId > curLevelId)
                {
                    uiItem.Progress = 0;
                }
                else
                {
                    if (item.RequireScore <= curScore)
                    {
                        uiItem.Progress = 1;
                    }
                    else
                    {
                        if (needTween)
                        {
                            // A linear one-second tween from lastProgress to curProgress; each
                            // step writes into the uiItem captured for this loop pass.
                            DG.Tweening.DOTween.To(() => lastProgress, x => uiItem.Progress = x, curProgress, 1).SetEase(Ease.Linear).SetAutoKill(true);
                        }
                        else
                        {
                            uiItem.Progress = curProgress;
                        }
                    }
                }

                // The same three-way rule, measured against the best score and its stage instead
                // of the current ones.
                if (item.SeasonLevelId > maxLevelId)
                {
                    uiItem.MaxScoreProgress = 0;
                }
                else
                {
                    if (item.RequireScore <= Dravinix.ProfileMgr.AirbaseSeasonProfile.SeasonMaxScore)
                    {
                        uiItem.MaxScoreProgress = 1;
                    }
                    else
                    {
                        uiItem.MaxScoreProgress = maxProgress;
                    }
                }

                // SetUp receives the pointer picture worked out for the previous item; the first
                // item gets "".
                uiItem.SetUp(item, maxLevelId, prePointerPic);
                // The picture is _1 when the current bar is full, _2 when only the best bar is
                // full, and _3 otherwise. The next item reads it.
                prePointerPic = uiItem.Progress >= 1.0f ? "AirBase_ProgressPoint_1" : uiItem.MaxScoreProgress >= 1.0f ? "AirBase_ProgressPoint_2" : "AirBase_ProgressPoint_3";
                // Only the first item in list order with BoxState 1 is kept.
                if (uiItem.BoxState == 1)
                {
                    if (midRedirectIndex == -1)
                    {
                        midRedirectIndex = i;
                    }
                }
                // Ends as the last item, in list order, whose requirement the current score meets.
                if (curScore >= item.RequireScore)
                {
                    redirectIndex = i;
                }
                i++;
            }
            // Removes entries at index i and beyond, which a longer earlier fill may have left
            // behind.
            PageHepler.RemoveMoreoutItem(i, RewardList);
            // Falls back to index 0 when no reward is reached. A BoxState 1 item, if there is one,
            // overrides this target.
            int redirectIndex2 = Mathf.Max(0, redirectIndex);
            
            if (midRedirectIndex >= 0)
            {
                redirectIndex2 = midRedirectIndex;
            }
            // The scroll runs one frame later. It passes a spacing of 540 per item, a start offset
            // of 0, redirectOffsetX minus half the screen width, the content width and 0.5.
            Dravinix.MonoSingletonAC<Dravinix.Invoker>.Inst.InvokeNextFrames(() =>
            {
                float gap = 540;
                float startOffset = 0;
                scrollRect.MoveTargetToStartPosition(redirectIndex2, gap, startOffset, redirectOffsetX - MonoSingleton<ScreenHelper>.Inst.ScreenSize.x/2, scrollRect.content.Width(), 0.5f, null);
            },1);
           
        }
        /// <summary>
        /// A public horizontal offset, set outside this code, that is added to the scroll target
        /// above.
        /// </summary>
        public int redirectOffsetX;
        private void TimeDown()
        {
            // Time left is the season end minus the server time. It is clamped at 0, so an ended
            // season shows zero rather than a negative value.
            double time = Dravinix.ProfileMgr.AirbaseSeasonProfile.SeasonEndTime - MonoSingleton<Dravinix.TimeManager>.Inst.ServerTimestamp;
            if (time < 0)
            {
                time = 0;
            }
            // Once 60*60*24 or less remains, the break-phase label is appended in brackets after
            // the white time text.
            if (time <= 60 * 60 * 24)
            {
                SeasonTime = Dravinix.TimeFormatter.FormatTimeByColor(time, Dravinix.TimeFormatter.TimeUnitType.Auto, "#FFFFFF") + " 【" + LanguageManager.GetValue("SeasonBreakPhase") + "】";
            }
            else
            {
                SeasonTime = Dravinix.TimeFormatter.FormatTimeByColor(time, Dravinix.TimeFormatter.TimeUnitType.Auto, "#FFFFFF");
            }
        }
        public void OnTapCurLevelIcon()
        {
            string costTitle = Dravinix.LocalizeUtils.GetCostTypeName("AirbaseSeasonScore");
            // The bubble lists the current and the highest season score on two lines.
            string costDesc = $"{LanguageManager.GetAddColonValue("CurrentStarRank")}{Dravinix.ProfileMgr.AirbaseSeasonProfile.SeasonScore}\n{LanguageManager.GetAddColonValue("SeasonHighestStarRank")}{Dravinix.ProfileMgr.AirbaseSeasonProfile.SeasonMaxScore}";

            MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.RightEdge, PageParam.Hash("title", costTitle, "msg", costDesc));
        }

        public void OnTapHelp()
        {
            ShowHelpInfo();
        }

        public static void ShowHelpInfo()
        {
            // dataArr holds pairs of a key followed by its localized text, three pairs in all,
            // handed to the info popup.
            object[] dataArr = new object[]
            {
                "SeasonDuration",LanguageManager.GetValue("AirForceBaseBattlePassIntro"),
                "SeasonReward",LanguageManager.GetValue("AirForceBaseBattleRewardIntro"),
                "MedalResetTip",LanguageManager.GetValue("AirForceBaseBattleResetIntro"),
            };
            PageMgr.ShowPopPage("PopPage_Info", PageParam.Hash("dataArr", dataArr, "title", LanguageManager.GetValue("SeasonDescription")));
        }

        protected override void OnTapClose()
        {
            // Closing opens AirbasePage as the base page instead of returning to the previous
            // page.
            PageMgr.ShowBasePage<AirbasePage>();
        }

        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateSeasonTitleProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateSeasonTimeProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateCurLevelProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateCurLevelIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateCurLevelProgressProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Collection<AirBaseSeasonStageRewardItem> _privateRewardList = new UIBinding.Collection<AirBaseSeasonStageRewardItem>();
    }
}
