/*
 * Drives a season reward track page. On bring-in it reads the airbase season profile, turns the
 * highest season score into a current level, and rebuilds one reward entry per configured season
 * level. Each entry gets progress, icons and claim states for a free box and a ticket-gated rare
 * reward. RefreshRewards runs again on every profile update event while the page is shown, and a
 * looping scale tween then pulses each claimable part. Once the page has finished appearing, the
 * scroll view moves to the first claimable entry or, if none exists, centres on the current level.
 * A one-second repeating call updates the season countdown until dismissal.
 */
using DG.Tweening;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using UnityEngine.Serialization;

namespace VelviVo
{
    public class AirBaseStarManualPage : AbstractPage
    {
        /*===============================ReWardItem===========================*/
        
        public ScrollRect scroll;
        /// <summary>
        /// rewardItemSize.x is the width of one reward entry, paddingHorizontal.x the space before
        /// the first entry, and totalContentWidth the full content width. The scroll maths uses
        /// these numbers instead of measuring the layout, so they must stay in step with the
        /// prefab.
        /// </summary>
        [Header("便于计算，注意修正")]
        public Vector2 rewardItemSize = new Vector2(230, 0);
        public Vector2 paddingHorizontal = new Vector2(0, 158 + 414);
        public float totalContentWidth = 11677;
        [Header("奖励图片左侧相对item左侧的距离")]
        public float imageLeftPadding = 90;
        /// <summary>
        /// Pulse for claimable entries: the scale runs from startScale to endScale over receiveTime
        /// seconds along the ease curve, then back again, without end.
        /// </summary>
        [Header("可领取动画")]
        public float receiveTime = 0.5f;
        public float startScale = 0.8f;
        public float endScale = 1.2f;
        public AnimationCurve ease = AnimationCurve.Linear(0, 0, 1, 1);
        /// <summary>
        /// Created once, then restarted on later refreshes while anything is claimable.
        /// </summary>
        private Tweener waitReceiveTween;
        private bool rewardsInited;
        
        /*===============================ReWardItem===========================*/

        # region HeadInfo

        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }

        /// <summary>
        /// Each public property here only forwards to a UIBinding property object, so the page's
        /// displayed state lives in these objects rather than in plain fields.
        /// </summary>
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();

        public string SubTitle
        {
            get { return _privateSubTitleProperty.GetValue(); }
            set { _privateSubTitleProperty.SetValue(value); }
        }

        private readonly UIBinding.Property<string> _privateSubTitleProperty = new UIBinding.Property<string>();

        public bool ShowHelp
        {
            get { return _privateShowHelpProperty.GetValue(); }
            set { _privateShowHelpProperty.SetValue(value); }
        }

        private readonly UIBinding.BoolProperty _privateShowHelpProperty = new UIBinding.BoolProperty();

        public string SeasonTime
        {
            get { return _privateSeasonTimeProperty.GetValue(); }
            set { _privateSeasonTimeProperty.SetValue(value); }
        }

        private readonly UIBinding.Property<string> _privateSeasonTimeProperty = new UIBinding.Property<string>();

        public string LeftTime
        {
            get { return _privateLeftTimeProperty.GetValue(); }
            set { _privateLeftTimeProperty.SetValue(value); }
        }

        private readonly UIBinding.Property<string> _privateLeftTimeProperty = new UIBinding.Property<string>();

        public int SeasonId
        {
            get { return _privateSeasonIdProperty.GetValue(); }
            set { _privateSeasonIdProperty.SetValue(value); }
        }

        private readonly UIBinding.IntProperty _privateSeasonIdProperty = new UIBinding.IntProperty();
        
        public int CurLevel
        {
            get { return _privateCurLevelProperty.GetValue(); }
            set { _privateCurLevelProperty.SetValue(value); }
        }

        private readonly UIBinding.IntProperty _privateCurLevelProperty = new UIBinding.IntProperty();

