/*
 * Shows a ranked competition popup: four tier tabs (C, B, A, S), each with a main board and three
 * sub-boards (K, V, D), a leaderboard or reward view, a countdown, and reward chests. Tapping a
 * tier tab calls OnTapBtn, which leads to OnTapRankBtn and then RequestRankData. That step either
 * sends a server request, whose reply goes through UpdateLeaderboard into the per-tier caches, or
 * reuses the cache directly. Both paths end in UpdateRankList, which refreshes the page styling,
 * the chest state and the list rows. OnBringIn must run before any tab handler, because it loads
 * ActCfgItem, which almost every method reads without a null check.
 */
using System;
using System.Collections.Generic;
using BindingCore;
using ChartAndGameTools;
using DG.Tweening;
using UGUIBinding;
using UnityEngine;
using UnityEngine.UI;
using DravinixCodingAssist;
using Dravinix;

namespace VelviVo
{
    [VCADesigner("{\"PageName\":\"PopPage_RankCompetition\",\"Scene\":\"UI_Effect\",\"FindOffset\":{\"x\":95,\"y\":1},\"Modifications\":0,\"UICount\":96,\"BindingMarkCount\":39,\"AddedComponent\":[\"Dravinix.UGUIFrameWork.TabCtrl\",\"BindingCore.ButtonBinding\",\"Dravinix.CustomComponent.MarkController\",\"BindingCore.ButtonBinding\",\"BindingCore.ButtonBinding\",\"BindingCore.ButtonBinding\",\"BindingCore.ButtonBinding\",\"BindingCore.ButtonBinding\",\"BindingCore.ButtonBinding\",\"BindingCore.ButtonBinding\",\"BindingCore.ButtonBinding\"]}")]
    public class PopPage_RankCompetition : AbstractPage
    {

		

        /// <summary>
        /// Each binding object backs the public property of the same name below; the getters and
        /// setters only forward to GetValue and SetValue, so assigning the public property is what
        /// updates the bound UI.
        /// </summary>
        private readonly UIBinding.Property<string> _privateBtnText1Property = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateBtnText2Property = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateBtnText3Property = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateBtnText4Property = new UIBinding.Property<string>();
        private readonly UIBinding.IntProperty _privateActiveIndexProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateRankBtnIndexProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateRankCntProperty = new UIBinding.IntProperty();
        private readonly UIBinding.Property<string> _privateTopBgProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateTitleIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateClassIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateSubChestProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateScoreIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateFameIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.IntProperty _privateFameProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateScoreProperty = new UIBinding.IntProperty();
        private readonly UIBinding.Property<string> _privateRankProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateActivityTimeProperty = new UIBinding.Property<string>();
        private readonly UIBinding.IntProperty _privateNowScoreProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateTargetScoreProperty = new UIBinding.IntProperty();
        /// <summary>
        /// Values used below: 1 means the sub-board chest can be claimed now, 2 means it was
        /// already received, and 0 means neither.
        /// </summary>
        private readonly UIBinding.IntProperty _privateSubChestStateProperty = new UIBinding.IntProperty();
        private readonly UIBinding.BoolProperty _privateShowRankProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.BoolProperty _privateShowLeaderboardProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.Property<string> _privateOpenTimeProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateLeftTimeProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateNoTipProperty = new UIBinding.Property<string>();
        private readonly UIBinding.BoolProperty _privateCanBuyGiftProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.BoolProperty _privateBackVisibleProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.Property<string> _privateSubChestBtnTxtProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateTargetDesProperty = new UIBinding.Property<string>();
        private readonly UIBinding.IntProperty _privateRwdCntCProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateRwdCntBProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateRwdCntAProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateRwdCntSProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateRwdCntKillProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateRwdCntVictoryProperty = new UIBinding.IntProperty();
        private readonly UIBinding.IntProperty _privateRwdCntDamageProperty = new UIBinding.IntProperty();
        /// <summary>
        /// Filled row by row in UpdateRankList, UpdateLastRank and ShowRankCfgRewards, then trimmed
        /// to the number of rows filled.
        /// </summary>
        private readonly UIBinding.Collection<RankCompetitionItemContext> _privateRankList = new UIBinding.Collection<RankCompetitionItemContext>();
        private readonly UIBinding.Collection<RankCompetitionLastSeasonItemContext> _privateLastList = new UIBinding.Collection<RankCompetitionLastSeasonItemContext>();
        private readonly UIBinding.Collection<RankCompetitionCfgRankItemContext> _privateRankRewardList = new UIBinding.Collection<RankCompetitionCfgRankItemContext>();
        public UnityEngine.UI.ScrollRect rewardScroll;
        public UnityEngine.UI.ScrollRect rankScroll;

        // key 为SubRankFlag(subIndex + 1)
        private readonly float[] scrollPositions = new float[4];

		// 子活动配置，其中用到期限
		RankCompetitionSubRankCfgItem _rankCfgItem;
		// 总活动配置，其中用到总积分兑换值（活动期间不变的值）
		RankCompetitionActCfgItem ActCfgItem;
		/// <summary>
		/// Set by OnTapBtn when the tapped tier differs from the current one, and consumed once by
		/// OnTapRankBtn to send the view back to rewards (ShowRank false).
		/// </summary>
		bool _hasChangeRank;
		/// <summary>
		/// Copied from the sub-rank config in OnTapRankBtn and read every second by
		/// RefreshTimePerSec; it keeps its old value if no config item is found for the tier.
		/// </summary>
		ActivityPeriod currentPeriod;
		// 排行榜数据缓存

