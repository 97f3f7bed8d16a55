/*
 * Shows a season reward track: it reads season and reward config plus the player's season profile,
 * works out the current level, score progress and unlock cap, and writes the results into UI-bound
 * properties and collections. OnUserProfileUpdate is the central refresh and runs economy, basic
 * info, rewards, level nodes and lock board in that order, because RefreshBasicInfo sets the
 * season, SeasonId, maxLevel, CurLevel and HasPrivilege that the later steps read. On bring-in the
 * page may first ask the server to refresh the season. Once bring-in finishes, it either animates
 * from the locally recorded level to the current one or scrolls to the first receivable reward.
 * Update keeps the countdown text and the highlighted special reward in step with time and scroll
 * position, and DOTween drives every scroll, level, pulse and unlock animation.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo

{
    /// <summary>
    /// Each public property below forwards to one private UIBinding property or collection, so the
    /// view binds to these values. The methods only compute values and assign them here, and
    /// setters always pass false as the second argument.
    /// </summary>
    public class SeasonManualPage : AbstractPage
    {
        /// <summary>
        /// Horizontal reward track. MoveCurLevel2Center and AutoFocus move its content, and
        /// GetDisplaySpecialItemIndex reads its viewport corners.
        /// </summary>
        public ScrollRect scroll;
        /// <summary>
        /// Endless yoyo pulse on receivable slots. It is created on the first refresh that finds
        /// something to receive, restarted on later ones, and killed when nothing is receivable.
        /// </summary>
        private Tweener waitReceiveTween;

        //等级升级动画参数
        [Header("等级变化动画")]
        public RectTransform upRect;
        /// <summary>
        /// Used in place of upRect, and downRect_S5 in place of downRect, when SeasonId is 5.
        /// </summary>
        public RectTransform upRect_S5;
        public RectTransform downRect;
        public RectTransform downRect_S5;
        /// <summary>
        /// Faded and scaled to zero and then back to one during PlayLevelChangeTween.
        /// </summary>
        public CanvasGroup levelFlow;
        /// <summary>
        /// Refreshed with the next level only while the unlock bubble shows; Unity's object
        /// truthiness check skips it when unassigned.
        /// </summary>
        public SeasonManualLevelLockContext LevelLockContext;

        /// <summary>
        /// Both config objects are cached in OnCreate and must be set before any refresh runs.
        /// </summary>
        SeasonManualCfgData sznManCfg;
        SeasonManualRewardCfgData rwdCfg;
        /// <summary>
        /// Set in RefreshBasicInfo to the season active at server time, or else to the profile's
        /// season; the time-ended checks in Update and the tap handlers read its closeTimestamp.
        /// </summary>
        SeasonManualCfgSeason season;

        /// <summary>
        /// Reward context whose rare reward is shown as the special reward; OnTapSpecialReward uses
        /// it, and it stays null until a non-treasure index has been displayed.
        /// </summary>
        SeasonManualRewardContext curRewardItem;
        /// <summary>
        /// Static reward data (icons, amounts, levels) is filled once per season; RefreshBasicInfo
        /// clears this flag when the season id changes, so the list is rebuilt.
        /// </summary>
        bool rewardsInited;
        /// <summary>
        /// Highest level in the reward config for the current season.
        /// </summary>
        int maxLevel;
        /// <summary>
        /// Highest level whose rewards can currently be claimed; GetUnlockMaxLev keeps it at or
        /// below maxLevel.
        /// </summary>
        int unlockMaxLevel;
        /// <summary>
        /// Index last shown as the special reward. It starts at 0 and the displayed index is never
        /// below 9, so the first check always updates the display.
        /// </summary>
        int displaySpecialItemIndex;
        /// <summary>
        /// Realtime stamps of the last countdown refresh and the last special-reward refresh in
        /// Update.
        /// </summary>
        float lastRefreshTime;
        float lastSpecialRefreshTime;
        //便于计算，注意修正
        [Header("便于计算，注意修正")]
        public Vector2 rewardItemSize = new Vector2(230f, 0);
        /// <summary>
        /// x is the padding before the first item in scroll math; y is extra width added to the
        /// lock board. For example, maxLevel 50 and level 20 give (50 - 20) * 230 + 572 = 7472.
        /// </summary>
        public Vector2 paddingHorizontal = new Vector2(0, 572f);
        /// <summary>
        /// Upper bound for scrolling: MoveCurLevel2Center clamps the offset to totalContentWidth
        /// minus the viewport width.
        /// </summary>
        public float totalContentWidth = 11677f;
        //奖励图片左侧相对item左侧的距离
        [Header("奖励图片左侧相对item左侧的距离")]
        public float imageLeftPadding = 90f;
        /// <summary>
        /// Size of each progress-bar divider and the bar width that RefreshLines divides by the
        /// points needed for the level.
        /// </summary>
        public Vector2 progressLineSize = new Vector2(10, 35);
        public float progressTotalWidth = 611f;
        //可领取动画
        [Header("可领取动画")]
        public float receiveTime = 0.5f;
        public float startScale = 0.8f;
        public float endScale = 1.2f;
        public AnimationCurve ease = AnimationCurve.Linear(0, 0, 1f, 1f);
        //获取王牌特权动画
        [Header("获取王牌特权动画")]
        public float lockIconFadeDelay = 0.2f;
        public float lockIconFadeTime = 0.4f;
        public float lockIconTweenTime = 0.4f;
        public AnimationCurve lockIconEase = AnimationCurve.Linear(0, 0, 1f, 1f);
        /// <summary>
        /// Effect name set on the page and on every reward while PlayPurchasePrivilegeTween runs,
        /// and cleared when it ends.
        /// </summary>
        private readonly string lockIconEffect = "UIEfx_samllLockIcon";
        /// <summary>
        /// Makes the end-of-season full refresh in Update run once per expiry; it is reset whenever
        /// time left is positive again.
        /// </summary>
        bool timeEnded;

        #region Property
        public string Title
        {
            get
            {
                return this._privateTitleProperty.GetValue();
            }
            set
            {
                this._privateTitleProperty.SetValue(value, false);
            }
        }
        public string TopicIcon
        {
            get
            {
                return this._privateTopicIconProperty.GetValue();
            }
            set
            {
                this._privateTopicIconProperty.SetValue(value, false);
            }
        }
        public bool ShowHelp
        {
            get
            {
                return this._privateShowHelpProperty.GetValue();
            }
            set
            {
                this._privateShowHelpProperty.SetValue(value, false);
            }
        }
        public string SeasonTime
        {
            get
            {
                return this._privateSeasonTimeProperty.GetValue();
            }
            set
            {
                this._privateSeasonTimeProperty.SetValue(value, false);
            }
        }
        public string LeftTime
        {
            get
            {
                return this._privateLeftTimeProperty.GetValue();
            }
            set
            {
                this._privateLeftTimeProperty.SetValue(value, false);
            }
        }
        /// <summary>
        /// Level shown and usable, equal to Min(ScoreLevel, unlockMaxLevel); a score beyond the
        /// unlock cap does not raise it.
        /// </summary>
        public int CurLevel
        {
            get
            {
                return this._privateCurLevelProperty.GetValue();
            }
            set
            {
                this._privateCurLevelProperty.SetValue(value, false);
            }
        }
        /// <summary>
        /// Level reached by score alone, looked up from the reward config.
        /// </summary>
        public int ScoreLevel
        {
            get
            {
                return this._privateScoreLevelProperty.GetValue();
            }
            set
            {
                this._privateScoreLevelProperty.SetValue(value, false);
            }
        }
        /// <summary>
        /// Left end of the progress bar. At max level it is maxLevel - 1, so the bar shows the last
        /// segment as full.
        /// </summary>
        public int LeftLevel
        {
            get
            {
                return this._privateLeftLevelProperty.GetValue();
            }
            set
            {
                this._privateLeftLevelProperty.SetValue(value, false);
            }
        }
        public int NextLevel
        {
            get
            {
                return this._privateNextLevelProperty.GetValue();
            }
            set
            {
                this._privateNextLevelProperty.SetValue(value, false);
            }
        }
        public int Score
        {
            get
            {
                return this._privateScoreProperty.GetValue();
            }
            set
            {
                this._privateScoreProperty.SetValue(value, false);
            }
        }
        public int NeedScore
        {
            get
            {
                return this._privateNeedScoreProperty.GetValue();
            }
            set
            {
                this._privateNeedScoreProperty.SetValue(value, false);
            }
        }
        /// <summary>
        /// Score divided by NeedScore; because Score is capped at NeedScore it never exceeds 1.
        /// </summary>
        public float Progress
        {
            get
            {
                return this._privateProgressProperty.GetValue();
            }
            set
            {
                this._privateProgressProperty.SetValue(value, false);
            }
        }
        public string SpecialIcon
        {
            get
            {
                return this._privateSpecialIconProperty.GetValue();
            }
            set
            {
                this._privateSpecialIconProperty.SetValue(value, false);
            }
        }
        public string SpecialName
        {
            get
            {
                return this._privateSpecialNameProperty.GetValue();
            }
            set
            {
                this._privateSpecialNameProperty.SetValue(value, false);
            }
        }
        public int SpecialAmt
        {
            get
            {
                return this._privateSpecialAmtProperty.GetValue();
            }
            set
            {
                this._privateSpecialAmtProperty.SetValue(value, false);
            }
        }
        /// <summary>
        /// Centre of the current level's column: level 3 gives 230 * 2.5 = 575.
        /// </summary>
        public Vector2 CurLevelPos
        {
            get
            {
                return this._privateCurLevelPosProperty.GetValue();
            }
            set
            {
                this._privateCurLevelPosProperty.SetValue(value, false);
            }
        }
        public bool CanPurchaseLevel
        {
            get
            {
                return this._privateCanPurchaseLevelProperty.GetValue();
            }
            set
            {
                this._privateCanPurchaseLevelProperty.SetValue(value, false);
            }
        }
        public bool HasPrivilege
        {
            get
            {
                return this._privateHasPrivilegeProperty.GetValue();
            }
            set
            {
                this._privateHasPrivilegeProperty.SetValue(value, false);
            }
        }
        /// <summary>
        /// Level of the reward currently shown as the special reward.
        /// </summary>
        public int Stage
        {
            get
            {
                return this._privateStageProperty.GetValue();
            }
            set
            {
                this._privateStageProperty.SetValue(value, false);
            }
        }
        /// <summary>
        /// Width of the mask over levels above CurLevel; RefreshLockBoard sets it to zero at max
        /// level.
        /// </summary>
        public Vector2 LockSize
        {
            get
            {
                return this._privateLockSizeProperty.GetValue();
            }
            set
            {
                this._privateLockSizeProperty.SetValue(value, false);
            }
        }
        public bool ShowTreasure
        {
            get
            {
                return this._privateShowTreasureProperty.GetValue();
            }
            set
            {
                this._privateShowTreasureProperty.SetValue(value, false);
            }
        }
        public bool TreasureOpen
        {
            get
            {
                return this._privateTreasureOpenProperty.GetValue();
            }
            set
            {
                this._privateTreasureOpenProperty.SetValue(value, false);
            }
        }
        /// <summary>
        /// True when CurLevel reaches maxLevel; it gates the treasure display and the lock board.
        /// </summary>
        public bool IsMaxLevel
        {
            get
            {
                return this._privateIsMaxLevelProperty.GetValue();
            }
            set
            {
                this._privateIsMaxLevelProperty.SetValue(value, false);
            }
        }
        public string LeftPlaneIcon
        {
            get
            {
                return this._privateLeftPlaneIconProperty.GetValue();
            }
            set
            {
                this._privateLeftPlaneIconProperty.SetValue(value, false);
            }
        }
        public string LeftPlaneName
        {
            get
            {
                return this._privateLeftPlaneNameProperty.GetValue();
            }
            set
            {
                this._privateLeftPlaneNameProperty.SetValue(value, false);
            }
        }
        public string RightPlaneIcon
        {
            get
            {
                return this._privateRightPlaneIconProperty.GetValue();
            }
            set
            {
                this._privateRightPlaneIconProperty.SetValue(value, false);
            }
        }
        public string RightPlaneName
        {
            get
            {
                return this._privateRightPlaneNameProperty.GetValue();
            }
            set
            {
                this._privateRightPlaneNameProperty.SetValue(value, false);
            }
        }
        public int SeasonId
        {
            get
            {
                return this._privateSeasonIdProperty.GetValue();
            }
            set
            {
                this._privateSeasonIdProperty.SetValue(value, false);
            }
        }
        public string EFX0
        {
            get
            {
                return this._privateEFX0Property.GetValue();
            }
            set
            {
                this._privateEFX0Property.SetValue(value, false);
            }
        }
        public string EFX1
        {
            get
            {
                return this._privateEFX1Property.GetValue();
            }
            set
            {
                this._privateEFX1Property.SetValue(value, false);
            }
        }
        public string EFX2
        {
            get
            {
                return this._privateEFX2Property.GetValue();
            }
            set
            {
                this._privateEFX2Property.SetValue(value, false);
            }
        }
        /// <summary>
        /// Shown only in season time, when the current level equals the unlock cap and is below
        /// maxLevel.
        /// </summary>
        public bool ShowUnlockBubble
        {
            get
            {
                return this._privateShowUnlockBubbleProperty.GetValue();
            }
            set
            {
                this._privateShowUnlockBubbleProperty.SetValue(value, false);
            }
        }
        public string UnlockEffect
        {
            get
            {
                return this._privateUnlockEffectProperty.GetValue();
            }
            set
            {
                this._privateUnlockEffectProperty.SetValue(value, false);
            }
        }
        /// <summary>
        /// Animated by PlayPurchasePrivilegeTween together with LockIconAlpha on the page and every
        /// reward item.
        /// </summary>
        public Vector3 LockIconScale
        {
            get
            {
                return this._privateLockIconScaleProperty.GetValue();
            }
            set
            {
                this._privateLockIconScaleProperty.SetValue(value, false);
            }
        }
        public float LockIconAlpha
        {
            get
            {
                return this._privateLockIconAlphaProperty.GetValue();
            }
            set
            {
                this._privateLockIconAlphaProperty.SetValue(value, false);
            }
        }
        public string DailyWinTip
        {
            get
            {
                return this._privateDailyWinTipProperty.GetValue();
            }
            set
            {
                this._privateDailyWinTipProperty.SetValue(value, false);
            }
        }
        public string FlowLevelIcon
        {
            get
            {
                return this._privateFlowLevelIconProperty.GetValue();
            }
            set
            {
                this._privateFlowLevelIconProperty.SetValue(value, false);
            }
        }
        public string PrivilegeEffect
        {
            get
            {
                return this._privatePrivilegeEffectProperty.GetValue();
            }
            set
            {
                this._privatePrivilegeEffectProperty.SetValue(value, false);
            }
        }
        public bool DailyWon
        {
            get
            {
                return this._privateDailyWonProperty.GetValue();
            }
            set
            {
                this._privateDailyWonProperty.SetValue(value, false);
            }
        }
        public bool IsSpecialSeason
        {
            get
            {
                return this._privateIsSpecialSeasonProperty.GetValue();
            }
            set
            {
                this._privateIsSpecialSeasonProperty.SetValue(value, false);
            }
        }
        public string ParticleName
        {
            get
            {
                return this._privateParticleNameProperty.GetValue();
            }
            set
            {
                this._privateParticleNameProperty.SetValue(value, false);
            }
        }
        public bool ShowStar
        {
            get
            {
                return this._privateShowStarProperty.GetValue();
            }
            set
            {
                this._privateShowStarProperty.SetValue(value, false);
            }
        }
        public string LeftName
        {
            get
            {
                return this._privateLeftNameProperty.GetValue();
            }
            set
            {
                this._privateLeftNameProperty.SetValue(value, false);
            }
        }
        public string RightName
        {
            get
            {
                return this._privateRightNameProperty.GetValue();
            }
            set
            {
                this._privateRightNameProperty.SetValue(value, false);
            }
        }
        /// <summary>
        /// Read-only collections; their items are created or reused by index through
        /// UIBindingHelper.GetItem and trimmed with PageHepler.RemoveMoreoutItem.
        /// </summary>
        public UIBinding.Collection<EconomyModel> EconomyList
        {
            get
            {
                return this._privateEconomyList;
            }
        }
        public UIBinding.Collection<SeasonManualRewardContext> RewardList
        {
            get
            {
                return this._privateRewardList;
            }
        }
        public UIBinding.Collection<ProgressDisperseLineContext> LineList
        {
            get
            {
                return this._privateLineList;
            }
        }
        public UIBinding.Collection<SeasonManualLevelNodeContext> NodeList
        {
            get
            {
                return this._privateNodeList;
            }
        }
        /// <summary>
        /// False while a scroll tween from MoveCurLevel2Center or AutoFocus runs, and true once it
        /// completes.
        /// </summary>
        public bool IsMoveEnd
        {
            get; private set;
        }
        #endregion

        /// <summary>
        /// Backing store for the bound properties above, one field per property.
        /// </summary>
        readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<string> _privateTopicIconProperty = new UIBinding.Property<string>();
        readonly UIBinding.BoolProperty _privateShowHelpProperty = new UIBinding.BoolProperty();
        readonly UIBinding.Property<string> _privateSeasonTimeProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<string> _privateLeftTimeProperty = new UIBinding.Property<string>();
        readonly UIBinding.IntProperty _privateCurLevelProperty = new UIBinding.IntProperty();
        readonly UIBinding.IntProperty _privateScoreLevelProperty = new UIBinding.IntProperty();
        readonly UIBinding.IntProperty _privateLeftLevelProperty = new UIBinding.IntProperty();
        readonly UIBinding.IntProperty _privateNextLevelProperty = new UIBinding.IntProperty();
        readonly UIBinding.IntProperty _privateScoreProperty = new UIBinding.IntProperty();
        readonly UIBinding.IntProperty _privateNeedScoreProperty = new UIBinding.IntProperty();
        readonly UIBinding.FloatProperty _privateProgressProperty = new UIBinding.FloatProperty();
        readonly UIBinding.Property<string> _privateSpecialIconProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<string> _privateSpecialNameProperty = new UIBinding.Property<string>();
        readonly UIBinding.IntProperty _privateSpecialAmtProperty = new UIBinding.IntProperty();
        readonly UIBinding.Vector2Property _privateCurLevelPosProperty = new UIBinding.Vector2Property();
        readonly UIBinding.BoolProperty _privateCanPurchaseLevelProperty = new UIBinding.BoolProperty();
        readonly UIBinding.BoolProperty _privateHasPrivilegeProperty = new UIBinding.BoolProperty();
        readonly UIBinding.IntProperty _privateStageProperty = new UIBinding.IntProperty();
        readonly UIBinding.Vector2Property _privateLockSizeProperty = new UIBinding.Vector2Property();
        readonly UIBinding.BoolProperty _privateShowTreasureProperty = new UIBinding.BoolProperty();
        readonly UIBinding.BoolProperty _privateTreasureOpenProperty = new UIBinding.BoolProperty();
        readonly UIBinding.BoolProperty _privateIsMaxLevelProperty = new UIBinding.BoolProperty();
        readonly UIBinding.Property<string> _privateLeftPlaneIconProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<string> _privateLeftPlaneNameProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<string> _privateRightPlaneIconProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<string> _privateRightPlaneNameProperty = new UIBinding.Property<string>();
        readonly UIBinding.IntProperty _privateSeasonIdProperty = new UIBinding.IntProperty();
        readonly UIBinding.Property<string> _privateEFX0Property = new UIBinding.Property<string>();
        readonly UIBinding.Property<string> _privateEFX1Property = new UIBinding.Property<string>();
        readonly UIBinding.Property<string> _privateEFX2Property = new UIBinding.Property<string>();
        readonly UIBinding.BoolProperty _privateShowUnlockBubbleProperty = new UIBinding.BoolProperty();
        readonly UIBinding.Property<string> _privateUnlockEffectProperty = new UIBinding.Property<string>();
        readonly UIBinding.Vector3Property _privateLockIconScaleProperty = new UIBinding.Vector3Property();
        readonly UIBinding.FloatProperty _privateLockIconAlphaProperty = new UIBinding.FloatProperty();
        readonly UIBinding.Property<string> _privateDailyWinTipProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<string> _privateFlowLevelIconProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<string> _privatePrivilegeEffectProperty = new UIBinding.Property<string>();
        readonly UIBinding.BoolProperty _privateDailyWonProperty = new UIBinding.BoolProperty();
        readonly UIBinding.BoolProperty _privateIsSpecialSeasonProperty = new UIBinding.BoolProperty();
        readonly UIBinding.Property<string> _privateParticleNameProperty = new UIBinding.Property<string>();
        readonly UIBinding.BoolProperty _privateShowStarProperty = new UIBinding.BoolProperty();
        readonly UIBinding.Property<string> _privateLeftNameProperty = new UIBinding.Property<string>();
        readonly UIBinding.Property<string> _privateRightNameProperty = new UIBinding.Property<string>();
        readonly UIBinding.Collection<EconomyModel> _privateEconomyList = new UIBinding.Collection<EconomyModel>();
        readonly UIBinding.Collection<SeasonManualRewardContext> _privateRewardList = new UIBinding.Collection<SeasonManualRewardContext>();
        readonly UIBinding.Collection<ProgressDisperseLineContext> _privateLineList = new UIBinding.Collection<ProgressDisperseLineContext>();
        readonly UIBinding.Collection<SeasonManualLevelNodeContext> _privateNodeList = new UIBinding.Collection<SeasonManualLevelNodeContext>();

        //等级升级动画参数
        public float sizeTweenTime = 0.5f;
        public float levelScaleTweenTime = 1f;
        public AnimationCurve levelScaleEase = AnimationCurve.Linear(0, 0, 1f, 1f);
        public AnimationCurve levelScaleReverseEase = AnimationCurve.Linear(0, 0, 1f, 1f);

        #region main
        /// <summary>
        /// Sets the title, help flag and the two-currency economy bar, then caches config and does
        /// a full refresh. The configs must be loaded before OnUserProfileUpdate, because
        /// RefreshBasicInfo and GetUnlockMaxLev read them.
        /// </summary>
        public override void OnCreate()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("SeasonGuide"));
            ShowHelp = true;
            PageHepler.Init(EconomyList,
                            new[] { "gold", "diamond" });
            sznManCfg = CfgDataCollection.GetSeasonManualCfgData();
            rwdCfg = CfgDataCollection.GetSeasonManualRewardCfgData();
            OnUserProfileUpdate();
        }
        public override void OnBringIn()
        {
            // Scales the garage environment volume by 0.5 and calls Active3DCamera(false) while
            // the page is shown.
            UnitsAudioHelper.SetGarageEnvVolumeScale(0.5f);
            MonoSingleton<Han>.Inst.Active3DCamera(false);
            //打开时检查，刷新赛季
            if (!CheckSeason())
                OnUserProfileUpdate();
            // Keeps the currency display current while open; the listener is removed in OnDismiss
            // when the page is not destroyed.
            Messenger.AddListener("UserProfileUpdate", new Messegers.Callback(RefreshEconomy));
        }
        /// <summary>
        /// Returns true only when the config's active season id is positive and greater than the
        /// profile's season id. Then it sends a blocking refresh request and redoes the full
        /// refresh when it completes. For example, active 6 with profile 5 sends the request, while
        /// active 0 returns false.
        /// </summary>
        bool CheckSeason()
        {
            int activeSeasonId = sznManCfg.GetActiveSeasonId();
            if (activeSeasonId > 0)
            {
                int profileSeasonId = ProfileMgr.SeasonManualProfile.GetSeasonId();
                if (activeSeasonId > profileSeasonId)
                {
                    Client.BlockedRequest("SznManLogic:TryRefreshSeason").OnRequestCompleted(result =>
                    {
                        OnUserProfileUpdate();
                    });
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Runs after the bring-in transition, so the scroll and level animations start once the
        /// page is in place.
        /// </summary>
        public override void OnFinishBringIn()
        {
            CheckLevelChangeAndFocus();
            CheckTreasureOpen();
            base.OnFinishBringIn();
        }
        public override void OnDismiss(bool destroyed)
        {
            if (!destroyed)
            {
                Messenger.RemoveListener("UserProfileUpdate", new Messegers.Callback(RefreshEconomy));
            }
            base.OnDismiss(destroyed);
        }
        /// <summary>
        /// Compares the level recorded locally with CurLevel derived from score and unlock cap. If
        /// they differ, the gain is animated; otherwise the view focuses the first receivable
        /// reward or centres the current level.
        /// </summary>
        void CheckLevelChangeAndFocus()
        {
            int receivedScoreLev = ProfileMgr.LocalUserProfile.SeasonManualLevel; //记录的等级
            if (receivedScoreLev != CurLevel)
            {
                // preSetPos true first centres the old level and delays the animation by one
                // second.
                PlayLevelChangeTween(receivedScoreLev, CurLevel,true);
            }
            else
            {
                var firstIndex = GetFirstCanReceiveItemIndex();
                if (firstIndex >= 0)
                {
                    AutoFocus(firstIndex);
                }
                else
                {
                    // Levels start at 1 and item indices at 0, so level N sits at index N - 1.
                    var curPos = CurLevel - 1;
                    MoveCurLevel2Center(curPos);
                }
            }
        }
        /// <summary>
        /// Animates a level change from oldLevel to newLevel. The level widget shrinks and fades
        /// out, the track scrolls to the new level, then the widget reappears with the new level.
        /// On completion the new level is written into the local profile, so the next
        /// CheckLevelChangeAndFocus sees no change; the purchase path (preSetPos false) also
        /// refreshes everything.
        /// </summary>
        void PlayLevelChangeTween(int oldLevel,int newLevel,bool preSetPos)
        {
            // Starts from the old level's lock width and marker, so the lock tween below grows or
            // shrinks from there.
            SetLevelDisplay(oldLevel, false); //设置显示
            float delay = 0;
            if (preSetPos)
            {
                MoveCurLevel2Center(oldLevel - 1);
                delay = 1;
            }
            // Tweens the lock mask to the new level's width over 0.5s, independent of the
            // sequence, after the same delay.
            DOTween.To(() => LockSize, x => LockSize = x, new Vector2((maxLevel - newLevel) * rewardItemSize.x + paddingHorizontal.y, 530), 0.5f).SetDelay(delay);
            // The sequence begins 0.2s after the lock tween.
            Sequence sequence = DOTween.Sequence().SetDelay(delay + 0.2f).OnComplete(() =>
            { //合并到本地记录
                ProfileMgr.LocalUserProfile.SeasonManualLevel = newLevel;
                if (!preSetPos)
                    OnUserProfileUpdate();
            });
            // Season 5 uses its own pair of rects for the level widget.
            var up = SeasonId == 5 ? upRect_S5 : upRect;
            var down = SeasonId == 5 ? downRect_S5 : downRect;
            // Joined steps at the start run together: both rects collapse to height 0 while
            // levelFlow fades and scales to zero.
            sequence.Join(up.DOSizeDelta(new Vector2(13, 0), sizeTweenTime));
            sequence.Join(down.DOSizeDelta(new Vector2(13, 0), sizeTweenTime));
            sequence.Join(levelFlow.DOFade(0, levelScaleTweenTime));
            sequence.Join(levelFlow.transform.DOScale(Vector3.zero, levelScaleTweenTime).SetEase(levelScaleEase));
            // Runs after the longest joined tween, so the scroll to the new level starts once the
            // widget is hidden.
            sequence.AppendCallback(() =>
            {
                MoveCurLevel2Center(newLevel - 1);
            });
            // Gives the scroll tween, which takes 0.5s, time to finish before the widget returns.
            sequence.AppendInterval(0.5f);
            // The purchase flag uses CurLevel < unlockMaxLevel; the Join calls after this callback
            // start at the same point and bring the rects back to height 266 and levelFlow to full
            // opacity and scale.
            sequence.AppendCallback(() =>
            {
                SetLevelDisplay(newLevel, CurLevel < unlockMaxLevel); //设置显示
            });
            sequence.Join(up.DOSizeDelta(new Vector2(13, 266), sizeTweenTime));
            sequence.Join(down.DOSizeDelta(new Vector2(13, 266), sizeTweenTime));
            sequence.Join(levelFlow.DOFade(1, levelScaleTweenTime));
            sequence.Join(levelFlow.transform.DOScale(Vector3.one, levelScaleTweenTime).SetEase(levelScaleReverseEase));
        }
        /// <summary>
        /// 设置等级显示内容
        /// </summary>
        /// <param name="level"></param>
        /// <param name="canPurchase"></param>
        void SetLevelDisplay(int level, bool canPurchase)
        {
            // Puts the lock mask, level marker and buy-button icon at the given level without
            // animation; PlayLevelChangeTween calls it for both the old and the new level.
            LockSize = new Vector2((maxLevel - level) * rewardItemSize.x + paddingHorizontal.y, 530);
            // The marker sits at the middle of the level's column, for example level 1 at 115.
            CurLevelPos = new Vector2(rewardItemSize.x * (level -0.5f), 0);
            CanPurchaseLevel = canPurchase;
            // Builds the button sprite name from "S", the season key from GetSeasonUseS11 and a
            // suffix, with the gray suffix when purchase is not allowed.
            FlowLevelIcon = "S" + UIDataUtils.GetSeasonUseS11(SeasonId) + (CanPurchaseLevel ? "_BuyLevelBtn" : "_BuyLevelBtn_Gray");
        }
        /// <summary>
        /// 等级条目滚动到中间
        /// </summary>
        /// <param name="index"></param>
        void MoveCurLevel2Center(int index)
        {
            // Scrolls so the right edge of item index sits at the viewport centre.
            IsMoveEnd = false;
            var viewWidth = scroll.viewport.rect.size.x;
            // Example: index 9, viewport 1000 and padding 0 give 10 * 230 - 500 = 1800.
            float movedX = paddingHorizontal.x + (index + 1) * rewardItemSize.x - viewWidth * 0.5f;
            // Keeps the offset inside the content: 0 at the start and totalContentWidth minus the
            // viewport width at the end.
            movedX = Mathf.Clamp(movedX, 0, totalContentWidth - viewWidth);
            // The content moves left to reveal later items, hence the negated offset.
            scroll.content.DOAnchorPosX(-movedX, 0.5f).OnComplete(() =>
            {
                IsMoveEnd = true;
            });
        }
        /// <summary>
        /// 是否需要展示免费宝箱旋转动画
        /// </summary>
        void CheckTreasureOpen()
        {
            // Shows the treasure-open tip only when the page record profile asks for it.
            if (ProfileMgr.PageRecordProfile.NeedShowTreasureOpen())
                PageMgr.ShowTipPage("TipPage_TreasureOpen");
        }
        /// <summary>
        /// Per frame, it refreshes the season countdown text and the special reward that matches
        /// the scroll position.
        /// </summary>
        void Update() {
            if (lastRefreshTime < Time.realtimeSinceStartup + 1)
            {
                if (season != null)
                {
                    // Time left is the season close timestamp minus the current server timestamp;
                    // zero or less means the season has ended.
                    var time = (double)season.closeTimestamp - MonoSingleton<TimeManager>.Inst.ServerTimestamp;
                    // Once ended, the text switches to the end message and the unlock bubble
                    // hides. A single full refresh then lets RefreshBasicInfo pick the current
                    // season or keep the profile's.
                    if (time <= 0)
                    {
                        LeftTime = LanguageManager.GetValue("EventEnd");
                        if (ShowUnlockBubble)
                            ShowUnlockBubble = false;
                        if (!timeEnded)
                        {
                            OnUserProfileUpdate();
                            timeEnded = true;
                        }
                    }
                    else
                    {
                        // Clearing the flag lets a later expiry trigger the full refresh again.
                        timeEnded = false;
                        // The remaining time is formatted in day units with the season's text
                        // colour.
                        LeftTime = LanguageManager.GetAddColonValue("SeasonEndsAfter") + TimeFormatter.FormatTimeByColor(time, TimeFormatter.TimeUnitType.Day, GetLeftTimeColor());
                    }
                }
                lastRefreshTime = Time.realtimeSinceStartup;
            }
            if (lastSpecialRefreshTime < Time.realtimeSinceStartup + 0.1f)
            {
                RefreshSpecialReward();
                lastSpecialRefreshTime = Time.realtimeSinceStartup;
            }
        }
        /// <summary>
        /// Season 5 uses its own countdown colour; all others use white.
        /// </summary>
        string GetLeftTimeColor()
        {
            if (SeasonId == 5)
                return "#D1ECF7";
            return "#FFFFFF";
        }

        /// <summary>
        /// Updates the special reward only when the index from the scroll position is positive and
        /// differs from the one shown. An index equal to RewardList.Count shows the treasure
        /// instead of an item; any other index copies that item's rare reward icon, amount, name
        /// and particle into the page.
        /// </summary>
        void RefreshSpecialReward() { 
            int newIndex = GetDisplaySpecialItemIndex();
            if (newIndex > 0 && newIndex != displaySpecialItemIndex)
            {
                ShowTreasure = newIndex == RewardList.Count;
                if (!ShowTreasure)
                {
                    var item = RewardList.GetItem(newIndex);
                    if (item != null)
                    {
                        SpecialAmt = item.RareAmt;
                        SpecialIcon = item.RareIcon;
                        SpecialName = LocalizeUtils.GetRewardResName(item.rareRes);
                        ParticleName = UIDataUtils.GetParticleName(item.rareRes.k2);
                        curRewardItem = item;
                    }
                    Stage = item.Level;
                }
                displaySpecialItemIndex = newIndex;
            }
        }
        /// <summary>
        /// Walks reward indices from the last one downward in steps of 10 and finds the highest one
        /// whose test point lies left of the viewport's right edge (corner 3 from GetWorldCorners).
        /// It returns the index 10 past that one, clamped to 9..Count. With Count 50 it checks 49,
        /// 39 and so on; if 19 is the first inside, it returns 29, and if 49 is inside, 59 is
        /// clamped to 50 (the treasure). If none is inside, it returns 9.
        /// </summary>
        int GetDisplaySpecialItemIndex()
        {
            int defaultReturn = 9;
            float originWidth = scroll.content.Width();
            var viewCorners = new Vector3[4];
            scroll.viewport.GetWorldCorners(viewCorners);
            // Offset added to the test point along with imageLeftPadding.
            float rightPaddingUp = 485f;
            for (int i = RewardList.Count - 1; i >= 0; i -= 10)
            {
                // Item i's local x, shifted by the content's pivot share of its width so that
                // TransformPoint gives the world position.
                var posX = paddingHorizontal.x + rewardItemSize.x * i + imageLeftPadding - scroll.content.pivot.x * originWidth + rightPaddingUp;
                var targetPos = scroll.content.TransformPoint(posX, 0, 0);
                if (targetPos.x < viewCorners[3].x)
                {
                    defaultReturn = i + 10; break;
                }
            }
            // Keeps the result between the first checked index (9) and RewardList.Count, which
            // means the treasure.
            return Mathf.Clamp(defaultReturn, 9, RewardList.Count);
        }
        /// <summary>
        /// Order matters: RefreshBasicInfo sets season, levels and HasPrivilege before rewards,
        /// nodes and lock board read them.
        /// </summary>
        void OnUserProfileUpdate()
        {
            RefreshEconomy();
            RefreshBasicInfo();
            RefreshRewards();
            RefreshNodeList();
            RefreshLockBoard();
        }
        /// <summary>
        /// Plays the privilege unlock animation on the page and every reward, then finishes with a
        /// full refresh. While TipPage_PurchaseSMSuccess.IsTweening is set, RefreshBasicInfo and
        /// GetUnlockMaxLev ignore the privilege; clearing it before OnUserProfileUpdate lets that
        /// refresh apply it.
        /// </summary>
        public void PlayPurchasePrivilegeTween()
        {
            // The same effect name goes on the page and on each reward item so they play together.
            UnlockEffect = lockIconEffect;
            for (int i = 0; i < RewardList.Count; i++)
                RewardList.GetItem(i).UnlockEffect = lockIconEffect;
            // Nothing moves for the first second; the scale and fade tweens are joined at the
            // start of the delayed sequence.
            Sequence sequence = DOTween.Sequence().SetDelay(1).OnComplete(() =>
            {
                TipPage_PurchaseSMSuccess.IsTweening = false;
                UnlockEffect = string.Empty;
                for (int i = 0; i < RewardList.Count; i++)
                    RewardList.GetItem(i).UnlockEffect = string.Empty;
                OnUserProfileUpdate();
            });
            // The getter always returns 1, so x runs from 1 to 0 and the scale falls from 0.7 to
            // 0.
            sequence.Join(DOTween.To(() => 1f, x =>
            {
                var scale = Vector3.one * x * 0.7f;
                LockIconScale = scale;
                for (int i = 0; i < RewardList.Count; i++)
                    RewardList.GetItem(i).LockIconScale = scale;
            }, 0, lockIconTweenTime).SetEase(lockIconEase));
            // Alpha goes from 1 to 0 over lockIconFadeTime, starting lockIconFadeDelay into the
            // sequence.
            sequence.Join(DOTween.To(() => 1f, x =>
            {
                LockIconAlpha = x;
                for (int i = 0; i < RewardList.Count; i++)
                    RewardList.GetItem(i).LockIconAlpha = x;
            }, 0, lockIconFadeTime).SetDelay(lockIconFadeDelay));
        }
        /// <summary>
        /// Calls RefreshVal(null) on each currency entry; it also runs as the UserProfileUpdate
        /// listener.
        /// </summary>
        void RefreshEconomy()
        {
            for (int i = 0; i < EconomyList.Count; i++)
            {
                var item = EconomyList.GetItem(i);
                item.RefreshVal(null);
            }
        }
        /// <summary>
        /// Resolves the season and fills the header, plane, time, level and progress fields, and
        /// derives the unlock cap, purchase and privilege flags the later refresh steps depend on.
        /// </summary>
        void RefreshBasicInfo()
        {
            // Resets the page lock icon to fully visible, in case a privilege animation left it
            // faded.
            LockIconAlpha = 1;
            var timestamp = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
            // inTime is false when no season covers the current server time; the profile's season
            // is then used for display only.
            season = sznManCfg.GetSeasonAtGivenTime(timestamp);
            bool inTime = season != null;
            season = season ?? sznManCfg.GetSeasonById(ProfileMgr.SeasonManualProfile.GetSeasonId());
            IsSpecialSeason = 5 == season.id;
            // Checked before SeasonId is overwritten, so a season change forces RefreshRewards to
            // rebuild the static reward data.
            if (rewardsInited && SeasonId != season.id)
                rewardsInited = false;
            SeasonId = season.id;
            // Seasons 9 and 10 use full-size lock icons; the others use 0.7.
            LockIconScale = Vector3.one * ((SeasonId == 9|| SeasonId == 10) ? 1 : 0.7f);
            ShowStar = SeasonId == 3 || SeasonId == 7 || SeasonId == 9 || SeasonId == 10;
            // Builds the title sprite name from the season id and a CN or EN suffix chosen by the
            // simplified Chinese language check.
            TopicIcon = "S" + SeasonId.ToString() + "_Title_" + (LanguageManager.IsChineseSimplified() ? "CN" : "EN");
            EFX0 = CfgDataCollection.GetSeasonManualOverviewCfgData().GetBgEffectName(SeasonId, 0);
            EFX1 = CfgDataCollection.GetSeasonManualOverviewCfgData().GetBgEffectName(SeasonId, 1);
            EFX2 = CfgDataCollection.GetSeasonManualOverviewCfgData().GetBgEffectName(SeasonId, 2);
            PrivilegeEffect = CfgDataCollection.GetSeasonManualOverviewCfgData().GetPrivilegeCardEffectName(SeasonId);
            // The season's plane list must have at least two entries; the first fills the left
            // slot and the second the right.
            var leftId = season.planeList[0];
            LeftPlaneIcon = UIDataUtils.GetPlaneTexturePath(leftId, "");
            LeftPlaneName = LocalizeUtils.GetPlaneShortName(leftId);
            var rightId = season.planeList[1];
            RightPlaneIcon = UIDataUtils.GetPlaneTexturePath(rightId, "");
            RightPlaneName = LocalizeUtils.GetPlaneShortName(rightId);
            LeftName = LocalizeUtils.GetPlaneName(leftId, "");
            RightName = LocalizeUtils.GetPlaneName(rightId, "");
            // Start and close timestamps are converted to the user's zone before being formatted
            // as a range.
            var start = TimeUtil.GetDateTimeAtUserZone(season.startTimestamp);
            var end = TimeUtil.GetDateTimeAtUserZone(season.closeTimestamp);
            SeasonTime = LanguageManager.GetAddColonValue("SeasonTime") + string.Format("{0}", LocalizeUtils.FormatTimeScope(start, end));
            var currentScore = ProfileMgr.SeasonManualProfile.GetCurrentScore();
            // maxLevel is set before GetUnlockMaxLev, which clamps to it.
            maxLevel = rwdCfg.GetMaxLevel(SeasonId);
            ScoreLevel = rwdCfg.GetLevel(SeasonId, currentScore);
            // The cap must be known before CurLevel, which is the lower of score level and cap.
            unlockMaxLevel = GetUnlockMaxLev();
            CurLevel = Mathf.Min(ScoreLevel, unlockMaxLevel);
            bool isMax = ScoreLevel >= maxLevel;
            // Example: level 3 needs 200 points and level 4 needs 350, with score 260. Then
            // LeftLevel is 3, NeedScore 150, Score 60 and Progress 0.4. At max level LeftLevel
            // becomes maxLevel - 1 and Score is capped at NeedScore, so Progress is 1.
            LeftLevel = isMax ? maxLevel - 1 : ScoreLevel;
            int nextLevel = LeftLevel + 1;
            // Both values are the minimum total score of a level from the reward config.
            int minScoreOfLeftLevel = rwdCfg.GetLevelMinScore(SeasonId, LeftLevel);
            int minScoreOfNextLevel = rwdCfg.GetLevelMinScore(SeasonId, nextLevel);
            NeedScore = minScoreOfNextLevel - minScoreOfLeftLevel;
            Score = Mathf.Min((currentScore - minScoreOfLeftLevel), NeedScore);
            // NeedScore is the gap between two level thresholds; NextLevel equals nextLevel.
            Progress = (float)Score / NeedScore;
            NextLevel = LeftLevel + 1;
            // Redraws the divider lines for the new score range.
            RefreshLines(NeedScore);

            CurLevelPos = new Vector2(rewardItemSize.x * (CurLevel - 0.5f), 0);
            // Buying a level needs the season to be running and the current level to be below the
            // unlock cap.
            CanPurchaseLevel = inTime && CurLevel < unlockMaxLevel;
            FlowLevelIcon = "S" + UIDataUtils.GetSeasonUseS11(SeasonId) + (CanPurchaseLevel ? "_BuyLevelBtn" : "_BuyLevelBtn_Gray");
            IsMaxLevel = CurLevel >= maxLevel;
            // Privilege requires a ticket, and it is hidden while the purchase animation is still
            // running.
            HasPrivilege = ProfileMgr.SeasonManualProfile.GetTicket() > 0 && !TipPage_PurchaseSMSuccess.IsTweening;
            // The treasure opens only at max level with privilege; only then is the daily-win tip
            // computed.
            TreasureOpen = IsMaxLevel && HasPrivilege;
            if (TreasureOpen)
            {
                var dailyWinCount = ProfileMgr.SeasonManualProfile.GetDailyWinCount();
                DailyWon = dailyWinCount >= 1;
                // The shown win count is capped at 1 to match the "/1" target.
                DailyWinTip = LanguageManager.GetAddColonValue("FisrtPvPVictoryToday") + string.Format("<color=#fefe32>{0}</color>/1", Mathf.Min(dailyWinCount, 1));
            }
            // The bubble advertises the next locked level, so it needs the season running and a
            // level above the current one.
            ShowUnlockBubble = inTime && CurLevel == unlockMaxLevel && CurLevel < maxLevel;
            if (ShowUnlockBubble && LevelLockContext)
            {
                LevelLockContext.Refresh(CurLevel + 1, season);
            }
        }
        //进度条分割线
        void RefreshLines(int needScore)
        {
            // Spaces needScore - 1 dividers evenly across the bar; needScore 4 puts lines at
            // 152.75, 305.5 and 458.25 of 611.
            var unitWidth = progressTotalWidth / needScore;
            var icon = "SM_ProgressBar_Line";
            for (int i = 0; i < needScore - 1; i++)
            {
                var item = UIBinding.UIBindingHelper.GetItem(i, LineList);
                item.Icon = icon;
                item.LineSize = progressLineSize;
                item.AnchorPos = new Vector2((i + 1) * unitWidth, 0);
            }
            // Drops divider items left over from a larger earlier needScore.
            PageHepler.RemoveMoreoutItem(needScore - 1, LineList);
        }
        void RefreshRewards()
        {
            //首次初始化静态信息
            if (!rewardsInited)
            {
                // Effect name that RareEffect gets for every tenth level.
                var k2 = "UIEfx_10XrewardLightRotate";
                // Item i of RewardList takes the i-th config entry for the season. The first entry
                // shows a privilege icon with amount 1 instead of a rare reward, so its rareRes is
                // not assigned here.
                var rwds = rwdCfg.GetRewardItemList(season.id);
                for (int i = 0; i < rwds.Count; i++)
                {
                    var item = rwds[i];
                    var context = UIBinding.UIBindingHelper.GetItem(i, RewardList);
                    context.Level = item.level;
                    var commonReward = new RewardContentItem(item.commonReward);
                    context.commonRes = commonReward;
                    context.CommonIcon = UIDataUtils.GetRewardIcon(commonReward, false);
                    context.CommonAmt = context.commonRes.amount;
                    context.SeasonId = SeasonId;
                    if (i == 0)
                    {
                        context.RareAmt = 1;
                        context.RareIcon = "Icon_Trump_Privilege";
                    }
                    else
                    {
                        var rareReward = new RewardContentItem(item.rareReward);
                        context.rareRes = rareReward;
                        context.RareIcon = UIDataUtils.GetRewardIcon(rareReward, false);
                        context.RareAmt = rareReward.amount;
                    }
                    // Levels divisible by 10 (10, 20, ...) get the rotating light effect; the
                    // others get an empty string.
                    context.RareEffect = context.Level % 10 == 0 ? k2 : string.Empty;
                }
                rewardsInited = true;
            }
            // Recomputed on each refresh, because the cap depends on the current day and on
            // privilege.
            unlockMaxLevel = GetUnlockMaxLev();
            bool waitReceive = false;
            var identify = "S" + UIDataUtils.GetSeasonUseS11(SeasonId);
            for (int i = 0; i < RewardList.Count; i++)
            {
                var item = RewardList.GetItem(i);
                // Slots above the unlock cap are closed whatever the score.
                item.IsOpen = item.Level <= unlockMaxLevel;
                item.HasPrivilege = HasPrivilege;
                item.LineName = "S" + UIDataUtils.GetSeasonUseS11(SeasonId) + "_List_Line";
                if (!HasPrivilege)
                {
                    item.LockIconAlpha = 1;
                    item.LockIconScale = Vector3.one * 0.7f;
                }
                // State rule for both slots: 0 when the level is not reached or not open (or, for
                // the rare slot, there is no privilege), 2 when already received, and 1 when it
                // can be received now.
                if (CurLevel < item.Level || !item.IsOpen)
                    item.CommonState = 0;
                else
                    item.CommonState = ProfileMgr.SeasonManualProfile.IsReceivedCommonReward(item.Level) ? 2 : 1;
                // Only the receivable state uses the highlighted background; states 0 and 2 share
                // the plain one.
                item.CommonBg = item.CommonState == 1 ? identify + "_ListBox_Free_02" : identify + "_ListBox_Free_01";
                if (!HasPrivilege || CurLevel < item.Level || !item.IsOpen)
                    item.RareState = 0;
                else
                    item.RareState = ProfileMgr.SeasonManualProfile.IsReceivedRareReward(item.Level) ? 2 : 1;
                item.RareBg = item.RareState == 1 ? identify + "_ListBox_Gold_02" : identify + "_ListBox_Gold_01";
                // Any slot in state 1 turns on the pulse below.
                if (!waitReceive && (item.CommonState == 1 || item.RareState == 1))
                    waitReceive = true;
            }
            // The same tween is reused across refreshes, restarted including its delay, instead of
            // being created again.
            if (waitReceive)
            {
                if (waitReceiveTween != null)
                {
                    waitReceiveTween.Restart(true);
                }
                else
                {
                    waitReceiveTween = DOTween.To(() => startScale, x => PlayWaitReceiveTween(x), endScale, receiveTime).SetEase(ease).SetLoops(-1, LoopType.Yoyo);
                }
            }
            else
            {
                // Stops the pulse and sets every slot back to scale 1.
                DOTween.Kill(waitReceiveTween);
                PlayWaitReceiveTween(1);
            }
        }
        /// <summary>
        /// Scales only slots in state 1 by the tween value; all others are held at 1.
        /// </summary>
        void PlayWaitReceiveTween(float factor)
        {
            for (int i = 0; i < RewardList.Count; i++)
            {
                var item = RewardList.GetItem(i);
                // Example: with startScale 0.8 and endScale 1.2, receivable icons swing between
                // 0.8 and 1.2.
                item.CommonScale = item.CommonState == 1 ? Vector3.one * factor : Vector3.one;
                item.RareScale = item.RareState == 1 ? Vector3.one * factor : Vector3.one;
            }
        }
        void RefreshNodeList()
        {
            var identify = "S" + UIDataUtils.GetSeasonUseS11(SeasonId);
            // One node per level from 1 to maxLevel, stored at index level - 1.
            for (int i = 1; i <= maxLevel; i++)
            {
                var item = UIBinding.UIBindingHelper.GetItem(i - 1, NodeList);
                item.Level = i;
                // Node score is the points between this level's minimum and the previous level's;
                // level 1 uses its own minimum. For example, minimums of 100 and 250 give level 2
                // a score of 150.
                int scoreOfPres = rwdCfg.GetLevelMinScore(season.id, item.Level);
                int scoreNeed = i == 1 ? 0 : rwdCfg.GetLevelMinScore(season.id, i - 1);
                item.Score =scoreOfPres - scoreNeed; 

                // Nodes line up with reward columns: level 1 at 0, level 2 at 230.
                item.AnchorPos = new Vector2((i - 1) * rewardItemSize.x, 0);
                // Nodes above the unlock cap use the gray icon.
                var isLock = item.Level > unlockMaxLevel;
                item.NodeIcon = !isLock ? identify + "_Icon_XP_02" : identify + "_Icon_XP_02_Gray";
            }
            // Removes nodes beyond maxLevel left over from a season with more levels.
            PageHepler.RemoveMoreoutItem(maxLevel, NodeList);
        }
        /// <summary>
        /// 获取当前能领取奖励的最大等级
        /// </summary>
        /// <returns></returns>
        int GetUnlockMaxLev()
        {
            // The config cap depends on the season's current day index and on the user profile's
            // Zoom value.
            var zoom = Singleton<UserProfile>.Inst.Zoom;
            int packageIdxAtSeasonSecondOfDay = sznManCfg.GetDayIdxAtSeason(season);
            int unlockMaxLevel = rwdCfg.GetUnlockMaxLevel(season.id, packageIdxAtSeasonSecondOfDay, zoom);
            // Privilege adds AdvanceLev levels, unless the privilege purchase animation is still
            // running.
            if (ProfileMgr.SeasonManualProfile.HasPrivilege() && !TipPage_PurchaseSMSuccess.IsTweening)
            {
                unlockMaxLevel += sznManCfg.AdvanceLev;
            }
            // Example: config cap 20 plus AdvanceLev 5 gives 25, which is kept because maxLevel is
            // 50; it is never above maxLevel.
            return Mathf.Min(unlockMaxLevel, maxLevel);
        }
        /// <summary>
        /// 未满级遮罩宽度
        /// </summary>
        void RefreshLockBoard()
        {
            // Below max level the mask covers the levels after CurLevel plus paddingHorizontal.y;
            // at max level nothing is covered.
            if (!IsMaxLevel)
            {
                LockSize = new Vector2((maxLevel - CurLevel) * rewardItemSize.x + paddingHorizontal.y, 530);
            }
            else
                LockSize = Vector2.zero;
        }
        /// <summary>
        /// 获取当前可以领取的第一个item的索引
        /// </summary>
        /// <returns></returns>
        int GetFirstCanReceiveItemIndex()
        {
            // Returns the index of the first item with a common or rare slot in state 1, or -1
            // when none is receivable.
            for (int i = 0; i < RewardList.Count; i++)
            {
                var item = RewardList.GetItem(i);
                if (item.CommonState == 1 || item.RareState == 1)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// 滚动到可领取奖励的前两个item
        /// </summary>
        /// <param name="targetIndex"></param>
        void AutoFocus(int targetIndex)
        {
            // A negative target leaves the scroll untouched and marks the move as done at once.
            IsMoveEnd = false;
            if (targetIndex < 0)
            {
                IsMoveEnd = true;
                return;
            }
            // Passes item width, left padding and total content width to the scroll helper; its
            // completion callback sets IsMoveEnd.
            scroll.MoveTargetToStartPosition(targetIndex, rewardItemSize.x, 0, paddingHorizontal.x, totalContentWidth, 0, () =>
            {
                IsMoveEnd = true;
            });
        }
        #endregion

        #region component
        /// <summary>
        /// Returns to the previous page.
        /// </summary>
        protected override void OnTapClose()
        {
            PageMgr.ReturnPage();
        }
        void OnTapHelp()
        {
            PageMgr.ShowTipPage("PopPage_SeasonManualHelp");
        }
        /// <summary>
        /// After the season's close time, a tip is shown instead of the theme plane page.
        /// </summary>
        void ViewTopicPlaneHelp()
        {
            if (season.closeTimestamp <= MonoSingleton<TimeManager>.Inst.ServerTimestamp)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("SeasonGuideEnded");
                return;
            }

            PageMgr.ShowPopPage("TipPage_ThemePlane");
        }
        void GoBuyPrivilege()
        {
            if (season.closeTimestamp <= MonoSingleton<TimeManager>.Inst.ServerTimestamp)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("SeasonGuideEnded");
                return;
            }
            PageHepler.ToStore(PageHepler.StoreType.SeasonManual);
        }
        /// <summary>
        /// Checks in order: season ended, then level already at the unlock cap; the buy popup opens
        /// only if both pass.
        /// </summary>
        void PurchaseLevel()
        {
            if (season.closeTimestamp <= MonoSingleton<TimeManager>.Inst.ServerTimestamp)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("SeasonGuideEnded");
                return;
            }
            if (CurLevel >= unlockMaxLevel)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("LevelRewardNotOpen");
                return;
            }
            PageMgr.ShowPopPage("PopPage_BuySMLevel");
        }
        /// <summary>
        /// 购买等级成功
        /// </summary>
        public void OnPurchaseLevelSuccess(int oldLevel)
        {
            // Recomputes levels from the profile's season and score, then animates from oldLevel
            // without pre-scrolling. The animation's completion does the full refresh, so the
            // reward list is not rebuilt here.
            var seasonId = ProfileMgr.SeasonManualProfile.GetSeasonId();
            var currentScore = ProfileMgr.SeasonManualProfile.GetCurrentScore();
            ScoreLevel = rwdCfg.GetLevel(seasonId, currentScore);
            unlockMaxLevel = GetUnlockMaxLev();
            CurLevel = Mathf.Min(ScoreLevel, unlockMaxLevel);
            PlayLevelChangeTween(oldLevel, CurLevel,false);
        }
        /// <summary>
        /// 领取奖励成功
        /// </summary>
        public void OnReceiveRewardSuccess()
        {
            // Receiving a reward changes slot states, so the whole page is recomputed.
            OnUserProfileUpdate();
        }
        /// <summary>
        /// 王牌宝箱帮助按钮
        /// </summary>
        void ShowTreasureHelp()
        {
            // The treasure content shows only at max level with privilege; otherwise a tip
            // explains which condition is missing.
            if (!IsMaxLevel)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("AceVaultUnlockCond");
                return;
            }
            if (!HasPrivilege)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("AceVaultOpenRequirement");
                return;
            }

            PageMgr.ShowTipPage("PopPage_SMBoxContent");
        }
        /// <summary>
        /// Does nothing until a special reward has been displayed.
        /// </summary>
        public void OnTapSpecialReward()
        {
            if (curRewardItem != null)
            {
                var res = curRewardItem.rareRes;
                // When k1 starts with "chest", k2 is parsed as an integer chest id, and int.Parse
                // throws if it is not numeric; any other reward uses the generic reward bubble.
                if (res.k1.StartsWith("chest"))
                {
                    PageHepler.CallChestBubble(int.Parse(res.k2), -1, BubbleDirection.Down);
                }
                else
                {
                    MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(res, BubbleDirection.Down, 0d, 0f);
                }
            }
        }
        public void OnTapSeasonPoint()
        {
            // The localized text must split into exactly two lines, title and message; otherwise
            // no bubble is shown.
            var parts = LanguageManager.GetValue("ActRwd_SeasonPoint").Split('\n');
            if (parts.Length == 2)
            {
                var param = PageParam.Hash("title", parts[0], "msg", parts[1]);
                MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.Up, param);
            }
        }
        public void OnTapTreasureInfo()
        {
            PageMgr.ShowTipPage("PopPage_SMBoxContent");
        }
        /// <summary>
        /// 获取第一个未领取常规奖励的等级
        /// </summary>
        /// <returns></returns>
        public int GetFirstReceivableRwd(out bool isAdv)
        {
            // Returns the index of the first item with a receivable slot. At one index the common
            // slot is checked first, so isAdv is true only when the hit is the rare slot. It
            // returns -1 with isAdv false when nothing is receivable.
            isAdv = false;
            for (int i = 0; i < RewardList.Count; i++)
            {
                var item = RewardList.GetItem(i);
                if (item.CommonState == 1)
                    return i;
                if (item.RareState == 1)
                {
                    isAdv = true;
                    return i;
                }
            }
            return -1;
        }
       
        #endregion
    }
}