        public int ScoreLevel
        {
            get { return _privateScoreLevelProperty.GetValue(); }
            set { _privateScoreLevelProperty.SetValue(value); }
        }

        private readonly UIBinding.IntProperty _privateScoreLevelProperty = new UIBinding.IntProperty();

        public int Score
        {
            get { return _privateScoreProperty.GetValue(); }
            set { _privateScoreProperty.SetValue(value); }
        }
        private readonly UIBinding.IntProperty _privateScoreProperty = new UIBinding.IntProperty();
        
        public string LevelText
        {
            get { return _privateLevelTextProperty.GetValue(); }
            set { _privateLevelTextProperty.SetValue(value); }
        }

        private readonly UIBinding.Property<string> _privateLevelTextProperty = new UIBinding.Property<string>();

        public string LevelIcon
        {
            get { return _privateLevelIconProperty.GetValue(); }
            set { _privateLevelIconProperty.SetValue(value); }
        }
        private readonly UIBinding.Property<string> _privateLevelIconProperty = new UIBinding.Property<string>();
        
        # endregion
        # region line1
        //--救援技能碎片
        public int SpecialAmt
        {
            get { return _privateSpecialAmtProperty.GetValue(); }
            set { _privateSpecialAmtProperty.SetValue(value); }
        }

        private readonly UIBinding.IntProperty _privateSpecialAmtProperty = new UIBinding.IntProperty();
        # endregion

        public bool HasTicket
        {
            get { return _privateHasTicketProperty.GetValue(); }
            set { _privateHasTicketProperty.SetValue(value); }
        }

        private readonly UIBinding.BoolProperty _privateHasTicketProperty = new UIBinding.BoolProperty();

        public string Stage
        {
            get { return _privateStageProperty.GetValue(); }
            set { _privateStageProperty.SetValue(value); }
        }

        private readonly UIBinding.Property<string> _privateStageProperty = new UIBinding.Property<string>();

        public Vector2 LockSize
        {
            get { return _privateLockSizeProperty.GetValue(); }
            set { _privateLockSizeProperty.SetValue(value); }
        }

        private readonly UIBinding.Vector2Property _privateLockSizeProperty = new UIBinding.Vector2Property();

        public bool IsMaxLevel
        {
            get { return _privateIsMaxLevelProperty.GetValue(); }
            set { _privateIsMaxLevelProperty.SetValue(value); }
        }

        private readonly UIBinding.BoolProperty _privateIsMaxLevelProperty = new UIBinding.BoolProperty();

        public Vector3 LockIconScale
        {
            get { return _privateLockIconScaleProperty.GetValue(); }
            set { _privateLockIconScaleProperty.SetValue(value); }
        }

        private readonly UIBinding.Vector3Property _privateLockIconScaleProperty = new UIBinding.Vector3Property();

        public float LockIconAlpha
        {
            get { return _privateLockIconAlphaProperty.GetValue(); }
            set { _privateLockIconAlphaProperty.SetValue(value); }
        }

        private readonly UIBinding.FloatProperty _privateLockIconAlphaProperty = new UIBinding.FloatProperty();
        
        public UIBinding.Collection<EconomyModel> EconomyList
        {
            get { return _privateEconomyList; }
        }

        private readonly UIBinding.Collection<EconomyModel> _privateEconomyList =
            new UIBinding.Collection<EconomyModel>();

        public UIBinding.Collection<AirBaseStarManualReward> RewardList
        {
            get { return _privateRewardList; }
        }

        private readonly UIBinding.Collection<AirBaseStarManualReward> _privateRewardList =
            new UIBinding.Collection<AirBaseStarManualReward>();

        private int maxLevel;
        private int unlockMaxLevel;

