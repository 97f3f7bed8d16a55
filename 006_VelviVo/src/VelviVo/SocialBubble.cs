/*
 * Shows a pop-up bubble of actions on another chat participant: view the profile, report, block,
 * add as a friend, or view the team. OnBringIn reads the caller's parameters into the player id,
 * team id, alias and report data fields, and works out which action buttons show. Each action
 * method later uses those fields, so OnBringIn must run before any action is tapped. Every action
 * returns early when PageHepler.BlockWhenOnlyChat() is true. Otherwise it hides the bubble before
 * it opens the next page, dialog or request.
 */
using Dravinix;

namespace VelviVo
{
    public class SocialBubble : AbstractBubble
    {
        protected readonly UIBinding.Property<string> _privateAliasProperty = new UIBinding.Property<string>();

        public string Alias
        {
            get { return _privateAliasProperty.GetValue(); }
            set { _privateAliasProperty.SetValue(value); }
        }
        
        private readonly UIBinding.BoolProperty _privateReportVisibleProperty = new UIBinding.BoolProperty();

        public bool ReportVisible
        {
            get { return _privateReportVisibleProperty.GetValue(); }
            set { _privateReportVisibleProperty.SetValue(value); }
        }

        
        private readonly UIBinding.BoolProperty _privateBlockVisibleProperty = new UIBinding.BoolProperty();

        public bool BlockVisible
        {
            get { return _privateBlockVisibleProperty.GetValue(); }
            set { _privateBlockVisibleProperty.SetValue(value); }
        }
        
        
        private readonly UIBinding.BoolProperty _privateAddFriendVisibleProperty = new UIBinding.BoolProperty();

        public bool AddFriendVisible
        {
            get { return _privateAddFriendVisibleProperty.GetValue(); }
            set { _privateAddFriendVisibleProperty.SetValue(value); }
        }


        private readonly UIBinding.BoolProperty _privateTeamVisibleProperty = new UIBinding.BoolProperty();

        public bool TeamVisible
        {
            get { return _privateTeamVisibleProperty.GetValue(); }
            set { _privateTeamVisibleProperty.SetValue(value); }
        }
        
        private int playerId;
        private int teamId;
        /// <summary>
        /// Opaque text taken from the caller and forwarded unchanged to the report page as
        /// "ReportData".
        /// </summary>
        private string ReportData { get; set; }
        public override void OnCreate()
        {
            
        }

        public override void OnBringIn()
        {
            // Each value is read from Param with a default, so a caller that omits a key gets the
            // Left direction, an empty alias, or an id of 0.
            _direction = Param.TryPopGet("direction", BubbleDirection.Left);
            Alias = Param.TryPopGet("alias", string.Empty);
            playerId = Param.TryPopGet("playerId", 0);
            teamId = Param.TryPopGet("teamId", 0);
            // The team button shows only for a player who has a nonzero team id that differs from
            // the local user's. For example, teamId 0, or one equal to UserProfile.Inst.TeamId,
            // hides it.
            TeamVisible = teamId != 0 && teamId != UserProfile.Inst.TeamId;

            var isGlobal = Param.TryPopGet("isGlobal", false);
            // Report and block share one visibility. Both show for global chat or while the
            // my-friends page is active, and both are hidden otherwise.
            ReportVisible = BlockVisible = isGlobal || PageMgr.IsPageActive(PageKey.Friend_MyFriend);
            // Add friend is hidden when playerId is already in the friend list.
            AddFriendVisible = !ProfileMgr.FriendSysProfile.IsFriend(playerId);
            
            ReportData = Param.TryPopGet("ReportData", string.Empty);
        }

        public void ShowPlayerInfo()
        {
            if (PageHepler.BlockWhenOnlyChat())
            {
                return;
            }
            Hide(false);
            PlayerProfilePool.Inst.ShowPlayerInfo(playerId, PageKey.PopPage_ChatInfo);
        }

        public void ShowReportConfirm()
        {
            if (PageHepler.BlockWhenOnlyChat())
            {
                return;
            }
            Hide(false);
            PageHepler.ShowReportPage(playerId, PageParam.Hash("PlayerId", playerId, "UserAlias", Alias, "Source", ReportSource.ChatPage, "ReportData", ReportData));
        }

        public void ShowBlockConfirm()
        {
            // Block and add friend check that the friend feature is unlocked before the chat-only
            // check. When it is locked they show an unlock tip and return without hiding the
            // bubble.
            if (!GameFuncMgr.IsFriendOpen())
            {
                TipsMgr.Inst.Create(LanguageKey.FriendUnlockTip);
                return;
            }

            if (PageHepler.BlockWhenOnlyChat())
            {
                return;
            }
            Hide(false);
            // The alias is wrapped in a rich-text color tag before it is formatted into the block
            // message. The blacklist call is not made here; it is wrapped in the callback passed
            // next to the Ok key.
            DialogPage.Show(LanguageKey.Block, LanguageManager.GetValue(LanguageKey.BlockMsg, $"<color=#3e416e>{Alias}</color>"),
                string.Empty, LanguageKey.Cancel, null, LanguageKey.Ok,
                () => ProfileMgr.FriendSysProfile.AddToBlackList(playerId), true, true, null, "H_BTN_Red_S");
        }

        public void ShowAddFriendConfirm()
        {
            if (!GameFuncMgr.IsFriendOpen())
            {
                TipsMgr.Inst.Create(LanguageKey.FriendUnlockTip);
                return;
            }

            if (PageHepler.BlockWhenOnlyChat())
            {
                return;
            }
            Hide(false);
            ProfileMgr.FriendSysProfile.ApplyForFriend(playerId);
        }

        public void ShowTeamInfo()
        {
            if (PageHepler.BlockWhenOnlyChat())
            {
                return;
            }
            
            Hide(false);
            // Hide has already run, so a player without a team gets an info dialog after the
            // bubble has closed.
            if (teamId == ProfileMgr.TeamProfile.TEAMID_NULL)
            {
                DialogPage.Show(LanguageKey.Info, LanguageKey.PlayerNotInTeamMsg, string.Empty, LanguageKey.Ok);
            }
            else
            {
                TeamInfoMgr.Inst.ShowTeamInfo(teamId, PageKey.PopPage_ChatInfo);
            }
        }
    }
}