		// 上次请求数据的时间缓存结构
		private readonly Dictionary<string, Dictionary<int, float>> lastRequestTimeDict = new Dictionary<string, Dictionary<int, float>>();

		// 最近一次请求到的排行榜数据
		private readonly Dictionary<string, Dictionary<int, Leaderboard[]>> cachedTopPlayersDict = new Dictionary<string, Dictionary<int, Leaderboard[]>>() {
			{ "C", new Dictionary<int, Leaderboard[]>() {
				{ -1, new Leaderboard[100] },
				{ 0, new Leaderboard[100] },
				{ 1, new Leaderboard[100] },
				{ 2, new Leaderboard[100] },
			} }, { "B", new Dictionary<int, Leaderboard[]>() {
				{ -1, new Leaderboard[100] },
				{ 0, new Leaderboard[100] },
				{ 1, new Leaderboard[100] },
				{ 2, new Leaderboard[100] },
			} }, { "A", new Dictionary<int, Leaderboard[]>() {
				{ -1, new Leaderboard[100] },
				{ 0, new Leaderboard[100] },
				{ 1, new Leaderboard[100] },
				{ 2, new Leaderboard[100] },
			} }, { "S", new Dictionary<int, Leaderboard[]>() {
				{ -1, new Leaderboard[100] },
				{ 0, new Leaderboard[100] },
				{ 1, new Leaderboard[100] },
				{ 2, new Leaderboard[100] },
			} }
		};

		// 自己的积分
		private readonly Dictionary<string, Dictionary<int, int>> cachedMyDict = new Dictionary<string, Dictionary<int, int>>();

