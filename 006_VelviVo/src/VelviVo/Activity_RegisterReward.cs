/*
 * Shows the registration-reward activity's time and description text, choosing the description key
 * by channel. Its Go action closes the activity page and opens the new-player sign-in popup.
 */
using UnityEngine;
using VelviVo;
using Dravinix;
using Dravinix.OneSDK;
using UIBinding;

namespace VelviVo {
    public class Activity_RegisterReward : AbstractPage {

        [FieldBinding] public string Time { get { return _privateTimeProperty.GetValue(); } set { _privateTimeProperty.SetValue(value); } }
        private readonly Property<string> _privateTimeProperty = new Property<string>();

        [FieldBinding] public string Des { get { return _privateDesProperty.GetValue(); } set { _privateDesProperty.SetValue(value); } }
        private readonly Property<string> _privateDesProperty = new Property<string>();

        public override void OnCreate() {
        }

        public override void OnBringIn() {
            Refresh();
        }

        private void Refresh() {
            this.Time = MonoSingletonAC<ActivityManager>.Inst.GetActivityTime(ActivityType.RegisterReward);
            // The SuperJoy channel reads its description from the "RegisterReward_OverG" key
            // instead of "RegisterReward".
            this.Des = LocalizeUtils.GetActivityDes(GameConfigExtensions.IsSuperJoyChannel() ? "RegisterReward_OverG" : "RegisterReward");
        }

        public void OnTapGo() {
            // The activity page is closed before the sign-in popup opens.
            MonoSingletonAC<ActivityManager>.Inst.CloseOAPage();
            PageMgr.ShowPopPage("PopPage_NewerSign");            
        }
    }
}
