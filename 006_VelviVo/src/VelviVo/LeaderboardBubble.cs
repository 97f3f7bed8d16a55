/*
 * Shows a popup for one leaderboard entry, with actions for the player's profile, team, airbase,
 * friend request and report. OnBringIn pops the alias, player id, team id, parent page name and
 * hasAirbase flag from the page parameters, then derives the bindable flags. The tap handlers act
 * on the stored ids.
 */
using System;
using UIBinding;
using Dravinix;
using Object=UnityEngine.Object;

namespace VelviVo
{
    public class LeaderboardBubble : AbstractBubble
    {
        private readonly Property<string> _privatePlayerNameProperty = new Property<string>();
        private readonly BoolProperty _privateInTeamProperty = new BoolProperty();
        private readonly BoolProperty _privateHasAirbaseProperty = new BoolProperty();
        private readonly BoolProperty _privateIsMyFriendProperty = new BoolProperty();
        
        public string PlayerName { get => _privatePlayerNameProperty.GetValue(); set => _privatePlayerNameProperty.SetValue(value); }
        public bool InTeam { get => _privateInTeamProperty.GetValue(); set => _privateInTeamProperty.SetValue(value); }
        public bool HasAirbase { get => _privateHasAirbaseProperty.GetValue(); set => _privateHasAirbaseProperty.SetValue(value); }
        public bool IsMyFriend { get => _privateIsMyFriendProperty.GetValue(); set => _privateIsMyFriendProperty.SetValue(value); }
        
        private int playerId;
        private int teamId;
        private string profileParentPageName;

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            base.OnBringIn();
            
            // Missing parameters default to empty strings, zero ids and no airbase.
            PlayerName = Param.TryPopGet("alias", String.Empty);
            playerId = Param.TryPopGet("playerId", 0);
            teamId = Param.TryPopGet("teamId", 0);
            profileParentPageName = Param.TryPopGet("ppName", String.Empty);
            
            // InTeam is true only for a positive team id that differs from the local player's own
            // team.
            InTeam = teamId > 0 && teamId != UserProfile.Inst.TeamId;
            IsMyFriend = ProfileMgr.FriendSysProfile.IsFriend(playerId);
            // The airbase button needs both the caller's flag and an ongoing airbase season.
            HasAirbase = Param.TryPopGet("hasAirbase", false) && ProfileMgr.AirbaseSeasonProfile.CheckSeasonState(out int level) == AirBaseSeasonState.OngoIng;
        }

        void OnTapDetail()
        {
            // Details open only with a positive id and a parent page to return to.
            if (playerId > 0 && !String.IsNullOrEmpty(profileParentPageName))
            {
                PlayerProfilePool.Inst.ShowPlayerInfo(playerId, profileParentPageName);
            }
        }
        void OnTapTeam()
        {
            if (teamId > 0)
            {
                TeamInfoMgr.Inst.ShowTeamInfo(teamId, profileParentPageName);
            }
        }

        public void OnTapAirbase()
        {
            // Records whether the viewer came from Level2 or the airbase scene, in game-scoped
            // data, before entering.
            SGData.Put("EnterAirbaseFromWhere",MonoSingleton<Level2>.Exist() ? "Level2" : "Level2_Airbase",SGData.DataScope.Game);
            // A cached airbase is entered straight away; otherwise it is requested, cached, and
            // then entered on success.
            if (ViewOtherAirbaseUtils.GetCachedAirbase(playerId, out var airbase))
            {
                ViewOtherAirbaseUtils.EnterAirbase(airbase, AirbaseViewState.Other);
            }
            else
            {
                ProfileMgr.AirbaseProfile.ViewOtherAirbase(playerId)
                .OnRequestSuccess(t =>
                {
                    ViewOtherAirbaseUtils.UpdateCachedAirbase(t, out var cachedAirbaseModel);
                    ViewOtherAirbaseUtils.EnterAirbase(cachedAirbaseModel, AirbaseViewState.Other);
                });
            }
        }

        public void OnTapAddFriend()
        {
            ProfileMgr.FriendSysProfile.ApplyForFriend(playerId);
        }

        /// <summary>
        /// The report page gets the player id, alias, a Rank source and empty report data, and the
        /// bubble then hides.
        /// </summary>
        public void OnTapReport()
        {
            PageHepler.ShowReportPage(playerId, PageParam.Hash("PlayerId", playerId, "UserAlias", PlayerName, "Source", ReportSource.Rank, "ReportData", ""));
            Hide(false);
        }
    }
}
