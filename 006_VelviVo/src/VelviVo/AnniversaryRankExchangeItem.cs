/*
 * Holds the bindable state of one row in the exchange store list, and works out the row's
 * remaining-limit text and affordability from the player profile. The exchange page sets Config,
 * ActivityType, LimitCount, Price and the display fields, then calls Refresh. Refresh reads the
 * used count through GetVal, which looks up the profile by the row's PositionIndex. As a result,
 * each row reports the count stored under its own list position.
 */
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class AnniversaryRankExchangeItem : ItemContext
    {
        public  string Name {
            get => _privateNameProperty.GetValue();
            set => _privateNameProperty.SetValue(value);
        }

        private readonly Property<string> _privateNameProperty = new();

        public  string RewardIcon {
            get => _privateRewardIconProperty.GetValue();
            set => _privateRewardIconProperty.SetValue(value);
        }

        private readonly Property<string> _privateRewardIconProperty = new();

        public  int Amount {
            get => _privateAmountProperty.GetValue();
            set => _privateAmountProperty.SetValue(value);
        }

        private readonly Property<int> _privateAmountProperty = new();

        public  string Limit {
            get => _privateLimitProperty.GetValue();
            set => _privateLimitProperty.SetValue(value);
        }

        private readonly Property<string> _privateLimitProperty = new();

        public  int Price {
            get => _privatePriceProperty.GetValue();
            set => _privatePriceProperty.SetValue(value);
        }

        private readonly Property<int> _privatePriceProperty = new();

        public  string IconPrice {
            get => _privateIconPriceProperty.GetValue();
            set => _privateIconPriceProperty.SetValue(value);
        }

        private readonly Property<string> _privateIconPriceProperty = new();

        public  bool Enough {
            get => _privateEnoughProperty.GetValue();
            set => _privateEnoughProperty.SetValue(value);
        }

        private readonly Property<bool> _privateEnoughProperty = new();

        public  bool HidePrice {
            get => _privateHidePriceProperty.GetValue();
            set => _privateHidePriceProperty.SetValue(value);
        }

        private readonly Property<bool> _privateHidePriceProperty = new();

        public IMarketRecConfig Config { get; set; }
        
        public ActivityType ActivityType { get; set; }

        /// <summary>
        /// Total exchanges allowed for this row, copied from the config entry's Limit; Refresh
        /// subtracts the used count from it.
        /// </summary>
        public int LimitCount { get; set; }

        /// <summary>
        /// Returns how many times this row's slot has already been exchanged, using the activity's
        /// profile keyed by PositionIndex. Any activity type not listed returns 0, which makes the
        /// full limit look available.
        /// </summary>
        public int GetVal()
        {
            switch (ActivityType)
            {
                case ActivityType.Anniversary8:
                    return ProfileMgr.AnniversaryRankProfile.GetExchangeNum(PositionIndex);
                case ActivityType.EggPlane:
                    return ProfileMgr.EggPlaneProfile.GetBattleExchangeNum(PositionIndex);
                case ActivityType.ThemedEvent:
                    return ProfileMgr.ThemedEventProfile.GetMedalExchangeTimes(PositionIndex);
            }

            return 0;
        }

        public void Refresh()
        {
            var v = GetVal();
            // Remaining exchanges: with LimitCount 3 and 1 used, limitCount is 2 and Limit shows
            // the localized prefix plus "2/3". With 3 or more used, it is zero or negative, so the
            // row shows SoldOut and hides the price.
            var limitCount = LimitCount - v;
            if (limitCount <= 0)
            {
                Limit = LanguageManager.GetValue("SoldOut");
                HidePrice = true;
            }
            else
            {
                Limit = LanguageManager.GetAddColonValue("PurchaseLimit") + $"{limitCount}/{LimitCount}";
                HidePrice = false;
            }
            
            // Enough compares the activity's own currency balance with Price. For an activity type
            // not listed here, Enough keeps whatever value it had before.
            switch (ActivityType)
            {
                case ActivityType.Anniversary8:
                    Enough = ProfileMgr.AnniversaryRankProfile.Medal >= Price;
                    break;
                case ActivityType.EggPlane:
                    Enough = ProfileMgr.EggPlaneProfile.Coin >= Price;
                    break;
                case ActivityType.ThemedEvent:
                    Enough = ProfileMgr.ThemedEventProfile.GetMedalNum() >= Price;
                    break;
            }
        }
    }
}