		public string BtnText1 {
		    get { return this._privateBtnText1Property.GetValue(); }
		    set { this._privateBtnText1Property.SetValue(value); }
		}
		public string BtnText2 {
		    get { return this._privateBtnText2Property.GetValue(); }
		    set { this._privateBtnText2Property.SetValue(value); }
		}
		public string BtnText3 {
		    get { return this._privateBtnText3Property.GetValue(); }
		    set { this._privateBtnText3Property.SetValue(value); }
		}
		public string BtnText4 {
		    get { return this._privateBtnText4Property.GetValue(); }
		    set { this._privateBtnText4Property.SetValue(value); }
		}
		/// <summary>
		/// Tier tab index: 0 to 3 map to C, B, A, S in GetCurrentRankKey, and any other value
		/// yields an empty key.
		/// </summary>
		public int ActiveIndex {
		    get { return this._privateActiveIndexProperty.GetValue(); }
		    set { this._privateActiveIndexProperty.SetValue(value); }
		}
		/// <summary>
		/// Board index within a tier: 0 is the main board, and 1 to 3 are the K, V and D
		/// sub-boards. Subtracting one gives the sub-rank flag used as the cache and request key.
		/// </summary>
		public int RankBtnIndex {
		    get { return this._privateRankBtnIndexProperty.GetValue(); }
		    set { this._privateRankBtnIndexProperty.SetValue(value); }
		}
		public int RankCnt {
		    get { return this._privateRankCntProperty.GetValue(); }
		    set { this._privateRankCntProperty.SetValue(value); }
		}
		public string TopBg {
		    get { return this._privateTopBgProperty.GetValue(); }
		    set { this._privateTopBgProperty.SetValue(value); }
		}
		public string TitleIcon {
		    get { return this._privateTitleIconProperty.GetValue(); }
		    set { this._privateTitleIconProperty.SetValue(value); }
		}
		public string ClassIcon {
		    get { return this._privateClassIconProperty.GetValue(); }
		    set { this._privateClassIconProperty.SetValue(value); }
		}
		public string SubChest {
		    get { return this._privateSubChestProperty.GetValue(); }
		    set { this._privateSubChestProperty.SetValue(value); }
		}
		public string ScoreIcon {
		    get { return this._privateScoreIconProperty.GetValue(); }
		    set { this._privateScoreIconProperty.SetValue(value); }
		}
		public string FameIcon {
		    get { return this._privateFameIconProperty.GetValue(); }
		    set { this._privateFameIconProperty.SetValue(value); }
		}
		public int Fame {
		    get { return this._privateFameProperty.GetValue(); }
		    set { this._privateFameProperty.SetValue(value); }
		}
		public int Score {
		    get { return this._privateScoreProperty.GetValue(); }
		    set { this._privateScoreProperty.SetValue(value); }
		}
		public string Rank {
		    get { return this._privateRankProperty.GetValue(); }
		    set { this._privateRankProperty.SetValue(value); }
		}
		public string ActivityTime {
		    get { return this._privateActivityTimeProperty.GetValue(); }
		    set { this._privateActivityTimeProperty.SetValue(value); }
		}
		public int NowScore {
		    get { return this._privateNowScoreProperty.GetValue(); }
		    set { this._privateNowScoreProperty.SetValue(value); }
		}
		public int TargetScore {
		    get { return this._privateTargetScoreProperty.GetValue(); }
		    set { this._privateTargetScoreProperty.SetValue(value); }
		}
		public int SubChestState {
		    get { return this._privateSubChestStateProperty.GetValue(); }
		    set { this._privateSubChestStateProperty.SetValue(value); }
		}
		public bool ShowRank {
		    get { return this._privateShowRankProperty.GetValue(); }
		    set { this._privateShowRankProperty.SetValue(value); }
		}
		public bool ShowLeaderboard {
		    get { return this._privateShowLeaderboardProperty.GetValue(); }
		    set { this._privateShowLeaderboardProperty.SetValue(value); }
		}
		public string OpenTime {
		    get { return this._privateOpenTimeProperty.GetValue(); }
		    set { this._privateOpenTimeProperty.SetValue(value); }
		}
		public string LeftTime {
		    get { return this._privateLeftTimeProperty.GetValue(); }
		    set { this._privateLeftTimeProperty.SetValue(value); }
		}
		public string NoTip {
		    get { return this._privateNoTipProperty.GetValue(); }
		    set { this._privateNoTipProperty.SetValue(value); }
		}
		public bool CanBuyGift {
		    get { return this._privateCanBuyGiftProperty.GetValue(); }
		    set { this._privateCanBuyGiftProperty.SetValue(value); }
		}
		public bool BackVisible {
		    get { return this._privateBackVisibleProperty.GetValue(); }
		    set { this._privateBackVisibleProperty.SetValue(value); }
		}
		public string SubChestBtnTxt {
		    get { return this._privateSubChestBtnTxtProperty.GetValue(); }
		    set { this._privateSubChestBtnTxtProperty.SetValue(value); }
		}
		public string TargetDes {
		    get { return this._privateTargetDesProperty.GetValue(); }
		    set { this._privateTargetDesProperty.SetValue(value); }
		}
		public int RwdCntC {
		    get { return this._privateRwdCntCProperty.GetValue(); }
		    set { this._privateRwdCntCProperty.SetValue(value); }
		}
		public int RwdCntB {
		    get { return this._privateRwdCntBProperty.GetValue(); }
		    set { this._privateRwdCntBProperty.SetValue(value); }
		}
		public int RwdCntA {
		    get { return this._privateRwdCntAProperty.GetValue(); }
		    set { this._privateRwdCntAProperty.SetValue(value); }
		}
		public int RwdCntS {
		    get { return this._privateRwdCntSProperty.GetValue(); }
		    set { this._privateRwdCntSProperty.SetValue(value); }
		}
		public int RwdCntKill {
		    get { return this._privateRwdCntKillProperty.GetValue(); }
		    set { this._privateRwdCntKillProperty.SetValue(value); }
		}
		public int RwdCntVictory {
		    get { return this._privateRwdCntVictoryProperty.GetValue(); }
		    set { this._privateRwdCntVictoryProperty.SetValue(value); }
		}
		public int RwdCntDamage {
		    get { return this._privateRwdCntDamageProperty.GetValue(); }
		    set { this._privateRwdCntDamageProperty.SetValue(value); }
		}
		public UIBinding.Collection<RankCompetitionItemContext> RankList {
		    get { return this._privateRankList; }
		}
		public UIBinding.Collection<RankCompetitionLastSeasonItemContext> LastList {
		    get { return this._privateLastList; }
		}
		public UIBinding.Collection<RankCompetitionCfgRankItemContext> RankRewardList {
		    get { return this._privateRankRewardList; }
		}
        /// <summary>
        /// Tab labels come from the localized tier names under the "BlueprintClass" group,
        /// title-cased, in C, B, A, S order to match ActiveIndex 0 to 3.
        /// </summary>
        public override void OnCreate()
        {
			BtnText1 = LanguageManager.GetValue("BlueprintClass","C").ToTitleUpper();
			BtnText2 = LanguageManager.GetValue("BlueprintClass","B").ToTitleUpper();
			BtnText3 = LanguageManager.GetValue("BlueprintClass","A").ToTitleUpper();
			BtnText4 = LanguageManager.GetValue("BlueprintClass","S").ToTitleUpper();
		}
        /// <summary>
        /// If no active activity config exists, the page hides itself and returns before any
        /// listener is added. OnDismiss still removes the listeners, which a removal of listeners
        /// that were never added is expected to tolerate. RankBtnIndex is reset to 0 before
        /// OnTapBtn, because OnTapBtn reopens whatever board RankBtnIndex names, so every opening
        /// starts on the main board of the requested tier.
        /// </summary>
        public override void OnBringIn()
        {
			ActCfgItem = CfgDataCollection.GetRankCompetitionActCfgData().GetActiveActivity();
			if (ActCfgItem == null)
			{
				Hide(true);
				return;
			}
			RankBtnIndex = 0;
			ShowRank = false;
			BackVisible = false;
			// The starting tier comes from the "cat" page parameter and defaults to "C"; an
			// unknown value also maps to index 0.
			int index = GetRankIndexByCat(Param.TryPopGet("cat", "C"));
			OnTapBtn(new object[]{index});
			RankList.OnItemSelect += RankListOnItemSelect;
			rankScroll.onValueChanged.AddListener(OnUserScroll);
			Messenger.AddListener("UserProfileUpdate", UpdateMark);
		}
        /// <summary>
        /// Undoes every subscription made in OnBringIn and stops the once-per-second countdown
        /// started in OnTapRankBtn, so no timer keeps writing to this page after it is dismissed.
        /// </summary>
        public override void OnDismiss(bool destroyed)
        {
			RankList.OnItemSelect -= RankListOnItemSelect;
			rankScroll.onValueChanged.RemoveListener(OnUserScroll);
			Messenger.RemoveListener("UserProfileUpdate", UpdateMark);
			CancelInvoke(nameof(RefreshTimePerSec));
			base.OnDismiss(destroyed);
		}
        public override AbstractPage ShowTabPage(string pageName, PageParam param = null)
        {
			// Showing the back button here pairs with OnTapBack, which hides the current tab page
			// and the button together.
			BackVisible = true;
			return base.ShowTabPage(pageName, param);
		}
        /// <summary>
        /// Also called at the start of OnTapRankBtn, so switching boards always closes any open tab
        /// page first.
        /// </summary>
        void OnTapBack()
        {
			if (CurrentShownTabPage)
			{
				CurrentShownTabPage.HideNow();
			}
			BackVisible = false;
		}
        /// <summary>
        /// The four tier counts are always shown, while the three sub-board flags are only for the
        /// tier currently selected. Each flag becomes 1 or 0, so, for example, a claimable V reward
        /// on tier B with ActiveIndex 1 sets RwdCntVictory to 1.
        /// </summary>
        void UpdateMark()
        {
			RankCompetitionProfile profile = ProfileMgr.RankCompetitionProfile;
			// 显示C级的未领取数量
			RwdCntC = profile.GetCanReceiveSubRankRewardCount("C");
			// 显示B级的未领取数量
			RwdCntB = profile.GetCanReceiveSubRankRewardCount("B");
			// 显示A级的未领取数量
			RwdCntA = profile.GetCanReceiveSubRankRewardCount("A");
			// 显示S级的未领取数量
			RwdCntS = profile.GetCanReceiveSubRankRewardCount("S");
			// 显示子活动的红点
			string key = GetCurrentRankKey();
			RwdCntKill = profile.IsSubRankRewardCanReceive(key, "K") ? 1 : 0;
			RwdCntVictory = profile.IsSubRankRewardCanReceive(key, "V") ? 1 : 0;
			RwdCntDamage = profile.IsSubRankRewardCanReceive(key, "D") ? 1 : 0;
		}
        /// <summary>
        /// Tapping your own row opens nothing. For any other player a bubble opens with that row's
        /// alias, player id and team id. In both cases the selection is reset to null afterwards.
        /// </summary>
        void RankListOnItemSelect(ItemContext itemcontext)
        {
			RankCompetitionItemContext item = itemcontext as RankCompetitionItemContext;
			if (item.PlayerId == Singleton<UserProfile>.Inst.id)
			{
				this.RankList.SelectedItem = null;
				return;
			}
			MonoSingletonAC<BubbleManager>.Inst.Show("LeaderboardBubble", BubbleDirection.BubbleDown, PageParam.Hash("alias", item.UserAlias, "playerId", item.PlayerId, "teamId", item.teamId, "ppName", this.PageName, "posOffset", Vector2.zero));
			this.RankList.SelectedItem = null;
		}
        /// <summary>
        /// Changing tier resets every remembered scroll position and re-enters the board that is
        /// currently selected. Tapping the same tier again leaves _hasChangeRank false, so the
        /// current rewards or leaderboard view is kept.
        /// </summary>
        void OnTapBtn(object[] param)
        {
			if (param.Length > 0)
			{
				int index = (int) param[0];
				_hasChangeRank = index != ActiveIndex;
				ActiveIndex = index;
				ResetScrollPosition();
				OnTapRankBtn(new object[]{RankBtnIndex});
			}
		}
        /// <summary>
        /// Remembers the leaderboard scroll per board, so returning to a board within the same tier
        /// restores where the user left it.
        /// </summary>
        void OnUserScroll(Vector2 pos)
        {
			scrollPositions[RankBtnIndex] = pos.y;
		}
        /// <summary>
        /// In Unity's ScrollRect a verticalNormalizedPosition of 1 is the top, so a tier change
        /// always starts both lists and all four remembered boards at the top.
        /// </summary>
        void ResetScrollPosition()
        {
			rewardScroll.verticalNormalizedPosition = 1f;
			rankScroll.verticalNormalizedPosition = 1f;
			for (int i = 0; i < scrollPositions.Length; i++)
			{
				scrollPositions[i] = 1f;
			}
		}
        /// <summary>
        /// The scroll position is restored before RequestRankData, which may rebuild the list right
        /// away from the cache. The countdown is cancelled before it is restarted, so repeated taps
        /// never stack several repeating invokes. With a first invoke delay of 0, the labels fill
        /// at once.
        /// </summary>
        void OnTapRankBtn(object[] param)
        {
			if (param.Length > 0)
			{
				OnTapBack();
				int index = (int) param[0];
				RankBtnIndex = index;
				//游戏中切子活动不需要回到设置
				if (_hasChangeRank)
				{
					_hasChangeRank = false;
					ShowRank = false;
				}
				// Reads the slot that OnUserScroll writes for this board index, whose value is 1
				// after a reset.
				rankScroll.verticalNormalizedPosition = scrollPositions[index];
				RequestRankData();
				string key = GetCurrentRankKey();
				_rankCfgItem = ActCfgItem.GetSubRankCfgItem(key);
				if (_rankCfgItem != null)
				{
					currentPeriod = _rankCfgItem.Period;
					CancelInvoke(nameof(RefreshTimePerSec));
					InvokeRepeating(nameof(RefreshTimePerSec), 0f, 1.0f);
					// Shows the sub-rank period as month.day start and end, such as "03.01-03.15"
					// for a period from March 1 to March 15.
					ActivityTime = currentPeriod.startTime.ToString("MM.dd") + "-" + currentPeriod.endTime.ToString("MM.dd");
				}
			}
		}
        /// <summary>
        /// Runs every second while the page is shown. OnTime is a localized label chosen by region
        /// prefix and orderNum + 2; for example, orderNum 1 with the China prefix looks up
        /// "TimeLabel_3". The left-time text counts down the current battle stage only when a
        /// battle window is active and the sub-rank period is open. Otherwise it counts down to the
        /// next battle, and it shows the "EventEnd" text when the next-battle time is negative.
        /// </summary>
        void RefreshTimePerSec()
        {
			bool battleFlag = ActCfgItem.CheckCurTimeInBattleTime(out var orderNum, out var time);
			string tail = GameConfigExtensions.IsChinaRegion() ? "TimeLabel_" : "TimeLabelGlobal_";
			OpenTime = LanguageManager.GetValue($"{tail}{orderNum + 2}");
			if (battleFlag && currentPeriod.IsOpen(out _))
			{
				LeftTime = LanguageManager.GetAddColonValue("CurrentStageCountDown") + TimeFormatter.FormatTime(time);
			}
			else
			{
				time = ActCfgItem.GetNextBattleLeftTime(currentPeriod);
				if (time < 0)
				{
					LeftTime = LanguageManager.GetValue("EventEnd");
				}
				else
				{
					LeftTime = LanguageManager.GetAddColonValue("SprintOpenCountDown") + TimeFormatter.FormatTime(time);
				}
			}
		}
        /// <summary>
        /// Inverse of GetCurrentRankKey for the tab indices; any string other than B, A or S,
        /// including null, falls back to tier C.
        /// </summary>
        int GetRankIndexByCat(string cat)
        {
			switch (cat)
			{
				case "B":
					return 1;
				case "A":
					return 2;
				case "S":
					return 3;
			}
			return 0;
		}
        string GetCurrentRankKey()
        {
			switch (ActiveIndex)
			{
				case 0:
					return "C";
				case 1:
					return "B";
				case 2:
					return "A";
				case 3:
					return "S";
			}
			return string.Empty;
		}
        /// <summary>
        /// Returns an empty key for the main board (index 0), so this is only meaningful on the K,
        /// V and D sub-boards.
        /// </summary>
        string GetCurrentRankSubClassKey()
        {
			switch (RankBtnIndex)
			{
				case 1:
					return "K";
				case 2:
					return "V";
				case 3:
					return "D";
			}
			return string.Empty;
		}

