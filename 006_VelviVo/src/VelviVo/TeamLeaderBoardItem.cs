/*
 * A leaderboard row item for one team. It holds the row background sprite, rank number and rank
 * sprite, avatar, name, member count text, territory score and territory count text, each in a
 * UIBinding property. TerritoryRank_Current fills these from one server entry per row. A tap on
 * any team other than the player's own opens that team's info popup.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class TeamLeaderBoardItem : ItemContext
    {
        #region 数据
        /// <summary>
        /// A plain public field, not bound to the UI. TerritoryRank_Current.InitRankItem assigns it
        /// last, after all displayed values are set.
        /// </summary>
        public int TeamId;
        public string BKGSprite
        {
            get => _privateBKGSpriteProperty.GetValue();
            set => _privateBKGSpriteProperty.SetValue(value);
        }
        public int Rank
        {
            get => _privateRankProperty.GetValue();
            set => _privateRankProperty.SetValue(value);
        }
        public string RankSprite
        {
            get => _privateRankSpriteProperty.GetValue();
            set => _privateRankSpriteProperty.SetValue(value);
        }
        public string TeamAvatar
        {
            get => _privateTeamAvatarProperty.GetValue();
            set => _privateTeamAvatarProperty.SetValue(value);
        }
        public string TeamName
        {
            get => _privateTeamNameProperty.GetValue();
            set => _privateTeamNameProperty.SetValue(value);
        }
        /// <summary>
        /// Preformatted by the caller as "current/maximum" members, so it is a string and not a
        /// number.
        /// </summary>
        public string TeamMemberCount
        {
            get => _privateTeamMemberCountProperty.GetValue();
            set => _privateTeamMemberCountProperty.SetValue(value);
        }
        public int TerritoryScore 
        {
            get => _privateTerritoryScoreProperty.GetValue();
            set => _privateTerritoryScoreProperty.SetValue(value);
        }
        /// <summary>
        /// Preformatted by the caller as "held/cap", where the cap comes from the misc config.
        /// </summary>
        public string TerritoryCount
        {
            get => _privateTerritoryCountProperty.GetValue();
            set => _privateTerritoryCountProperty.SetValue(value);
        }
        #endregion

        #region 事件
        private readonly Property<string> _privateBKGSpriteProperty = new Property<string>();
        private readonly IntProperty _privateRankProperty = new IntProperty();
        private readonly Property<string> _privateRankSpriteProperty = new Property<string>();
        private readonly Property<string> _privateTeamAvatarProperty = new Property<string>();
        private readonly Property<string> _privateTeamNameProperty = new Property<string>();
        private readonly Property<string> _privateTeamMemberCountProperty = new Property<string>();
        private readonly IntProperty _privateTerritoryScoreProperty = new IntProperty();
        private readonly Property<string> _privateTerritoryCountProperty = new Property<string>();
        #endregion

        /// <summary>
        /// Compares only against the player's own TeamId, with no separate check for 0, so any
        /// other id, including an unset one, reaches ShowTeamInfo.
        /// </summary>
        public override void Click()
        {
            if (TeamId != UserProfile.Inst.TeamId)
            {
                TeamInfoMgr.Inst.ShowTeamInfo(TeamId,"PopPage_Tabs");
            }
        }
    }
}
