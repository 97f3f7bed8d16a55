/*
 * Shows the themed event's login reward calendar, with one row per login reward of the active
 * period. Refresh rebuilds the rows on entry and again on every UserProfileUpdate message until
 * OnDismiss removes the listener. A row in the claimable state sends a claim request instead of
 * running the default click behaviour.
 */
using System.Collections.Generic;
using UIBinding;
using Dravinix;
using static UIBinding.UIBindingHelper;

namespace VelviVo
{
    public class ThemedEvent_Login : AbstractPage
    {
        readonly Collection<ThemedEventLoginItem> _privateRewardList = new Collection<ThemedEventLoginItem>();
        readonly Property<string> _privateIconTitleProperty = new Property<string>();

        public Collection<ThemedEventLoginItem> RewardList => _privateRewardList;
        public string IconTitle
        {
            get
            {
                return _privateIconTitleProperty.GetValue();
            }
            set
            {
                _privateIconTitleProperty.SetValue(value, false);
            }
        }

        public override void OnCreate()
        {

        }

        public override void OnBringIn()
        {
            Messenger.AddListener("UserProfileUpdate", Refresh);
            Refresh();
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
        }

        void Refresh()
        {
            var period = CfgDataCollection.GetThemedEventCfgData().GetActivePeriod();
            // Without an active period the rows keep whatever they showed before.
            if (period == null)
            {
                return;
            }
            List<RewardContentItem> rewards = period.LoginRwds;
            for (int i = 0; i < rewards.Count; i++)
            {
                var item = GetItem<ThemedEventLoginItem>(i, RewardList);

                item.Init(rewards[i], true, BubbleDirection.Right);
                // Day labels are 1-based, so the first reward is labelled with 1.
                item.Title = LanguageManager.GetValue("OneDay", i + 1);
                // Only the final reward row gets IsLast.
                item.IsLast = i == rewards.Count - 1;

                // State comes from the profile's login task state for the same index, cast to int
                // for the binding.
                item.State = (int)ProfileMgr.ThemedEventProfile.GetLoginTaskState(i);
            }
        }
    }

    public class ThemedEventLoginItem : ActivityRewardModel
    {
        readonly Property<string> _privateTitleProperty = new Property<string>();
        readonly BoolProperty _privateIsLastProperty = new BoolProperty();
        public string Title
        {
            get
            {
                return _privateTitleProperty.GetValue();
            }
            set
            {
                _privateTitleProperty.SetValue(value, false);
            }
        }
        public bool IsLast
        {
            get
            {
                return _privateIsLastProperty.GetValue();
            }
            set
            {
                _privateIsLastProperty.SetValue(value, false);
            }
        }

        public override void Click()
        {
            // Only analytics runs on success. The row is redrawn only when the page's Refresh runs
            // again.
            if (State == 1)//canget
            {
                Client.BlockedRequest("ThemedEventLogic:ReceiveLoginReward", PositionIndex).OnRequestSuccess(_ =>
                {
                    GA.GameAnalysis.GA_ThemedEvent_Login(PositionIndex);
                });
                // Returning here skips base.Click for claimable rows, while every other state
                // keeps the base behaviour.
                return;
            }
            base.Click();
        }
    }
}
