/*
 * A bindable row for one rank tier of the season rank rewards. It holds the rank as a number, its
 * sprite and text, and the AirBaseSeasonRankReward entries for that tier.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class AirBaseSeasonRankRewardItem : ItemContext
    {
        private readonly Property<string> _privateRankSpriteProperty = new Property<string> ();
        private readonly IntProperty _privateRankProperty = new IntProperty ();
        private readonly Property<string> _privateRankTextProperty = new Property<string> ();
        public string RankSprite { get => _privateRankSpriteProperty.GetValue(); set => _privateRankSpriteProperty.SetValue(value); }
        public int Rank { get => _privateRankProperty.GetValue(); set => _privateRankProperty.SetValue(value); }
        public string RankText { get => _privateRankTextProperty.GetValue(); set => _privateRankTextProperty.SetValue(value); }

        /// <summary>
        /// Created once with the row and exposed read-only, so callers fill or trim its items
        /// rather than replacing the collection.
        /// </summary>
        public Collection<AirBaseSeasonRankReward> RewardList { get; } = new Collection<AirBaseSeasonRankReward>();
    }
}
