/*
 * Fills a list of daily festival login rewards for the festival active at ActivityManager.Now and
 * keeps each row's claim state in step with the player profile. On bring-in, Refresh sets the time
 * and description texts, builds one FestivalLoginModel per configured reward day and drops
 * leftover rows. RefreshState runs on "UserProfileUpdate" while the page is shown and only
 * recomputes states on rows that already exist. Both paths use GetState and scroll to the first
 * claimable row through the MoveTo coroutine. The listener is added in OnBringIn and removed in
 * OnDismiss, so those two must stay paired.
 */
using System.Collections;
using System.Collections.Generic;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class Activity_FestivalLogin : AbstractPage
    {
        /// <summary>
        /// The MoveTo coroutine scrolls this view to the first claimable day. It is assigned
        /// outside this code.
        /// </summary>
        public UnityEngine.UI.ScrollRect scrollRect;
        public string Time
        {
            get
            {
                return this._privateTimeProperty.GetValue();
            }
            set
            {
                this._privateTimeProperty.SetValue(value, false);
            }
        }

        public string Des
        {
            get
            {
                return this._privateDesProperty.GetValue();
            }
            set
            {
                this._privateDesProperty.SetValue(value, false);
            }
        }

        public UIBinding.Collection<FestivalLoginModel> TargetList
        {
            get
            {
                return this._privateTargetList;
            }
        }

        public override void OnCreate()
        {

        }

        public override void OnBringIn()
        {
            Refresh();
            // Registered after the first Refresh, so later profile changes re-run only
            // RefreshState. OnDismiss removes the same delegate.
            Messenger.AddListener("UserProfileUpdate", RefreshState);
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", RefreshState);
            base.OnDismiss(destroyed);
        }

        private void Refresh()
        {
            // When no festival is active at the current time, nothing on the page is updated,
            // including rows left from an earlier showing.
            FestivalLoginCfgItem item = CfgDataCollection.GetFestivalLoginRwdCfgData().GetActiveFestival(ActivityManager.Now);
            if (item != null)
            {
                Time = MonoSingletonAC<ActivityManager>.Inst.GetActivityTime(ActivityType.FestivalLogin);
                Des = LocalizeUtils.GetActivityDes(item.tag);

                double timeToWait = 0;
                // Returns the profile's current reward day and fills timeToWait. GetState treats a
                // day of -2 as "every day claimed" and timeToWait <= 0 as "claimable now".
                int curDayIdx = ProfileMgr.FestivalLoginRwdProfile.GetActiveRewardDayIdx(out timeToWait);

                int totalCnt = item.rewardList.Count;
                int limitIdx = -1;
                for (int i = 0; i < totalCnt; ++i)
                {
                    // Days are 1-based: the row at index 0 is day 1, and that is the value
                    // GetState compares with curDayIdx.
                    int dayIdx = i + 1;
                    // Gets the row at index i, or creates it, so repeated refreshes reuse rows
                    // instead of adding more.
                    var model = UIBindingHelper.GetItem(i, TargetList);
                    model.DayIdx = dayIdx;
                    model.Tip = LanguageManager.GetValue("Day_" + dayIdx);
                    MonoSingletonAC<ActivityManager>.Inst.GetActivityRewardModel(item.rewardList[i], model.RewardList);
                    bool isOnescreen = GetState(model, curDayIdx, timeToWait);

                    // Keeps only the first claimable row. For example, if only day 3 is claimable,
                    // limitIdx is 2.
                    if (limitIdx < 0 && isOnescreen)
                    {
                        limitIdx = i;
                    }
                }
                // Removes rows beyond totalCnt that are left over from a longer earlier list.
                PageHepler.RemoveMoreoutItem(totalCnt, TargetList);
                if (limitIdx >= 0)
                {
                    // Stops any pending scroll before starting a new one, so only the latest index
                    // is applied. The string must match the MoveTo method name for both calls to
                    // find it.
                    StopCoroutine("MoveTo");
                    StartCoroutine("MoveTo", limitIdx);
                }
            }

        }

        private void RefreshState()
        {
            // Works only on rows that Refresh built. If none exist, the loop does nothing and no
            // scroll starts.
            int totalCnt = TargetList.Count;
            double timeToWait = 0;
            int curDayIdx = ProfileMgr.FestivalLoginRwdProfile.GetActiveRewardDayIdx(out timeToWait);
            int limitIdx = -1;
            for (int i = 0; i < totalCnt; ++i)
            {
                var model = UIBindingHelper.GetItem(i, TargetList);
                bool isOnescreen = GetState(model, curDayIdx, timeToWait);
                if (limitIdx < 0 && isOnescreen)
                {
                    limitIdx = i;
                }
            }
            if (limitIdx >= 0)
            {
                StopCoroutine("MoveTo");
                StartCoroutine("MoveTo", limitIdx);
            }
        }

        private IEnumerator MoveTo(int index)
        {
            // Waits until the end of the frame, so rows filled in this frame are laid out before
            // scrolling.
            yield return Yielders.EndOfFrame;
            scrollRect.MoveTo(index);
        }


        /// <summary>
        /// state:
        /// 0:未完成(灰)
        /// 1:未领取(可领)
        /// 2:已领取
        /// </summary>
		private bool GetState(FestivalLoginModel model, int curDayIdx, double timeToWait)
        {
            // Example: with curDayIdx 3 and no wait left, days 1 and 2 get state 2, day 3 gets 1,
            // and later days get 0. If timeToWait is still positive, day 3 gets 0 too. A curDayIdx
            // of -2 gives every day state 2.
            if (curDayIdx == -2 || model.DayIdx < curDayIdx)
            {
                model.State = 2;
            }
            else if (model.DayIdx == curDayIdx && timeToWait <= 0)
            {
                model.State = 1;
            }
            else
            {
                model.State = 0;
            }
            // Callers use the result only to find the row to scroll to.
            return model.State == 1;
        }

        private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();

        private readonly UIBinding.Property<string> _privateDesProperty = new UIBinding.Property<string>();

        private readonly UIBinding.Collection<FestivalLoginModel> _privateTargetList = new UIBinding.Collection<FestivalLoginModel>();
    }
}
