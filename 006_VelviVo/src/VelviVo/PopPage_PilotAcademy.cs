/*
 * Runs a popup for a seven-day task activity: a row of milestone reward boxes on a progress bar,
 * seven day buttons on the left, four tabs along the top, and a content area showing either a
 * scrolling task list or a single diamond exchange offer. OnBringIn wires the list handlers,
 * builds the boxes and day buttons, then selects a day; selecting a day rebuilds the tabs and
 * selects one, and selecting a tab calls InitPage to fill the content. The selected day and tab
 * are kept in leftLastBtn and topLastBtn, and most methods read both. A "UserProfileUpdate"
 * message re-runs the box and content setup, and a one-second repeating call updates the
 * remaining-time text. OnDismiss undoes every subscription and stops the timer, scroll coroutine
 * and box animations.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using GA;
using Messegers;
using UIMark;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using Color = UnityEngine.Color;

namespace VelviVo
{
    public class PopPage_PilotAcademy : AbstractPage
    {
        #region Property

        public string TitleIcon
        {
            get => _privateTitleIconProperty.GetValue();
            set => _privateTitleIconProperty.SetValue(value);
        }

        public string DesIcon
        {
            get => _privateDesIconProperty.GetValue();
            set => _privateDesIconProperty.SetValue(value);
        }


        public float ProgressBarNum
        {
            get => _privateProgressBarNumProperty.GetValue();
            set => _privateProgressBarNumProperty.SetValue(value);
        }

        public int SumTaskNum
        {
            get => _privateSumTaskNumProperty.GetValue();
            set => _privateSumTaskNumProperty.SetValue(value);
        }

        public string LeftTime
        {
            get => _privateLeftTimeProperty.GetValue();
            set => _privateLeftTimeProperty.SetValue(value);
        }

        public int BtnIdx
        {
            get => _privateBtnIdxProperty.GetValue();
            set => _privateBtnIdxProperty.SetValue(value);
        }

        public int StateIndex
        {
            get => _privateStateIndexProperty.GetValue();
            set => _privateStateIndexProperty.SetValue(value);
        }

        public string ExchangeBtnIcon
        {
            get => _privateExchangeBtnIconProperty.GetValue();
            set => _privateExchangeBtnIconProperty.SetValue(value);
        }

        public int PriceCost
        {
            get => _privatePriceCostProperty.GetValue();
            set => _privatePriceCostProperty.SetValue(value);
        }

        public string PurchaseLimit
        {
            get => _privatePurchaseLimitProperty.GetValue();
            set => _privatePurchaseLimitProperty.SetValue(value);
        }

        public int OriginPriceCost
        {
            get => _privateOriginPriceCostProperty.GetValue();
            set => _privateOriginPriceCostProperty.SetValue(value);
        }

        public bool IsChinese
        {
            get => _privateIsChineseProperty.GetValue();
            set => _privateIsChineseProperty.SetValue(value);
        }

        public bool IsEnough
        {
            get => _privateIsEnoughProperty.GetValue();
            set => _privateIsEnoughProperty.SetValue(value);
        }

        #endregion

        #region UIBindingComposition

        public UIBinding.Collection<PilotAcademySumBoxItem> SumBoxList => _privateSumBoxList;

        public UIBinding.Collection<PilotAcademyLeftBtn> LeftBtnList => _privateLeftBtnList;

        public UIBinding.Collection<PilotAcademyTopBtn> TopBtnList => _privateTopBtnList;

        public UIBinding.Collection<PilotAcademyItem> ItemList => _privateItemList;

        public UIBinding.Collection<ActivityRewardModel> ExchangeRwdList => _privateExchangeRwdList;

        public UIBinding.Collection<Glory> GloryItemList => _privateGloryItemList;

        #endregion


        #region UIBindingComposition

        private readonly UIBinding.Property<string> _privateTitleIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateDesIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.FloatProperty _privateProgressBarNumProperty = new UIBinding.FloatProperty();
        private readonly UIBinding.IntProperty _privateSumTaskNumProperty = new UIBinding.IntProperty();
        private readonly UIBinding.Property<string> _privateLeftTimeProperty = new UIBinding.Property<string>();
        private readonly UIBinding.IntProperty _privateBtnIdxProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateStateIndexProperty = new UIBinding.IntProperty();
        private readonly UIBinding.Property<string> _privateExchangeBtnIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.IntProperty _privatePriceCostProperty = new UIBinding.IntProperty();
        private readonly UIBinding.Property<string> _privatePurchaseLimitProperty = new UIBinding.Property<string>();
        private readonly UIBinding.IntProperty _privateOriginPriceCostProperty = new UIBinding.IntProperty();
        private readonly UIBinding.BoolProperty _privateIsChineseProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.BoolProperty _privateIsEnoughProperty = new UIBinding.BoolProperty();

        private readonly UIBinding.Collection<PilotAcademySumBoxItem> _privateSumBoxList =
            new UIBinding.Collection<PilotAcademySumBoxItem>();

        private readonly UIBinding.Collection<PilotAcademyLeftBtn> _privateLeftBtnList =
            new UIBinding.Collection<PilotAcademyLeftBtn>();

        private readonly UIBinding.Collection<PilotAcademyTopBtn> _privateTopBtnList =
            new UIBinding.Collection<PilotAcademyTopBtn>();

        private readonly UIBinding.Collection<PilotAcademyItem> _privateItemList = new UIBinding.Collection<PilotAcademyItem>();

        private readonly UIBinding.Collection<ActivityRewardModel> _privateExchangeRwdList =
            new UIBinding.Collection<ActivityRewardModel>();

        private readonly UIBinding.Collection<Glory> _privateGloryItemList =
            new UIBinding.Collection<Glory>();

        #endregion

        /// <summary>
        /// Full width of the progress image in local x units; GetBoxPos scales milestone targets
        /// onto this span.
        /// </summary>
        public int progressPicLength = 1125;
        /// <summary>
        /// Pending day index to select on the next OnBringIn; -1 means none. ClickLeftBtn resets it
        /// to -1, so a pending value is used once.
        /// </summary>
        private int _leftBtnIndex = -1;
        /// <summary>
        /// Pending tab index, set by PrepareForTutorial and used once by ClickLeftBtn, which resets
        /// it to -1 in ClickTopBtn.
        /// </summary>
        private int _topBtnIndex = -1;
        /// <summary>
        /// Set by Refresh so the next scroll in MoveToCanReceiveItem waits an extra second; cleared
        /// there after one use.
        /// </summary>
        private bool isAfterReceived;

        private Color grayColor = new Color32(196, 204, 222, 255);

        /// <summary>
        /// Indexed by the numeric value of a box's RewardTaskState in InitSumBox, so it holds one
        /// suffix for each of the state values 0 to 2.
        /// </summary>
        private string[] sumBoxSuffix = new[] { "", "_Activated", "-_Received" };


        string sumBoxIconStr = "AA_Chest_";
        private PilotAcademyLeftBtn leftLastBtn;
        private PilotAcademyTopBtn topLastBtn;
        private int totalTarget;

        /// <summary>
        /// Indexed by StateIndex from InitPage: 0 day not yet open, 1 offer available, 2 activity
        /// expired, 3 offer already taken.
        /// </summary>
        private string[] exchangeBtnIcon = new string[] { "AA_Icon_Box", "H_BTN_Green_S", "H_BTN_Gray_S", "AA_Icon_Box" };
        public UnityEngine.UI.ScrollRect scrollRect;
        private Coroutine moveCor;

        public override void OnCreate()
        {
        }

        /// <summary>
        /// Order matters here: the day must be selected before InitTopBtns runs, because task tabs
        /// read leftLastBtn to name themselves.
        /// </summary>
        public override void OnBringIn()
        {
            // While the page is open on the map, map finger input is ignored; OnDismiss turns it
            // back on under the same checks.
            if (UGUIMapController.Exist())
            {
                if (UGUIMapController.Inst.InMap)
                {
                    UGUIMapController.IgnoreFinger(true);
                }
            }

            SumBoxList.OnItemSelect += ClickSumBox;
            LeftBtnList.OnItemSelect += ClickLeftBtn;
            TopBtnList.OnItemSelect += ClickTopBtn;
            ItemList.OnItemSelect += ClickItemList;
            InitSumBox();
            InitLeftBtn();
            // Day selection priority: a pending index first, then the previous day when returning
            // to the page, then the day GetBtnCanReceiveIndex reports once the activity is over,
            // and otherwise the day matching days since registration.
            if (this._leftBtnIndex >= 0)
            {
                var leftBtn = LeftBtnList.GetItem(this._leftBtnIndex);
                if (leftBtn != null)
                {
                    leftBtn.ClickItem();
                }
            }
            else if (IsReturning && this.leftLastBtn != null)
            {
                ClickLeftBtn(this.leftLastBtn);
            }
            else if (ProfileMgr.PilotAcademyProfile.IsOutOfDate())
            {
                var index = ProfileMgr.PilotAcademyProfile.GetBtnCanReceiveIndex(0);
                ClickLeftBtn(LeftBtnList.GetItem(index[0]));
            }
            else
            {
                // Clamped to the button range, e.g. with 7 buttons a value of 9 selects index 6
                // and a negative value selects index 0.
                var daysAfterRegister =
                    Mathf.Clamp(ProfileMgr.PilotAcademyProfile.GetDaysAfterRegister(), 0, LeftBtnList.Count - 1);
                ClickLeftBtn(LeftBtnList.GetItem(daysAfterRegister));
            }

            InitTopBtns();

            Messenger.AddListener("UserProfileUpdate", Refresh);
            // Zero delay makes the first update run at once, then every second; the method is
            // named by string, so renaming RefreshTimePerSec needs both calls and the CancelInvoke
            // calls changed too.
            InvokeRepeating("RefreshTimePerSec", 0, 1);
            // Title and description sprites are chosen by language, with "CN" for simplified
            // Chinese and "EN" for everything else.
            IsChinese = LanguageManager.IsChineseSimplified();
            var lan = IsChinese ? "CN" : "EN";
            TitleIcon = "AA_Title_" + lan;
            DesIcon = "AA_Title_" + lan + "_2";
        }

        public override void OnDismiss(bool destroyed)
        {
            if (UGUIMapController.Exist())
            {
                if (UGUIMapController.Inst.InMap)
                {
                    UGUIMapController.IgnoreFinger(false);
                }
            }

            SumBoxList.OnItemSelect -= ClickSumBox;
            LeftBtnList.OnItemSelect -= ClickLeftBtn;
            TopBtnList.OnItemSelect -= ClickTopBtn;
            ItemList.OnItemSelect -= ClickItemList;
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
            // Stops any pending scroll and box animations so nothing keeps running on a hidden
            // page.
            StopMove();
            StopAnimator();
            CancelInvoke("RefreshTimePerSec");
        }

        /// <summary>
        /// Turns off the idle animation on every milestone box that InitSumBox enabled for
        /// receivable boxes.
        /// </summary>
        private void StopAnimator()
        {
            for (int i = 0; i < SumBoxList.Count; i++)
            {
                var item = UIBinding.UIBindingHelper.GetItem<PilotAcademySumBoxItem>(i, SumBoxList);
                item.IsPlayAnimation = false;
            }
        }

        /// <summary>
        /// Acts on StateIndex set by InitPage; state 3 (already taken) does nothing. The exchange
        /// popup gets a one-based day number.
        /// </summary>
        public void OnTapExchange()
        {
            if (StateIndex == 0)
            {
                TipsMgr.Inst.Create("NotOpen", Color.white);
            }
            else if (StateIndex == 2)
            {
                TipsMgr.Inst.Create("EventExpired", Color.white);
            }
            else if (StateIndex == 1)
            {
                PageMgr.ShowPopPage("PopPage_PilotAcademyExchange",
                    PageParam.Hash("idx", leftLastBtn.PositionIndex + 1));
            }
        }

        private void Refresh()
        {
            // Flags the next scroll to wait a second, then rebuilds boxes and the current content
            // from fresh profile data.
            isAfterReceived = true;
            InitSumBox();
            InitPage();
        }

        /// <summary>
        /// A receivable box sends a claim request and logs analytics only when the request
        /// succeeds; any other box state shows the chest bubble for that box position.
        /// </summary>
        private void ClickSumBox(UIBinding.ItemContext context)
        {
            var cur = context as PilotAcademySumBoxItem;
            if (cur != null)
            {
                if (cur.state == RewardTaskState.CanReceive)
                {
                    ProfileMgr.PilotAcademyProfile.ReceiveSumReward(cur.boxId).OnRequestSuccess((result) =>
                    {
                       GameAnalysis.GA_PilotAcademy_ReceiveBox(cur.boxId);
                    });
                }
                else
                {
                    BubbleManager.Inst.Show("ChestBubble", BubbleDirection.Down,
                        PageParam.Hash("ChestId", cur.PositionIndex));
                }
            }

            // Clears the list selection after handling, so no box stays selected between taps.
            SumBoxList.SelectedItem = null;
        }


        /// <summary>
        /// 新人指引调用
        /// </summary>
        public void PrepareForTutorial(PilotAcademyType type)
        {
            // The tab index is stored before the first day is clicked, so that ClickLeftBtn, when
            // it runs, selects this tab instead of its default.
            _topBtnIndex = (int)type;
            LeftBtnList.GetItem(0).ClickItem();
        }


        /// <summary>
        /// Consumes any pending day index, restyles the old and new day buttons, rebuilds tab names
        /// for the new day and then picks a tab.
        /// </summary>
        private void ClickLeftBtn(UIBinding.ItemContext context)
        {
            var cur = context as PilotAcademyLeftBtn;
            _leftBtnIndex = -1;
            if (cur != null)
            {
                if (leftLastBtn != null)
                {
                    // The unselected sprite depends on whether the day is open yet (isGratified),
                    // same as in InitLeftBtn.
                    leftLastBtn.BtnIcon = leftLastBtn.isGratified
                        ? "DeActive_Button_Left_Pop"
                        : "DeActive_Button_Left_Pop_2";
                    leftLastBtn.TextColor = grayColor;
                    leftLastBtn.IsSelect = false;
                }

                cur.BtnIcon = cur.isGratified ? "Active_Button_Left_Pop" : "Active_Button_Left_Pop_2";
                cur.TextColor = Color.white;
                cur.IsSelect = true;
                leftLastBtn = cur;
                // Tab names depend on the selected day, so they are rebuilt after leftLastBtn is
                // updated.
                InitTopBtns();
                // Tab priority mirrors day selection: pending tab index, then the previous tab
                // when returning, then the tab GetBtnCanReceiveIndex reports for this day.
                if (_topBtnIndex >= 0)
                {
                    var topBtn = TopBtnList.GetItem(this._topBtnIndex);
                    if (topBtn != null)
                    {
                        topBtn.ClickItem();
                    }
                }
                else if (IsReturning && this.topLastBtn != null)
                {
                    ClickTopBtn(this.topLastBtn);
                }
                else
                {
                    var index = ProfileMgr.PilotAcademyProfile.GetBtnCanReceiveIndex(leftLastBtn.PositionIndex);
                    ClickTopBtn(TopBtnList.GetItem(index[1]));
                }
            }

            LeftBtnList.SelectedItem = null;
        }


        /// <summary>
        /// Consumes any pending tab index, moves the selection highlight, records the tab in BtnIdx
        /// and rebuilds the content area.
        /// </summary>
        private void ClickTopBtn(UIBinding.ItemContext context)
        {
            var cur = context as PilotAcademyTopBtn;
            _topBtnIndex = -1;
            if (cur != null)
            {
                if (topLastBtn != null)
                {
                    topLastBtn.IsSelect = false;
                }

                cur.IsSelect = true;
                BtnIdx = cur.PositionIndex;
                topLastBtn = cur;

                if (BtnIdx == (int)PilotAcademyType.Exchange)
                {
                    // Opening the exchange tab records it as viewed for the current day, using day
                    // 0 if no day is selected.
                    MarkStorage.Inst.CheckedPilotExchangePage(leftLastBtn?.PositionIndex ?? 0);
                }

                InitPage();
            }

            TopBtnList.SelectedItem = null;
        }


        /// <summary>
        /// Receivable tasks are claimed for the current tab and task id, with analytics given the
        /// one-based day; open tasks jump elsewhere and hide this page; other states are ignored.
        /// </summary>
        private void ClickItemList(UIBinding.ItemContext context)
        {
            var cur = context as PilotAcademyItem;
            if (cur != null)
            {
                if (cur.state == RewardTaskState.CanReceive)
                {
                    ProfileMgr.PilotAcademyProfile.ReceiveReward(topLastBtn.PositionIndex, cur.combineId);
                    GameAnalysis.GA_PilotAcademy_Receive(cur.combineId, topLastBtn.PositionIndex,leftLastBtn.PositionIndex + 1);
                }
                else if (cur.state == RewardTaskState.CanGo)
                {
                    //跳转
                    PageHepler.PilotAcademyJumpTo(cur.taskType);
                    Hide(false);
                }
            }

            ItemList.SelectedItem = null;
        }

        /// <summary>
        /// Creates the seven day buttons with one-based labels, all in the unselected gray style;
        /// selection styling is applied later by ClickLeftBtn.
        /// </summary>
        private void InitLeftBtn()
        {
            int daysAfterRegister = ProfileMgr.PilotAcademyProfile.GetDaysAfterRegister();
            for (int i = 0; i < 7; i++)
            {
                var item = UIBinding.UIBindingHelper.GetItem<PilotAcademyLeftBtn>(i, LeftBtnList);
                item.BtnName = LanguageManager.GetValue("OneDay", i + 1);
                // Day i is open once the days since registration reach i, e.g. a value of 2 opens
                // indexes 0, 1 and 2.
                item.isGratified = daysAfterRegister >= i;
                if (item.isGratified)
                {
                    item.BtnIcon = "DeActive_Button_Left_Pop";
                }
                else
                {
                    item.BtnIcon = "DeActive_Button_Left_Pop_2";
                }

                item.TextColor = grayColor;
            }
        }

        /// <summary>
        /// Updates badge counts: each day button asks for its one-based day with -1 as the tab
        /// argument, and each tab asks for its own index with the selected day, or day 1 when none
        /// is selected.
        /// </summary>
        private void RefreshLeftBtnMark()
        {
            for (int i = 0, count = LeftBtnList.Count; i < count; i++)
            {
                LeftBtnList.GetItem(i).MarkKey = ProfileMgr.PilotAcademyProfile.CanReceiveCount(-1, i + 1);
            }

            for (int i = 0, count = TopBtnList.Count; i < count; i++)
            {
                var item = TopBtnList.GetItem(i);
                var leftIndex = leftLastBtn == null ? 0 : leftLastBtn.PositionIndex;
                item.MarkKey = ProfileMgr.PilotAcademyProfile.CanReceiveCount(i, leftIndex + 1);
            }
        }

        /// <summary>
        /// Builds the four tabs. Exchange and OtherBonus have fixed name keys; every other tab is
        /// named from the task type of its first configured task for the selected day.
        /// </summary>
        private void InitTopBtns()
        {
            for (int i = 0; i < 4; i++)
            {
                var item = UIBinding.UIBindingHelper.GetItem<PilotAcademyTopBtn>(i, TopBtnList);
                var des = string.Empty;
                switch ((PilotAcademyType)i)
                {
                    case PilotAcademyType.Exchange:
                        des = "BonusExchange";
                        break;
                    case PilotAcademyType.OtherBonus:
                        des = "DailyBonus";
                        break;
                    default:
                        // First() throws when the config has no task for this tab and day, and
                        // leftLastBtn must already be set, so this runs only after a day is
                        // selected.
                        var firstInfo = CfgDataCollection.GetPilotAcademyCfgData()
                            .GetPilotAcademyInfos(i,
                                leftLastBtn.PositionIndex +
                                1).First();

                        des = "NT_" + firstInfo.taskType;
                        break;
                }

                var leftIndex = leftLastBtn == null ? 0 : leftLastBtn.PositionIndex;

                item.MarkKey = ProfileMgr.PilotAcademyProfile.CanReceiveCount(i, leftIndex + 1);
                item.BtnName = LanguageManager.GetValue(des);
            }
        }

        /// <summary>
        /// Rebuilds the milestone boxes and the overall progress bar from the completed task count
        /// and the configured milestone list.
        /// </summary>
        private void InitSumBox()
        {
            SumTaskNum = ProfileMgr.PilotAcademyProfile.GetCompleteTaskNum();
            var infos = CfgDataCollection.GetPilotAcademyCfgData().GetPilotAcademySumInfos();
            // The last milestone's target is the full scale for both the bar and box positions;
            // Last() throws if the milestone list is empty.
            totalTarget = infos.Last().targetAmount;

            for (int i = 0; i < infos.Count; i++)
            {
                var cur = infos[i];
                var item = UIBinding.UIBindingHelper.GetItem<PilotAcademySumBoxItem>(i, SumBoxList);
                var rwdItem = UIBinding.UIBindingHelper.GetItem<Glory>(i, GloryItemList);
                item.boxId = cur.id;
                item.state = ProfileMgr.PilotAcademyProfile.GetSumRwdTaskState(cur.id);
                // Example: the first box in state value 1 gets "AA_Chest_1_Activated"; the number
                // is one-based box order.
                item.BoxIcon = sumBoxIconStr + (i + 1) + sumBoxSuffix[(int)item.state];
                item.PointNum = cur.targetAmount;
                item.BoxName = LanguageManager.GetValue("AviationAcademyBox" + (i + 1));
                item.IsRecieved = item.state == RewardTaskState.Received;
                item.Pos = GetBoxPos(cur.targetAmount);

                var canReceive = item.state == RewardTaskState.CanReceive;
                item.MarkKey = canReceive ? 1 : 0;
                item.IsPlayAnimation = canReceive;
                // The reward marker for the same index is placed at its box's position and flagged
                // with the same receivable state.
                rwdItem.Pos = item.Pos;
                rwdItem.CanReceive = item.state == RewardTaskState.CanReceive;
            }

            // Not clamped: e.g. 30 completed of a 120 target gives 0.25, and more than 120 gives a
            // value above 1.
            ProgressBarNum = (SumTaskNum * 1f) / totalTarget;
        }

        /// <summary>
        /// Maps a milestone target to an x offset on the bar, e.g. target 60 of total 120 with a
        /// width of 1125 gives 562.5.
        /// </summary>
        private Vector3 GetBoxPos(int targetNum)
        {
            return new Vector3(targetNum * 1f / totalTarget * progressPicLength, 0, 0);
        }

        /// <summary>
        /// Once the activity is over, shows the ended text, stops this repeating call and refreshes
        /// once so every state shows as expired.
        /// </summary>
        private void RefreshTimePerSec()
        {
            if (ProfileMgr.PilotAcademyProfile.IsOutOfDate())
            {
                LeftTime = LanguageManager.GetValue("ActivityOver");
                CancelInvoke("RefreshTimePerSec");
                Refresh();
                return;
            }

            // Remaining time is the end timestamp minus the current server timestamp, shown as
            // hours, minutes and seconds.
            var deltaTime = (ProfileMgr.PilotAcademyProfile.OutDateTime -
                             MonoSingleton<TimeManager>.Inst.ServerTimestamp);
            LeftTime = TimeFormatter.FormatTime(deltaTime, TimeFormatter.TimeUnitType.HMS);
        }

        /// <summary>
        /// Needs both a day and a tab; before either is selected it returns without touching the
        /// content or the badges.
        /// </summary>
        private void InitPage()
        {
            if (leftLastBtn == null || topLastBtn == null) return;
            if (topLastBtn.PositionIndex == (int)PilotAcademyType.Exchange)
            {
                // Exchange tab: loads the one-based day's offer, fills reward models by index and
                // sets price, limit and button state.
                var infos = CfgDataCollection.GetPilotAcademyCfgData()
                    .GetConsumptionInfo(leftLastBtn.PositionIndex + 1);
                var rewards = CfgDataUtils.ParseRewardList(infos.reward);
                for (int i = 0; i < rewards.Count; i++)
                {
                    var item = UIBinding.UIBindingHelper.GetItem<ActivityRewardModel>(i, ExchangeRwdList);
                    MonoSingletonAC<ActivityManager>.Inst.GetSingleActivityRewardModel(rewards[i], item);
                }

                // Remaining purchases are the configured count minus the times consumed for the
                // offer's day index.
                PurchaseLimit = LanguageManager.GetValue("PurchasingLimit",
                    (infos.count - ProfileMgr.PilotAcademyProfile.GetCheckConsumptionStateCnt(infos.dayIdx)));


                OriginPriceCost = infos.originDiamond;
                PriceCost = infos.needDiamond;

                // Checked in order: day not open gives 0, already taken gives 3, activity over
                // gives 2, otherwise 1.
                StateIndex = !leftLastBtn.isGratified
                    ? 0
                    : ProfileMgr.PilotAcademyProfile.IsReceived((int)PilotAcademyType.Exchange,
                        leftLastBtn.PositionIndex + 1) ? 3 :
                    ProfileMgr.PilotAcademyProfile.IsOutOfDate() ? 2 : 1;

                ExchangeBtnIcon = exchangeBtnIcon[StateIndex];
                // True when the offer is available and the diamond balance covers the price, and
                // also in the expired state.
                IsEnough = (StateIndex == 1 && ResHelper.GetResAmount("diamond") >= PriceCost) ||
                           StateIndex == 2;
                PageHepler.RemoveMoreoutItem(rewards.Count, ExchangeRwdList);
            }
            else
            {
                // Task tabs: each task's progress is passed through SetBtnState, which returns the
                // button text key and fills the other display values.
                var taskInfos = CfgDataCollection.GetPilotAcademyCfgData()
                    .GetPilotAcademyInfos(topLastBtn.PositionIndex, leftLastBtn.PositionIndex + 1);

                int curCanReceiveIndex = -1;
                int firstCanGoIndex = -1;
                for (int i = 0; i < taskInfos.Count; i++)
                {
                    var cur = taskInfos[i];
                    var item = UIBinding.UIBindingHelper.GetItem<PilotAcademyItem>(i, ItemList);
                    item.SetUpRwdList(cur.reward);
                    item.combineId = cur.CombineId;
                    item.taskType = cur.taskType;

                    var currentNum = ProfileMgr.PilotAcademyProfile.GetTaskProgress(topLastBtn.PositionIndex,
                        cur.CombineId);
                    string progressStr;
                    string btnIcon;
                    float progressNum;
                    Color textColor;
                    string des;
                    item.BtnText = LanguageManager.GetValue(SetBtnState(cur.targetAmount, currentNum, cur.taskType,
                        out progressStr,
                        out btnIcon, out progressNum, out item.state, out textColor, out des));
                    item.ProgressStr = progressStr;
                    item.BtnIcon = btnIcon;
                    item.ProgressNum = progressNum;
                    item.TextColor = textColor;
                    item.Des = des;

                    // Remembers the first receivable task and the first task still to be done, to
                    // decide where to scroll.
                    if (curCanReceiveIndex == -1 && item.state == RewardTaskState.CanReceive)
                    {
                        curCanReceiveIndex = i;
                    }

                    if (firstCanGoIndex == -1 && item.state == RewardTaskState.CanGo)
                    {
                        firstCanGoIndex = i;
                    }
                }

                PageHepler.RemoveMoreoutItem(taskInfos.Count, ItemList);

                // Any earlier scroll is stopped first so only one scroll coroutine runs at a time.
                StopMove();
                // Scrolls to the first receivable task, else to the first open task; Mathf.Max
                // turns -1 (none found) into index 0.
                if (curCanReceiveIndex != -1)
                {
                    moveCor = StartCoroutine(MoveToCanReceiveItem(Mathf.Max(curCanReceiveIndex, 0)));
                }
                else
                {
                    moveCor = StartCoroutine(MoveToCanReceiveItem(Mathf.Max(firstCanGoIndex, 0)));
                }
            }

            RefreshLeftBtnMark();
        }

        /// <summary>
        /// Waits to the end of the frame before reading child positions, and one more second after
        /// a claim so the change can be seen before the scroll.
        /// </summary>
        IEnumerator MoveToCanReceiveItem(int posId)
        {
            yield return Yielders.EndOfFrame;
            if (scrollRect != null)
            {
                if (isAfterReceived)
                {
                    isAfterReceived = false;
                    yield return new WaitForSeconds(1);
                }

                // Cleared before the move starts, so StopMove no longer touches this coroutine
                // after this point.
                moveCor = null;
                // Assumes the content's child order matches the item index, since posId is the
                // item's index in ItemList.
                var target = scrollRect.content.GetChild(posId).GetComponent<RectTransform>();
                ScrollRectExtend.Move2TargetPosition(scrollRect, target, 0.4f, default, Ease.Linear, null);
            }
        }

        private void StopMove()
        {
            if (moveCor != null)
            {
                StopCoroutine(moveCor);
                moveCor = null;
            }
        }

        /// <summary>
        /// Chooses a task's display state; the returned value is a text key that the caller
        /// localizes.
        /// </summary>
        private string SetBtnState(int targetNum, int currentNum, int taskType, out string completeStr,
            out string btnIcon, out float progressNum, out RewardTaskState state, out Color color, out string des)
        {
            completeStr = string.Empty;
            btnIcon = string.Empty;
            var des2 = string.Empty;
            state = RewardTaskState.CanGo;
            color = Color.white;

            // Order of checks: a day not yet open is Locked whatever the progress, then a progress
            // of -1 means Received, then reaching the target means CanReceive, and otherwise
            // expired or CanGo.
            if (!leftLastBtn.isGratified)
            {
                des2 = "NotOpen";
                // Progress is capped at the target, e.g. target 5 with progress 7 shows "5/5".
                completeStr = (currentNum > targetNum ? targetNum : currentNum) + "/" + targetNum;
                btnIcon = "Icon_Box_1";
                state = RewardTaskState.Locked;
                color = Color.white;
            }
            else if (currentNum == -1)
            {
                des2 = "Received";
                completeStr = targetNum + "/" + targetNum;
                btnIcon = "Icon_Box_2";
                state = RewardTaskState.Received;
                color = Color.white;
            }
            else if (targetNum <= currentNum)
            {
                des2 = "Receive";
                completeStr = targetNum + "/" + targetNum;
                btnIcon = "H_BTN_Orange_S";
                state = RewardTaskState.CanReceive;
                color = Color.white;
            }
            else
            {
                if (ProfileMgr.PilotAcademyProfile.IsOutOfDate())
                {
                    des2 = "Expired";
                    btnIcon = "H_BTN_Gray_S";
                    state = RewardTaskState.OutOfDate;
                    color = Color.white;
                }
                else
                {
                    des2 = "GoToFinish";
                    btnIcon = "H_BTN_Blue_S";
                    state = RewardTaskState.CanGo;
                    color = Color.white;
                }

                completeStr = currentNum + "/" + targetNum;
            }

            // Task type 106 shows a fixed target of 1 or 10 depending on the registration version
            // check, with progress equal to that target when received or receivable and 0
            // otherwise.
            if (taskType == 106)
            {
                targetNum = ProfileMgr.GameEtcProfile.IsRegVerNotLess("2.8.0") ? 1 : 10;
                if (state == RewardTaskState.Received || state == RewardTaskState.CanReceive)
                {
                    currentNum = targetNum;
                }
                else
                {
                    currentNum = 0;
                }

                completeStr = currentNum + "/" + targetNum;
            }

            // A progress of -1 (received) fills the bar; otherwise the ratio is capped at 1, e.g.
            // 3 of 5 gives 0.6.
            progressNum = currentNum < 0 ? 1f : (currentNum > targetNum ? targetNum : currentNum) * 1f / targetNum;
            // Description uses the target after the task type 106 override, so it matches the
            // displayed count.
            des = LanguageManager.GetValue("NT_" + taskType + "_Des", targetNum);
            if (taskType == 106 && ProfileMgr.GameEtcProfile.IsRegVerNotLess("2.8.0"))
            {
                des = LanguageManager.GetValue("FirstChargeDes1");
            }

            return des2;
        }
    }
}
