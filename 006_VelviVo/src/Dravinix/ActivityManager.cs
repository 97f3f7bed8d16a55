/*
 * Builds one ActivityInfo per ActivityType when the singleton is constructed and answers every
 * activity query from that list: which tabs are open, their tags and durations, and how many
 * rewards each one has waiting. Badge counts come from the active config period looked up at the
 * trusted client time, checked against the matching profile. "New" flags are kept in local prefs
 * under keys built from a prefix, the type name and a period id. IsNewActivity must create a key
 * before MarkNewActivityViewed can clear it. Reward items are turned into reward-list models or
 * into localized bubble text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UIBinding;
using UnityEngine;
using VelviVo;

namespace Dravinix
{
public class ActivityManager : MonoSingletonAC<ActivityManager> {
	/// <summary>
	/// Trusted client time, used as the moment for every active-period lookup in the reward counts.
	/// </summary>
	public static DateTime Now {
		get { return TimeManager.Inst.ClientTrustyNowTime; }
	}
	/// <summary>
	/// Names the GameObject after the type, then fills the activity list, so lookups work as soon
	/// as construction finishes.
	/// </summary>
	protected override void Construct() {
		this.gameObject.name = this.GetType().ToString();
		InitData();
	}
	/// <summary>
	/// Clears the list first, so calling this again never leaves duplicates: exactly one entry per
	/// enum value.
	/// </summary>
	void InitData() {
		_allActivityList.Clear();
		foreach (var item in Enum.GetValues(typeof(ActivityType))) {
			ActivityInfo info = new ActivityInfo((ActivityType)item);
			_allActivityList.Add(info);
		}
	}
	/// <summary>
	/// Re-runs Init on every activity in place; the list itself and its membership are unchanged.
	/// </summary>
	public void RefreshAllData() {
		foreach (var item in _allActivityList) {
			item.Init();
		}
	}
	
	/// <summary>
	/// Visits every activity with no early exit, so each stale one is refreshed; the result is true
	/// if at least one reported a refresh.
	/// </summary>
	public bool TryRefreshStaleData() {
		int refreshCount = 0; 
		foreach (var item in this._allActivityList) {
			if (item.RefreshStaleIfNeed()) {
				refreshCount++;
			}
		}
		return refreshCount > 0;
	}
	
	/// <summary>
	/// Holds one entry per ActivityType. Lookups scan it in order and return the first match.
	/// </summary>
	List<ActivityInfo> _allActivityList = new List<ActivityInfo>();

	/// <summary>
	/// Only membership matters here; the order of this list is not kept, since Sort re-orders the
	/// results by type value.
	/// </summary>
	static List<ActivityType> _tabPages = new List<ActivityType> {
		ActivityType.PilotLeague,
		ActivityType.CNNewYearDouble,
		ActivityType.Overview,
		ActivityType.DailyFight,
		ActivityType.NewbiePlane,
		ActivityType.SumFight,
		ActivityType.FestivalLogin,
		ActivityType.BigFight,
		ActivityType.RegisterReward,
		ActivityType.SignReward,
		ActivityType.DailyCharge,
		ActivityType.SumCharge,
		ActivityType.DailyConsume,
		ActivityType.SumConsume,
		ActivityType.Fundation,
		ActivityType.DailyPeriod,
		ActivityType.DailyShare,
		ActivityType.FestivalShare,
		ActivityType.FestivalExchange,
		ActivityType.SeasonManual,
		ActivityType.WeekendGratia,
		ActivityType.GiftCode,
		ActivityType.VGRecommendTK2,
		ActivityType.VGRecommendRTS,
		ActivityType.BattleDropReward,
		ActivityType.AnyCharge,
		ActivityType.RechargeSign,
		ActivityType.TreasureSign,
		ActivityType.EquipLottery,
		ActivityType.ChallengeMission,
		ActivityType.RankCompetition,
		ActivityType.Anniversary8,
		ActivityType.EggPlane,
		ActivityType.NewPlaneLottery,
		ActivityType.Voucher,
		ActivityType.ThemedEvent,
		ActivityType.ChristmasAct,
		ActivityType.SpringFestAct,
		ActivityType.WeeklyBounty,
		ActivityType.SeasonGift,
		ActivityType.SeasonLottery,
		ActivityType.CustomGift,
	};

	/// <summary>
	/// Tab set for the newbie page. RegisterReward appears in both sets, and the version check
	/// below decides which page shows it.
	/// </summary>
	static List<ActivityType> _newbieTabPages = new List<ActivityType> {
		ActivityType.RegisterReward,
		ActivityType.NewFundation,
		ActivityType.BattlePass1,
		ActivityType.BattlePass2,
		ActivityType.BattlePass3,
	};

	/// <summary>
	/// An activity counts as open when its id is positive and its type is in the main tab set.
	/// </summary>
	public List<ActivityInfo> GetAllOpenActivity() {
		List<ActivityInfo> tmp = new List<ActivityInfo>();
		foreach (var item in _allActivityList) {
			if (item.id > 0 && _tabPages.Contains(item.type)) {
				// RegisterReward is the one type both getters test against the 3.2.0 check, with
				// opposite results, so it shows on only one of the two pages.
				if (ProfileMgr.GameEtcProfile.IsRegVerNotLess("3.2.0") && item.type == ActivityType.RegisterReward) continue; //在3.2.0版本后，不显示新签到
				tmp.Add(item);
			}
		}
		
		return Sort(tmp);
	}

	/// <summary>
	/// Mirrors GetAllOpenActivity over the newbie tab set, with the RegisterReward condition
	/// inverted.
	/// </summary>
	public List<ActivityInfo> GetAllOpenNewbieActivity() {
		List<ActivityInfo> tmp = new List<ActivityInfo>();
		foreach (var item in _allActivityList) {
			if (item.id > 0 && _newbieTabPages.Contains(item.type)) {
				if (!ProfileMgr.GameEtcProfile.IsRegVerNotLess("3.2.0") && item.type == ActivityType.RegisterReward) continue; //在3.2.0版本前，不显示旧签到
				tmp.Add(item);
			}
		}

		return Sort(tmp);
	}

	/// <summary>
	/// Builds and sorts the full newbie list just to test whether it is empty.
	/// </summary>
	public bool HasOpenNewbieActivity () {
		return this.GetAllOpenNewbieActivity().Count > 0;
	}

	/// <summary>
	/// Sorts the list in place and returns the same instance. The order is ascending by numeric
	/// type value, except when an expired first item in 100–199 is compared with a second item in
	/// 200–299: the comparer then returns 1.
	/// </summary>
	List<ActivityInfo> Sort(List<ActivityInfo> tmp) {
		tmp.Sort(delegate(ActivityInfo info1, ActivityInfo info2) {
			var type1 = (int)info1.type;
			var type2 = (int)info2.type;
			var canReceived1 = type1 >= 100 && type1 < 200;
			var canReceived2 = type2 >= 200 && type2 < 300;
			if (canReceived1 && canReceived2) {
				if (info1.IsExpired())
					return 1;
			}
			return info1.type.CompareTo(info2.type);
		});
		return tmp;
	}

	/// <summary>
	/// Returns null when no entry has the type; callers must check for it.
	/// </summary>
	public ActivityInfo GetActivity(ActivityType aType) {
		foreach (var item in _allActivityList) {
			if (item.type == aType)
				return item;
		}
		return null;
	}
	
	/// <summary>
	/// Returns an empty string rather than null when the type is not in the list.
	/// </summary>
	public string GetActivityTag(ActivityType activityType) {
		foreach (var item in _allActivityList) {
			if (item.type == activityType)
				return item.tag;
		}
		return "";
	}
	
	/// <summary>
	/// Builds a language key "ActTarget_" + suffix and formats it with args. For example,
	/// DailyFight with "VK" gives "ActTarget_Fight_K", and a fight type with any other target keeps
	/// the target itself, so "X" gives "ActTarget_X". Share types ignore the target, and every
	/// other type uses its enum name.
	/// </summary>
	public string GetActivityTaskTitle(ActivityType activityType, string targetType, params object[] args) {
		string targetSuffix = targetType; //targetSuffix直接后缀语言名
		string prefix = "ActTarget_";

		switch (activityType) {
		case ActivityType.DailyFight:
		case ActivityType.SumFight:
		case ActivityType.BigFight:
			if (targetType == "K" || targetType == "VK") targetSuffix = "Fight_K";
			else if (targetType == "C" || targetType == "VC") targetSuffix = "Fight_C";
			else if (targetType == "W" || targetType == "VW") targetSuffix = "Fight_W";
			break;
		case ActivityType.FestivalShare:
		case ActivityType.DailyShare:
			targetSuffix = "Share";
			break;
		default:
			targetSuffix = activityType.ToString();
			break;
		}
		prefix += targetSuffix;
		string desc = LanguageManager.GetValue(prefix, args);
		return desc;
	}

	/// <summary>
	/// Returns the activity's duration string, or an empty string if the type is not in the list.
	/// </summary>
	public string GetActivityTime(ActivityType activityType) {
		foreach (var item in _allActivityList) {
			if (item.type == activityType)
				return item.duration;
		}
		return "";
	}

	/// <summary>
	/// Register time is in seconds from UNIX_START, shifted by UserProfile.Zoom seconds, and the
	/// window lasts nine days. For example, a timestamp of 86400 with Zoom 0 starts one day after
	/// UNIX_START and ends ten days after it.
	/// </summary>
	public void OutRegisterTime(out DateTime start, out DateTime end) {
		double registerTimeStamp = ProfileMgr.RegisterRewardProfile.GetRegisterTime();
		start = TimeManager.UNIX_START.AddSeconds(registerTimeStamp + Singleton<UserProfile>.Inst.Zoom);
		end = start.AddDays(9);
	}

	/// <summary>
	/// Parses the reward string, then fills one model per reward. GetItem supplies the model at
	/// each index, and the reward count is handed to RemoveMoreoutItem.
	/// </summary>
	public void GetActivityRewardModel(string rwd, Collection<ActivityRewardModel> collection) {
		var rwdList = CfgDataUtils.ParseRewardList(rwd);
		int length = rwdList.Count;
		for (int i = 0; i < length; i++) {
			var model = UIBindingHelper.GetItem<ActivityRewardModel>(i, collection);
			GetSingleActivityRewardModel(rwdList[i], model);
		}
		VelviVo.PageHepler.RemoveMoreoutItem(length, collection);
	}

	/// <summary>
	/// Same filling loop as the string overload, for rewards that are already parsed.
	/// </summary>
	public void GetActivityRewardModel(List<RewardContentItem> rwdList, Collection<ActivityRewardModel> collection) {
		var length = rwdList.Count;
		for (int i = 0; i < length; i++) {
			var model = UIBindingHelper.GetItem<ActivityRewardModel>(i, collection);
			GetSingleActivityRewardModel(rwdList[i], model);
		}
		VelviVo.PageHepler.RemoveMoreoutItem(length, collection);
	}

	/// <summary>
	/// A null item leaves the model untouched. The amount shows as "x" plus the amount, so 5
	/// becomes "x5".
	/// </summary>
	public void GetSingleActivityRewardModel(RewardContentItem item, ActivityRewardModel model = null) {
		if (item != null) {
			model = model == null ? new ActivityRewardModel() : model;
			model.rewardItem = item;
			model.Amount = String.Format("x{0}", item.amount);
			var hasCat = false;
			model.Icon = UIDataUtils.GetRewardIcon(item);
			// Only an LT reward whose k2 has more than one character gets a category icon, taken
			// from its plane category. A single-character k2 leaves HasCat false.
			if (item.k1 == "LT" && item.k2.Length > 1) {
				hasCat = true;
				model.CatIcon = UIDataUtils.GetBlueprintCategoryIcon(CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(item.k2));
			}
			model.HasCat = hasCat;
		}
	}

	/// <summary>
	/// On the first query for a bulletin id, stores the id under its key and reports it as new.
	/// Later queries report it as new until the stored value equals the viewed marker, -1.
	/// </summary>
	public bool IsNewBulletin(int bulletinId)
	{
		var key = OANewBulletinKeyPreString + bulletinId;
		var prefs = ProfileMgr.LocalUserProfile.Prefs;

		if (prefs.HasKey(key))
		{
			if (prefs.GetInt(key) == OANewActNoReadingPeriodId)
				return false;

			return true;
		} else
		{
			prefs.SetInt(key, bulletinId);
			return true;
		}
	}
	
	/// <summary>
	/// Builds the key from the type name and period, e.g. "OANew_SignReward_3".
	/// </summary>
	public bool IsNewActivity(ActivityType actType, int periodId) {
		var key = OANewActFirstGuidePreString + actType + "_" + periodId;
		var prefs = ProfileMgr.LocalUserProfile.Prefs;
		switch (actType) {
		case ActivityType.RegisterReward:
			// A reward that has already been taken today is never shown as new, whatever the prefs
			// hold.
			if (ProfileMgr.RegisterRewardProfile.HasReceivedToday()) {
				return false;
			}
			break;
		case ActivityType.SignReward:
			if (ProfileMgr.SignInRewardProfile.HasReceivedToday()) {
				return false;
			}
			break;
		default:
			break;
		}
		// For everyday types the key holds a timestamp string. The activity stops being new only
		// when that string parses and falls on the same day as trusted now, so it becomes new
		// again each day.
		if (_everydayNewActs.Contains(actType)) {
			DateTime time;
			if (DateTime.TryParse(ProfileMgr.LocalUserProfile.Prefs.GetString(key), out time) && TimeUtil.IsSameDay(TimeManager.Inst.ClientTrustyNowTime, time)) {
				return false;
			}
			return true;
		}
		
		// For other types, the first query creates the key with the period id.
		// MarkNewActivityViewed needs that key to exist before it can set the -1 marker.
		if (prefs.HasKey(key)) {
			if (prefs.GetInt(key) == OANewActNoReadingPeriodId)
				return false;
			else
				return true;
		}
		else {
			prefs.SetInt(key, periodId);
			return true;
		}
	}
	
	/// <summary>
	/// Everyday types store the current trusted time, and only while the activity is still new.
	/// Other types are set to -1, but only if IsNewActivity has already created the key.
	/// </summary>
	public void MarkNewActivityViewed(ActivityType activityType,int periodId) {
		var key = OANewActFirstGuidePreString + activityType + "_" + periodId;
		if (_everydayNewActs.Contains(activityType)) {
			if (IsNewActivity(activityType, periodId)) {
				var time = TimeManager.Inst.ClientTrustyNowTime.ToString("MM/dd/yyyy hh:mm:ss");
				ProfileMgr.LocalUserProfile.Prefs.SetString(key, time);
			}
		}
		else if (ProfileMgr.LocalUserProfile.Prefs.HasKey(key)) {
			ProfileMgr.LocalUserProfile.Prefs.SetInt(key, OANewActNoReadingPeriodId);
		}
	}

	const string OANewBulletinKeyPreString = "OANew_Bulletin_";
	const string OANewActFirstGuidePreString = "OANew_";
	/// <summary>
	/// Value stored in a prefs key to mean it has been viewed; the new-checks compare against it.
	/// </summary>
	const int OANewActNoReadingPeriodId = -1;

	/// <summary>
	/// Types whose "new" state resets each day by timestamp instead of once per period.
	/// </summary>
	List<ActivityType> _everydayNewActs = new List<ActivityType>() {
		ActivityType.PilotLeague, //每日开启
		ActivityType.CustomGift
	};

	/// <summary>
	/// Returns the badge count of rewards ready to claim for one type. Types not listed below
	/// return 0.
	/// </summary>
	public int GetCanReceiveCount(ActivityType actType) {
		int result = 0;
		switch (actType) {
		case ActivityType.BigFight:
			result = GetCanReceiveCount_Common(CfgDataCollection.GetBigFightRwdCfgData().GetActivePeriod(Now), ProfileMgr.BigFightRwdProfile);
			break;
		case ActivityType.DailyCharge:
			result = GetCanReceiveCount_Common(CfgDataCollection.GetDailyRechargeRwdCfgData().GetActivePeriod(Now), ProfileMgr.DailyRechargeRwdProfile);
			break;
		case ActivityType.DailyConsume:
			result = GetCanReceiveCount_Common(CfgDataCollection.GetDailyConsumeRwdCfgData().GetActivePeriod(Now), ProfileMgr.DailyConsumeRwdProfile);
			break;
		case ActivityType.DailyFight:
			result = GetCanReceiveCount_Common(CfgDataCollection.GetDailyFestivalFightRwdCfgData().GetActivePeriod(Now), ProfileMgr.DailyFestivalFightRwdProfile);
			break;
		case ActivityType.DailyPeriod:
			DailyPeriodRwdCfgItem period = CfgDataCollection.GetDailyPeriodRwdCfgData().GetActivePeriod(Now);
			if (period != null) {
				if (ProfileMgr.DailyPeriodRwdProfile.GetPeriodState(period.id) == DailyPeriodRwdState.CanReceive)
					result = 1;
			}
			break;
		case ActivityType.DailyShare:
			if (ProfileMgr.DailyShareRwdProfile.GetActivePeriodTaskState() == RewardTaskState.CanReceive)
				result = 1;
			break;
		case ActivityType.FestivalExchange:
			FestivalExchangePeriod fePeriod = CfgDataCollection.GetFestivalExchangeCfgData().GetActivePeriod(Now);
			if (fePeriod != null) {
				for (int i = 0; i < fePeriod.voucherList.Count; i++) {
					FestivalExchangeVoucher voucher = fePeriod.voucherList[i];
					// A voucher counts only while it has exchanges left and every source resource,
					// keyed "k1-k2", is enough. Each voucher adds at most 1.
					if (ProfileMgr.FestivalExchangeProfile.GetExchangeTimes(voucher.voucherId) < voucher.maxExchangeTimes) {
						bool enough = true;
						foreach (var rwdItem in voucher.fromRes) {
							if (!ProfileMgr.MiscResProfile.IsResEnough(rwdItem.k1 + "-" + rwdItem.k2, rwdItem.amount)) {
								enough = false;
								break;
							}
						}
						if (enough) result++;
					}
				}
			}
			break;
		case ActivityType.FestivalLogin:
			FestivalLoginCfgItem flItem = CfgDataCollection.GetFestivalLoginRwdCfgData().GetActiveFestival(Now);
			if (flItem != null) {
				double nextTimeSpan;
				int nextDayIdx = ProfileMgr.FestivalLoginRwdProfile.GetActiveRewardDayIdx(out nextTimeSpan);
				// Adds at most one: only when the next day index, which is 1-based, falls within
				// the reward list and its wait time has run out. For example, 7 rewards, index 3
				// and a span of 0 give 1.
				for (int i = 0; i < flItem.rewardList.Count; i++) {
					if (i + 1 == nextDayIdx && nextTimeSpan <= 0)
						result++;
				}
			}
			break;
		case ActivityType.FestivalShare:
			if (ProfileMgr.FestivalShareRwdProfile.GetActivePeriodTaskState() == RewardTaskState.CanReceive)
				result = 1;
			break;
		case ActivityType.RegisterReward:
			if (!ProfileMgr.RegisterRewardProfile.HasReceivedToday())
				result = 1;
			break;
		case ActivityType.SignReward:
			if (!ProfileMgr.SignInRewardProfile.HasReceivedToday())
				result = 1;
			break;
		case ActivityType.SumCharge:
			result = GetCanReceiveCount_Common(CfgDataCollection.GetSumRechargeRwdCfgData().GetActivePeriod(Now), ProfileMgr.SumRechargeRwdProfile);
			break;
		case ActivityType.SumConsume:
			result = GetCanReceiveCount_Common(CfgDataCollection.GetSumConsumeRwdCfgData().GetActivePeriod(Now), ProfileMgr.SumConsumeRwdProfile);
			break;
		case ActivityType.SumFight:
			result = GetCanReceiveCount_Common(CfgDataCollection.GetSumFestivalFightRwdCfgData().GetActivePeriod(Now), ProfileMgr.SumFestivalFightRwdProfile);
			break;
		case ActivityType.Fundation:
			// Accounts registered after the cutoff have three recharge targets, 0 to 2, and each
			// target reached counts its claimable tasks. Other accounts use the single target -1.
			// For example, two targets reached with 1 and 2 claimable tasks give 3.
			if (ProfileMgr.FundationProfile.IsRegisterAfter270()) {
				for (int i = 0; i < 3; i++) {
					if (ProfileMgr.FundationProfile.AchieveRechargeTarget(i)) {
						var cnt = CfgDataCollection.GetFundationCfgData().GetTaskList(ProfileMgr.FundationProfile.IsRegisterAfter270()).Count;
						for (int j = 0; j < cnt; j++) {
							if (ProfileMgr.FundationProfile.GetTaskState(j, i) == RewardTaskState.CanReceive)
								result++;
						}
					}
				}
			} else {
				if (ProfileMgr.FundationProfile.AchieveRechargeTarget(-1)) {
					var cnt = CfgDataCollection.GetFundationCfgData().GetTaskList(ProfileMgr.FundationProfile.IsRegisterAfter270()).Count;
					for (int j = 0; j < cnt; j++) {
						if (ProfileMgr.FundationProfile.GetTaskState(j, -1) == RewardTaskState.CanReceive)
							result++;
					}
				}
			}
			break;
		case ActivityType.PilotLeague:
			result = ProfileMgr.InviteProfile.GetRewardCount();
			break;
		case ActivityType.NewbiePlane:
			result = ProfileMgr.IAPRecordProfile.CanReceiveNewbiePlane() ? 1 : 0;
			break;
		case ActivityType.VGRecommendTK2:
			result = ProfileMgr.VGRecommendTK2Profile.GetTK2CanReceiveCnt()
				+ ProfileMgr.VGRecommendTK2Profile.GetEF5CanReceiveCnt();
			break;
		case ActivityType.VGRecommendRTS:
			result = ProfileMgr.VGRecommendRTSProfile.GetRTSCanReceiveCnt()
				+ ProfileMgr.VGRecommendRTSProfile.GetEF5CanReceiveCnt();
			break;
		case ActivityType.AnyCharge:
			result = ProfileMgr.AnyRechargeProfile.GetRewardTaskState() == RewardTaskState.CanReceive ? 1 : 0;
			break;
		case ActivityType.RechargeSign:
			result = ProfileMgr.RechargeSignProfile.RewardCount;
			break;
		case ActivityType.TreasureSign:
			result = ProfileMgr.TreasureSignProfile.RewardCount;
			break;
		case ActivityType.ChallengeMission:
			result = ProfileMgr.ChallengeMissionProfile.GetReceiveRwdCount();
			break;
		case ActivityType.RankCompetition:
			result = ProfileMgr.RankCompetitionProfile.GetCanReceiveSubRankRewardCount();
			break;
		case ActivityType.EggPlane:
			result = ProfileMgr.EggPlaneProfile.GetRewardNum();
			break;
		case ActivityType.ThemedEvent:
			result = ProfileMgr.ThemedEventProfile.GetRewardNum();
			break;
		case ActivityType.Anniversary8:
			result = UIMark.MarkMgr.GetAnniversaryRewardNum();
			break;
		case ActivityType.ChristmasAct:
			result = ProfileMgr.ChristmasActProfile.GetRewardNum();
			break;
		case ActivityType.SpringFestAct:
			result = ProfileMgr.SpringFestActProfile.GetRewardNum();
			break;
		case ActivityType.WeeklyBounty:
			result = ProfileMgr.WeeklyBountyProfile.GetRewardNum();
			break;
		case ActivityType.SeasonGift:
			result = ProfileMgr.SeasonGiftProfile.GetRewardNum();
			break;
		case ActivityType.NewFundation:
			result = ProfileMgr.NewFundationProfile.GetRewardCnt();
			break;
		case ActivityType.BattlePass1:
		case ActivityType.BattlePass2:
		case ActivityType.BattlePass3:
			// The profile index is the enum's numeric value minus 309.
			result = ProfileMgr.BattlePassProfile.GetRewardCntByIndex((int)actType - 309);
			break;
		case ActivityType.SeasonLottery:
			{
				var activeCfg = CfgDataCollection.GetSeasonLotteryCfgData().GetActiveSeason();
				// The free draw counts 1 only when IsOpen(true). Exchanges are added when
				// IsOpen(false) and the player has not turned off reminders for this season's id.
				result = ProfileMgr.SeasonLotteryProfile.HasFreeOnce && activeCfg.IsOpen(true) ? 1 : 0;
				if (activeCfg.IsOpen(false)) {
					if (ProfileMgr.LocalUserProfile.GetSeasonLotteryDisableRemindExchangeId() != activeCfg.Id) {
						result += ProfileMgr.SeasonLotteryProfile.GetCanExchangeCount();
					}
				}
				break;
			}
		case ActivityType.NewPlaneLottery:
			{
				// Stays 0 when there is no active config or reminders are turned off for its id.
				result = 0;
				var activeCfg = CfgDataCollection.GetNewPlaneLotteryCfgData().GetActiveConfig();
				if (activeCfg != null) {
					if (ProfileMgr.LocalUserProfile.GetNewPlaneLotteryRemind() != activeCfg.id) {
						result += ProfileMgr.NewPlaneLotteryProfile.GetCanExchangeCount();
					}
				}
				break;
			}
		default:
			break;
		}
		return result;
	}

	/// <summary>
	/// Counts task indices in the period whose state is CanReceive. A null period gives 0.
	/// </summary>
	int GetCanReceiveCount_Common(RewardTaskPeriod period, CommonRewardTaskProfile pro) {
		int result = 0;
		if (period != null) {
			for (int i = 0, cnt = period.taskList.Count; i < cnt; i++) {
				if (pro.GetActivePeriodTaskState(i) == RewardTaskState.CanReceive)
					result++;
			}
		}
		return result;
	}

	/// <summary>
	/// Hides the OA page only if it exists and is currently shown; otherwise does nothing.
	/// </summary>
	public void CloseOAPage(bool erasePathRecord = false) {
		var oaPage = PageMgr.GetExistedPage("PopPage_OA");
		if (oaPage != null && oaPage.Shown) {
			oaPage.Hide(erasePathRecord);
		}
	}

	/// <summary>
	/// Maps the reward's k1 and k2 to a localization name plus arguments, or builds the text
	/// directly, then shows it in the OA bubble. Any exception is caught and logged together with
	/// the item, so the bubble simply does not appear.
	/// </summary>
	public void ShowOARewardBubble(RewardContentItem item, BubbleDirection bubbleDirection = BubbleDirection.Down, double showTime = 0, float hideGap = 0) {
		try {
		string content = string.Empty;
		if (item != null) {
			// Defaults to k2, so a k1 with no case here looks up k2 as the name.
			var name = item.k2;
			List<object> extArgs = new List<object>();
			switch (item.k1) {
				case "R":
					switch (item.k2) {
						case "diamond":
							name = "R-ZS";
							break;
						case "gold":
							name = "R-JB";
							break;
						case "AX":
							name = "R-AX";
							break;
						case "T1":
							name = "R-XP";
							break;
						case "CKey":
							name = "CKey";
							extArgs.Add(CfgDataCollection.GetMiscCfgData().CKeyMax);
							break;
						case "F_Medal":
							name = "F_Medal";
							extArgs.Add(ProfileMgr.PilotAcademyProfile.GetCompleteTaskNum());
							break;
						case "LTJZ_RY":
							name = "LTJZ_RY";
							break;
						case "mbbx":
							var period = CfgDataCollection.GetTreasureSignCfgData().GetActivePeriod(TimeManager.Inst.ClientTrustyNowTime);
							name = "TreasureEventBox";
							extArgs.Add(period.GetBoxRewardDes(LocalizeUtils.GetRewardResName));
							break;
						case "999":
						case "998":
						case "994":
							name = "R-" + item.k2;
							break;
						default:
							// The text after the prefix becomes the argument, e.g. "LTJZ_abc"
							// passes "abc"; "LTZHK_" is handled the same way with its
							// six-character prefix.
							if (item.k2.StartsWith("LTJZ_")) {
								name = "LTJZ";
								extArgs.Add(item.k2.Substring(5));
							}
							else if (item.k2.StartsWith("LTZHK_")) {
								name = "LTZHK";
								extArgs.Add(item.k2.Substring(6));
							} else {
								name = item.k2;
							}
							break;
					}
					break;
				case "MK":
					if (String.IsNullOrEmpty(item.k2)) {
						name = "MK-LV";
					} else {
						name = "MK-ID";
						extArgs.Add(LocalizeUtils.GetPrototypeModuleName(item.k2));
					}
					break;
				case "LJ":
					// A single-character k2 is a gear level. GetGearTitle returns the title key
					// and sets rndKey, and both are looked up along with four per-level part
					// texts.
					if (item.k2.Length == 1) {
						var level = item.k2;
						var rndKey = string.Empty;
						content = LanguageManager.GetValue("ActRwd_LJ-LV", LanguageManager.GetValue(GetGearTitle(level, ref rndKey))
							, LanguageManager.GetValue(rndKey), LanguageManager.GetValue("engine_"+level)
							, LanguageManager.GetValue("armor_"+level), LanguageManager.GetValue("radar_"+level)
							, LanguageManager.GetValue("crane_"+level));
					} else {
						content = LanguageManager.GetValue("ActRwd_LJ-ID",
							LocalizeUtils.GetPartsName(item.k2), LocalizeUtils.GetLJCreate(item.k2));
					}
					break;
				case "LT":
					if (item.k2.Length == 1) {
						name = "LT-LV-RND";
						extArgs.Add(LanguageManager.GetValue("BpType", item.k2));
					} else {
						name = "LT-ID";
						var category = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(item.k2);
						extArgs.Add(LanguageManager.GetValue("BpType", category));
						extArgs.Add(LocalizeUtils.GetPlaneName(item.k2));
					}
					break;
				case "_R":
					// k2 must parse as an int here, or the catch below logs it. The amount comes
					// from the egg-plane profile when the active egg config lists this id, and
					// from the misc resources otherwise.
					name = "R-" + item.k2;
					//特殊处理一些红点兑换活动, 冲突兑换
					if (item.k2 == "194") {
						extArgs.Add(ProfileMgr.NewPlaneLotteryProfile.Fragment);
					}
					var egg = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
					var zoneId = int.Parse(item.k2);
					if (egg != null && egg.ResIds.Contains(zoneId)) {
						extArgs.Add(ProfileMgr.EggPlaneProfile.GetResAmount(zoneId));
					} else {
						extArgs.Add(ProfileMgr.MiscResProfile.GetResAmount(item.k1 + "-" + item.k2));
					}
					break;
				case "BX":
				case "chest":
					// Chests use their own bubble: the OA bubble is hidden and the method returns
					// before any text is built.
					var chestId = int.Parse(item.k2);
					PageMgr.Hide("OARewardBubble");
					PageHepler.CallChestBubble(chestId, -1, bubbleDirection);
					return;
				case "FJ":
				case "BZ":
					// Here name is still k2, as set at the top.
					content = LocalizeUtils.GetOARewardBubbleContent(name);
					break;
				case "JP":
					name = "Weapon";
					extArgs.Add(LanguageManager.GetValue("Cannon"));
					extArgs.Add(LocalizeUtils.GetWeaponName(item.k2));
					break;
				case "DD":
					name = "Weapon";
					extArgs.Add(LanguageManager.GetValue("Missile"));
					extArgs.Add(LocalizeUtils.GetWeaponName(item.k2));
					break;
				case "ZD":
					name = "Weapon";
					extArgs.Add(LanguageManager.GetValue("Bomb"));
					extArgs.Add(LocalizeUtils.GetWeaponName(item.k2));
					break;
				case "VIP":
					name = "VIP";
					extArgs.Add(item.k2);
					break;
				case "E":
					var carId = item.k2.Split('_')[0];
					name = "E-" + carId;
					break;
				case "AV":
					var parts = item.k2.Split('_');
					// k2 is split on '_'. When it has more than one part, parts 1 and 2 are
					// passed. Use time in seconds becomes whole days, e.g. 172800 gives 2.
					name = "Avatar" + parts[0];
					if (parts.Length > 1) {
						extArgs.Add(parts[1]);
						extArgs.Add(parts[2]);
					}
					if (item.useTime > 0)
						extArgs.Add(item.useTime / 86400);
					break;
				case "BQ":
					var parts2 = item.k2.Split('-');
						name = "BQ-" + parts2[0];
					if (parts2.Length > 1) {
						// The second '-' part is seconds turned into fractional days, e.g.
						// "5-43200" gives 0.5.
						float pDays = float.Parse(parts2[1])/86400;
						extArgs.Add(pDays);
					}
					break;
				case "SMBX":
					// The box id is everything after the first four characters of k2; this bubble
					// also returns early.
					var boxId = item.k2.Substring(4);
					MonoSingletonAC<BubbleManager>.Inst.Show("TreasureBoxBubble", BubbleDirection.Down, PageParam.Hash("reward", boxId));
					return;
			}
			
			// Empty content means no case built it directly, so it is built from name and args; if
			// that is still empty, no bubble is shown.
			if (string.IsNullOrEmpty(content)) {
				content = LocalizeUtils.GetOARewardBubbleContent(name, extArgs.ToArray());
			}
			if (!string.IsNullOrEmpty(content)) {
				MonoSingletonAC<BubbleManager>.Inst.Show("OARewardBubble", bubbleDirection, PageParam.Hash("content", content, "showTime", showTime, "hideGap", (float)hideGap));
			}
		}
		} catch (Exception ex) {
			Debug.LogError(item);
			Debug.LogException(ex);
		}
	}
	
	/// <summary>
	/// Levels "1" to "3" return a random-gear title and set key to the matching gear key. Any other
	/// level leaves both empty.
	/// </summary>
	string GetGearTitle(string level,ref string key) {
		key = string.Empty;
		switch (level)
		{
		case "1":
			key = "CommonGear";
			return "RandomCommonGear";
		case "2":
			key = "CompositeGear";
			return "RandomCompositeGear";
		case "3":
			key = "SuperGear";
			return "RandomSuperGear";
		default:
			 return string.Empty;
		}
	}
	
	protected override void Release() {
	}
}

public class EquipmentAttrWrapper
{
	private readonly Dictionary<EquipmentEffect, float> _attrDic;
	
	/// <summary>
	/// With isMax false the dictionary stays null, and every lookup then returns 0.
	/// </summary>
	public EquipmentAttrWrapper (bool isMax = false) {
		if (isMax) {
			_attrDic = CfgDataCollection.GetEquipmentAttrCfgData().MaxEffectValueDic;
		}
	}
	
	public EquipmentAttrWrapper (IEnumerable<string> equipList, IList<string> strengthenEquip, EquipmentAttrCfgData equipmentDataMgr)
	{
		Dictionary<EquipmentEffect, float> tmpDic = equipmentDataMgr.CalcTotalEffect(equipList, strengthenEquip);
		// A null result from CalcTotalEffect becomes an empty dictionary, so lookups return 0
		// instead of failing.
		if (tmpDic == null)
			tmpDic = new Dictionary<EquipmentEffect, float>(new EquipmentEffectComparer());
		_attrDic = tmpDic;
	}
	
	/// <summary>
	/// Missing effects, or no dictionary at all, give 0, because TryGetValue leaves the default
	/// there.
	/// </summary>
	public float GetEquipmentAttrValue(EquipmentEffect effectType) {
		float value = 0f;
		if (_attrDic != null) {
			_attrDic.TryGetValue(effectType, out value);
		}
		return value;
	}
}
}
