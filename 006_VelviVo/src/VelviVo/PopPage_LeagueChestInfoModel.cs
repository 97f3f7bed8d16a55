/*
 * Holds the bindable state for a league chest info popup: a title, a season chest flag, season
 * points, win gold, donation hours, a daily count and three item collections. Each scalar is
 * backed by a UIBinding property, so setting it pushes the value to the bound view. The owning
 * page fills these values, and the model itself only reacts to a tap on the season chest, which
 * forwards the stored Rank to a chest bubble helper.
 */
using UnityEngine;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    /// <summary>
    /// The owning page is handed straight to the AbstractModel base.
    /// </summary>
    public class PopPage_LeagueChestInfoModel : AbstractModel
    {
        public PopPage_LeagueChestInfoModel(AbstractPage basePage) : base(basePage)
        {
        }

        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }

        public bool HasSeasonChest
        {
            get => _privateHasSeasonChestProperty.GetValue();
            set => _privateHasSeasonChestProperty.SetValue(value);
        }

        public int SeasonBp
        {
            get => _privateSeasonBpProperty.GetValue();
            set => _privateSeasonBpProperty.SetValue(value);
        }

        public int WinRewardGold
        {
            get => _privateWinRewardGoldProperty.GetValue();
            set => _privateWinRewardGoldProperty.SetValue(value);
        }

        public int DonationHours
        {
            get => _privateDonationHoursProperty.GetValue();
            set => _privateDonationHoursProperty.SetValue(value);
        }

        /// <summary>
        /// The three collections are exposed only as references to lists created with the model, so
        /// callers fill or clear them in place rather than replacing them.
        /// </summary>
        public Collection<ChestItem> ChestItemList => _privateChestItemList;
        public Collection<LeastBpItem> RequestItemList => _privateRequestItemList;
        public Collection<LeastBpItem> DonationItemList => _privateDonationItemList;
        /// <summary>
        /// Rank is a plain auto-property, not a binding property, so changing it updates no view;
        /// it is only read when the season chest is tapped.
        /// </summary>
        public int Rank { get; set; }

        public int TimesPerDay
        {
            get => _privateTimesPerDayProperty.GetValue();
            set => _privateTimesPerDayProperty.SetValue(value);
        }

        public void OnTapSeasonChest()
        {
            // Passes a fixed id together with the current Rank, so Rank has to be set before the
            // tap for the bubble to match the player.
            PageHepler.CallChestBubble(31, Rank);
        }

        private readonly Property<string> _privateTitleProperty = new Property<string>();
        private readonly BoolProperty _privateHasSeasonChestProperty = new BoolProperty();
        private readonly IntProperty _privateSeasonBpProperty = new IntProperty();
        private readonly IntProperty _privateWinRewardGoldProperty = new IntProperty();
        private readonly IntProperty _privateDonationHoursProperty = new IntProperty();
        private readonly Collection<ChestItem> _privateChestItemList = new Collection<ChestItem>();
        private readonly Collection<LeastBpItem> _privateRequestItemList = new Collection<LeastBpItem>();
        private readonly Collection<LeastBpItem> _privateDonationItemList = new Collection<LeastBpItem>();
        private readonly IntProperty _privateTimesPerDayProperty = new IntProperty();
    }
}
