/*
 * Row data for the team leaderboard, adding rank, a rank sprite, an icon string and an own-team
 * flag to TeamItemContext. Leaderboard_TopTeams fills Rank and RankSprite. Its own-team check
 * feeds the background sprite, not IsMy.
 */
using Dravinix;

namespace VelviVo
{
    public class TeamLeaderboardItemContext : TeamItemContext
    {
        private readonly UIBinding.IntProperty _privateRankProperty = new UIBinding.IntProperty();
        public int Rank { get { return _privateRankProperty.GetValue(); } set { _privateRankProperty.SetValue(value); } }

        private readonly UIBinding.Property<string> _privateRankSpriteProperty = new UIBinding.Property<string>();
        public string RankSprite { get { return _privateRankSpriteProperty.GetValue(); } set { _privateRankSpriteProperty.SetValue(value); } }

        private readonly UIBinding.Property<string> _privateIsActIconProperty = new UIBinding.Property<string>();
        public string IsActIcon { get { return _privateIsActIconProperty.GetValue(); } set { _privateIsActIconProperty.SetValue(value); } }

        private readonly UIBinding.Property<bool> _privateIsMyProperty = new UIBinding.Property<bool>();
        public bool IsMy { get { return _privateIsMyProperty.GetValue(); } set { _privateIsMyProperty.SetValue(value); } }

        /// <summary>
        /// Empty, so a row tap does nothing here; Leaderboard_TopTeams reacts through the list's
        /// OnItemSelect.
        /// </summary>
        public override void Click()
        {
        }
    }
}