		/// <summary>
		/// Maps board index to the server's sub-rank flag: main board 0 gives -1, and sub-boards 1
		/// to 3 give 0 to 2. These match the inner keys pre-built in cachedTopPlayersDict.
		/// </summary>
		int GetCurrentSubRankFlag()
		{
			return RankBtnIndex - 1;
		}
		
        /// <summary>
        /// ScoreIcon is only replaced on sub-boards, and CanBuyGift is only recomputed on the main
        /// board, so both keep their last value in the other case. TargetDes likewise keeps its
        /// previous text on the main board. The red-dot counts are refreshed at the end of every
        /// page update.
        /// </summary>
        void UpdatePage()
        {
			GetStyleIcon(out var topBg, out var titleBg, out var classIcon, out var subChest, out var scoreIcon, out var fameIcon);
			TopBg = topBg;
			TitleIcon = titleBg;
			ClassIcon = classIcon;
			SubChest = subChest;
			if (RankBtnIndex > 0)
				ScoreIcon = scoreIcon;
			FameIcon = fameIcon;
			RankCompetitionSubRankCfgItem currentSubRankCfgItem = ActCfgItem.GetSubRankCfgItem(GetCurrentRankKey());
			if (RankBtnIndex == 0)
			{
				CanBuyGift = currentSubRankCfgItem.Period.IsOpen(out _);
			}
			switch (RankBtnIndex)
			{
				case 1:
					TargetDes = LanguageManager.GetValue("SubBoard_Kills_Goal");
					break;
				case 2:
					TargetDes = LanguageManager.GetValue("SubBoard_Victory_Goal");
					break;
				case 3:
					TargetDes = LanguageManager.GetValue("SubBoard_Damage_Goal");
					break;
			}
			UpdateMark();
		}
		
