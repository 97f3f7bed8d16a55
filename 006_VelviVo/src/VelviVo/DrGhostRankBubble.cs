/*
 * Backs a small bubble shown over the ghost-rank pop page for one listed player. OnCreate caches
 * that page, and OnBringIn reads the alias, player id and team id from the param. It also decides
 * whether the team option and the friend state apply. The taps open the player's profile or team
 * info with the rank page as owner and then switch that page to the matching tab.
 */
using DG.Tweening;
using UnityEngine;
using Dravinix;
using UIBinding;

namespace VelviVo
{
    public class DrGhostRankBubble : AbstractBubble
    {
        private static readonly string _ownerPageName = "PopPage_DrGhostRank";
        private int _playerId;
        private int _teamId;

        /// <summary>
        /// May be null if the page is not found or has another type, which is why the tap handlers
        /// check it before switching tabs.
        /// </summary>
        private PopPage_DrGhostRank _drGhostRankPage;

        #region BindingAttribute
        private readonly Property<string> _privateAliasProperty = new Property<string>();
        private readonly BoolProperty _privateInTeamProperty = new BoolProperty();
        private readonly BoolProperty _privateIsMyFriendProperty = new BoolProperty();

        public string Alias
        {
            get { return _privateAliasProperty.GetValue(); }
            set { _privateAliasProperty.SetValue(value); }
        }
        public bool InTeam
        {
            get { return _privateInTeamProperty.GetValue(); }
            set { _privateInTeamProperty.SetValue(value); }
        }
        public bool IsMyFriend
        {
            get { return _privateIsMyFriendProperty.GetValue(); }
            set { _privateIsMyFriendProperty.SetValue(value); }
        }
        #endregion

        public override void OnCreate()
        {
            _drGhostRankPage = PageMgr.GetPage("PopPage_DrGhostRank") as PopPage_DrGhostRank;
        }
        public override void OnBringIn()
        {
            base.OnBringIn();
            Alias = Param.TryPopGet<string>("alias", null);

            _playerId = Param.TryPopGet<int >("playerId", 0);
            _teamId = Param.TryPopGet<int>("teamId", 0);
            // True only for a positive team id that is not the user's own team; for example,
            // teamId 7 while the user's TeamId is 7 gives false, and teamId 0 (missing key) gives
            // false.
            InTeam = _teamId > 0 && _teamId != Singleton<UserProfile>.Inst.TeamId;

            IsMyFriend = ProfileMgr.FriendSysProfile.IsFriend(_playerId);
        }

        /// <summary>
        /// Does nothing without a positive player id; otherwise it opens the profile and moves the
        /// rank page to its profile tab.
        /// </summary>
        void OnTapDetail()
        {
            if (_playerId > 0)
            {
                MonoSingletonAC<PlayerProfilePool>.Inst.ShowPlayerInfo(_playerId, _ownerPageName);
                if (_drGhostRankPage != null)
                {
                    _drGhostRankPage.ShowTabs("Profile_Person");
                }
            }
        }
        /// <summary>
        /// The team id is passed as read in OnBringIn, and the rank page is switched to its team
        /// info tab.
        /// </summary>
        void OnTapTeam()
        {
            if (_playerId > 0)
            {
                Singleton<TeamInfoMgr>.Inst.ShowTeamInfo(_teamId, _ownerPageName);
                if (_drGhostRankPage != null)
                {
                    _drGhostRankPage.ShowTabs("Team_TeamInfo");
                }
            }
        }

        public void OnTapAddFriend()
        {
            ProfileMgr.FriendSysProfile.ApplyForFriend(_playerId);
        }
    }
}
