/*
 * Drives the popup for opening the house and claiming one of its rewards. While shown, it runs
 * UpdateSec every second for the countdown and key count, and it re-runs RefreshPage on each
 * UserProfileUpdate message. Opening and claiming go through the profile, and the page does not
 * redraw itself after either call. OnDismiss must undo both the timer and the listener that
 * OnBringIn sets up.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class PopPage_AirBaseGHostHouse : AbstractPage
    {
        readonly Property<string> _privateTimeLeftProperty = new Property<string> ();
        readonly Property<int> _privateCurKeyCntProperty = new Property<int> ();
        readonly Property<bool> _privateOpenedProperty = new Property<bool> ();
        readonly Property<bool> _privatePriceEnoughProperty = new Property<bool> ();
        readonly BoolProperty _privateIsFreeProperty = new BoolProperty ();         // 是否为免费领取
        readonly Collection<AirBaseGHostHouseItem> _privateItemList = new Collection<AirBaseGHostHouseItem>();
        public string TimeLeft { get => _privateTimeLeftProperty.GetValue(); set => _privateTimeLeftProperty.SetValue(value); }
        public int CurKeyCnt { get => _privateCurKeyCntProperty.GetValue(); set => _privateCurKeyCntProperty.SetValue(value); }
        public bool Opened { get => _privateOpenedProperty.GetValue(); set => _privateOpenedProperty.SetValue(value); }
        public bool PriceEnough { get => _privatePriceEnoughProperty.GetValue(); set => _privatePriceEnoughProperty.SetValue(value); }
        public bool IsFree { get => _privateIsFreeProperty.GetValue(); set => _privateIsFreeProperty.SetValue(value); }
        public Collection<AirBaseGHostHouseItem> ItemList { get => _privateItemList; }

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            // Zero delay shows the countdown at once, and the first tick may already hide the page
            // if the house is not open.
            InvokeRepeating("UpdateSec", 0f, 1f);
            RefreshPage();
            Messenger.AddListener("UserProfileUpdate", RefreshPage);
        }

        public override void OnDismiss(bool destroyed)
        {
            CancelInvoke("UpdateSec");
            Messenger.RemoveListener("UserProfileUpdate", RefreshPage);
        }

        /// <summary>
        /// IsFree holds only before opening, and only when the profile allows a free open.
        /// PriceEnough is then true if the open is free or at least one key is owned.
        /// </summary>
        void RefreshPage()
        {
            Opened = ProfileMgr.AirBaseGHostHouseProfile.Opened;
            IsFree = (!Opened) && ProfileMgr.AirBaseGHostHouseProfile.CanOpenFree();
            PriceEnough = IsFree || Singleton<UserProfile>.Inst.GHostHouseKey > 0;
            if (!Opened)
            {
                // 重置物品
                for (int i = 0; i < 3; i++)
                {
                    // Exactly three slots get only Opened cleared; their Icon, Name, Num and
                    // RewardContentItem keep the values from the last fill.
                    UIBindingHelper.GetItem<AirBaseGHostHouseItem> (i, this.ItemList).Opened = false;
                }
            }
            else
            {
                // Slots are filled in RewardList order, and slots beyond the reward count are not
                // removed here.
                int index = 0;
                foreach (var reward in ProfileMgr.AirBaseGHostHouseProfile.RewardList)
                {
                    AirBaseGHostHouseItem itemContext = UIBindingHelper.GetItem<AirBaseGHostHouseItem>(index++, this.ItemList);
                    itemContext.Opened = true;
                    itemContext.Icon = UIDataUtils.GetRewardIcon(reward.resId);
                    itemContext.Name = LocalizeUtils.GetRewardResName(reward.resId);
                    // Num shows the amount with an x prefix, so 5 becomes "x5".
                    itemContext.Num = string.Format("x{0}", reward.amount);
                    itemContext.RewardContentItem = reward;
                }
            }
        }

        void UpdateSec()
        {
            int durationSec = 0;
            // Once the house is no longer open, the page hides itself and skips the update.
            if (!ProfileMgr.AirBaseGHostHouseProfile.CheckGHostOpen(out durationSec))
            {
                Hide(true);
                return;
            }
            TimeLeft = TimeFormatter.FormatTime(durationSec, TimeFormatter.TimeUnitType.DownToSeconds);
            CurKeyCnt = Singleton<UserProfile>.Inst.GHostHouseKey;
        }

        public void OnTapOpen()
        {
            // Same test as PriceEnough: with no key and no free open, a tip is shown; otherwise
            // the profile is asked to open, and the page does not refresh itself here.
            if (Singleton<UserProfile>.Inst.GHostHouseKey <= 0 && !ProfileMgr.AirBaseGHostHouseProfile.CanOpenFree())
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("GhostVaultKeyNotEnough_Tip"));
            }
            else
            {
                ProfileMgr.AirBaseGHostHouseProfile.Open();
            }
        }
    }
}
