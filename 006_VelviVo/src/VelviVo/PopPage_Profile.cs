/*
 * A profile popup that hosts tab sub-pages, picked by index into _tabPages: 1 person, 2 friends, 3
 * level reward. OnBringIn blocks map finger input while a map is shown, refreshes GiftVisible,
 * chooses a starting tab and subscribes to UserProfileUpdate. OnDismiss undoes the input block and
 * the subscription, so the two must stay paired. ActiveIndex remembers the last tab across
 * openings. giftRecord notes whether the reward tab has been shown since this page was created.
 */
using Dravinix;
using UnityEngine;

namespace VelviVo
{
    public class PopPage_Profile : AbstractPage
    {
        private readonly UIBinding.IntProperty
            _privateActiveIndexProperty = new UIBinding.IntProperty();

        public int ActiveIndex
        {
            get => _privateActiveIndexProperty.GetValue();
            set => _privateActiveIndexProperty.SetValue(value);
        }
        
        private readonly UIBinding.BoolProperty
            _privateIsFaceBookProperty = new UIBinding.BoolProperty();

        public bool IsFaceBook
        {
            get => _privateIsFaceBookProperty.GetValue();
            set => _privateIsFaceBookProperty.SetValue(value);
        }

        private readonly UIBinding.BoolProperty
            _privateBackButtonVisibleProperty = new UIBinding.BoolProperty();

        public bool BackButtonVisible
        {
            get => _privateBackButtonVisibleProperty.GetValue();
            set => _privateBackButtonVisibleProperty.SetValue(value);
        }

        private readonly UIBinding.Property<bool>
            _privateGiftVisibleProperty = new UIBinding.Property<bool>();

        public bool GiftVisible
        {
            get => _privateGiftVisibleProperty.GetValue();
            set => _privateGiftVisibleProperty.SetValue(value);
        }

        /// <summary>
        /// The array position is the tab index used by ClickTabBtn; index 0 holds an empty name and
        /// is never chosen by this class.
        /// </summary>
        private string[] _tabPages = new[]
        {
            "", nameof(Profile_Person), nameof(Profile_Friends), nameof(Profile_LevelReward)
        };

        public override void OnCreate()
        {
            IsFaceBook = false;
            // giftRecord is only reset here, so the automatic jump to the reward tab in OnBringIn
            // stops once tab 3 has been shown for this page instance.
            giftRecord = false;
        }

        public override void OnBringIn()
        {
            // Exist() is checked first, so Inst is only touched when a map controller is present.
            if (MonoSingleton<UGUIMapController>.Exist() && MonoSingleton<UGUIMapController>.Inst.InMap)
            {
                UGUIMapController.IgnoreFinger(true);
            }
            
            BackButtonVisible = false;
            // Must run before the tab choice below, which reads GiftVisible.
            LevelRwdVisible();
            // Priority order: tab 3 if level rewards are pending and that tab has not been shown
            // yet; else tab 1 if the legend medal hint is active; else the last ActiveIndex if it
            // is nonzero; else 1. Example: on a first opening with no rewards and no hint,
            // ActiveIndex is 0, so the result is 1. A "pageIdx" parameter overrides this choice.
            int active = !giftRecord && GiftVisible ? 3 : MonoSingletonAC<UIMark.MarkMgr>.Inst.LegendMedalHint() ? 1 : ActiveIndex != 0 ? ActiveIndex : 1;
            active = Param.TryPopGet("pageIdx", active);
            // Goes through ClickTabBtn so that giftRecord and ActiveIndex are updated the same way
            // as a tap.
            ClickTabBtn(new object[] { active });
            Messenger.AddListener("UserProfileUpdate", LevelRwdVisible);
        }

        private void LevelRwdVisible()
        {
            GiftVisible = MonoSingletonAC<UIMark.MarkMgr>.Inst.HasLevelRwd();
        }
        
        public override void OnDismiss(bool destroyed)
        {
            if (MonoSingleton<UGUIMapController>.Exist() && MonoSingleton<UGUIMapController>.Inst.InMap)
            {
                UGUIMapController.IgnoreFinger(false);
            }
            Messenger.RemoveListener("UserProfileUpdate", LevelRwdVisible);
            base.OnDismiss(destroyed);
        }

        public void ClickTabBtn(object[] param)
        {
            if (param.Length == 0)
            {
                return;
            }
            // The first element is unboxed as int, so callers must pass a boxed int in the range
            // of _tabPages.
            int index = (int)param[0];
            AbstractPage subPage = ShowTabPage(_tabPages[index]);
            if (subPage != null)
            {
                subPage.transform.localScale = Vector3.one;
            }
            // With the medal hint active, opening the person tab also triggers that page's button
            // 4.
            if (MonoSingletonAC<UIMark.MarkMgr>.Inst.LegendMedalHint() && index == 1)
            {
                Profile_Person person = subPage as VelviVo.Profile_Person;
                if (person != null)
                {
                    person.OnTapBtn(new object[]{4});
                }
            }
            if (index == 3)
            {
                giftRecord = true;
            }
            ActiveIndex = index;
        }

        public void ClickBack()
        {
            // Back always returns to the person tab and hides the back button.
            ClickTabBtn(new object[] { 1 });
            BackButtonVisible = false;
        }

        protected override void OnTapClose()
        {
            if (Person_CustomService.Editing)
            {
                // While customer service is being edited, the popup hides only in the callback,
                // after the helper has switched away.
                PageHepler.SwitchAwayFromCustomService(() =>
                {
                    Hide(true);
                });
            }
            else
            {
                Hide(true);
            }
        }

        bool giftRecord;
    }
}