        /// <summary>
        /// Header texts are set once per page. The subtitle joins the season-number text with the
        /// season's own name, which is looked up by a key built from the server season id.
        /// </summary>
        public override void OnCreate()
        {
            Title = LanguageManager.GetValue("SeasonRanking").ToTitleUpper();
            SubTitle = LanguageManager.GetValue("WorldWarSeasonNumber", ProfileMgr.AirbaseSeasonProfile.ServerSeasonId);

            SubTitle = string.Concat(SubTitle, ":",
                LanguageManager.GetValue($"AirBaseSeasonName{ProfileMgr.AirbaseSeasonProfile.ServerSeasonId}"));
            
            ShowHelp = true;
        }

        /// <summary>
        /// Fills all data first so the reward list and header are ready. It then starts the
        /// countdown at once and every second after, and listens for profile updates so claims and
        /// score changes redraw the page.
        /// </summary>
        public override void OnBringIn()
        {
            OnUserProfileUpdate();
            InvokeRepeating("TimeDown", 0f, 1f);
            Messenger.AddListener(Messenger.UserProfileUpdate, OnUserProfileUpdate);
        }

        /// <summary>
        /// Focusing waits until bring-in has finished, by which time OnBringIn has filled
        /// RewardList with the claim states that GetFirstCanReceiveItemIndex reads.
        /// </summary>
        public override void OnFinishBringIn()
        {
            CheckLevelChangeAndFocus();
            base.OnFinishBringIn();
        }

        private float lastSpecialRefreshTime;

        void Update()
        {
            if (lastSpecialRefreshTime < Time.realtimeSinceStartup + 0.1f)
            {
                lastSpecialRefreshTime = Time.realtimeSinceStartup;
            }
        }

