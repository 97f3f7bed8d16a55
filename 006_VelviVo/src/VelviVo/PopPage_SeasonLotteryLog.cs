/*
 * Lists the player's season lottery draws, grouped under a heading per day. OnCreate sets the
 * fixed texts once. Each OnBringIn rebuilds the list from the profile's log entries and registers
 * a listener that closes the page when the lottery activity ends. OnDismiss removes that listener.
 * RefreshLogs formats each draw as a time, a prefix and a colored reward list, and fills the
 * nested RuleItem and RuleTips rows.
 */
using System.Collections.Generic;
using System.Text;
using UGUIFrameWork;
using UGUIFrameWork.UIData;
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
	public class PopPage_SeasonLotteryLog : AbstractPage
	{
        #region UIBinding
		private readonly BoolProperty _privateSilenceProperty= new BoolProperty();
		public bool Silence { get => _privateSilenceProperty.GetValue(); set => _privateSilenceProperty.SetValue(value); }

		private readonly BoolProperty _privateCloseVisibleProperty= new BoolProperty();
		public bool CloseVisible { get => _privateCloseVisibleProperty.GetValue(); set => _privateCloseVisibleProperty.SetValue(value); }

		/// <summary>
		/// One RuleItem per date, each holding that day's entries in its RuleList.
		/// </summary>
		public Collection<RuleItem> RuleItemList { get; } = new ();

		private readonly Property<string> _privateTitleProperty= new Property<string>();
		public string Title { get => _privateTitleProperty.GetValue(); set => _privateTitleProperty.SetValue(value); }

		private readonly BoolProperty _privateIsEmptyProperty= new BoolProperty();
		public bool IsEmpty { get => _privateIsEmptyProperty.GetValue(); set => _privateIsEmptyProperty.SetValue(value); }

		private readonly Property<string> _privateEmptyTipProperty= new Property<string>();
		public string EmptyTip { get => _privateEmptyTipProperty.GetValue(); set => _privateEmptyTipProperty.SetValue(value); }
        #endregion

        public override void OnCreate()
        {
            CloseVisible = true;
            EmptyTip = LanguageManager.GetValue("NoLotteryRecordTip");
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("OpenHistory"));
        }

        public override void OnBringIn()
		{
            RefreshLogs();
            
            // Added on every bring-in and removed in OnDismiss, so the page holds at most one
            // registration while shown.
            Messenger<ActivityType,int,int>.AddListener("MSG_ActivityIdChanged", OnActivityIdChanged);
		}

		public override void OnDismiss(bool destroyed)
        {
            Messenger<ActivityType,int,int>.RemoveListener("MSG_ActivityIdChanged", OnActivityIdChanged);
            base.OnDismiss(destroyed);
		}
        
        private void OnActivityIdChanged(ActivityType type, int preId,int curId)
        {
            if(type != ActivityType.SeasonLottery) return;

            // An activity id of 0 for the season lottery closes the page, since there is no longer
            // an active lottery to show logs for.
            if(curId == 0)
            {
                Hide(true);
            }
        }


        private void RefreshLogs()
        {
            var logList = ProfileMgr.SeasonLotteryProfile.LotteryLogs;
            // Sorts the profile's own list in place, newest draw first, so entries within each day
            // come out newest first.
            logList.Sort((a, b) => b.LotteryTime.CompareTo(a.LotteryTime));
			var date2LogList = new Dictionary<string, List<string>>();
            var prefix = LanguageManager.GetValue("ObtainItem");
            string MakeLogTxt(SeasonLotteryLogInfo logInfo)
            {
                var timeStr = logInfo.LotteryTime.ToString("HH:mm:ss");
                var rewardsStr = new StringBuilder();
                foreach (var s in logInfo.RewardsInfo)
                {
                    var reward = s.Reward;
					var isBP = ResHelper.IsBlueprint(reward);
					var resName = isBP ? LocalizeUtils.GetPlaneFullName(reward.k2) : LocalizeUtils.GetRewardResName(reward);
					var amt = reward.amount;
					if(isBP)
					{
						// Blueprints use the aircraft's full name plus the word for blueprint;
						// other rewards use their resource name. Each entry ends with a comma.
						rewardsStr.Append($"{resName}{LanguageManager.GetLanguageSpace()}{LanguageManager.GetValue("Blueprint")}{LanguageManager.GetLanguageSpace()}x{amt},");
					}
					else
					{
						rewardsStr.Append($"{resName}{LanguageManager.GetLanguageSpace()}x{amt},");
					}
                }
                // Drops the trailing comma, so "A x2,B x1," becomes "A x2,B x1".
                rewardsStr.Remove(rewardsStr.Length - 1, 1);
                return $"{timeStr} {prefix} <color=#213981>{rewardsStr}</color>";
            }
            foreach(var logInfo in logList)
            {
                // The date string is the grouping key; draws on the same calendar day share one
                // RuleItem.
                var dateStr = logInfo.LotteryTime.ToString("yyyy-MM-dd");
                if(!date2LogList.TryGetValue(dateStr,out var logTxtList))
                {
					logTxtList = new();
					date2LogList[dateStr] = logTxtList;
				}
                logTxtList.Add(MakeLogTxt(logInfo));
            }
			var dateI = 0;
			foreach (var data in date2LogList)
			{
				// Rows are taken by position, so the earlier index is reused each time this runs.
				var ruleItem = UIBindingHelper.GetItem<RuleItem>(dateI++, RuleItemList);
				ruleItem.Title = data.Key;
				var ruleTipsIndex = 0;
				foreach (var c in data.Value)
				{
					var ruleTips = UIBindingHelper.GetItem<RuleTips>(ruleTipsIndex++, ruleItem.RuleList);
					ruleTips.Tips = c;
				}
				// Receives the number of rows filled for this day so rows past that count can be
				// dropped.
				PageHepler.RemoveMoreoutItem(ruleTipsIndex, ruleItem.RuleList);
			}
			PageHepler.RemoveMoreoutItem(dateI, RuleItemList);
			// No dates means no logs, which switches on the empty tip.
			IsEmpty = dateI <= 0;
		}

	}
}
