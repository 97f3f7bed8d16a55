/*
 * Page that lists the login rewards of the active config. OnBringIn subscribes Refresh to
 * "UserProfileUpdate" and runs it once, and OnDismiss removes the subscription. Refresh rebuilds
 * the title image name from the config prefix and the language. It then fills one
 * EggPlaneLoginItem per configured reward with its reward, its day label, a last-row flag and the
 * state read from the profile.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class EggPlane_Login : AbstractPage
    {

        private readonly Collection<EggPlaneLoginItem> _privateRewardList = new Collection<EggPlaneLoginItem>();

        public Collection<EggPlaneLoginItem> RewardList
        {
            get
            {
                return this._privateRewardList;
            }
        }


        private readonly Property<string> _privateIconTitleProperty = new Property<string>();

        public string IconTitle
        {
            get
            {
                return this._privateIconTitleProperty.GetValue();
            }

            set
            {
                this._privateIconTitleProperty.SetValue(value);
            }
        }

        #region PageFunction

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
            var config = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();

            var languag = LanguageManager.IsChinese() ? "CH" : "EN";
            // For a prefix P on a non-Chinese setup, this yields "P_Title_EN_01".
            IconTitle = $"{config.ImgPrefix}_Title_{languag}_01";

            var rewards = config.LoginRewards;
            for (int i = 0; i < rewards.Count; i++)
            {
                var item = UIBindingHelper.GetItem(i, RewardList);
                item.Init(rewards[i], true, BubbleDirection.Down);
                // Day labels are 1-based: index 0 is shown as day 1.
                item.Title = LanguageManager.GetValue("OneDay", i + 1);
                // Only the final reward row gets IsLast set.
                item.IsLast = i == rewards.Count - 1;
                // The profile state is stored as an int. EggPlaneLoginItem.Click compares it with
                // 1 to decide whether to send the receive request.
                item.State = (int)ProfileMgr.EggPlaneProfile.GetLoginRewardState(i);
            }
        }

        #endregion
    }
}
