/*
 * Shows the player's new-plane lottery draw history grouped by day. OnBringIn sets HasRecord, then
 * InitRecordList awaits the records from the profile, sorts them by timestamp, and writes one
 * titled group per calendar day with one line per draw. Rows left over from an earlier opening are
 * trimmed at both levels. HasRecord ends true only if at least one day group was written, and the
 * scroll view is then moved to the top.
 */
using System;
using System.Linq;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using VelviVo;
using Sort = Dravinix.DravinixExtensions;

namespace Dravinix
{
    public class PopPage_NewPlaneRecord : AbstractPage
    {
        private readonly Property<string> _privateTitleProperty = new Property<string>();
        
        private readonly Property<bool> _privateHasRecordProperty = new Property<bool>();
        
        private readonly Property<string> _privateNoItemTipProperty = new Property<string>();
        
        private readonly Collection<RuleItem> _privateRuleItemList = new Collection<RuleItem>();
        
        public ScrollRect Rect;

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
        
        public bool HasRecord
        {
            get
            {
                return _privateHasRecordProperty.GetValue();
            }
            set
            {
                _privateHasRecordProperty.SetValue(value);
            }
        }
        
        public string NoItemTip
        {
            get
            {
                return _privateNoItemTipProperty.GetValue();
            }
            set
            {
                _privateNoItemTipProperty.SetValue(value);
            }
        }
        
        public Collection<RuleItem> RuleItemList
        {
            get
            {
                return _privateRuleItemList;
            }
        }
        
        public override void OnCreate()
        {
            NoItemTip = LanguageManager.GetValue("NoRecord");
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("DrawRecord"));
        }

        public override void OnBringIn()
        {
            // HasRecord stays true while the records load, and InitRecordList sets its final value
            // when it finishes.
            HasRecord = true;
            InitRecordList();
        }

        private async void InitRecordList()
        {
            var recordList = await ProfileMgr.NewPlaneLotteryProfile.GetRwdRecord();
            if (recordList.Count < 0)
            {
                HasRecord = false;
                return;
            }

            // Records are sorted in place by their DateTime before grouping, because each record
            // is compared only with the day of the record before it.
            Sort.BubbleSort(recordList, (x, y) =>
            {
                return x.Item2 < y.Item2;
            });

            var lastDate = DateTime.MinValue;
            var titleIndex = 0;
            var contentIndex = 0;
            RuleItem item = null;
            
            // Each record pairs a reward-index string (Item1) with the DateTime of the draw
            // (Item2).
            foreach (var tuple in recordList)
            {
                //每日开标题和Item
                if (!TimeUtil.IsSameDay(tuple.Item2, lastDate))
                {
                    if (item != null)
                    {
                        // The finished day's surplus lines are trimmed before the next group is
                        // fetched.
                        PageHepler.RemoveMoreoutItem(contentIndex, item.RuleList);
                    }
                    lastDate = tuple.Item2;
                    item = UIBindingHelper.GetItem<RuleItem>(titleIndex++, RuleItemList);
                    item.Title = lastDate.ToString("yyyy.MM.dd");
                    // Each day's lines restart at 0 in that day's RuleList. Rows left over from an
                    // earlier open are trimmed once the day is done.
                    contentIndex = 0;
                }
                //写文案
                var rule = UIBindingHelper.GetItem<RuleTips>(contentIndex++, item.RuleList);
                // Each line is the time, three non-breaking spaces, then the obtained-rewards text
                // and the reward list.
                rule.Tips = $"{tuple.Item2:HH:mm:ss}\u00A0\u00A0\u00A0{LanguageManager.GetValue("ObtainedRewards")}{GetRewardDes(tuple.Item1)}";
            }
            
            if (item != null)
            {
                PageHepler.RemoveMoreoutItem(contentIndex, item.RuleList);
            }
            // Day groups beyond the number written in this pass are removed.
            PageHepler.RemoveMoreoutItem(titleIndex, RuleItemList);

            HasRecord = titleIndex > 0;

            if (Rect != null)
            {
                // A value of 1 is the top of the vertical scroll range.
                Rect.verticalNormalizedPosition = 1f;
            }
        }

        /// <summary>
        /// Turns a comma-separated list of reward indexes into names. "0,2" looks up DrawRewards[0]
        /// and DrawRewards[2] of the active config and yields "NameAxN、NameBxM" without the
        /// trailing separator, wrapped in a color tag. int.Parse throws on any part that is not a
        /// number.
        /// </summary>
        private string GetRewardDes(string rewardStr)
        {
            string des = string.Empty;
            var rewardIndexList = rewardStr.Split(',').ToList().ConvertAll(int.Parse);
            var cfg = CfgDataCollection.GetNewPlaneLotteryCfgData().GetActiveConfig();
            foreach (var index in rewardIndexList)
            {
                var reward = cfg.DrawRewards[index];
                des += $"{LocalizeUtils.GetRewardResName(reward)}x{reward.amount}、";
            }
            return $"<color=#384C87>{des.TrimEnd('、')}</color>";
        }
    }
}
