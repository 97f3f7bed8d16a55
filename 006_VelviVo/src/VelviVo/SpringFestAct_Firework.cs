/*
 * Page for the firework level track. When the page is brought in, and on every "UserProfileUpdate"
 * message, it rebuilds the reward rows from config, works out the current level and the progress
 * within it from the profile's firework score, and reads whether the advanced track is bought. A
 * one-second repeating call keeps the remaining-time text current. OnDismiss undoes both the
 * repeating call and the listener, so the two hooks stay paired with OnBringIn.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Dravinix;
using static UIBinding.UIBindingHelper;
namespace VelviVo
{
    public class SpringFestAct_Firework : AbstractPage
    {
        private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Collection<SpringFestActRewardItem> _privateSpringFestActRewardList = new UIBinding.Collection<SpringFestActRewardItem>();
        private readonly UIBinding.Property<int> _privateCurLevelProperty = new UIBinding.Property<int>();
        private readonly UIBinding.Property<float> _privateProgressProperty = new UIBinding.Property<float>();
        private readonly UIBinding.Property<string> _privateProgressStrProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<bool> _privateIsAdvProperty = new UIBinding.Property<bool>();
        private readonly UIBinding.Property<bool> _privateIsChinaRegionProperty = new UIBinding.Property<bool>();

        public string Time
        {
            get { return _privateTimeProperty.GetValue(); }
            set { _privateTimeProperty.SetValue(value, false); }
        }

        public UIBinding.Collection<SpringFestActRewardItem> RewardList
        {
            get { return _privateSpringFestActRewardList; }
        }

        public int CurLevel
        {
            get { return _privateCurLevelProperty.GetValue(); }
            set { _privateCurLevelProperty.SetValue(value, false); }
        }

        public float Progress
        {
            get { return _privateProgressProperty.GetValue(); }
            set { _privateProgressProperty.SetValue(value, false); }
        }

        public string ProgressStr
        {
            get { return _privateProgressStrProperty.GetValue(); }
            set { _privateProgressStrProperty.SetValue(value, false); }
        }

        public bool IsAdv
        {
            get { return _privateIsAdvProperty.GetValue(); }
            set { _privateIsAdvProperty.SetValue(value, false); }
        }

        public bool IsChinaRegion
        {
            get { return _privateIsChinaRegionProperty.GetValue(); }
            set { _privateIsChinaRegionProperty.SetValue(value, false); }
        }

        public override void OnCreate()
        {
            IsChinaRegion = GameConfigExtensions.IsChinaRegion();
        }
        public override void OnBringIn()
        {
            Refresh();
            InvokeRepeating("RefreshPerSec", 0, 1);
            Messenger.AddListener("UserProfileUpdate", Refresh);
        }

        public override void OnDismiss(bool destroyed)
        {
            // Called without a name, CancelInvoke stops every Invoke on this component, not only
            // RefreshPerSec.
            CancelInvoke();
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
        }

        private void Refresh()
        {
            var actData = CfgDataCollection.GetSpringFestActCfgData();
            // When the activity is not active, the page keeps whatever it showed before.
            if (!actData.IsActive())
            {
                return;
            }

            var starRewardList = actData.FireworkRewardData;

            for (int i = 0; i < starRewardList.Count; i++)
            {
                GetItem<SpringFestActRewardItem>(i, this.RewardList).SetData(starRewardList[i]);
            }
            CurLevel = actData.GetFireworkLevel(ProfileMgr.SpringFestActProfile.FireworkScore);
            // CurLevel is used as a count of reached levels, so the entry at CurLevel - 1 holds
            // the score threshold already passed.
            var curRequire = actData.GetFireworkRewardData(CurLevel - 1);

            if (CurLevel == actData.MaxFireworkLevel)
            {
                // At the top level there is no next threshold, so the bar is full and the text
                // shows the last Require on both sides.
                Progress = 1.0f;
                this.ProgressStr = string.Format("{0}/{1}", curRequire.Require, curRequire.Require);
            }
            else
            {
                var nextRequire = actData.GetFireworkRewardData(CurLevel);
                // Progress is measured within the current level. With a current Require of 100, a
                // next Require of 250 and a score of 160, it shows "60/150" and 0.4.
                var curScoreRew = ProfileMgr.SpringFestActProfile.FireworkScore - curRequire.Require;
                var max = nextRequire.Require - curRequire.Require;
                Progress = (float)curScoreRew / max;
                this.ProgressStr = string.Format("{0}/{1}", curScoreRew, max);
            }

            IsAdv = ProfileMgr.SpringFestActProfile.FireworkIsAdv;
        }

        private void OnTapTask()
        {
            PageMgr.ShowPopPage<PopPage_SpringFestActFireworkTask>();
        }

        private void OnTapBuyAdv()
        {
            if (IsAdv) return;
            // The product id is looked up by the config key "808". IsAdv does not change here; it
            // changes only when Refresh runs again, such as on a profile update.
            IAPManager.PurchaseProduct(CfgDataCollection.GetProductIdCfgData().FindProductID("808"));
        }

        private void RefreshPerSec()
        {
            var period = CfgDataCollection.GetSpringFestActCfgData().GetActivePeriod();
            if (period == null) return;
            // Seconds left are the period's end minus the client's trusted clock. With no active
            // period, the text is left unchanged.
            var leftSec = (period.endTime - MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime).TotalSeconds;
            this.Time = LanguageManager.GetValue("LeftIn") + TimeFormatter.FormatTime(leftSec, TimeFormatter.TimeUnitType.D_H_MIN_S_2);
        }
    }
}
