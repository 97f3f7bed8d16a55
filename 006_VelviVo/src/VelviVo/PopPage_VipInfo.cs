/*
 * Shows the player's remaining VIP time and refreshes it once per second. The refresh starts when
 * the page is brought in. It stops when the page is dismissed, or when the time runs out, which
 * also hides the page.
 */
using UnityEngine;
using VelviVo;
using Messegers;

namespace VelviVo
{
    public class PopPage_VipInfo : AbstractPage
    {
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateLeftTimeProperty = new UIBinding.Property<string>();

        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value, false); }
        }
        public string LeftTime
        {
            get { return _privateLeftTimeProperty.GetValue(); }
            set { _privateLeftTimeProperty.SetValue(value, false); }
        }

        public override void OnCreate()
        {
            Title = Dravinix.LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("Vip"));
        }
        public override void OnBringIn()
        {
            // A delay of 0 runs the first refresh right away, and later refreshes follow every
            // second.
            InvokeRepeating(nameof(RefreshPerSec), 0, 1);
        }
        public override void OnDismiss(bool destroyed)
        {
            // CancelInvoke stops every pending Invoke on this component, not only RefreshPerSec.
            CancelInvoke();
            base.OnDismiss(destroyed);
        }
        private void RefreshPerSec()
        {
            if (Dravinix.ProfileMgr.VipProfile.GetLeftTime() > 0)
            {
                LeftTime = Dravinix.ProfileMgr.VipProfile.GetLeftTimeStr();
            }
            else
            {
                // The timer is cancelled before hiding, so RefreshPerSec does not run again on a
                // hidden page.
                CancelInvoke();
                Hide(false);
            }
        }
    }
}