        /// <summary>
        /// Undoes both registrations made in OnBringIn, so no profile event or countdown call
        /// reaches a dismissed page.
        /// </summary>
        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener(Messenger.UserProfileUpdate, OnUserProfileUpdate);
            CancelInvoke("TimeDown");
            base.OnDismiss(destroyed);
        }

        /// <summary>
        /// Prefers the first claimable entry. When there is none, CurLevel is turned into a
        /// zero-based index, so level 5 centres entry 4.
        /// </summary>
        private void CheckLevelChangeAndFocus()
        {
            int checkIndex = GetFirstCanReceiveItemIndex();
            if (checkIndex >= 0)
            {
                AutoFocus(checkIndex);
            }
            else
            {
                int index = CurLevel - 1;
                MoveCurLevel2Center(index);
            }
        }

        /// <summary>
        /// Static, so the help popup can be opened without a page instance. The array alternates a
        /// heading key with its localized body text.
        /// </summary>
        public static void ShowHelpInfo()
        {
            var strs = new object[]
            {
                "SeasonDuration", LanguageManager.GetValue("AirForceBaseBattlePassIntro"),
                "SeasonReward", LanguageManager.GetValue("AirForceBaseBattleRewardIntro"),
                "MedalResetTip", LanguageManager.GetValue("AirForceBaseBattleResetIntro"),
            };
            PageMgr.ShowPopPage("PopPage_AirbaseSeasonInfo", PageParam.Hash("dataArr", strs, "title", LanguageManager.GetValue("SeasonDescription")));
        }

        /// <summary>
        /// Example with zero left padding, 230-wide items and a 1000-wide viewport: index 4 gives 0
        /// + 5 * 230 - 500 = 650, which lies inside 0..10677, so content moves to x = -650. Index
        /// -1 gives -500 and is clamped to 0.
        /// </summary>
        private void MoveCurLevel2Center(int index)
        {
            float viewWidth = scroll.viewport.rect.size.x;
            float toX = paddingHorizontal.x +
                        (index + 1) * rewardItemSize.x - viewWidth * 0.5f;
            toX = Mathf.Clamp(toX, 0, totalContentWidth - viewWidth);
            scroll.content.DOAnchorPosX(-toX, 0.5f);
        }

        /// <summary>
        /// Difference between the season end and the server timestamp, floored at zero so the
        /// countdown rests at zero once the season end has passed.
        /// </summary>
        private void TimeDown()
        {
            double leftTime = ProfileMgr.AirbaseSeasonProfile.SeasonEndTime - TimeManager.Inst.ServerTimestamp;

            if (leftTime < 0)
            {
                leftTime = 0;
            }

            SeasonTime = LanguageManager.GetValue("SeasonEndsAfter") + "：" +
                         TimeFormatter.FormatTimeByColor(leftTime, TimeFormatter.TimeUnitType.CodedByDayColon,"#FFFFFF");
        }

        /// <summary>
        /// The level comes from the highest score reached this season, not from the current score
        /// shown in Score. GetProgress reports currCnt for that max score, and it is used directly
        /// as CurLevel.
        /// </summary>
        private void OnUserProfileUpdate()
        {
            int totalCnt, currCnt;
            float progress;

            CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().GetProgress(
                ProfileMgr.AirbaseSeasonProfile.SeasonMaxScore, out totalCnt, out currCnt, out progress);
            CurLevel = currCnt ;
            
            Score = ProfileMgr.AirbaseSeasonProfile.SeasonScore;
            HasTicket = ProfileMgr.AirbaseProfile.StarTicket > 0 ;
            SeasonId = ProfileMgr.AirbaseSeasonProfile.ServerSeasonId;
            maxLevel = CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().MaxLevelId;
            LevelIcon = UIDataUtils.GetAirBaseSeasonLevelIcon(CurLevel);
            LevelText = LocalizeUtils.GetAirBaseLevelTitle(CurLevel);
            // Runs last because it reads HasTicket, which is set above.
            RefreshRewards();
        }


        /// <summary>
        /// Asks each economy entry to re-read its value.
        /// </summary>
        private void RefreshEconomy()
        {
            for (int i = 0; i < EconomyList.Count; i++)
            {
                EconomyList.GetItem(i).RefreshVal();
            }
        }

       

        /// <summary>
        /// Entry i is filled from configuration row i. Each entry's progress bar spans from its own
        /// RequireScore to the next row's, and its claim states are rebuilt from the profile on
        /// every call.
        /// </summary>
        public void RefreshRewards()
        {
            // Glow effect used only for every tenth level; see RareEffect below.
            string largeEffect = "UIEfx_10XrewardLightRotate";
            var rewardCfgItems =
                CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().GetAllSeasonRewardCfgItems();
            bool hasReceivedAnyReward = false;
            for (int i = 0; i < rewardCfgItems.Count; i++)
            {
                var cfgItem = rewardCfgItems[i];
                var awardItem = RewardList.GetItem<AirBaseStarManualReward>(i);
                awardItem.CfgItem = cfgItem;
                awardItem.Level = cfgItem.SeasonLevelId;
                awardItem.LevelIcon = UIDataUtils.GetAirBaseSeasonLevelIcon(cfgItem.SeasonLevelId);
                awardItem.LevelName = LocalizeUtils.GetAirBaseLevelTitle(cfgItem.SeasonLevelId);

                awardItem.CommonIcon = UIDataUtils.GetAirBaseSeasonLevelRewardBox(cfgItem.SeasonLevelId, cfgItem.SeasonBigLevel);
                
                awardItem.RequireScore = cfgItem.RequireScore;
                awardItem.CommonAmt = 1;
                //common是至尊盒子，不需要道具数量
                //StarProgress 当前奖励条进度
                var nextScore = i < rewardCfgItems.Count - 1 ? rewardCfgItems[i + 1].RequireScore : 0;
                // For the last row nextScore is 0, so any score of zero or more fills its bar, and
                // ProgressActive hides it. Example: rows needing 100 and 200 with a max score of
                // 150 give (150 - 100) / (200 - 100) = 0.5. At 200 or above the bar is full; at
                // 100 or below it is empty.
                if (ProfileMgr.AirbaseSeasonProfile.SeasonMaxScore >= nextScore)
                {
                    awardItem.StarProgress = 1;
                }
                else if (ProfileMgr.AirbaseSeasonProfile.SeasonMaxScore > cfgItem.RequireScore)
                {
                    awardItem.StarProgress = (ProfileMgr.AirbaseSeasonProfile.SeasonMaxScore - cfgItem.RequireScore) *
                                             1f /
                                             (nextScore - cfgItem.RequireScore);
                }
                else
                {
                    awardItem.StarProgress = 0;
                }

                awardItem.ProgressActive = nextScore > 0;

                // The rare reward is parsed from the row's StageReward2 data, and its icon and
                // amount are read from the parsed item.
                awardItem.rareRes = new RewardContentItem(cfgItem.StageReward2);
                
                awardItem.RareIcon = UIDataUtils.GetRewardIcon(awardItem.rareRes);
                awardItem.RareAmt = awardItem.rareRes.amount;
                // Levels 10, 20, 30 and so on get the large glow; all other levels get no effect.
                awardItem.RareEffect = awardItem.Level % 10 == 0 ? largeEffect : string.Empty;

                // Openness uses the highest season score, the same value CurLevel is derived from.
                awardItem.IsOpen =
                    ProfileMgr.AirbaseSeasonProfile.SeasonMaxScore >=
                    cfgItem.RequireScore;
                awardItem.HasTicket = HasTicket;
                // Without a ticket, the lock icon is drawn fully opaque at 0.7 scale. With a
                // ticket, these two values are left as they were.
                if (!HasTicket)
                {
                    awardItem.LockIconAlpha = 1;
                    awardItem.LockIconScale = Vector3.one * 0.7f;
                }

                //普通奖励
                if (!awardItem.IsOpen)
                {
                    // Common reward: not reached while the entry is closed. Otherwise it is
                    // received, or UN_FINISH, which this page treats as ready to claim.
                    awardItem.CommonState = (int)ActivityRewardState.UN_ARRIVED;
                }
                else
                {
                    awardItem.CommonState = ProfileMgr.AirbaseSeasonProfile.IsStageRewardBeReceived(awardItem.Level, StageRewardRareType.common) 
                        ? (int)ActivityRewardState.RECIEVED : (int)ActivityRewardState.UN_FINISH;
                }

                // The rare reward also stays not reached without a ticket, even on open levels.
                if (!HasTicket || !awardItem.IsOpen)
                {
                    awardItem.RareState = (int)ActivityRewardState.UN_ARRIVED;
                }
                else
                {
                    awardItem.RareState = ProfileMgr.AirbaseSeasonProfile.IsStageRewardBeReceived(awardItem.Level, StageRewardRareType.rare)
                            ? (int)ActivityRewardState.RECIEVED : (int)ActivityRewardState.UN_FINISH;
                }
                
                // hasReceivedAnyReward becomes true as soon as any entry has a part in the
                // UN_FINISH state, and it decides whether the pulse runs.
                if (!hasReceivedAnyReward)
                {
                    if (awardItem.CommonState == (int)ActivityRewardState.UN_FINISH
                        || awardItem.RareState == (int)ActivityRewardState.UN_FINISH)
                    {
                        hasReceivedAnyReward = true;
                    }
                }
            }

            // While anything is claimable, the tween feeds a scale between startScale and endScale
            // to PlayWaitReceiveTween on each update. Otherwise the tween is killed and every
            // entry is reset to scale 1.
            if (hasReceivedAnyReward)
            {
                if (waitReceiveTween != null)
                {
                    waitReceiveTween.Restart();
                }
                else
                {
                    // The getter returns startScale, so the tween interpolates from startScale to
                    // endScale, and yoyo looping with -1 brings it back forever.
                    waitReceiveTween = DOTween.To(() => startScale, x =>
                        {
                            PlayWaitReceiveTween(x);
                        }, endScale, receiveTime)
                        .SetEase(ease)
                        .SetLoops(-1, LoopType.Yoyo);
                }
            }
            else
            {
                DOTween.Kill(waitReceiveTween);
                PlayWaitReceiveTween(1);
            }
            
        }
        /// <summary>
        /// Scales only the parts whose state is UN_FINISH by factor. Every other part gets unit
        /// scale, so parts claimed since the last refresh stop pulsing.
        /// </summary>
        private void PlayWaitReceiveTween(float factor)
        {
            for (int i = 0; i < RewardList.Count; i++)
            {
                var allSeasonRewardItem = RewardList.GetItem<AirBaseStarManualReward>(i);
                allSeasonRewardItem.CommonScale =
                    allSeasonRewardItem.CommonState == (int)ActivityRewardState.UN_FINISH ? Vector3.one * factor : Vector3.one;
                allSeasonRewardItem.RareScale = allSeasonRewardItem.RareState == (int)ActivityRewardState.UN_FINISH ? Vector3.one * factor :  Vector3.one;
            }
        }

        /// <summary>
        /// Returns -1 when no entry has a claimable part, which CheckLevelChangeAndFocus treats as
        /// having no target.
        /// </summary>
        private int GetFirstCanReceiveItemIndex()
        {
            for (int i = 0; i < RewardList.Count; i++)
            {
                var awardItem = RewardList.GetItem<AirBaseStarManualReward>(i);
                if (awardItem.CommonState == (int)ActivityRewardState.UN_FINISH
                    || awardItem.RareState == (int)ActivityRewardState.UN_FINISH)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Scrolls over 0.5 seconds so the target entry lands at the start position, using the same
        /// item width, left padding and content width as MoveCurLevel2Center.
        /// </summary>
        private void AutoFocus(int targetIndex)
        {
            if (targetIndex >= 0)
            {
                scroll.MoveTargetToStartPosition(targetIndex, rewardItemSize.x, 0,
                    paddingHorizontal.x, totalContentWidth, 0.5f);
            }
        }

        /// <summary>
        /// Closing returns to the airbase base page.
        /// </summary>
        protected override void OnTapClose()
        {
            PageMgr.ShowBasePage<AirbasePage>();
        }

        /// <summary>
        /// Asks the profile first, and shows a tip instead of sending the claim-all request when
        /// there is nothing to collect.
        /// </summary>
        public void OnTapCollectAll()
        {
            if (!ProfileMgr.AirbaseSeasonProfile.HasStageRewardToReceive(CurLevel))
            {
                TipsMgr.Inst.Create("NoRewardsAvailable");
                return;
            }
            
            ProfileMgr.AirbaseSeasonProfile.ReceiveAllStageReward();
        }

        private void OnTapHelp()
        {
            ShowHelpInfo();
        }

        /// <summary>
        /// The bubble title is the score currency's name, and the message shows the current score
        /// and the season's highest score on two lines.
        /// </summary>
        public void OnTapCurLevelIcon()
        {
            string chip = LocalizeUtils.GetCostTypeName("AirbaseSeasonScore");
            var score = LanguageManager.GetAddColonValue("CurrentStarRank") +
                        ProfileMgr.AirbaseSeasonProfile.SeasonScore + "\n" + LanguageManager.GetAddColonValue("SeasonHighestStarRank") +
                        ProfileMgr.AirbaseSeasonProfile.SeasonMaxScore;
            BubbleManager.Inst.Show("GeneralBubble", BubbleDirection.Up, PageParam.Hash("title", chip, "msg", score));
        }

        /// <summary>
        /// Buys the product that the product-id table maps to the key "813".
        /// </summary>
        public void OnTapBuyTicket()
        {
            IAPManager.PurchaseProduct(CfgDataCollection.GetProductIdCfgData().FindProductID("813"));
        }
    }
}
