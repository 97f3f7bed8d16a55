/*
 * Drives the hangar's main screen: a data-bound page whose public properties and UIBinding
 * collections are filled from ProfileMgr, CfgDataCollection and the MonoSingleton<Han> plane
 * display. OnCreate takes a baseline of owned weapons and hooks ad availability. OnBringIn
 * refreshes everything, subscribes to Messenger events and starts a one-second InvokePerSec tick,
 * and OnDismiss removes those subscriptions and cancels the timers. A plane change arrives as
 * MSG_ChangePlane and runs through OnChangePlane into SetPlaneAndCategoryAndState, which derives
 * the plane's state, price, dots, category list, weapons and attribute bars in a fixed order.
 * Several flags are popped from SGData, and the remaining public methods are button handlers that
 * open pages or show tips.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using GA;
using TapjoyUnity;
using UIBinding;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.Scripting;
using Dravinix;

namespace VelviVo
{
    [AutoMapping]
    [Page(UID = "MainPage")]
    [UpdateHook(HookType.ViewUpdate)]
    public class MainPage : AbstractPage
    {
        /// <summary>
        /// Anchors for tip bubbles. missileTrans and cannonTrans carry the new-weapon bubble in
        /// CheckNewWeapons, onlineMatchTrans carries the 4 vs 4 bubble in OnBringIn, and expTrans
        /// is made the selected object before the exp bubble opens.
        /// </summary>
        public RectTransform missileTrans;
        public RectTransform cannonTrans;
        public RectTransform onlineMatchTrans;
        public RectTransform socialTrans;
        public RectTransform dailyTaskTrans;
        public RectTransform labTrans;
        public RectTransform mapTrans;
        public RectTransform worldTrans;
        public RectTransform expTrans;

        /// <summary>
        /// Found among the children in OnCreate and checked by ShowMedalBubble; OnBringIn only
        /// calls that after the GetAttr tutorial stage is complete.
        /// </summary>
        private MainPageMedalBubble _medalBubble;

        /// <summary>
        /// Set to true by the first RefreshProfile call and never reset in this class.
        /// </summary>
        private bool _pageInited = false;
        private GameObject _lastCallBubbleGo;
        /// <summary>
        /// Snapshots of owned cannon and missile codes. CheckNewWeapons diffs the current lists
        /// against them to find newly received weapons. OnCreate fills them first, and each diff
        /// replaces them.
        /// </summary>
        private List<string> ownCannonWeapons = null;
        private List<string> ownMissileWeapons = null;

        /// <summary>
        /// Optional scene reference; the Unity object bool conversion lets CheckMedalStage and
        /// OnDismiss skip it when it is unassigned or destroyed.
        /// </summary>
        public MainMedalLadderContext mainMedalLadderContext;
        /// <summary>
        /// Optional scroll tip that InvokePerSec refreshes each second with the maintenance flag;
        /// Refresh sets its switchSec to -1.
        /// </summary>
        public MainPage_ScrollTip pageScrollTip;
        private SeasonManualCfgSeason smSeasonItem;
        private AdManager _adMgr;
        /// <summary>
        /// Seconds left before maintenance, counted down once per InvokePerSec tick. A value of -1
        /// means no notice is pending. MSG_MaintainNotify sets it, and OnDismiss puts it back to
        /// -1.
        /// </summary>
        private double _maintainLeftTime = -1;
        public static int NotifyIntervalTime = 600;
        /// <summary>
        /// Daily cap on free-diamond claims. RefreshFreeDiamondState uses it to show the remaining
        /// count, and ClickFree uses it to refuse more ads.
        /// </summary>
        private const int FreeDiamondLimit = 10;

        /// <summary>
        /// Each public property in this block forwards to a private UIBinding property field
        /// declared further down, and every setter passes shouldUpdate:false to SetValue.
        /// </summary>
        public string Avatar
        {
            get => _privateAvatarProperty.GetValue();
            
            set => _privateAvatarProperty.SetValue(value, shouldUpdate:false);
        }

        public string UserAlias
        {
            get => _privateUserAliasProperty.GetValue();
            
            set => _privateUserAliasProperty.SetValue(value, shouldUpdate:false);
        }

        public bool IsVip
        {
            get => _privateIsVipProperty.GetValue();
            
            set => _privateIsVipProperty.SetValue(value, shouldUpdate:false);
        }

        public int Level
        {
            get => _privateLevelProperty.GetValue();
            
            set => _privateLevelProperty.SetValue(value, shouldUpdate:false);
        }

        public float ExpProgress
        {
            get => _privateExpProgressProperty.GetValue();
            
            set => _privateExpProgressProperty.SetValue(value, shouldUpdate:false);
        }
        public int VSPoint
        {
            get => _privateVSPointProperty.GetValue();
            set => _privateVSPointProperty.SetValue(value, shouldUpdate:false);
        }

        public string MissileNum
        {
            get => _privateMissileNumProperty.GetValue();
            
            set => _privateMissileNumProperty.SetValue(value, shouldUpdate:false);
        }

        public string CannonNum
        {
            get => _privateCannonNumProperty.GetValue();
            
            set => _privateCannonNumProperty.SetValue(value, shouldUpdate:false);
        }

        public string BombNum
        {
            get => _privateBombNumProperty.GetValue();
            
            set => _privateBombNumProperty.SetValue(value, shouldUpdate:false);
        }

        public string MissileIcon
        {
            get => _privateMissileIconProperty.GetValue();
            
            set => _privateMissileIconProperty.SetValue(value, shouldUpdate:false);
        }

        public string CannonIcon
        {
            get => _privateCannonIconProperty.GetValue();
            
            set => _privateCannonIconProperty.SetValue(value, shouldUpdate:false);
        }

        public string BombIcon
        {
            get => _privateBombIconProperty.GetValue();
            
            set => _privateBombIconProperty.SetValue(value, shouldUpdate:false);
        }

        public bool MissileAdvance
        {
            get => _privateMissileAdvanceProperty.GetValue();
            
            set => _privateMissileAdvanceProperty.SetValue(value, shouldUpdate:false);
        }

        public bool CannonAdvance
        {
            get => _privateCannonAdvanceProperty.GetValue();
            
            set => _privateCannonAdvanceProperty.SetValue(value, shouldUpdate:false);
        }

        public bool BombAdvance
        {
            get => _privateBombAdvanceProperty.GetValue();
            
            set => _privateBombAdvanceProperty.SetValue(value, shouldUpdate:false);
        }

        public bool BombUnlocked
        {
            get => _privateBombUnlockedProperty.GetValue();
            
            set => _privateBombUnlockedProperty.SetValue(value, shouldUpdate:false);
        }

        public bool ShowBombTip
        {
            get => _privateShowBombTipProperty.GetValue();
            
            set => _privateShowBombTipProperty.SetValue(value, shouldUpdate:false);
        }

        public string CurrentPlaneShortName
        {
            get => _privateCurrentPlaneShortNameProperty.GetValue();
            
            set => _privateCurrentPlaneShortNameProperty.SetValue(value, shouldUpdate:false);
        }

        public string CurrentPlaneName
        {
            get => _privateCurrentPlaneNameProperty.GetValue();
            
            set => _privateCurrentPlaneNameProperty.SetValue(value, shouldUpdate:false);
        }

        public string CurPlaneClass
        {
            get => _privateCurPlaneClassProperty.GetValue();
            
            set => _privateCurPlaneClassProperty.SetValue(value, shouldUpdate:false);
        }

        public string CurPlaneScore
        {
            get => _privateCurPlaneScoreProperty.GetValue();
            
            set => _privateCurPlaneScoreProperty.SetValue(value, shouldUpdate:false);
        }

        public Color ClassTextColor
        {
            get => _privateClassTextColorProperty.GetValue();
            
            set => _privateClassTextColorProperty.SetValue(value, shouldUpdate:false);
        }

        public string CurPlaneType
        {
            get => _privateCurPlaneTypeProperty.GetValue();
            
            set => _privateCurPlaneTypeProperty.SetValue(value, shouldUpdate:false);
        }

        public int CurPlaneState
        {
            get => _privateCurPlaneStateProperty.GetValue();
            
            set => _privateCurPlaneStateProperty.SetValue(value, shouldUpdate:false);
        }

        public string PlaneLockCondition
        {
            get => _privatePlaneLockConditionProperty.GetValue();
            
            set => _privatePlaneLockConditionProperty.SetValue(value, shouldUpdate:false);
        }

        public int CostVal
        {
            get => _privateCostValProperty.GetValue();
            
            set => _privateCostValProperty.SetValue(value, shouldUpdate:false);
        }

        public string CostIcon
        {
            get => _privateCostIconProperty.GetValue();
            
            set => _privateCostIconProperty.SetValue(value, shouldUpdate:false);
        }

        public bool MoneyEnough
        {
            get => _privateMoneyEnoughProperty.GetValue();
            
            set => _privateMoneyEnoughProperty.SetValue(value, shouldUpdate:false);
        }

        public bool NewUnlockPlane
        {
            get => _privateNewUnlockPlaneProperty.GetValue();
            
            set => _privateNewUnlockPlaneProperty.SetValue(value, shouldUpdate:false);
        }

        public bool CurPlaneTechCanUpdate
        {
            get => _privateCurPlaneTechCanUpdateProperty.GetValue();
            
            set => _privateCurPlaneTechCanUpdateProperty.SetValue(value, shouldUpdate:false);
        }

        public bool TaskVisible
        {
            get => _privateTaskVisibleProperty.GetValue();
            
            set => _privateTaskVisibleProperty.SetValue(value, shouldUpdate:false);
        }

        public bool FirstChargeVisible
        {
            get => _privateFirstChargeVisibleProperty.GetValue();
            
            set => _privateFirstChargeVisibleProperty.SetValue(value, shouldUpdate:false);
        }

        public string FirstChargeTime
        {
            get => _privateFirstChargeTimeProperty.GetValue();
            
            set => _privateFirstChargeTimeProperty.SetValue(value, shouldUpdate:false);
        }

        public bool FisrtChargeBought
        {
            get => _privateFisrtChargeBoughtProperty.GetValue();
            
            set => _privateFisrtChargeBoughtProperty.SetValue(value, shouldUpdate:false);
        }

        public bool PilotVisible
        {
            get => _privatePilotVisibleProperty.GetValue();
            
            set => _privatePilotVisibleProperty.SetValue(value, shouldUpdate:false);
        }

        public bool Unlocking
        {
            get => _privateUnlockingProperty.GetValue();
            
            set => _privateUnlockingProperty.SetValue(value, shouldUpdate:false);
        }

        public int AliasType
        {
            get => _privateAliasTypeProperty.GetValue();
            
            set => _privateAliasTypeProperty.SetValue(value, shouldUpdate:false);
        }

        public bool ShowMaintain
        {
            get => _privateShowMaintainProperty.GetValue();
            
            set => _privateShowMaintainProperty.SetValue(value, shouldUpdate:false);
        }

        public string MaintainLeftTime
        {
            get => _privateMaintainLeftTimeProperty.GetValue();
            
            set => _privateMaintainLeftTimeProperty.SetValue(value, shouldUpdate:false);
        }

        public string ThemePlaneTip
        {
            get => _privateThemePlaneTipProperty.GetValue();
            
            set => _privateThemePlaneTipProperty.SetValue(value, shouldUpdate:false);
        }

        public bool IsThemePlane
        {
            get => _privateIsThemePlaneProperty.GetValue();
            
            set => _privateIsThemePlaneProperty.SetValue(value, shouldUpdate:false);
        }

        public bool ThemePlanePosition
        {
            get => _privateThemePlanePositionProperty.GetValue();
            
            set => _privateThemePlanePositionProperty.SetValue(value, shouldUpdate:false);
        }

        public Vector2 IndexDotsRectSize
        {
            get => _privateIndexDotsRectSizeProperty.GetValue();
            
            set => _privateIndexDotsRectSizeProperty.SetValue(value, shouldUpdate:false);
        }

        public Vector2 PrePlanePos
        {
            get => _privatePrePlanePosProperty.GetValue();
            
            set => _privatePrePlanePosProperty.SetValue(value, shouldUpdate:false);
        }

        public Vector2 NextPlanePos
        {
            get => _privateNextPlanePosProperty.GetValue();
            
            set => _privateNextPlanePosProperty.SetValue(value, shouldUpdate:false);
        }

        public float BubbleAlpha
        {
            get => _privateBubbleAlphaProperty.GetValue();
            
            set => _privateBubbleAlphaProperty.SetValue(value, shouldUpdate:false);
        }

        /// <summary>
        /// RefreshPlaneCategory fills PlaneCategoryList, RefreshDots fills PageIdxDots, RefreshAttr
        /// fills AttrList, and PageHepler.Init seeds EconomyList in OnCreate.
        /// </summary>
        public UIBinding.Collection<PlaneCategoryModel> PlaneCategoryList { get => _privatePlaneCategoryList; }
        public UIBinding.Collection<IdxDotModel> PageIdxDots { get => _privatePageIdxDots; }
        public UIBinding.Collection<AttrProgressModel> AttrList { get => _privateAttrList; }
        public UIBinding.Collection<EconomyModel> EconomyList { get => _privateEconomyList; }

        private readonly Property<string> _privateAvatarProperty = new Property<string>();
        private readonly Property<string> _privateUserAliasProperty = new Property<string>();
        private readonly BoolProperty _privateIsVipProperty = new BoolProperty();
        private readonly IntProperty _privateLevelProperty = new IntProperty();
        private readonly FloatProperty _privateExpProgressProperty = new FloatProperty();
        private readonly IntProperty _privateVSPointProperty = new IntProperty();
        private readonly Property<string> _privateMissileNumProperty = new Property<string>();
        private readonly Property<string> _privateCannonNumProperty = new Property<string>();
        private readonly Property<string> _privateBombNumProperty = new Property<string>();
        private readonly Property<string> _privateMissileIconProperty = new Property<string>();
        private readonly Property<string> _privateCannonIconProperty = new Property<string>();
        private readonly Property<string> _privateBombIconProperty = new Property<string>();
        private readonly BoolProperty _privateMissileAdvanceProperty = new BoolProperty();
        private readonly BoolProperty _privateCannonAdvanceProperty = new BoolProperty();
        private readonly BoolProperty _privateBombAdvanceProperty = new BoolProperty();
        private readonly Property<bool> _privateBombUnlockedProperty = new Property<bool>();
        private readonly Property<bool> _privateShowBombTipProperty = new Property<bool>();
        private readonly Property<string> _privateCurrentPlaneShortNameProperty = new Property<string>();
        private readonly Property<string> _privateCurrentPlaneNameProperty = new Property<string>();
        private readonly Property<string> _privateCurPlaneClassProperty = new Property<string>();
        private readonly Property<string> _privateCurPlaneScoreProperty = new Property<string>();
        private readonly ColorProperty _privateClassTextColorProperty = new ColorProperty();
        private readonly Property<string> _privateCurPlaneTypeProperty = new Property<string>();
        private readonly IntProperty _privateCurPlaneStateProperty = new IntProperty();
        private readonly Property<string> _privatePlaneLockConditionProperty = new Property<string>();
        private readonly IntProperty _privateCostValProperty = new IntProperty();
        private readonly Property<string> _privateCostIconProperty = new Property<string>();
        private readonly BoolProperty _privateMoneyEnoughProperty = new BoolProperty();
        private readonly BoolProperty _privateNewUnlockPlaneProperty = new BoolProperty();
        private readonly BoolProperty _privateCurPlaneTechCanUpdateProperty = new BoolProperty();
        private readonly BoolProperty _privateTaskVisibleProperty = new BoolProperty();
        private readonly BoolProperty _privateFirstChargeVisibleProperty = new BoolProperty();
        private readonly Property<string> _privateFirstChargeTimeProperty = new Property<string>();
        private readonly Property<bool> _privateFisrtChargeBoughtProperty = new Property<bool>();
        private readonly BoolProperty _privatePilotVisibleProperty = new BoolProperty();
        private readonly BoolProperty _privateUnlockingProperty = new BoolProperty();
        private readonly IntProperty _privateAliasTypeProperty = new IntProperty();
        private readonly BoolProperty _privateShowMaintainProperty = new BoolProperty();
        private readonly Property<string> _privateMaintainLeftTimeProperty = new Property<string>();
        private readonly Property<string> _privateThemePlaneTipProperty = new Property<string>();
        private readonly BoolProperty _privateIsThemePlaneProperty = new BoolProperty();
        private readonly BoolProperty _privateThemePlanePositionProperty = new BoolProperty();
        private readonly Property<Vector2> _privateIndexDotsRectSizeProperty = new Property<Vector2>();
        private readonly Property<Vector2> _privatePrePlanePosProperty = new Property<Vector2>();
        private readonly Property<Vector2> _privateNextPlanePosProperty = new Property<Vector2>();
        private readonly FloatProperty _privateBubbleAlphaProperty = new FloatProperty();
        private readonly UIBinding.Collection<PlaneCategoryModel> _privatePlaneCategoryList = new UIBinding.Collection<PlaneCategoryModel>();
        private readonly UIBinding.Collection<IdxDotModel> _privatePageIdxDots = new UIBinding.Collection<IdxDotModel>();
        private readonly UIBinding.Collection<AttrProgressModel> _privateAttrList = new UIBinding.Collection<AttrProgressModel>();
        /// <summary>
        /// Display plane codes for the current plane's category, fetched from Han in
        /// SetPlaneAndCategoryAndState and ShowThemePlaneTime. RefreshDots makes one dot per entry
        /// and looks up CurrentPlane in it, so this list must be set before RefreshDots runs.
        /// </summary>
        public List<string> CurrentCategoryPlanes = new List<string>();
        private UIBinding.Collection<EconomyModel> _privateEconomyList = new UIBinding.Collection<EconomyModel>();

        /// <summary>
        /// Code of the plane on show. SetPlaneAndCategoryAndState writes it, and it is read by the
        /// attribute, category-bubble, purchase and theme-plane timer code.
        /// </summary>
        public string CurrentPlane { get; set; }

        /// <summary>
        /// Egg plane code paired with CurrentPlane, written together with it; it is empty or
        /// whitespace when no egg variant is shown.
        /// </summary>
        public string CurrentEggPlane { get; set; }
        public string ThemePlaneTime
        {
            get => _privateThemePlaneTimeProperty.GetValue();
            
            set => _privateThemePlaneTimeProperty.SetValue(value, shouldUpdate:false);
        }

        public bool ReturnTaskVisible
        {
            get => _privateReturnTaskVisibleProperty.GetValue();
            
            set => _privateReturnTaskVisibleProperty.SetValue(value, shouldUpdate:false);
        }

        public bool ChanmpiosVisable
        {
            get => _privateChanmpiosVisableProperty.GetValue();
            
            set => _privateChanmpiosVisableProperty.SetValue(value, shouldUpdate:false);
        }

        public bool GiftVisible
        {
            get => _privateGiftVisibleProperty.GetValue();
            
            set => _privateGiftVisibleProperty.SetValue(value, shouldUpdate:false);
        }

        public bool RecruitsActVisible
        {
            get => _privateRecruitsActVisibleProperty.GetValue();
            
            set => _privateRecruitsActVisibleProperty.SetValue(value, shouldUpdate:false);
        }

        public bool IsEggPlane
        {
            get => _privateIsEggPlaneProperty.GetValue();
            
            set => _privateIsEggPlaneProperty.SetValue(value, shouldUpdate:false);
        }

        public string EggActIcon
        {
            get => _privateEggActIconProperty.GetValue();
            
            set => _privateEggActIconProperty.SetValue(value, shouldUpdate:false);
        }

        public string EggActName
        {
            get => _privateEggActNameProperty.GetValue();
            
            set => _privateEggActNameProperty.SetValue(value, shouldUpdate:false);
        }

        public string EggPlaneLeftTime
        {
            get => _privateEggPlaneLeftTimeProperty.GetValue();
            
            set => _privateEggPlaneLeftTimeProperty.SetValue(value, shouldUpdate:false);
        }

        private readonly Property<string> _privateThemePlaneTimeProperty = new Property<string>();
        private readonly BoolProperty _privateReturnTaskVisibleProperty = new BoolProperty();
        private readonly Property<bool> _privateChanmpiosVisableProperty = new Property<bool>();
        private readonly Property<bool> _privateGiftVisibleProperty = new Property<bool>();
        private readonly Property<bool> _privateRecruitsActVisibleProperty = new Property<bool>();
        private readonly Property<bool> _privateIsEggPlaneProperty = new Property<bool>();
        private readonly Property<string> _privateEggActIconProperty = new Property<string>();
        private readonly Property<string> _privateEggActNameProperty = new Property<string>();
        private readonly Property<string> _privateEggPlaneLeftTimeProperty = new Property<string>();

        public bool ReviewEntryVisible
        {
            get => _privateReviewEntryVisibleProperty.GetValue();
            
            set => _privateReviewEntryVisibleProperty.SetValue(value, shouldUpdate:false);
        }
        public UIBinding.Collection<ReviewEntryItem> ReviewIAPEntryList { get => _privateReviewIAPEntryList; }

        private readonly Property<bool> _privateReviewEntryVisibleProperty = new Property<bool>();
        private readonly UIBinding.Collection<ReviewEntryItem> _privateReviewIAPEntryList = new UIBinding.Collection<ReviewEntryItem>();

        public bool SelvabexSignVisible
        {
            get => _privateSelvabexSignVisibleProperty.GetValue();
            
            set => _privateSelvabexSignVisibleProperty.SetValue(value, shouldUpdate:false);
        }

        private readonly Property<bool> _privateSelvabexSignVisibleProperty = new Property<bool>();
        public bool TutorialHide
        {
            get => _privateTutorialHideProperty.GetValue();
            
            set => _privateTutorialHideProperty.SetValue(value, shouldUpdate:false);
        }

        public bool WorldWarEnabled
        {
            get => _privateWorldWarEnabledProperty.GetValue();
            
            set => _privateWorldWarEnabledProperty.SetValue(value, shouldUpdate:false);
        }

        public bool HasTask
        {
            get => _privateHasTaskProperty.GetValue();
            
            set => _privateHasTaskProperty.SetValue(value, shouldUpdate:false);
        }

        public bool CanReceive
        {
            get => _privateCanReceiveProperty.GetValue();
            
            set => _privateCanReceiveProperty.SetValue(value, shouldUpdate:false);
        }

        public string CurTask
        {
            get => _privateCurTaskProperty.GetValue();
            
            set => _privateCurTaskProperty.SetValue(value, shouldUpdate:false);
        }

        public string FreeDiamondTime
        {
            get => _privateFreeDiamondTimeProperty.GetValue();
            
            set => _privateFreeDiamondTimeProperty.SetValue(value, shouldUpdate:false);
        }

        public bool FreeDiamondEnable
        {
            get => _privateFreeDiamondEnableProperty.GetValue();
            
            set => _privateFreeDiamondEnableProperty.SetValue(value, shouldUpdate:false);
        }
        public int FreeDiamondAmount
        {
            get => _privateFreeDiamondAmountProperty.GetValue();
            
            set => _privateFreeDiamondAmountProperty.SetValue(value, shouldUpdate:false);
        }
        private readonly Property<bool> _privateTutorialHideProperty = new Property<bool>();
        private readonly Property<bool> _privateWorldWarEnabledProperty = new Property<bool>();
        private readonly BoolProperty _privateHasTaskProperty = new BoolProperty();
        private readonly BoolProperty _privateCanReceiveProperty = new BoolProperty();
        private readonly Property<string> _privateCurTaskProperty = new Property<string>();
        private readonly Property<string> _privateFreeDiamondTimeProperty = new Property<string>();
        private readonly Property<bool> _privateFreeDiamondEnableProperty = new Property<bool>();
        private readonly IntProperty _privateFreeDiamondAmountProperty = new IntProperty();
        /// <summary>
        /// Localized description of the current newbie task. CheckNewbieTask keeps it so OnTapGo
        /// can pass the same text to RcvTaskRwd.
        /// </summary>
        private string _taskDesc;

        public override void OnCreate()
        {
            // Setup that runs once per page instance, before any OnBringIn; everything OnBringIn
            // diffs or updates in place must exist by then.
            _medalBubble = GetComponentInChildren<MainPageMedalBubble>();
            // Seeds EconomyList with the gold and diamond entries; RefreshEconomy later updates
            // these in place instead of rebuilding them.
            PageHepler.Init(EconomyList, "gold", "diamond");
            // Baseline for CheckNewWeapons. Without it the first Except call would receive a null
            // list, and Except throws ArgumentNullException on a null argument.
            RefreshOwnWeapons();
            // FindObjectOfType returns null when no AdManager is in the scene, so the availability
            // hook is only added when one exists; the handler refreshes the free-diamond button.
            _adMgr = FindObjectOfType<AdManager>();
            if (_adMgr != null)
            {
                _adMgr.RewardVideoAdAvailabilityChange += RefreshFreeDiamondState;
            }
               
        }

        /// <summary>
        /// Double-tap handler added in AddListener. The camera close-up runs only when no tutorial
        /// is working, the gesture started inside FingerRect's area, and PageHepler reports the
        /// main page active and uncovered.
        /// </summary>
        public void OnDoubleTapEvt(TapGesture gesture)
        {
            if (MonoSingletonAC<TutorialMgr>.Inst.IsWork)
            {
                return;
            }

            if (MonoSingleton<FingerRect>.Inst.Contains(gesture.StartPosition) && PageHepler.IsMainPageActiveAndNoBeCover())
            {
                MonoSingleton<CameraCloseUp>.Inst.Action();
            }
        }

        /// <summary>
        /// Runs each time the page is shown. It turns the 3D camera on, refreshes Han's plane names
        /// and hides the map UI before Refresh reads the displayed plane.
        /// </summary>
        public override void OnBringIn()
        {
            MonoSingleton<Han>.Inst.Active3DCamera();
            MonoSingleton<Han>.Inst.RefreshShowPlaneNames();
            MonoSingleton<Level2>.Inst.SetMapUIActive(false);
            // Refresh runs before AddListener, so the first fill is direct and not driven by
            // messages. AddListener then starts the one-second InvokePerSec tick.
            Refresh();
            AddListener();
            // Compares owned weapons with the snapshot, so a weapon received while the page was
            // hidden gets its bubble now.
            CheckNewWeapons();
            HangarGuider.Inst.ResetState();
            StartCheckAvatar();
            StartCheckEmoji();
            StartCheckEggPlane();
            // The medal bubble check waits until the GetAttr tutorial stage is complete.
            if (ProfileMgr.TutorialProfile.IsComplete(TutorialStage.GetAttr))
            {
                ShowMedalBubble();
            }
            // Shows the sign-in entry only on the Selvabex channel.
            SelvabexSignVisible = GameConfigExtensions.IsSelvabexChannel();
            
            // The 4 vs 4 unlock bubble appears while that mode is open but the local profile has
            // not marked it unlocked. It is anchored to the Fight child of onlineMatchTrans,
            // pointing right.
            if (!ProfileMgr.LocalUserProfile.IsPVP4Unlock && GameFuncMgr.IsPvp4Opened())
            {
                BubbleUnit.ShowBubble(onlineMatchTrans,
                    PageParam.Hash(("msg", LanguageManager.GetValue("FunctionUnlocked", "4 vs 4")), ("bodySize", new Vector2(300f, 100f)), ("button", onlineMatchTrans.Find("Fight") as RectTransform), ("bodyPosOffset", 23f)), BubbleDirection.Right);
            }
        }

        /// <summary>
        /// Runs after the bring-in finishes. It lets AutoPopPageManager open its queued pages, then
        /// handles SGData routing and plane showcases.
        /// </summary>
        public override void OnFinishBringIn()
        {
            base.OnFinishBringIn();
            
            MonoSingletonAC<AutoPopPageManager>.Inst.AutoPop();

            // If SGData asks to go straight to the map, to the champions league, or to another
            // page on leaving the airbase, the chest flag is left untouched and no chest animation
            // plays.
            bool ExitAirbaseToWhere = SGData.HasKey("ExitAirbaseToWhere");
            if (!(SGData.HasKey("DirectEnterMapUI") || SGData.HasKey("DirectEnterChampionsLeague") || ExitAirbaseToWhere))
            {
                // A chest id above zero opens the chest animation page with that id; zero or
                // negative values open nothing.
                int chestId = SGData.PopInt("newChestFlag");
                if (chestId > 0)
                {
                    PageMgr.ShowTipPage("PopPage_ChestAnim",PageParam.Hash(("chestId",chestId)));
                }
            }
            
            if (ExitAirbaseToWhere)
            {
                // The stored target is popped and compared; only PopPage_LeaderboardPage is
                // handled, opening the top-players tab, and any other value opens nothing.
                string param = SGData.PopString("ExitAirbaseToWhere");
                if (param== "PopPage_LeaderboardPage")
                {
                    PageMgr.ShowPopTabPage("PopPage_LeaderboardPage", "Leaderboard_TopPlayers");
                }
            }
            // Showcases a queued purchased plane and applies a queued proto-plane refresh, then
            // sets the garage environment volume scale to 1.
            ShowPurchaseNewPlane();
            ShowProtoPlane();
            UnitsAudioHelper.SetGarageEnvVolumeScale(1);
        }

        /// <summary>
        /// PageFinishDismiss listener. When PopPage_OA closes, any plane code queued for a showcase
        /// meanwhile is shown.
        /// </summary>
        private void CheckNewPlane(string pageName)
        {
            if (pageName == "PopPage_OA")
            {
                ShowPurchaseNewPlane();
            }
        }
        
        public void ShowPurchaseNewPlane()
        {
            var planeCode = SGData.PopString("@ShowPlaneCode", null, SGData.DataScope.Scene);
            var eggPlaneCode = SGData.PopString("@ShowEggPlaneCode", string.Empty, SGData.DataScope.Scene);
            if (!string.IsNullOrEmpty(planeCode))
            {
                PageHepler.ShowNewPlane(planeCode, eggPlaneCode);
            }
        }

        private void ShowProtoPlane()
        {
            var showProtoPlane = SGData.PopBool("@ShowProtoPlane", false, SGData.DataScope.Scene);
            if (showProtoPlane)
            {
                SetPlaneAndCategoryAndState(CurrentPlane, "");
            }
        }

        /// <summary>
        /// Clears AutoPopPageManager's MainPageReady flag only if the manager still exists, and
        /// hides the medal ladder bubble when that reference is live.
        /// </summary>
        public override void OnDismiss(bool destroyed)
        {
            if (MonoSingletonAC<AutoPopPageManager>.Exist())
            {
                MonoSingletonAC<AutoPopPageManager>.Inst.MainPageReady = false;
            }
            if (mainMedalLadderContext)
                mainMedalLadderContext.ShowBubble = false;

            // Drops any maintenance countdown. A later bring-in starts with the banner hidden
            // until a new MSG_MaintainNotify arrives.
            _maintainLeftTime = -1;
            RemoveListener();
            // Cancels each repeating timer the page may start. InvokePerSec comes from
            // AddListener, ShowThemePlaneTime and RefreshEggPlaneTime from GetPlaneState, and
            // RefreshAvatar from StartCheckAvatar.
            CancelInvoke(nameof(InvokePerSec));
            CancelInvoke(nameof(ShowThemePlaneTime));
            CancelInvoke(nameof(RefreshAvatar));
            CancelInvoke(nameof(RefreshEggPlaneTime));

        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // CancelInvoke with no arguments stops every pending Invoke on this component, so no
            // timer outlives the page object.
            CancelInvoke();
        }

        /// <summary>
        /// Each subscription here has a matching removal in RemoveListener. OnBringIn adds them and
        /// OnDismiss removes them, so the two lists must be changed together.
        /// </summary>
        private void AddListener()
        {
            PlaneCategoryList.OnItemSelect += OnPlaneCategorySelect;
            PageIdxDots.OnItemSelect += OnDotItemSelect;
            Messenger.AddListener("UserProfileUpdate", Refresh);
            Messenger<string, string>.AddListener("MSG_ChangePlane", OnChangePlane);
            // The active-weapon switch and the cannon, missile and bomb amount updates all go to
            // RefreshWeapon, which recomputes all three slots.
            Messenger.AddListener("SwitchActiveWeapon", RefreshWeapon);
            Messenger.AddListener("CannonLeftAmountUpdate", RefreshWeapon);
            Messenger.AddListener("MissileLeftAmountUpdate", RefreshWeapon);
            Messenger.AddListener("BombLeftAmountUpdate", RefreshWeapon);
            Messenger<int>.AddListener("MSG_SellPlane", ChangeFocusPlane);
            Messenger<long>.AddListener("MSG_MaintainNotify",MaintainNotify);
            Messenger.AddListener("MSG_MainPageWeapon", CheckNewWeaponsListener);
            Messenger<string>.AddListener("PageFinishDismiss",CheckNewPlane);
            ExtFingerGestures.OnDoubleTapEvt += OnDoubleTapEvt;
            // Starts the per-second tick with zero delay, so the first InvokePerSec runs right
            // away; RemoveListener cancels it.
            InvokeRepeating(nameof(InvokePerSec), 0f, 1f);
        }

        /// <summary>
        /// Stores the maintenance countdown in seconds; InvokePerSec decrements it from the next
        /// tick on.
        /// </summary>
        private void MaintainNotify(long time)
        {
            _maintainLeftTime = time;
        }

        /// <summary>
        /// Translates the sold plane's index for Han. The offset is 0 when the selected dot is the
        /// first one and -1 otherwise; for example, idx 5 with currentDotIdx 2 passes 4.
        /// </summary>
        public void ChangeFocusPlane(int idx)
        {
            MonoSingleton<Han>.Inst.ChangeFoucsPlaneBySell(idx + (currentDotIdx == 0 ? 0 : -1));
        }

        /// <summary>
        /// Mirror of AddListener. It also cancels the InvokePerSec tick, so a dismissed page stops
        /// counting down maintenance.
        /// </summary>
        private void RemoveListener()
        {
            PlaneCategoryList.OnItemSelect -= OnPlaneCategorySelect;
            PageIdxDots.OnItemSelect -= OnDotItemSelect;
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
            Messenger<string, string>.RemoveListener("MSG_ChangePlane", OnChangePlane);
            Messenger.RemoveListener("SwitchActiveWeapon", RefreshWeapon);
            Messenger.RemoveListener("CannonLeftAmountUpdate", RefreshWeapon);
            Messenger.RemoveListener("MissileLeftAmountUpdate", RefreshWeapon);
            Messenger.RemoveListener("BombLeftAmountUpdate", RefreshWeapon);
            Messenger<int>.RemoveListener("MSG_SellPlane", ChangeFocusPlane);
            Messenger<long>.RemoveListener("MSG_MaintainNotify", MaintainNotify);
            Messenger.RemoveListener("MSG_MainPageWeapon", CheckNewWeaponsListener);
            Messenger<string>.RemoveListener("PageFinishDismiss",CheckNewPlane);
            ExtFingerGestures.OnDoubleTapEvt -= OnDoubleTapEvt;
            CancelInvoke(nameof(InvokePerSec));
        }

        /// <summary>
        /// Starts CheckNewWeaponsUntil by name, so it can be stopped by name. The check waits until
        /// PageMgr reports no pop page open.
        /// </summary>
        private void CheckNewWeaponsListener()
        {
            StartCoroutine(nameof(CheckNewWeaponsUntil));
        }

        /// <summary>
        /// WaitUntil re-evaluates AnyPopPageOn every frame and resumes on the first frame it
        /// returns false.
        /// </summary>
        private IEnumerator CheckNewWeaponsUntil()
        {
            yield return new WaitUntil(() => !PageMgr.AnyPopPageOn());
            CheckNewWeapons();
        }

        /// <summary>
        /// Polls only when the profile has time-limited avatars and RefreshAvatar is not already
        /// repeating, so repeated bring-ins do not stack timers.
        /// </summary>
        private void StartCheckAvatar()
        {
            if (ProfileMgr.AvatarProfile.GetTimeLimitAvatarCnt() > 0 && !IsInvoking(nameof(RefreshAvatar)))
            {
                InvokeRepeating(nameof(RefreshAvatar), 0f, 1f);
            }
        }

        /// <summary>
        /// Runs each second and stops its own timer the first time TryRefreshAvatar returns true.
        /// </summary>
        private void RefreshAvatar()
        {
            if (ProfileMgr.AvatarProfile.TryRefreshAvatar())
            {
                CancelInvoke(nameof(RefreshAvatar));
            }
        }

        /// <summary>
        /// Calls GetTimeLimitEmojiCnt for its effect on the emoji profile; the returned count is
        /// not used here.
        /// </summary>
        private void StartCheckEmoji()
        {
            ProfileMgr.EmojiProfile.GetTimeLimitEmojiCnt();
        }

        /// <summary>
        /// Lets EggPlaneProfile check for an ended egg-plane activity each time the page is brought
        /// in.
        /// </summary>
        private void StartCheckEggPlane()
        {
            EggPlaneProfile.CheckEggPlaneActEnd();
        }

        /// <summary>
        /// One-second tick. Trace of the maintenance countdown: a notice of 182 becomes 181 (banner
        /// hidden), then 180 (banner shown), and so on down to 0. The next tick takes it to -1 and
        /// opens the quit page once. After that the value stays -1, so the else branch keeps the
        /// banner off.
        /// </summary>
        private void InvokePerSec()
        {
            // Unlocking mirrors whether any battle chest is counting down.
            Unlocking = ProfileMgr.BattleChestProfile.IsAnyOneCountingDown();
            if (_maintainLeftTime >= 0)
            {
                _maintainLeftTime--;
                // The banner appears at 180 seconds left or fewer.
                ShowMaintain = _maintainLeftTime <= 180;
                if (ShowMaintain)
                {
                    MaintainLeftTime = TimeFormatter.FormatTime(_maintainLeftTime);
                    // The value is checked after the decrement, so the quit page opens on the tick
                    // that takes it from 0 to -1.
                    if (_maintainLeftTime < 0)
                    {
                        PageHepler.ShowMaintainQuitPage();
                    }
                }
            }
            else
            {
                ShowMaintain = false;
            }

            // pageScrollTip is optional; when present it refreshes and receives the current
            // maintenance flag every second.
            if (pageScrollTip)
            {
                pageScrollTip.Refresh();
                pageScrollTip.RefreshPerSec(ShowMaintain);
            }

            // Rechecks the champions entry every second so the button can appear or vanish without
            // a profile update.
            CheckChampions();

            // Repeats RefreshProfile's first-charge update each second, so the left-time text,
            // formatted in hour units, is rebuilt every tick.
            bool wasBought = ProfileMgr.IAPRecordProfile.CanBuyFirstChargeGift();
            FirstChargeVisible = ShowFirstPurchase();
            if (wasBought)
            {
                FisrtChargeBought = ProfileMgr.IAPRecordProfile.CanBuyFirstChargeGift();
                FirstChargeTime = TimeFormatter.FormatTime(ProfileMgr.IAPRecordProfile.GetFirstChargeGiftLeftTime(-1), TimeFormatter.TimeUnitType.Hour);

            }
            // Also reruns the free-diamond state, so its next-day countdown text changes each
            // second.
            RefreshFreeDiamondState();
        }

        /// <summary>
        /// Copies user profile fields into the bound properties. Refresh calls it, and so does the
        /// UserProfileUpdate message through Refresh.
        /// </summary>
        private void RefreshProfile()
        {
            // The stored avatar value is turned into a sprite name by UIDataUtils before binding.
            Avatar = UIDataUtils.GetAvatarSprite(Singleton<UserProfile>.Inst.UserAvatar);
            UserAlias = Singleton<UserProfile>.Inst.UserAlias;
            Level = Singleton<UserProfile>.Inst.Level;
            ExpProgress = Singleton<UserProfile>.Inst.ExpProgress;
            if (_pageInited == false)
            {
                _pageInited = true;
            }
            // Refreshes each economy entry in place; the gold and diamond entries come from
            // OnCreate.
            RefreshEconomy();
            VSPoint = Singleton<UserProfile>.Inst.Medal;
            RefreshDailyTaskBtn();
            IsVip = ProfileMgr.VipProfile.IsVip();
            bool wasBought = ProfileMgr.IAPRecordProfile.CanBuyFirstChargeGift();
            FirstChargeVisible = ShowFirstPurchase();
            if (wasBought)
            {
                FisrtChargeBought = ProfileMgr.IAPRecordProfile.CanBuyFirstChargeGift();
                FirstChargeTime = TimeFormatter.FormatTime(ProfileMgr.IAPRecordProfile.GetFirstChargeGiftLeftTime(-1), TimeFormatter.TimeUnitType.Hour);

            }
            PilotVisible = ProfileMgr.PilotAcademyProfile.ShowPilotAcademy();
            // The return-task entry shows while the return activity is active, but only when no
            // recruits reward is waiting.
            ReturnTaskVisible = ProfileMgr.ReturnProfile.IsActive() && !(ProfileMgr.RecruitsActProfile.GetCanReceiveRwdNum() > 0);
            ProfileMgr.AchievementProfile.RefreshAchievement();
            ProfileMgr.KeyBonusPkgProfile.CacheNewStarNum();
            // Taken from the mark manager's level-reward state.
            GiftVisible = MonoSingletonAC<UIMark.MarkMgr>.Inst.HasLevelRwd();
            RefreshAliasEffect();
            // The recruits entry shows when the config has an active period for the profile's
            // creation time (non-zero id) or rewards are waiting, but never while the tutorial
            // hides functions. TutorialHide mirrors that same tutorial check.
            RecruitsActVisible = (CfgDataCollection.GetRecruitsActCfgData().GetActivePeriodId(ProfileMgr.RecruitsActProfile.CreateAt) != 0 || ProfileMgr.RecruitsActProfile.GetCanReceiveRwdNum() > 0) && !TutorialUtils.NeedHideFunc();
            TutorialHide = TutorialUtils.NeedHideFunc();
        }

        /// <summary>
        /// Chooses the alias style from two inputs: VIP status and the season manual privilege.
        /// </summary>
        private void RefreshAliasEffect()
        {
            AliasType = PageHepler.GetAliasType(ProfileMgr.VipProfile.IsVip(),
                ProfileMgr.SeasonManualProfile.HasPrivilege());
        }

        /// <summary>
        /// The daily task button shows from GameFuncMgr.DailyTaskLimit upward; for example, with a
        /// limit of 5, level 4 hides it and level 5 shows it.
        /// </summary>
        public void RefreshDailyTaskBtn()
        {
            int level = Singleton<UserProfile>.Inst.Level;
            TaskVisible = level >= GameFuncMgr.DailyTaskLimit;
        }

        /// <summary>
        /// Calls RefreshVal on every entry in EconomyList, in list order.
        /// </summary>
        private void RefreshEconomy()
        {
            for (int i = 0; i < EconomyList.Count; i++)
            {
                EconomyList.GetItem(i).RefreshVal();
            }
        }
        
        /// <summary>
        /// Resets both snapshots to the current owned lists. Calling it between checks means those
        /// weapons will not be bubbled as new.
        /// </summary>
        public void RefreshOwnWeapons(){
            ownCannonWeapons = ProfileMgr.WeaponProfile.GetOwnWeapons(WeaponType.Cannon);
            ownMissileWeapons = ProfileMgr.WeaponProfile.GetOwnWeapons(WeaponType.Missile);
        }

        /// <summary>
        /// Puts a red-remind badge on each category item, with the count of planes not yet seen
        /// from PlaneProfile.NoSeePlaneCnt.
        /// </summary>
        private void RefreshSubscript()
        {
            int[] value = ProfileMgr.PlaneProfile.NoSeePlaneCnt();
            for (int i = 0, length = PlaneCategoryList.Count; i < length; i++)
            {
                var item = PlaneCategoryList.GetItem(i);
                item.SubscriptIcon = "Icon_Remind_Red";
                // Item i takes element 3-i of the array; for example, item 0 takes element 3 and
                // item 3 takes element 0, the reverse order that RefreshPlaneCategory gives its
                // categories.
                item.SubscriptValue = value[3-i];
            }
        }

        /// <summary>
        /// Full refresh, used by OnBringIn and the UserProfileUpdate message. Badges and profile
        /// values come first, then the current plane is reapplied, then the side panels are
        /// updated.
        /// </summary>
        private void Refresh()
        {
            RefreshSubscript();
            RefreshProfile();
            // Reapplies the plane Han shows, if any. OnChangePlane drops it when the plane is not
            // in Han's display set.
            var curPlaneCode = MonoSingleton<Han>.Inst.CurrentPlaneCode;
            var eggPlaneCode = MonoSingleton<Han>.Inst.CurrentEggPlaneCode;
            if (!string.IsNullOrEmpty(curPlaneCode))
            {
                OnChangePlane(curPlaneCode, eggPlaneCode);
            }

            CheckMedalStage();
            CheckChampions();
            if (pageScrollTip)
            {
                pageScrollTip.switchSec = -1;
            }
            // Rebuilds the review entries and the newbie task line on every refresh.
            ShowReviewIAPEntries();
            CheckNewbieTask();
            // World war unlocks at the level given by the function unlock config; OpenWorldPage
            // reads this flag.
            WorldWarEnabled = Singleton<UserProfile>.Inst.Level >= CfgDataCollection.GetFunctionUnlockCfgData().GetUnlockLevel(FunctionUnlockType.WORLD_WAR);
        }

        /// <summary>
        /// Refreshes the medal ladder only when the reference is assigned and alive.
        /// </summary>
        private void CheckMedalStage()
        {
            if (mainMedalLadderContext)
            {
                mainMedalLadderContext.Refresh();
            }
        }

        /// <summary>
        /// The champions button shows only when the league is unlocked for the level and the config
        /// says its entry button should be visible.
        /// </summary>
        private void CheckChampions()
        {
            var level = Singleton<UserProfile>.Inst.Level;
            ChanmpiosVisable = GameFuncMgr.IsChampionsLeagueUnlock(level) &&
                               CfgDataCollection.GetChampionsLeagueCfgData().CheckChampionsEntryBtnVisable();
        }
        
        /// <summary>
        /// Diffs the owned cannon and missile lists against the snapshots, bubbles one new weapon,
        /// and stores its code in the static NewWeaponCode.
        /// </summary>
        private void CheckNewWeapons(){
            List<string> newCannonWeapons = ProfileMgr.WeaponProfile.GetOwnWeapons(WeaponType.Cannon);
            List<string> newMissileWeapons = ProfileMgr.WeaponProfile.GetOwnWeapons(WeaponType.Missile);
            // Except keeps codes in the new list that are not in the snapshot; for example, a
            // snapshot [A, B] and a current list [A, B, C] give [C].
            var addedMissileWeapon = newMissileWeapons.Except(ownMissileWeapons).ToList();
            var addedCannonWeapon = newCannonWeapons.Except(ownCannonWeapons).ToList();
            //tips表示信息 "新武器到货！"
            NewWeaponCode = null;
            // A new missile wins over a new cannon, and only the first added code is stored.
            // NewWeaponCode is cleared first, so it stays null when nothing was added.
            if (addedMissileWeapon.Count != 0)
            {
                BubbleUnit.ShowBubble(missileTrans,
                    PageParam.Hash(("msg", LanguageManager.GetValue("NewWeaponReceived")), ("bodySize", new Vector2(290f, 130f)), ("button", missileTrans), ("duration", 3f),
                        ("bodyPosOffset", 23f)), BubbleDirection.Up);
                NewWeaponCode = addedMissileWeapon[0];
            }
            else if(addedCannonWeapon.Count != 0)
            {
                BubbleUnit.ShowBubble(cannonTrans,
                    PageParam.Hash(("msg", LanguageManager.GetValue("NewWeaponReceived")), ("bodySize", new Vector2(290f, 130f)), ("button",cannonTrans), ("duration", 3f),
                        ("bodyPosOffset", 23f), ("anchorOffset", new Vector2(-15f, 0f))), BubbleDirection.Up);
                NewWeaponCode = addedCannonWeapon[0];
            }
            // Replacing the snapshots means each new weapon is bubbled once, even if this runs
            // again.
            ownCannonWeapons = newCannonWeapons;
            ownMissileWeapons = newMissileWeapons;
        }

        //当前位置下标
        int currentDotIdx;

        /// <summary>
        /// Stores the picked category, broadcasts ChangeCategory with it, and hides the buy-plane
        /// guide. SelectedItem is then cleared; RefreshPlaneCategory's Selected flags carry the
        /// highlight.
        /// </summary>
        private void OnPlaneCategorySelect(ItemContext itemContext)
        {
            int idx = (int)((itemContext as PlaneCategoryModel).category);
            CurCategoryIndex = idx;
            Messenger<PlaneCategory>.Broadcast("ChangeCategory", (PlaneCategory)idx);
            PlaneCategoryList.SelectedItem = null;
            NewbieTaskUtils.HideBuyPlaneGuide();
        }

        /// <summary>
        /// Fades a category hint bubble with a reusable tween. The bubble hides once more than two
        /// planes are owned, or once any owned plane is outside LowLevel.
        /// </summary>
        private void CheckCategoryBubble()
        {
            List<string> ownedPlanes = ProfileMgr.PlaneProfile.GetAllOwnedPlanes();
            if (ownedPlanes.Count > 2)
            {
                // The tween may not exist yet; in that case nothing needs hiding because it is
                // created only further down.
                if (_tween != null)
                {
                    _tween.PlayBackwards();
                }
                return;

            }
            for (int i = 0;i< ownedPlanes.Count;i++)
            {
                if (CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(ownedPlanes[i]) != PlaneCategory.LowLevel)
                {
                    if (_tween != null)
                    {
                        _tween.PlayBackwards();
                    }
                    return;
                }
            }
            // With at most two LowLevel planes owned, the hint shows while the displayed plane is
            // neither owned nor being experienced through the season manual.
            var isShow = !ownedPlanes.Contains(CurrentPlane)&&!ProfileMgr.SeasonManualProfile.IsPlaneExperiencing(CurrentPlane);

            // Created once: it tweens BubbleAlpha from 0 to 1 over one second. SetAutoKill(false)
            // keeps it alive, so later calls can play it forward or backward.
            if (_tween == null)
            {
                BubbleAlpha = 0;
                _tween = DOTween.To(() => BubbleAlpha, x => BubbleAlpha = x, 1, 1).SetAutoKill(false);
            }
            if(isShow)
                _tween.PlayForward();
            else
                _tween.PlayBackwards();
        }

        /// <summary>
        /// MSG_ChangePlane handler, also called by Refresh. It ignores planes not in Han's display
        /// set, so UI state is only built for displayable planes.
        /// </summary>
        private void OnChangePlane(string planeCode, string eggPlaneCode)
        {
            if (!MonoSingleton<Han>.InstAC.isInDisplayPlanes(planeCode))
            {
                return;
            }

            SetPlaneAndCategoryAndState(planeCode, eggPlaneCode);
            
        }

        //切换到选中的飞机
        public void SelectActivePlane()
        {
            // Clears the selection, then clicks the item at index CurCategoryIndex; the
            // null-conditional call skips the click when GetItem returns null.
            PlaneCategoryList.SelectedItem = null;
            var item = PlaneCategoryList.GetItem(CurCategoryIndex);
            item?.ClickItem();
        }

        /// <summary>
        /// Central update for a plane change. It sets the current codes, derives state and price,
        /// then rebuilds dots, categories, weapons, attributes and badges. Later steps read
        /// CurrentPlane, CurCategoryIndex and CurrentCategoryPlanes as set by earlier ones.
        /// </summary>
        private void SetPlaneAndCategoryAndState(string planeName, string eggPlaneCode)
        {
            PlaneEtcInfo etcInfo = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planeName);
            PlaneNature nature = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneNature(planeName);
            // CurrentPlane must be set before CheckCategoryBubble, which reads it to decide on the
            // hint.
            CurrentPlane = planeName;
            CurrentEggPlane = eggPlaneCode;
            CheckCategoryBubble();
            // An egg code switches the name and score to the egg variant. The class, colour, type,
            // category and state still come from the base plane's config.
            if (eggPlaneCode.IsNullOrWhiteSpace())
            {
                CurrentPlaneName = LocalizeUtils.GetPlaneName(planeName);
                CurrentPlaneShortName = LocalizeUtils.GetPlaneShortName(planeName);
                CurPlaneScore = LanguageManager.GetAddColonValue("Score", AppendPos.AfterColon) + ProfileMgr.PlaneProfile.GetPlaneScore(planeName);
            }
            else
            {
                CurrentPlaneName = LocalizeUtils.GetPlaneName(eggPlaneCode);
                CurrentPlaneShortName = LocalizeUtils.GetPlaneShortName(eggPlaneCode);
                CurPlaneScore = LanguageManager.GetAddColonValue("Score", AppendPos.AfterColon) + ProfileMgr.PlaneProfile.GetPlaneScore(eggPlaneCode);
            }
            CurPlaneClass = LanguageManager.GetAddColonValue("Class", AppendPos.AfterColon) + etcInfo.Category;
            ClassTextColor = UIDataUtils.GetPlaneClassTextColor(etcInfo.Category);
            CurPlaneType = LanguageManager.GetAddColonValue("Type", AppendPos.AfterColon) + LocalizeUtils.GetPlaneNature(nature);
            // Also records the choice in the profiles: PlaneProfile gets the current plane, and
            // LocalUserProfile remembers which egg variant is shown for it. GetPlaneState reads
            // that back.
            ProfileMgr.PlaneProfile.CurrentPlane = planeName;
            ProfileMgr.LocalUserProfile.SetShownEggPlane(planeName, eggPlaneCode);
            PlaneCategory category = etcInfo.Category;
            CurCategoryIndex = (int)(category);
            // GetPlaneState also sets the theme and egg flags and labels, and can start the theme
            // or egg countdown timers.
            PlaneState state = GetPlaneState(planeName);
            CurPlaneState = (int)state;
            // The lock text is only rebuilt for Locked and CanBuyEarly; in other states
            // PlaneLockCondition keeps its earlier value.
            if (state == PlaneState.Locked || state == PlaneState.CanBuyEarly)
            {
                SetPlaneLockCondition(etcInfo);
            }
            // The cost starts empty and is filled by reference from the purchase config, given the
            // level, season medal and the sold, owned and boss-kill checks. eState passes a copy
            // of the state to the config, and CurPlaneState is not written back from it here.
            ResCost cost = ResHelper.CreateEmptyRes();
            int eState = CurPlaneState;
            CfgDataCollection.GetPlaneEtcInfoCfgData().GetPurchaseInfo(planeName,
                Singleton<UserProfile>.Inst.Level, ProfileMgr.MedalProfile.GetCurrentSeasonMedal(), ref eState, ref cost,
                ProfileMgr.GameEtcProfile.IsSelledPlane, ProfileMgr.PlaneProfile.IsPlaneOwned,
                ProfileMgr.MapBuildingProfile.IsKilledBoss);
            CostVal = cost.CostValue;
            // MoneyEnough and CostIcon both come from the filled cost; the cost icon is looked up
            // with false as its second argument.
            MoneyEnough = ResHelper.IsResEnough(cost, false);
            CostIcon = UIDataUtils.GetCostSprite(cost.CostType, false);
            // The category's display planes must be fetched before RefreshDots, which indexes this
            // list.
            CurrentCategoryPlanes = MonoSingleton<Han>.Inst.GetDisplayPlanes(category);
            RefreshNewUnlockPlaneFlag();
            RefreshDots();
            RefreshPlaneCategory();
            RefreshWeapon();
            RefreshAttr();
            RefreshSubscript();
        }

        /// <summary>
        /// Rebinds all three weapon slots from the profile's active codes: icon sprite, left amount
        /// text and an advanced flag each.
        /// </summary>
        private void RefreshWeapon()
        {
            WeaponProfile profile = ProfileMgr.WeaponProfile;
            string cannonCode = profile.ActiveCannon;
            string missileCode = profile.ActiveMissile;
            string bombCode = profile.ActiveBomb;

            //Item_Cannon_N1A1
            CannonIcon = UIDataUtils.GetWeaponSprite(cannonCode);
            //Item_Missile_AIM120D1
            MissileIcon = UIDataUtils.GetWeaponSprite(missileCode);

            BombIcon = UIDataUtils.GetWeaponSprite(bombCode);

            int cannonNum = profile.GetAmountLeft(WeaponType.Cannon, cannonCode);
            int missileNum = profile.GetAmountLeft(WeaponType.Missile, missileCode);
            int bombNum = profile.GetAmountLeft(WeaponType.Bomb, bombCode);
            CannonNum = LocalizeUtils.DisplayWeaponAmount(cannonCode, cannonNum);
            MissileNum = LocalizeUtils.DisplayWeaponAmount(missileCode, missileNum);
            BombNum = LocalizeUtils.DisplayWeaponAmount(bombCode, bombNum);

            WeaponPrice cannonPrice = CfgDataCollection.GetWeaponPriceCfgData().GetWeaponPrice(cannonCode);
            // The property pattern is false for a null price, so a weapon with no price entry is
            // not marked advanced; only a priced weapon that is not free is.
            CannonAdvance = cannonPrice is {IsFree: false};

            WeaponPrice missilePrice = CfgDataCollection.GetWeaponPriceCfgData().GetWeaponPrice(missileCode);
            MissileAdvance = missilePrice is {IsFree: false};

            WeaponPrice bombPrice = CfgDataCollection.GetWeaponPriceCfgData().GetWeaponPrice(bombCode);
            BombAdvance = bombPrice is {IsFree: false};
          
            // The bomb slot's unlock comes from GameFuncMgr, and its hint shows until the BombHint
            // tutorial stage is complete.
            BombUnlocked = GameFuncMgr.IsBombWeaponUnlock();

            ShowBombTip = !ProfileMgr.TutorialProfile.IsComplete(TutorialStage.BombHint);
        }

        //刷新属性
        private void RefreshAttr()
        {
            // Builds the attribute bars for CurrentPlane, comparing each computed value with the
            // basic value for its type and scaling both through the type's reference threshold.
            IDictionary<PlaneAttrType, float> specAttr = CfgDataCollection.GetPlaneSpecAttrCfgData().GetSpecAttr(CurrentPlane);
            bool isOwned = ProfileMgr.PlaneProfile.IsPlaneOwned(CurrentPlane);

            //计算数据
            PlaneAttrCalc calc = new PlaneAttrCalc();
            calc.SetPlane(CurrentPlane);
            // For an unowned plane, tech and equipment are cleared and the plane's initial level
            // is used, so the bars show its starting stats. Owned planes use their tech records,
            // active and strengthened equipment, and displayed level.
            if (!isOwned)
            {
                calc.SetTech(null);
                calc.SetEquipment(null, null);
                int initLevel = ProfileMgr.PlaneLevelProfile.GetPlaneInitLevel(CurrentPlane);
                calc.SetPlaneLevel(initLevel);
            }
            else
            {
                calc.SetTech(ProfileMgr.TechProfile.GetTechRecordDic(CurrentPlane));
                calc.SetEquipment(ProfileMgr.EquipProfile.GetAllActiveEquipments(CurrentPlane), ProfileMgr.EquipProfile.GetAllStrengthenEquipments(CurrentPlane));
                calc.SetPlaneLevel(ProfileMgr.PlaneLevelProfile.GetDisplayPlaneLevel(CurrentPlane));
            }

            // Flat attributes show growth over the basic value, and are shown even when their spec
            // value is not positive.
            List<PlaneAttrType> flatAttrList = new List<PlaneAttrType>()
            {
                PlaneAttrType.ENDURANCE,
                PlaneAttrType.HP
            };
            // For these attributes, the value difference times 100 is shown as percentage points,
            // not as a relative change.
            List<PlaneAttrType> percentAttrList = new List<PlaneAttrType>()
            {
                PlaneAttrType.CRITICAL_RATE, 
                PlaneAttrType.INCENDIARY_RATE, 
                PlaneAttrType.INCENDIARY_DAMAGE_ADDITION, 
                PlaneAttrType.ARMOR_STUFFED_RATIO,
                PlaneAttrType.EXPLOSION_RATIO, 
                PlaneAttrType.EXPLOSION_TRIGGER_RADIUS
            };
            int index = 0;
            foreach (KeyValuePair<PlaneAttrType, float> pair in specAttr)
            {
                PlaneAttrType type = pair.Key;
                bool needFlat = flatAttrList.Contains(type);
                // Non-flat attributes with a spec value of zero or less are skipped and get no
                // bar.
                if (pair.Value <= 0 && !needFlat)
                {
                    continue;
                }

                float basicVal = CfgDataCollection.GetPlaneBasicAttrCfgData().GetBasicAttr(type);
                float personalVal = calc.GetAttr(type);
                // A flat attribute is hidden when its computed value equals the basic value within
                // 0.0001, since it would show +0%.
                if (needFlat && Mathf.Abs(basicVal - personalVal) < 0.0001f)
                {
                    continue;
                }


                Threshold attrRef = CfgDataCollection.GetPlaneAttrRefCfgData().GetAttrRef(type);


                // index counts only the bars actually shown, so skipped attributes leave no gaps
                // in AttrList.
                AttrProgressModel item = UIBindingHelper.GetItem<AttrProgressModel>(index, AttrList);
                item.Icon = UIDataUtils.GetPlaneAttrIcon(type);
                item.OwnProgress = attrRef.Progress(personalVal);
                item.AttrName = LocalizeUtils.GetPlaneAttrName(type);
                if (needFlat)
                {
                    // Relative growth: a basic 100 and a personal 120 give (120-100)/100*100 = 20,
                    // shown as +20%.
                    item.AttrVal = "+" + UIDataUtils.FormatFloat((personalVal - basicVal) / basicVal * 100f) + "%";
                    item.BasicProgress = attrRef.Progress(basicVal);

                }
                else
                {
                    item.BasicProgress = attrRef.Progress(basicVal);
                    if (percentAttrList.Contains(type))
                    {
                        // Point difference: a basic 0.05 and a personal 0.08 give 0.03*100 = 3,
                        // shown as +3%.
                        item.AttrVal = "+" + UIDataUtils.FormatFloat((personalVal - basicVal) * 100f) +
                                       "%";
                    }
                    else
                    {
                        // Relative growth, as for flat attributes: a basic 2 and a personal 2.5
                        // give 0.5/2*100 = 25, shown as +25%.
                        item.AttrVal = "+" + UIDataUtils.FormatFloat((personalVal - basicVal) / basicVal * 100f) +
                                       "%";
                    }
                }

                index++;
            }
            // Passes the shown count to PageHepler.RemoveMoreoutItem, for AttrList items past it
            // left from an earlier plane.
            PageHepler.RemoveMoreoutItem(index, AttrList);
        }

        //刷新类型列表
        private void RefreshPlaneCategory()
        {
            // Lists categories in reverse order: with four categories, item 0 gets category 3 and
            // item 3 gets category 0. Each item is marked selected when its category equals
            // CurCategoryIndex, and gets Han's display-plane count for it.
            int categoryCount = GetCategoryCount();
            for (int i = 0; i < categoryCount; i++)
            {
                PlaneCategoryModel item = UIBindingHelper.GetItem<PlaneCategoryModel>(i, PlaneCategoryList);
                int index = categoryCount - 1 - i;
                item.category = (PlaneCategory)index;
                item.Selected = CurCategoryIndex == index;
                item.planeCount = MonoSingleton<Han>.Inst.GetDisplayPlanes(item.category).Count;
                item.Label = item.category.ToString();
            }
        }

        /// <summary>
        /// Walks categories from 0 and returns the index of the first one with no display planes;
        /// for example, if categories 0 to 3 have planes and 4 has none, the result is 4.
        /// </summary>
        private int GetCategoryCount()
        {
            int total = 12;
            for (int i=0;i<total; i++)
            {
                PlaneCategory category = (PlaneCategory)i;
                var count = MonoSingleton<Han>.Inst.GetDisplayPlanes(category).Count;
                if (count <= 0)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Broadcasts the dot's index plus one; for example, the first dot (Idx 0) sends 1. It then
        /// clears the selection and hides the buy-plane guide.
        /// </summary>
        public void OnDotItemSelect(ItemContext itemContext)
        {
            int index = (((itemContext as IdxDotModel).Idx)+1);
            Messenger<int>.Broadcast("ClickDotToChangePlane", index);
            PageIdxDots.SelectedItem = null;
            NewbieTaskUtils.HideBuyPlaneGuide();
        }

        /// <summary>
        /// Rebuilds one dot per plane in CurrentCategoryPlanes, colouring and scaling them, and
        /// then sets the arrow positions from how many dots fit the screen width.
        /// </summary>
        private void RefreshDots()
        {
            List<string> ownedPlanes = ProfileMgr.PlaneProfile.GetAllOwnedPlanes();
            int ownedIdx = 0;
            // IndexOf gives -1 when CurrentPlane is not in the list; no dot is selected then, and
            // currentDotIdx keeps its old value.
            int selectedIdx = CurrentCategoryPlanes.IndexOf(CurrentPlane);
            int totalCnt = CurrentCategoryPlanes.Count;

            // Stops the previous pop animation. Stopping by name works because the coroutine is
            // also started by name below.
            StopCoroutine(nameof(ScaleDotAnim));

            for (; ownedIdx < totalCnt; ownedIdx++)
            {
                IdxDotModel item = UIBindingHelper.GetItem<IdxDotModel>(ownedIdx, PageIdxDots);

                var plane = CurrentCategoryPlanes[ownedIdx];
                // A plane counts as owned for its dot when it is in the owned list or has a usable
                // egg variant.
                bool owned = ownedPlanes.Contains(plane) || ProfileMgr.EggPlaneProfile.HasUsableEggPlane(plane);
                // Colour precedence: season-manual experience planes are purple, then owned planes
                // get BLUE_BUY, and all others get BLUE.
                item.Col = ProfileMgr.SeasonManualProfile.IsExperiencePlane(plane) ? IdxDotModel.Purple : owned ? IdxDotModel.BLUE_BUY : IdxDotModel.BLUE;
                
                if (ownedIdx == selectedIdx)
                {
                    currentDotIdx = ownedIdx;
                    item.Selected = true;
                    // Unity cannot start a coroutine on an inactive object, so the pop animation
                    // runs only while the page is active in the hierarchy; otherwise the selected
                    // dot keeps its current scale.
                    if (gameObject.activeInHierarchy)
                    {
                        StartCoroutine(nameof(ScaleDotAnim), item);
                    }
                }
                else
                {
                    item.Selected = false;
                    item.Scale = IdxDotModel.DotSize;
                }

                item.Idx = ownedIdx;
            }
            // Removes trailing dots one at a time at the same index; for example, with 5 planes
            // and 8 dots, index 5 is removed three times.
            while (ownedIdx < PageIdxDots.Count)
            {
                PageIdxDots.Remove(ownedIdx);
            }
            // ThemePlanePosition is set 0.1 seconds later from the final dot count, true when
            // there are 19 dots or fewer.
            Invoker.Inst.InvokeDelay(() =>
            {
                ThemePlanePosition = PageIdxDots.Count <= 19;

            },0.1f);

            // Trace for a UI width of 2000 on a screen without a fringe: (2000-1300+30)/49 =
            // 730/49, which truncates to 14. A fringe screen subtracts a further 190 before
            // dividing.
            var canBeingShowNumber = (int) ((MonoSingleton<ScreenHelper>.Inst.UISize.x -1300+30-(CanvasPaddingHelper.IsFringeScreen ? 190 : 0))/49);
            var count = Math.Min(totalCnt,canBeingShowNumber);

            // With 14 dots, (14*19 + 13*30 + 240)/2 = (266 + 390 + 240)/2 = 448, so the previous
            // and next markers sit at x = -448 and 448, y = 312.
            var preFromCenter = (count*19+(count-1)*30+240)/2;
            PrePlanePos = new Vector2(-preFromCenter,312);
            NextPlanePos = new Vector2(preFromCenter,312);
        }

        /// <summary>
        /// Pops the selected dot from DotSize toward DotChoseSize over one second with an elastic
        /// ease-out. It uses realtimeSinceStartup, so Time.timeScale does not slow it. Progress is
        /// clamped to 0..1, and the loop ends once a full second has passed.
        /// </summary>
        private IEnumerator ScaleDotAnim(IdxDotModel dot)
        {
            dot.Scale = IdxDotModel.DotSize;
            float useTime = 1.0f;
            float initTime = Time.realtimeSinceStartup;
            Vector3 delta = IdxDotModel.DotChoseSize - IdxDotModel.DotSize;
            float time;
            do
            {
                yield return null;
                time = Time.realtimeSinceStartup - initTime;
                float progress = Mathf.Clamp(time / useTime, 0f, 1f);
                
                var curValue = EasingCurvesUtil.easeOutElastic(0, 1, progress);
                dot.Scale = IdxDotModel.DotSize + delta * curValue;
            }
            while (time < useTime);
            yield return null;
        }

        /// <summary>
        /// Decides the plane's display state. Season-manual theme planes are checked first, then a
        /// shown egg variant, then ownership, unlock and early purchase. It also sets the theme and
        /// egg labels and may start their one-second timers.
        /// </summary>
        private PlaneState GetPlaneState(string planeName)
        {
            // IsEggPlane is cleared on every call and set again only on the egg branch, so a
            // previous plane's egg label does not carry over.
            IsEggPlane = false;
            var experiencePlaneStatus = ProfileMgr.SeasonManualProfile.CheckExperiencePlaneStatus(planeName, out var timeLeft);
            // Any positive experience status marks a theme plane. The tip text uses the id of the
            // season active at the server's current time.
            IsThemePlane = experiencePlaneStatus > 0 ;
            if (IsThemePlane)
            {
                double nowTimeStamp = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
                var seaSonManualCfgSeason = CfgDataCollection.GetSeasonManualCfgData().GetSeasonAtGivenTime(nowTimeStamp);
                ThemePlaneTip = LanguageManager.GetValue("FeaturedPlaneLabel",seaSonManualCfgSeason.id);
                if (ProfileMgr.PlaneProfile.IsPlaneOwned(planeName))
                {
                    ThemePlaneTime = string.Empty;
                    return PlaneState.Owner;
                }
                // Status 3 shows the trial as expired and offers it for purchase.
                if (experiencePlaneStatus==3)
                {
                    ThemePlaneTime = LanguageManager.GetAddColonValue("TestPeriodLeft", AppendPos.AfterColon) +
                                          LanguageManager.GetValue("AlreadyExpired");
                    return PlaneState.CanBuy;
                }
                // Status 2 counts as owned, and ShowThemePlaneTime repeats every second to refresh
                // the left trial time.
                if (experiencePlaneStatus==2)
                {
                    InvokeRepeating(nameof(ShowThemePlaneTime), 0f, 1f);

                    return PlaneState.Owner;
                }

                // Any other positive status is shown as Featured, with no time text.
                ThemePlaneTime = string.Empty;
                return PlaneState.Featured;
            }

            // For a remembered egg variant, the activity icon and name come from its attribute
            // config, and the countdown restarts only when an egg activity config is active.
            var eggPlaneCode = ProfileMgr.LocalUserProfile.GetShownEggPlane(planeName);
            if (!eggPlaneCode.IsNullOrWhiteSpace())
            {
                IsEggPlane = true;
                var eggPlaneAttrAddCfgItem = CfgDataCollection.GetEggPlaneAttrAddCfgData().GetEggPlaneAttrAdd(eggPlaneCode);
                EggActIcon = eggPlaneAttrAddCfgItem.Icon;
                EggActName = LanguageManager.GetValue(eggPlaneAttrAddCfgItem.ActName);
                // The old countdown is cancelled first, so switching planes never leaves two egg
                // timers running.
                CancelInvoke(nameof(RefreshEggPlaneTime));
                if (CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig() != null)
                {
                    InvokeRepeating(nameof(RefreshEggPlaneTime), 0f, 1f);
                }
                else
                {
                    EggPlaneLeftTime = null;
                }
                
                // An owned or rented egg variant counts as owned; otherwise it can be rented only
                // if it is the active activity's egg plane.
                if (ProfileMgr.EggPlaneProfile.OwnEggPlane(eggPlaneCode))
                {
                    return PlaneState.Owner;
                }
                if (ProfileMgr.EggPlaneProfile.IsRentingEggPlane(eggPlaneCode))
                {
                    return PlaneState.Owner;
                }
                

                var eggPlaneConfig = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
                if (eggPlaneConfig !=null && eggPlaneConfig.EggPlaneCode == eggPlaneCode)
                {
                    return PlaneState.RentEggPlane;
                }
            }
            // Egg variants that fall through here are handled like normal planes: Owner if owned,
            // CanBuy if unlocked by level, medal or boss, CanBuyEarly if advance purchase is
            // allowed, and Locked otherwise.
            ThemePlaneTime = string.Empty;
            if (ProfileMgr.PlaneProfile.IsPlaneOwned(planeName))
            {
                return PlaneState.Owner;
            }
            if (CfgDataCollection.GetPlaneEtcInfoCfgData().IsPlaneUnlocked(planeName, Singleton<UserProfile>.Inst.Level, ProfileMgr.MedalProfile.GetCurrentSeasonMedal(), ProfileMgr.MapBuildingProfile.IsKilledBoss))
            {
                return PlaneState.CanBuy;
            }
            if (CfgDataCollection.GetPlaneEtcInfoCfgData().CanAdvanceBuy(planeName, ProfileMgr.PlaneProfile.IsPlaneOwned))
            {
                return PlaneState.CanBuyEarly;
            }
            return PlaneState.Locked;
        }

        /// <summary>
        /// Sets the lock text for the plane's unlock type, formatting its key with the unlock
        /// argument; types not listed leave PlaneLockCondition unchanged.
        /// </summary>
        private void SetPlaneLockCondition(PlaneEtcInfo etcInfo)
        {
            switch (etcInfo.UnlockType)
            {
                case PlaneUnlockType.Level:
                    PlaneLockCondition = LanguageManager.GetValue("LevelLock", etcInfo.UnlockArg);
                    break;
                case PlaneUnlockType.Achieve:
                    PlaneLockCondition = LanguageManager.GetValue("AchievementLock", etcInfo.UnlockArg);
                    break;
                case PlaneUnlockType.BossLevel:
                    // Boss locks show the boss's display level from the map boss data instead of
                    // the raw unlock argument.
                    Map_BossData bossData = CfgDataCollection.GetMapBossDataMgr().GetBossData(etcInfo.UnlockArg);
                    PlaneLockCondition = LanguageManager.GetValue("DefeatBossLock", bossData.displayLev);
                    break;
                case PlaneUnlockType.Medal:
                    PlaneLockCondition = LanguageManager.GetValue("MedalLock", etcInfo.UnlockArg);
                    break;
                case PlaneUnlockType.MedalA:
                    PlaneLockCondition = LanguageManager.GetValue("MedalALock", etcInfo.UnlockArg);
                    break;
                case PlaneUnlockType.MedalB:
                    PlaneLockCondition = LanguageManager.GetValue("MedalBLock", etcInfo.UnlockArg);
                    break;
                case PlaneUnlockType.MedalC:
                    PlaneLockCondition = LanguageManager.GetValue("MedalCLock", etcInfo.UnlockArg);
                    break;
                case PlaneUnlockType.MedalZ:
                    // MedalZ uses the MedalSLock text.
                    PlaneLockCondition = LanguageManager.GetValue("MedalSLock", etcInfo.UnlockArg);
                    break;
            }
        }

        /// <summary>
        /// Reads the scene-scoped newPlaneFlag through SGData.Pop. A missing or non-bool value
        /// gives false.
        /// </summary>
        public void RefreshNewUnlockPlaneFlag()
        {
            bool hasNewPlane = false;
            var storedFlag = SGData.Pop("newPlaneFlag", SGData.DataScope.Scene);
            if (storedFlag != null && storedFlag is bool)
            {
                hasNewPlane = (bool)storedFlag;
            }
            NewUnlockPlane = hasNewPlane;
        }

        public void ShowProfilePage()
        {
            PageMgr.ShowPopPage("PopPage_Profile");
        }

        //请求打开改装界面
        public void ShowAlterationPage()
        {
            // While the tutorial is on the equipment select or click step, the alteration page
            // opens at index 2. On the skill level-up step it opens at index 3 and clicks button 1
            // of the existing equipment page.
            if (HangarGuider.Inst.CurStateIs(TutorialStep.EquipSelectEquip1)||HangarGuider.Inst.CurStateIs(TutorialStep.EquipClickEquip))
            {
                PageMgr.ShowBasePage("PopPage_Alteration", PageParam.Hash(("Index",2)));
            }
            else if (HangarGuider.Inst.CurStateIs(TutorialStep.WorkShopSkillLevelUp))
            {
                PageMgr.ShowBasePage("PopPage_Alteration", PageParam.Hash(("Index", 3)));
                var fightSlopPage = PageMgr.GetExistedPage<PopPage_EquipmentPage>();
                fightSlopPage.StandardModel.ClickButton(1);
            }
            else
            {
                PageMgr.ShowBasePage("PopPage_Alteration");
            }
        }

        public void ShowStorePage()
        {
            PageHepler.ToStore();
        }

        /// <summary>
        /// Blocked during the maintenance warning. Before the 1v1 mode opens it shows a lock page
        /// with the unlock level, and it opens the PvP choice only if PageHepler.CheckReputation
        /// returns true.
        /// </summary>
        public void ShowChoosePvpPage()
        {
            if (ShowMaintain)
            {
                DialogPage.Show("Tip", "PvPUnavailableNotice", string.Empty, "Ok");
                return;
            }
            if (!GameFuncMgr.IsPvp1Opened())
            {
                PageMgr.ShowPopPage("PopPage_Lock", PageParam.Hash(("title", LanguageManager.GetValue("PVP")),("msg",LanguageManager.GetValue("UnlockAtPlayerLevel", GameFuncMgr.Pvp1Limit)),("hint", LanguageManager.GetValue("Intro1v1Func")),("icon","Bottom_Icon_Fight")));
                return;
            }
            if (PageHepler.CheckReputation())
            {
                PageMgr.ShowPopPage("PopPage_ChoosePvpPage");
            }
           
        }

        /// <summary>
        /// Blocked during the maintenance warning. It opens the map only for an owned-state plane
        /// and only when Level2 exists with a map canvas; an unowned plane gets a NotOwnPlane tip.
        /// </summary>
        public void ShowGameModePage()
        {
            if (ShowMaintain)
            {
                DialogPage.Show("Tip", "PvPUnavailableNotice", string.Empty, "Ok");
                return;
            }
            if (CurPlaneState == (int)PlaneState.Owner)
            {
                if (MonoSingleton<Level2>.Exist()&&MonoSingleton<Level2>.Inst.MapCanvas!=null)
                {
                    PageMgr.ShowBasePage("MapUIPage");
                    MonoSingleton<BGMController>.Inst.DecreaseMainMenuVolume();
                }
            }
            else
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("NotOwnPlane"), Color.white);
            }
        }

        /// <summary>
        /// An expired trial (status 3) opens the theme plane tip instead of the plane info page.
        /// Otherwise the info page opens and the new-unlock flag is read again.
        /// </summary>
        public void ShowBuyPlanePage()
        {
            var experiencePlaneStatus = ProfileMgr.SeasonManualProfile.CheckExperiencePlaneStatus(CurrentPlane, out var timeLeft);
            if (experiencePlaneStatus==3)
            {
                PageMgr.ShowTipPage("TipPage_ThemePlane");
                return;
            }
            PageMgr.ShowPopPage("PopPage_PlaneInfo", PageParam.Hash(("planeCode", CurrentPlane)));
            RefreshNewUnlockPlaneFlag();
        }

        /// <summary>
        /// Shows the configured unlock message for CurrentPlane in a dialog.
        /// </summary>
        public void ShowPlaneLockedPage()
        {
            string content = CfgDataCollection.GetPlaneEtcInfoCfgData().GetUnlockMsg(CurrentPlane);
            DialogPage.Show("PlaneLockedTitle", content, string.Empty, "Ok");
        }

        public void OnTapTipExp()
        {
            OnTapExpTip();
        }

        /// <summary>
        /// Shows the medal bubble with the current season's max medal value in its text.
        /// </summary>
        public void OnTapTipMedal()
        {
            var title = LanguageManager.GetValue("Medal");
            var msg = LanguageManager.GetValue("TapTipMedal",ProfileMgr.MedalProfile.GetCurrentSeasonMaxMedal());
            MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.Up, PageParam.Hash(("title",title),("msg",msg)));
        }

        public void OnTapExpTip()
        {
            // expTrans is made the selected object before the exp bubble is shown.
            EventSystem.current.SetSelectedGameObject(expTrans.gameObject);
            MonoSingletonAC<BubbleManager>.Inst.Show("ExpBubble", BubbleDirection.Up);
        }

        public void OnTapSetting()
        {
            PageMgr.ShowPopPage("PopPage_SettingPage");
        }
        

        public void OnTapMail()
        {
            PageMgr.ShowBasePage("MailPage");
        }

        public void OnTapOA()
        {
            PageMgr.ShowPopPage("PopPage_OA");
        }

        /// <summary>
        /// Opens the team leaderboard tab only when the user has a team season reward and no medal
        /// reward; otherwise it opens the personal rank tab.
        /// </summary>
        public void OnTapRank()
        {
            if (ProfileMgr.TeamProfile.HasSeasonReward(Singleton<UserProfile>.Inst.id) &&!ProfileMgr.MedalProfile.HasMedalReward())
            {
                PageMgr.ShowPopTabPage("PopPage_LeaderboardPage","Leaderboard_TopTeams");
            }
            else
            {
                PageMgr.ShowPopTabPage("PopPage_LeaderboardPage","Leaderboard_MyRank");
            }
        }

        public void OnTapSelvabexRewards()
        {
            PageMgr.ShowPopPage("PopPage_SelvabexSignIn");
        }

        /// <summary>
        /// Opens the first-charge gift page while that gift can be bought, and otherwise the
        /// first-purchase page.
        /// </summary>
        public void OnTapFristPurchase()
        {
            if (ProfileMgr.IAPRecordProfile.CanBuyFirstChargeGift())
            {
                
                PageMgr.ShowPopPage("PopPage_FirstChargeGift");
            }
            else
            {
                PageMgr.ShowPopPage("PopPage_FristPurchasePage");
            }
        }

        public void OnTapReturnTask()
        {
            PageMgr.ShowPopPage("PopPage_ReturnActivity");
        }

        public void OnTapRecruitsAct()
        {
            PageMgr.ShowPopPage("PopPage_RecruitsAct");
        }

        /// <summary>
        /// Category index of the current plane, set from its config in SetPlaneAndCategoryAndState
        /// or by a category tap; RefreshPlaneCategory and ShowThemePlaneTime read it.
        /// </summary>
        public int CurCategoryIndex
        {
            get;set;
        }

        /// <summary>
        /// Uses the first parameter, cast to int, as the weapon page's active slot; an empty array
        /// opens nothing.
        /// </summary>
        public void ClickWeapon(object[] param)
        {
            if (param.Length!=0)
            {
                int index = (int) param[0];
                PageMgr.ShowBasePage("Main_Weapon", PageParam.Hash(("activeIndex",index)));
            }
        }

        public void OnTapCamera()
        {
            MonoSingleton<CameraCloseUp>.Inst.Action(false);
        }

        public void OnTapTask()
        {
           PageMgr.ShowPopPage("PopPage_DailyTask");
        }

        public void OnTapCurTask()
        {
            PageMgr.ShowPopPage("PopPage_NewbieTask");
        }

        /// <summary>
        /// When the task is complete (CanReceive) its reward is claimed using the stored
        /// description. Otherwise the task's target is mapped to a jump id and the player is
        /// redirected and guided.
        /// </summary>
        public void OnTapGo()
        {
            if (CanReceive)
            {
                ProfileMgr.NewbieTaskProfile.RcvTaskRwd(_taskDesc);
            }
            else
            {
                var cfgItem = CfgDataCollection.GetNewbieTaskCfgData().GetNewbieTaskCfgItem(ProfileMgr.NewbieTaskProfile.GetCurTaskId());
                NewbieTaskUtils.RedirectAndGuide(CfgDataCollection.GetTaskJumpCfgData().GetJumpId(cfgItem.TargetId),cfgItem);
            }
        }

        /// <summary>
        /// Updates the newbie task line. It does nothing for registrations older than 3.2.0 or
        /// before the Shop1 tutorial stage. A positive taskId overrides the profile's current task.
        /// </summary>
        public void CheckNewbieTask(int taskId = 0)
        {
            if (!ProfileMgr.GameEtcProfile.IsRegVerNotLess("3.2.0"))
            {
                return;
            }

            if (!ProfileMgr.TutorialProfile.IsComplete(TutorialStage.Shop1))
            {
                return;
            }

            NewbieTaskCfgItem cfgItem = CfgDataCollection.GetNewbieTaskCfgData().GetNewbieTaskCfgItem(taskId > 0 ? taskId : ProfileMgr.NewbieTaskProfile.GetCurTaskId());
            if (cfgItem != null)
            {
                
                // At this point Shop1 is known to be complete, so HasTask becomes true.
                HasTask = ProfileMgr.TutorialProfile.IsComplete(TutorialStage.Shop1);
                _taskDesc = LocalizeUtils.GetTaskDesc(cfgItem.TargetId, cfgItem.TargetCnt);
                // Formats the line as description(progress/target); for example, progress 3 of 5
                // gives "desc(3/5)". State 1 marks the reward as ready to claim.
                CurTask = $"{_taskDesc}({ProfileMgr.NewbieTaskProfile.GetTaskProgress(cfgItem.Id)}/{cfgItem.TargetCnt})";
                CanReceive = ProfileMgr.NewbieTaskProfile.GetTaskState(cfgItem.Id) == 1;
                NewbieTaskUtils.AddListener();
            }
            else
            {
                // With no task config the line hides and the task listener is removed.
                HasTask = false;
                NewbieTaskUtils.RemoveListener();
            }
        }

        public void OnTapPlaneInfo()
        {
            // Opens plane info for CurrentPlane with canSwitch set to true.
            PageMgr.ShowPopPage("PopPage_PlaneInfo", PageParam.Hash(("planeCode", CurrentPlane),("canSwitch",true)));
        }

        public void ClickChest()
        {
            PageMgr.ShowPopPage("PopPage_Chest");
        }

        public void OnTapSocial()
        {
            // Social is blocked with the PvP notice while the maintenance warning shows.
            if (ShowMaintain)
            {
                DialogPage.Show("Tip", "PvPUnavailableNotice", string.Empty, "Ok");
                return;
            }
            PageMgr.ShowBasePage("SocialPage");
        }

        public void OnTapPilot()
        {
            PageMgr.ShowPopPage("PopPage_PilotAcademy");
        }
        
        /// <summary>
        /// Below the world war level it shows a tip with the required level from the unlock config;
        /// otherwise it enters the map.
        /// </summary>
        public void OpenWorldPage()
        {
            if (!WorldWarEnabled)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("tHint_UnlockWorldWarLevel",
                    CfgDataCollection.GetFunctionUnlockCfgData()
                        .GetUnlockLevel(FunctionUnlockType.WORLD_WAR)));
                return;
            }
            MapMgr.EnterMap();
        }

        public void OnTapMaintain()
        {
            MonoSingletonAC<BubbleManager>.Inst.Show("MaintainBubble", BubbleDirection.Up, new PageParam());
        }

        /// <summary>
        /// One-second timer for a theme plane's trial. Status 2 shows the time left, status 3 shows
        /// expired, and an owned plane or any other status clears the text.
        /// </summary>
        private void ShowThemePlaneTime()
        {
            var experiencePlaneStatus = ProfileMgr.SeasonManualProfile.CheckExperiencePlaneStatus(CurrentPlane, out var timeLeft);
            if (!ProfileMgr.PlaneProfile.IsPlaneOwned(CurrentPlane))
            {
                switch (experiencePlaneStatus)
                {
                    case 2:
                        ThemePlaneTime = LanguageManager.GetAddColonValue("TestPeriodLeft", AppendPos.AfterColon) +
                                         TimeFormatter.FormatTime(timeLeft);
                        break;
                    case 3:
                        ThemePlaneTime = LanguageManager.GetAddColonValue("TestPeriodLeft", AppendPos.AfterColon) +
                                              LanguageManager.GetValue("AlreadyExpired");
                        // _lastPlaneState makes the expiry refresh run once, on the tick where the
                        // status first becomes 3: plane names, category planes and dots are
                        // rebuilt then, and not on later ticks.
                        if (_lastPlaneState != 3)
                        {
                            MonoSingleton<Han>.Inst.RefreshShowPlaneNames();
                            CurrentCategoryPlanes = MonoSingleton<Han>.Inst.GetDisplayPlanes((PlaneCategory)CurCategoryIndex);
                            RefreshDots();
                        }
                        break;
                    default:
                        ThemePlaneTime = string.Empty;
                        break;
                }
            }
            else
            {
                ThemePlaneTime = string.Empty;
            }

            _lastPlaneState = experiencePlaneStatus;
            
        }

        private void ShowThemePlaneBubble()
        {
            PageHepler.ShowThemePlaneBubble(CurrentPlane);
        }

        /// <summary>
        /// Experience status seen on the previous ShowThemePlaneTime tick; it starts at 0.
        /// </summary>
        private int _lastPlaneState;

        /// <summary>
        /// Category hint tween, created lazily in CheckCategoryBubble and reused in both
        /// directions.
        /// </summary>
        private Tweener _tween;

        /// <summary>
        /// One-second timer for the shown egg variant. It stops once the variant is owned, the
        /// activity ends, or the variant is not the active one. While rented it shows the time
        /// left. Each outcome reports usability to EggPlaneUsableChange.
        /// </summary>
        private void RefreshEggPlaneTime()
        {
            var eggPlaneCode = ProfileMgr.LocalUserProfile.GetShownEggPlane(CurrentPlane);
            if (ProfileMgr.EggPlaneProfile.OwnEggPlane(eggPlaneCode))
            {
                EggPlaneLeftTime = null;
                CancelInvoke(nameof(RefreshEggPlaneTime));
                EggPlaneUsableChange(eggPlaneCode, true);
                return;
            }
            var eggPlaneConfig = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
            if (eggPlaneConfig == null)
            {
                EggPlaneLeftTime = null;
                CancelInvoke(nameof(RefreshEggPlaneTime));
                EggPlaneUsableChange(eggPlaneCode, false);
                return;
            }
            if (eggPlaneCode.IsNullOrWhiteSpace() || eggPlaneCode != eggPlaneConfig.EggPlaneCode)
            {
                EggPlaneLeftTime = null;
                CancelInvoke(nameof(RefreshEggPlaneTime));
                EggPlaneUsableChange(eggPlaneCode, false);
                return;
            }
            // A positive left time shows the remaining text. Zero shows expired. A negative value
            // clears the text. Only the positive case keeps the timer running.
            var leftTime = ProfileMgr.EggPlaneProfile.GetRentingEggPlaneLeftTime(eggPlaneCode);
            if (leftTime > 0)
            {
                EggPlaneLeftTime = LanguageManager.GetValue("RemainingUseTime", TimeFormatter.FormatTime(leftTime));
                EggPlaneUsableChange(eggPlaneCode, true);
                return;
            }
            else if(leftTime==0)
            {
                EggPlaneLeftTime = LanguageManager.GetAddColonValue("TestPeriodLeft", AppendPos.AfterColon) +
                                   LanguageManager.GetValue("AlreadyExpired");
            }
            else
            {
                EggPlaneLeftTime = null;
                
            }

            // Once a rental has lapsed or never started, the state switches to
            // RentEggPlanePurchase and the timer stops.
            CurPlaneState = (int)PlaneState.RentEggPlanePurchase;
            CancelInvoke(nameof(RefreshEggPlaneTime));
            EggPlaneUsableChange(eggPlaneCode, false);
        }

        /// <summary>
        /// Last reported usability per egg plane code; a code not yet seen counts as unusable.
        /// </summary>
        private readonly Dictionary<string, bool> _lastEggPlaneState = new Dictionary<string, bool>();

        /// <summary>
        /// Reacts only when a variant goes from unusable to usable; for example, the first usable
        /// report for a code refreshes plane names and reapplies CurrentPlane with that code, and
        /// later usable reports do not. Blank codes are ignored.
        /// </summary>
        private void EggPlaneUsableChange(string eggPlaneCode, bool usable)
        {
            if (eggPlaneCode.IsNullOrWhiteSpace())
            {
                return;
            }
            bool lastState = _lastEggPlaneState.ContainsKey(eggPlaneCode) ? _lastEggPlaneState[eggPlaneCode] : false;
            if (!lastState && usable)
            {
                MonoSingleton<Han>.Inst.RefreshShowPlaneNames();
                SetPlaneAndCategoryAndState(CurrentPlane, eggPlaneCode);
            }
            _lastEggPlaneState[eggPlaneCode] = usable;
        }

        public bool AtStart
        {
            get => _privateAtStartProperty.GetValue();
            
            set => _privateAtStartProperty.SetValue(value, shouldUpdate:false);
        }

        public bool AtEnd
        {
            get => _privateAtEndProperty.GetValue();
            
            set => _privateAtEndProperty.SetValue(value, shouldUpdate:false);
        }

        /// <summary>
        /// Bound invoke target. It passes the first parameter, cast to int, as the direction to
        /// Han's looping switch, but only when Han exists. The buy-plane guide is hidden even for
        /// an empty parameter array.
        /// </summary>
        [Invoke]
        private void SwitchPlane(object[] param)
        {
            if (param.Length != 0)
            {
                int dir = (int)param[0];
                if (MonoSingleton<Han>.Exist())
                {
                    MonoSingleton<Han>.Inst.SwitchPlaneInLoop(dir);
                }
            }
            NewbieTaskUtils.HideBuyPlaneGuide();
        }
        private readonly BoolProperty _privateAtStartProperty = new BoolProperty();
        private readonly BoolProperty _privateAtEndProperty = new BoolProperty();

        /// <summary>
        /// Code of the last weapon bubbled by CheckNewWeapons, or null when the last check found
        /// none; it is static, so it is shared beyond this instance.
        /// </summary>
        public static string NewWeaponCode { get; set; }

        public void OnTapChampions()
        {
            PageMgr.ShowBasePage("ChampionsLeaguePage");
        }

        /// <summary>
        /// Shows the review entry when the profile lists review ids not in the store, and sets up
        /// one list item per id. For example, with 2 ids, items 0 and 1 are set and the count 2 is
        /// passed to RemoveMoreoutItem.
        /// </summary>
        private void ShowReviewIAPEntries()
        {
            var ids = ProfileMgr.GameFunctionProfile.GetReviewsNotInStore();
            ReviewEntryVisible = ids.Count > 0;
            for (int i = 0; i < ids.Count; i++)
            {
                ReviewIAPEntryList.GetOrAddItem(i).Setup(ids[i]);
            }
            PageHepler.RemoveMoreoutItem(ids.Count,ReviewIAPEntryList);
        }

        public void ShowMedalBubble()
        {
            _medalBubble.Check();
        }

        /// <summary>
        /// Hidden while the tutorial hides functions. Otherwise it is visible if any of these
        /// holds: no IAP was bought after version 1.6.0, the first-purchase plane is not owned, or
        /// the first-charge gift can still be bought.
        /// </summary>
        public bool ShowFirstPurchase()
        {
            if (TutorialUtils.NeedHideFunc())
            {
                return false;
            }

            return !ProfileMgr.GameEtcProfile.IsBuyIAPAfterVersion160 || !ProfileMgr.PlaneProfile.HaveFirstPurchasePlane ||  ProfileMgr.IAPRecordProfile.CanBuyFirstChargeGift();
        }

        /// <summary>
        /// Enables the button when the server channel allows free diamonds and the misc config
        /// makes it visible. With OneSDK available, the day's count comes from video ad rewards;
        /// otherwise from free diamonds. For example, 3 claims give "7/10", and at 10 the text
        /// becomes the time to the next day.
        /// </summary>
        private void RefreshFreeDiamondState()
        {
            FreeDiamondEnable = ProfileMgr.GameFunctionProfile.FreeDiamondByServerChannelBeOpen() && CfgDataCollection.GetMiscCfgData().FreeDiamondVisible;
            FreeDiamondAmount = CfgDataCollection.GetMiscCfgData().VideoAdReward;
            int freeDiamondCount = OneSDKAd.IsOneSDKAvailable ? Singleton<UserProfile>.Inst.TodayVideoAdRewardCount : Singleton<UserProfile>.Inst.TodayFreeDiamondCnt;
            if (freeDiamondCount < FreeDiamondLimit)
            {
                FreeDiamondTime = $"{FreeDiamondLimit - freeDiamondCount }/{FreeDiamondLimit}";
            }
            else
            {
                var tomorrowTime = MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime;
                FreeDiamondTime = TimeFormatter.FormatTime(TimeManager.CalcSecondsToNextDay(tomorrowTime));
            }
        }

        /// <summary>
        /// Logs the start of a video reward first. At the daily limit it only shows a tip; below
        /// it, it requests or plays the rewarded ad.
        /// </summary>
        public void ClickFree()
        {
            GameAnalysis.GA_VideoAdRewardStart();
            int freeDiamondCount = OneSDKAd.IsOneSDKAvailable ? Singleton<UserProfile>.Inst.TodayVideoAdRewardCount : Singleton<UserProfile>.Inst.TodayFreeDiamondCnt;
            if (freeDiamondCount >= FreeDiamondLimit)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("FreeDiamondAcceptTip");
            }
            else
            {
                // With no ad ready it requests one and shows the NoVideoMsg tip two seconds later;
                // the player has to tap again to watch.
                if (!MonoSingletonAC<AdManager>.Inst.IsRewardVideoAdAvailable())
                {
                    MonoSingletonAC<AdManager>.Inst.RequestRewardVideoAd();
                    MonoSingletonAC<Invoker>.Inst.InvokeDelay(delegate
                    {
                        MonoSingletonAC<TipsMgr>.Inst.Create("NoVideoMsg");
                    }, 2.0f);
                    return;
                }

                // Plays the ad when the feature is enabled, or always in the editor; otherwise it
                // shows NoOfferMsg in red.
                if (FreeDiamondEnable || Application.isEditor)
                {
                    MonoSingletonAC<AdManager>.Inst.PlayRewardVideo();
                    GameAnalysis.GA_TapVideoAd();
                }
                else
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("NoOfferMsg"), UIDataUtils.RED_TXT_COLOR);
                }
            }
        }
    }
}
