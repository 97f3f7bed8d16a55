/*
 * Page for the daily login rewards. When the page is brought in, and on each "UserProfileUpdate"
 * message, Refresh fills one list item per configured login reward with its reward, a day title, a
 * last-day flag and the claim state from the profile.
 */
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class SpringFestAct_Login : AbstractPage
    {
        private readonly UIBinding.Collection<SpringFestActLoginItem> _privateRewardList = new UIBinding.Collection<SpringFestActLoginItem>();
        private readonly UIBinding.Property<string> _privateIconTitleProperty = new UIBinding.Property<string>();

        public UIBinding.Collection<SpringFestActLoginItem> RewardList
        {
            get { return _privateRewardList; }
        }

        public string IconTitle
        {
            get { return _privateIconTitleProperty.GetValue(); }
            set { _privateIconTitleProperty.SetValue(value, false); }
        }

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            // The listener is added before the first Refresh and removed in OnDismiss, so the list
            // only follows profile changes while the page is shown.
            Messenger.AddListener("UserProfileUpdate", Refresh);
            Refresh();
        }
        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
        }
        private void Refresh()
        {
            var actData = CfgDataCollection.GetSpringFestActCfgData();
            // When the activity is inactive, the list keeps its previous items.
            if (!actData.IsActive()) return;

            var cfgRewards = actData.LoginRwds;
            for (int i = 0; i < cfgRewards.Count; i++)
            {
                var item = UIBinding.UIBindingHelper.GetItem<SpringFestActLoginItem>(i, this.RewardList);
                item.Init(cfgRewards[i], true);
                // Day titles count from 1, so config index 0 reads as day 1.
                item.Title = LanguageManager.GetValue("OneDay", i + 1);
                item.IsLast = i == cfgRewards.Count - 1;
                item.State = (int)ProfileMgr.SpringFestActProfile.GetLoginTaskState(i);
            }
        }
    }
}
