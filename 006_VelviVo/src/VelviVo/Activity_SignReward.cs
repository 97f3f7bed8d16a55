/*
 * Sign-in activity page that shows its time and localized description when brought in and opens
 * the sign-in popup from its Go button.
 */
using Cysharp.Threading.Tasks;
using UIBinding;
using Dravinix;
using Dravinix.BW;

namespace VelviVo
{
    [Continent(GameContinent.Prefeture)][ActivityType(ActivityType.SignReward)]
    public class Activity_SignReward : AbstractPage
    {
        private readonly Property<string> _privateTimeProperty = new Property<string>();
        private readonly Property<string> _privateDesProperty = new Property<string>();

        public string Time
        {
            get
            {
                return _privateTimeProperty.GetValue();
            }
            set
            {
                _privateTimeProperty.SetValue(value, false);
            }
        }

        public string Des
        {
            get
            {
                return _privateDesProperty.GetValue();
            }
            set
            {
                _privateDesProperty.SetValue(value, false);
            }
        }

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            Refresh();
        }

        /// <summary>
        /// Time comes from ActivityManager for the SignReward type, and the description uses the
        /// fixed key "SignReward" rather than an activity tag.
        /// </summary>
        private void Refresh()
        {
            Time = MonoSingletonAC<ActivityManager>.Inst.GetActivityTime(ActivityType.SignReward);
            Des = LocalizeUtils.GetActivityDes("SignReward");
        }

        /// <summary>
        /// Closes the activity page, passing true, before the sign-in popup is shown, so the popup
        /// opens after the close request.
        /// </summary>
        public void OnTapGo()
        {
            MonoSingletonAC<ActivityManager>.Inst.CloseOAPage(true);
            PageMgr.ShowPopPage("PopPage_SignIn");
        }
    }
}
