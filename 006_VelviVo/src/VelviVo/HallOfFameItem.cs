/*
 * A leaderboard row item whose team name, avatar number, score, time text and count are each held
 * in a UIBinding property object rather than a plain field. TeamId is a plain auto-property that
 * is not bound, so changing it updates nothing on screen. Click turns a tap on the row into
 * opening that team's info popup.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class HallOfFameItem : ItemContext
    {
        #region 数据

        public string TeamName
        {
            get => _privateTeamNameProperty.GetValue();
            set => _privateTeamNameProperty.SetValue(value);
        }
        
        public int TeamAvatar
        {
            get => _privateTeamAvatarProperty.GetValue();
            set => _privateTeamAvatarProperty.SetValue(value);
        }
        
        public int Score
        {
            get => _privateScoreProperty.GetValue();
            set => _privateScoreProperty.SetValue(value);
        }

        public string Time
        {
            get => _privateTimeProperty.GetValue();
            set => _privateTimeProperty.SetValue(value);}

        public int Count
        {
            get => _privateCountProperty.GetValue();
            set => _privateCountProperty.SetValue(value);
        }
        
        /// <summary>
        /// Stays 0 until a caller assigns it, and Click treats 0 as "no team behind this row".
        /// </summary>
        public int TeamId { get; set; }
        #endregion

        #region 事件
        private readonly Property<string> _privateTeamNameProperty = new Property<string>();
        private readonly IntProperty _privateTeamAvatarProperty = new IntProperty();
        private readonly Property<int> _privateScoreProperty = new Property<int>();
        private readonly Property<string> _privateTimeProperty = new Property<string>();
        private readonly IntProperty _privateCountProperty = new IntProperty();
        #endregion

        /// <summary>
        /// Opens the info popup only for another real team: a row with TeamId 0 or the player's own
        /// team does nothing. The popup is opened with the "PopPage_Tabs" argument.
        /// </summary>
        public override void Click()
        {
            if (TeamId == 0)
            {
                return;
            }

            if (TeamId == UserProfile.Inst.TeamId)
            {
                return;
            }
            TeamInfoMgr.Inst.ShowTeamInfo(TeamId, "PopPage_Tabs");
        }
    }
}