        /// <summary>
        /// Builds header sprite names by concatenation. For example, tier B (ActiveIndex 1) on
        /// board 2 with a non-Chinese language gives "Challenge_Bg_B_02", "Title_AceofAce_EN",
        /// "Sp_B", "Chest_AceofAce_B", "Icon_AceofAce_B" and "Icon_Reputation_B". The main board
        /// uses suffix "01" and title part "Challenge".
        /// </summary>
        void GetStyleIcon(out string topBg, out string titleBg, out string classIcon, out string subChest, out string scoreIcon, out string fameIcon)
        {
			string currentRankKey = GetCurrentRankKey();
			string head = "Challenge_Bg";
			string tail = RankBtnIndex == 0 ? "01" : "02";
			topBg = head + "_" + currentRankKey + "_" + tail;
			string langFlag = LanguageManager.IsChinese() ? "CH" : "EN";
			head = "Title";
			tail = "Challenge";
			switch (RankBtnIndex)
			{
				case 1:
					tail = "Killer";
					break;
				case 2:
					tail = "AceofAce";
					break;
				case 3:
					tail = "Damage";
					break;
			}
			titleBg = head + "_" + tail + "_" + langFlag;
			classIcon = "Sp_" + currentRankKey;
			subChest = "Chest_" + tail + "_" + currentRankKey;
			scoreIcon = "Icon_" + tail + "_" + currentRankKey;
			fameIcon = "Icon_Reputation_" + currentRankKey;
		}
		
