/*
 * A popup bubble about another player: it shows the player's alias and lets the user open that
 * player's profile or team, or send a friend request. OnBringIn pops the alias, player id and team
 * id from Param, keeps both ids in fields and derives the bound flags from them. The tap handlers
 * later act on those stored ids, so each acts on whichever player was brought in last.
 */
using UnityEngine.Scripting;
using UnityEngine;
using Dravinix.Realtime;
using UIBinding;
using Dravinix;

namespace VelviVo
{

    public class ChampionsRankBubble : AbstractBubble
    {
        private readonly Property<string> _privatePlayerNameProperty = new Property<string>();
        private readonly BoolProperty _privateInTeamProperty = new BoolProperty();
        private readonly BoolProperty _privateHasAirBaseProperty = new BoolProperty();
        private readonly BoolProperty _privateIsMyFriendProperty = new BoolProperty();

        /// <summary>
        /// Both ids default to 0 when Param lacks the key, and they stay set after OnBringIn for
        /// the tap handlers to use.
        /// </summary>
        private int playerId;
        private int teamId;

        #region UIBindingProperty
        public string PlayerName
        {
            get => _privatePlayerNameProperty.GetValue();
            set => _privatePlayerNameProperty.SetValue(value);
        }
        public bool InTeam
        {
            get => _privateInTeamProperty.GetValue();
            set => _privateInTeamProperty.SetValue(value);
        }
        public bool HasAirBase
        {
            get => _privateHasAirBaseProperty.GetValue();
            set => _privateHasAirBaseProperty.SetValue(value);
        }
        public bool IsMyFriend
        {
            get => _privateIsMyFriendProperty.GetValue();
            set => _privateIsMyFriendProperty.SetValue(value);
        }

        #endregion

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            base.OnBringIn();

            PlayerName = Param.TryPopGet("alias", string.Empty);
            playerId = Param.TryPopGet("playerId", 0);
            teamId = Param.TryPopGet("teamId", 0);
            // True only for a real team (id above 0) that is not the user's own; e.g. teamId 12
            // gives false when the user's TeamId is also 12, and teamId 0 always gives false.
            InTeam = teamId > 0 && teamId != Singleton<UserProfile>.Inst.TeamId;
            IsMyFriend = ProfileMgr.FriendSysProfile.IsFriend(playerId);
        }

        private void OnTapDetail()
        {
            // The current bubble is hidden before the profile page opens.
            MonoSingletonAC<BubbleManager>.Inst.HideCurrentBubble();
            MonoSingletonAC<PlayerProfilePool>.Inst.ShowPlayerInfo(playerId, "PopPage_ChatInfo");
        }

        private void OnTapTeam()
        {
            // A teamId of 0 means no team was passed in, so tapping opens nothing.
            if (teamId > 0) 
            {
                Singleton<TeamInfoMgr>.Inst.ShowTeamInfo(teamId, "PopPage_ChatInfo");
            }
        }

        public void OnTapAddFriend()
        {
            ProfileMgr.FriendSysProfile.ApplyForFriend(playerId);
        }
    }
}