        /// <summary>
        /// Both toggles re-run RequestRankData, so flipping between leaderboard and rewards can
        /// send a new request when the throttle interval has passed, or re-render from the cache
        /// otherwise.
        /// </summary>
        void OnTapShowRank()
        {
			ShowRank = true;
			RequestRankData();
		}
        void OnTapShowReward()
        {
			ShowRank = false;
			RequestRankData();
		}
        /// <summary>
        /// CanBuyGift reflects the last main-board refresh. When buying is blocked, the tip depends
        /// on the server time: past the sub-rank period's end timestamp it shows
        /// "PackageNotAvailableTip2", and otherwise "PackageNotAvailableTip".
        /// </summary>
        void OnTapSumChest()
        {
			string currentRankKey = GetCurrentRankKey();
			if (!CanBuyGift)
			{
				if (ActCfgItem.GetSubRankCfgItem(currentRankKey).Period.endTimestamp < TimeManager.Inst.ServerTimestamp)
				{
					MonoSingletonAC<TipsMgr>.Inst.Create("PackageNotAvailableTip2");
					return;
				}
				else
					MonoSingletonAC<TipsMgr>.Inst.Create("PackageNotAvailableTip");
				return;
			}
			IAPGiftsPage.Show(LanguageManager.GetValue("SprintGiftTitle"), LanguageManager.GetValue("SprintGiftDes"), IAPType.RankCompetition, this.name, currentRankKey);
		}
        /// <summary>
        /// Only state 1 claims the reward on the server, sending the tier key and the sub-rank
        /// flag, for example "B" and 1 on the V sub-board. On success the state moves to 2 and the
        /// label changes locally. In other states a tip explains why nothing happens: the target is
        /// unmet while NowScore is below TargetScore, and otherwise the reward is taken as already
        /// received.
        /// </summary>
        void OnTapSubChest()
        {
			if (SubChestState == 1)
			{
				string rankKey = GetCurrentRankKey();
				int subRankFlag = GetCurrentSubRankFlag();
				Client.BlockedRequest("RankCompetitionLogic:ReceiveRankCompetitionSubRankStageReward", new object[]{rankKey, subRankFlag}).OnRequestSuccess(t =>
				{
					SubChestBtnTxt = LanguageManager.GetValue("Received");
					SubChestState = 2;
					GA.GameAnalysis.GA_RankCompetition(rankKey, GetCurrentRankSubClassKey());
				});
			}
			else
			{
				if (NowScore < TargetScore)
				{
					MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("ObjectiveNotCompletedTip"));
					return;
				}

				MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("RewardsReceived"));
			}
		}
		
        /// <summary>
        /// Reads the reward of the current sub-board target from the tier's sub-rank config and
        /// shows its icon and amount in a bubble. It needs a sub-board to be selected, because the
        /// main board has an empty sub-class key.
        /// </summary>
        void ShowSubChestReward()
        {
			RewardContentItem reward = new RewardContentItem(ActCfgItem.GetSubRankCfgItem(GetCurrentRankKey()).GetSubRankTarget(GetCurrentRankSubClassKey()).reward);
			MonoSingletonAC<BubbleManager>.Inst.Show("LeagueMedalStageRewardBubble", BubbleDirection.BubbleDown, PageParam.Hash("icon", reward.GetRewardIcon(), "amt", reward.amount));
		}
		
        /// <summary>
        /// Row icons use the "Medal_" prefix, while the header icons in GetStyleIcon use "Icon_".
        /// For example, tier S on board 1 gives "Medal_Killer_S" and "Medal_Reputation_S".
        /// </summary>
        void GetRankItemIcon(out string scoreIcon, out string fameIcon)
        {
			string currentRankKey = GetCurrentRankKey();
			string head = "Medal";
			string tail = "Challenge";
			switch (RankBtnIndex)
			{
				case 1:
					tail = "Killer";
					break;
				case 2:
					tail = "AceofAce";
					break;
				case 3:
					tail = "Damage";
					break;
			}
			scoreIcon = head + "_" + tail + "_" + currentRankKey;
			fameIcon = "Medal_Reputation_" + currentRankKey;
		}
		
        /// <summary>
        /// Builds one reward row per entry of rankArr, so there are always seven rows. Each row's
        /// reward string is parsed into items that fill that row's nested list, and both the nested
        /// list and the outer list are trimmed to the counts just filled.
        /// </summary>
        void ShowRankCfgRewards()
        {
			string currentRankKey = GetCurrentRankKey();
			RankCompetitionActCfgData ActCfgData = CfgDataCollection.GetRankCompetitionActCfgData();
			int i = 0;
			// Rank thresholds whose reward tiers are shown; for example, the row for 11 shows the
			// config reward looked up for rank 11 and labelled by GetRankRewardKey(11).
			int[] rankArr = {1, 2, 3, 4, 11, 21, 51};
			foreach (int rank in rankArr)
			{
				

				string result = ActCfgItem.GetRankReward(currentRankKey, rank);

				RankCompetitionCfgRankItemContext item = UIBindingHelper.GetItem(i++, RankRewardList);
				item.Rank = rank;
				item.RankStr = ActCfgItem.GetRankRewardKey(rank);
				item.RankSprite = UIDataUtils.GetRankIcon(rank);
				
				List<RewardContentItem> rewardList = CfgDataUtils.ParseRewardList(result);
				for (int j = 0; j < rewardList.Count; j++)
				{
					RewardContentItem src = rewardList[j];
					RankHorizontalRwdItemContext rwdItem = UIBindingHelper.GetItem(j, item.RewardList);
					rwdItem.reward = src;
					rwdItem.Icon = src.GetRewardIcon();
					rwdItem.Num = src.amount;
				}
				
				PageHepler.RemoveMoreoutItem(rewardList.Count, item.RewardList);
			}

			PageHepler.RemoveMoreoutItem(rankArr.Length, RankRewardList);
		}
        /// <summary>
        /// The main board also feeds the last-season top three from the same array. Afterwards
        /// either the rewards summary or the leaderboard is drawn. The leaderboard is shown on
        /// every sub-board, and on the main board only after OnTapShowRank.
        /// </summary>
        void UpdateRankList(Leaderboard[] topPlayers)
        {
			if (RankBtnIndex == 0)
			{
				UpdateLastRank(topPlayers);
			}
			UpdatePage();
			var currentRankKey = GetCurrentRankKey();
			var subRankFlag = GetCurrentSubRankFlag();
			// The cached PlayerScore from the latest server reply, or 0 if none has arrived for
			// this tier and flag.
			int myScore = GetMyScore(currentRankKey, subRankFlag);
			ShowLeaderboard = (RankBtnIndex > 0 || ShowRank);
			if (RankBtnIndex > 0)
			{
				var subRankTarget = _rankCfgItem?.GetSubRankTarget(GetCurrentRankSubClassKey()) ?? new SimpleTaskTarget();
				TargetScore = subRankTarget.target;
				// The progress bar is capped at the target; for example, a score of 37 against a
				// target of 30 shows 30/30.
				NowScore = Mathf.Min(myScore, TargetScore);
				string className = GetCurrentRankSubClassKey();
				if (ProfileMgr.RankCompetitionProfile.IsSubRankRewardReceived(currentRankKey, className))
				{
					SubChestState = 2;
					SubChestBtnTxt = LanguageManager.GetValue("Received");
				}
				else
				{
					SubChestState = ProfileMgr.RankCompetitionProfile.IsSubRankRewardCanReceive(currentRankKey, className) ? 1 : 0;
					SubChestBtnTxt = LanguageManager.GetValue("ReceiveReward");
				}
			}
			// Rewards view: the player's own rank is their 1-based position in the array, and
			// their score is replaced by that entry's Medal when found. If the player is not in
			// the array, the "NotListed" text is shown with the cached score.
			if (!ShowLeaderboard)
			{
				NoTip = string.Empty;
				int myRank = 0;
				for (int i = 0; i < topPlayers.Length; i++)
				{
					Leaderboard item = topPlayers[i];
					if (item != null && Singleton<UserProfile>.Inst.IsMe(item.PlayerId))
					{
						myRank = i + 1;
						myScore = item.Medal;
						break;
					}
				}
				Fame = myScore;
				Rank = myRank == 0 ? LanguageManager.GetValue("NotListed") : LanguageManager.GetValue("RankNumber", myRank);
				ShowRankCfgRewards();
			}
			else
			{
				GetRankItemIcon(out var scoreIcon, out var fameIcon);
				float fameRate = ActCfgItem.ScoreToFameRate;
				int myRank = 0;
				int itemI = 0;
				for (int i = 0; i < topPlayers.Length; i++)
				{
					Leaderboard item = topPlayers[i];
					if (item != null && item.Medal > 0)
					{
						var _item = UIBindingHelper.GetItem(itemI, RankList);
						_item.Rank = itemI + 1;
						_item.RankSprite = UIDataUtils.GetRankIcon(_item.Rank);
						_item.UserAlias = item.UserAlias;
						_item.ShowScore = RankBtnIndex > 0;
						if (_item.ShowScore)
						{
							_item.ScoreIcon = scoreIcon;
							_item.Score = item.Medal;
						}
						_item.FameIcon = fameIcon;
						// On sub-boards, fame is the score converted by ScoreToFameRate and
						// floored; for example, 250 with a rate of 0.4 gives 100. On the main
						// board, Medal is already fame and is shown unchanged.
						_item.Fame = _item.ShowScore ? Mathf.FloorToInt(item.Medal * fameRate) : item.Medal;
						_item.Level = CfgDataCollection.GetExpCfgData().GetLevel(item.Exp);
						_item.BKGColor = Color.white;
						var isMe = Singleton<UserProfile>.Inst.IsMe(item.PlayerId);
						_item.BKGSprite = UIDataUtils.GetRankItemBKGIcon(i, isMe);
						if (isMe)
						{
							myRank = _item.Rank;
							myScore = item.Medal;
						}
						_item.PlayerId = item.PlayerId;
						_item.teamId = item.TeamId;
						itemI++;
					}
				}
				RankCnt = itemI;
				PageHepler.RemoveMoreoutItem(itemI, RankList);
				Score = myScore;
				Fame = RankBtnIndex > 0 ? Mathf.FloorToInt(myScore * fameRate) : myScore;
				Rank = myRank == 0 ? LanguageManager.GetValue("NotListed") : LanguageManager.GetValue("RankNumber", myRank);
				// With no rows, the empty-list tip depends on the sub-rank period. If it is open,
				// a no-data tip shows. If it is closed, the out value notYetOpen chooses between
				// the not-open and ended tips.
				if (RankCnt <= 0)
				{
					if (ActCfgItem.GetSubRankCfgItem(GetCurrentRankKey()).Period.IsOpen(out var notYetOpen))
						NoTip = LanguageManager.GetValue("SprintNoDataTip");
					else
						NoTip = LanguageManager.GetValue(notYetOpen ? "SprintNotOpenTip" : "SprintEndedTip");
				}
				else
				{
					NoTip = string.Empty;
				}
			}
		}
        /// <summary>
        /// Always fills exactly the first three slots when an array is given, writing "Vacancy" for
        /// empty slots. A null array leaves count at 0, which clears the list. Entries show as, for
        /// example, "2. " followed by the alias.
        /// </summary>
        void UpdateLastRank(Leaderboard[] lastTopPlayers)
        {
			int count = 0;
			if (lastTopPlayers != null)
			{
				for (int i = 0; i < 3; i++)
				{
					var item = lastTopPlayers[i];
					var _item = UIBindingHelper.GetItem(i, LastList);
					if (item != null)
					{
						_item.UserAlias = (i + 1).ToString() + ". " + item.UserAlias;

						_item.Fame = item.Medal;
						_item.FameIcon = "Medal_Reputation_" + GetCurrentRankKey();
					}
					else
					{
						_item.UserAlias = LanguageManager.GetValue("Vacancy");
						_item.FameIcon = String.Empty;
					}

					count++;
				}
			}
			PageHepler.RemoveMoreoutItem(count, LastList);
		}

		/// <summary>
		/// A key that was never requested reads as -120, so it is treated as requested 120 seconds
		/// before startup.
		/// </summary>
		float GetLastRequestTime(string rankKey, int subRankFlag)
		{
			if (lastRequestTimeDict.TryGetValue(rankKey, out var subDict)
				&& subDict.TryGetValue(subRankFlag, out var value))
				return value;
			return -120f;
		}
		/// <summary>
		/// Creates the inner dictionary on the first write for a tier; later writes overwrite the
		/// flag's entry.
		/// </summary>
		void SetLastRequestTime(float t, string rankKey, int subRankFlag)
		{
			if (lastRequestTimeDict.TryGetValue(rankKey, out var subDict))
			{
				subDict[subRankFlag] = t;
			}
			else
			{
				lastRequestTimeDict[rankKey] = new Dictionary<int, float>() {
					{subRankFlag, t}
				};
			}
		}

		/// <summary>
		/// Defaults to 0 until a reply containing PlayerScore has been stored for this tier and
		/// flag.
		/// </summary>
		int GetMyScore(string rankKey, int subRankFlag)
		{
			if (cachedMyDict.TryGetValue(rankKey, out var subDict)
				&& subDict.TryGetValue(subRankFlag, out var value))
				return value;
			return 0;
		}
		void SetMyScore(int score, string rankKey, int subRankFlag)
		{
			if (cachedMyDict.TryGetValue(rankKey, out var subDict))
			{
				subDict[subRankFlag] = score;
			}
			else
			{
				cachedMyDict[rankKey] = new Dictionary<int, int>() {
					{subRankFlag, score}
				};
			}
		}

		/// <summary>
		/// Throttles per tier and flag. A request is sent only when the last send time plus the
		/// leaderboard interval is earlier than now. For example, with a 60-second interval, a send
		/// at 10s blocks further sends until after 70s, and taps in between re-render the cached
		/// array. The time is recorded when the request is sent, not when it succeeds.
		/// </summary>
		private void RequestRankData()
		{
			string rankKey = GetCurrentRankKey();
			int subRankFlag = GetCurrentSubRankFlag();
			float now = Time.realtimeSinceStartup;
			if (GetLastRequestTime(rankKey, subRankFlag) + LeaderboardManager.GetTopPlayersLeaderboardInterval < now)
			{
				Client.BlockedRequest("RankCompetitionLogic:GetRankCompetitionRank", new object[]{rankKey, subRankFlag}).OnRequestSuccess(UpdateLeaderboard);
				SetLastRequestTime(now, rankKey, subRankFlag);
			}
			else
			{
				UpdateRankList(GetCachedData(rankKey, subRankFlag));
			}
		}
		/// <summary>
		/// Replies lacking RankKey or SubRankFlag are ignored entirely. Otherwise the reply's own
		/// keys, not the current tab, choose which cache to write. Existing Leaderboard objects are
		/// updated in place, and slots past the reply's count are cleared so a shorter list leaves
		/// no old rows. The cached array for those keys is then rendered.
		/// </summary>
		void UpdateLeaderboard(IDictionary<string, object> dict)
		{
			if (dict.TryGetValue("RankKey", out var obj1)
				&& dict.TryGetValue("SubRankFlag", out var obj2))
			{
				var rankKey = obj1.ToString();
				var subRankFlag = Convert.ToInt32(obj2);
				if (dict.TryGetValue("TopPlayers", out var obj3)
					&& obj3 is List<object> topPlayers)
				{
					var cachedTopPlayers = GetCachedData(rankKey, subRankFlag);
					for (int i = 0; i < topPlayers.Count; i++)
					{
						var item = topPlayers[i] as List<object>;
						if (cachedTopPlayers[i] == null)
						{
							cachedTopPlayers[i] = new Leaderboard(item);
						}
						else
						{
							cachedTopPlayers[i].UpdateFrom(item);
						}
					}
					for (int i = topPlayers.Count; i < cachedTopPlayers.Length; i++)
					{
						cachedTopPlayers[i] = null;
					}
				}
				if (dict.TryGetValue("PlayerScore", out var obj4))
				{
					SetMyScore(Convert.ToInt32(obj4), rankKey, subRankFlag);
				}

				UpdateRankList(GetCachedData(rankKey, subRankFlag));
			}
		}
		/// <summary>
		/// Returns one of the sixteen pre-allocated 100-slot arrays (four tiers by flags -1 to 2),
		/// or null for any other key, such as the empty tier key.
		/// </summary>
		Leaderboard[] GetCachedData(string rankKey, int subRankFlag)
		{
			if (cachedTopPlayersDict.TryGetValue(rankKey, out var subDict)
				&& subDict.TryGetValue(subRankFlag, out var value))
				return value;
			return null;
		}
    }
}
