/*
 * Drives a bubble shown for another player. OnBringIn reads the direction, player id, alias and
 * team id from the page parameters, falling back to defaults, and works out which buttons apply.
 * The tap handlers then act on the stored ids: they open player or team info, add the player to
 * the blacklist, or remove the friend after a confirm dialog.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class FriendBubble : AbstractBubble
    {
        private readonly Property<string> _privateAliasProperty = new Property<string>();

        [UIProperty]
        public string Alias { get => this._privateAliasProperty.GetValue(); set => this._privateAliasProperty.SetValue(value); }
        private readonly BoolProperty _privateHasTeamProperty = new BoolProperty();

        [UIProperty]
        public bool HasTeam { get => this._privateHasTeamProperty.GetValue(); set=> this._privateHasTeamProperty.SetValue(value); }

        /// <summary>
        /// Set only in OnBringIn and read by the tap handlers, so each handler acts on the player
        /// from the latest opening.
        /// </summary>
        private int playerId;
        private int teamId;
        private readonly BoolProperty _privateIsBlackListProperty = new BoolProperty();

        [UIProperty]
        public bool IsBlackList { get => this._privateIsBlackListProperty.GetValue(); set => this._privateIsBlackListProperty.SetValue(value); }

        private readonly BoolProperty _privateCanRemoveProperty = new BoolProperty();

        [UIProperty]
        public bool CanRemove { get => this._privateCanRemoveProperty.GetValue(); set => this._privateCanRemoveProperty.SetValue(value); }

        public override void OnCreate()
        {
        }
        public override void OnBringIn()
        {
            this._direction = this.Param.TryPopGet<BubbleDirection>("direction", BubbleDirection.NorthWest);
            this.playerId = this.Param.TryPopGet<int>("playerId", 0);
            this.Alias = this.Param.TryPopGet<string>("userAlias", string.Empty);
            this.teamId = this.Param.TryPopGet<int>("teamId", 0);

            // The team button applies only to a team other than the local user's own: a teamId of
            // 0, or one equal to the user's team id, gives false.
            this.HasTeam = teamId != 0 && teamId != Singleton<Dravinix.UserProfile>.Inst.TeamId;
            // Removal is offered only for an existing friend, and only while the Friend_MyFriend
            // page is active.
            this.CanRemove = ProfileMgr.FriendSysProfile.IsFriend(playerId) && PageMgr.IsPageActive("Friend_MyFriend");
        }

        public void OnTapInfo()
        {
            // The bubble is hidden before the info page opens.
            MonoSingletonAC<BubbleManager>.Inst.HideCurrentBubble();
            MonoSingletonAC<PlayerProfilePool>.Inst.ShowPlayerInfo(playerId, "PopPage_ChatInfo");
        }

        public void OnTapTeam()
        {
            // A team id of 0 means no team, so the tap does nothing.
            if (teamId != 0)
            {
                Singleton<TeamInfoMgr>.Inst.ShowTeamInfo(teamId, "PopPage_ChatInfo");
            }

        }
        public void OnTapBlackList()
        {
            ProfileMgr.FriendSysProfile.AddToBlackList(playerId);
        }
        private void OnTapRemove()
        {
            // The alias and player id are captured now because the bubble can be reused for another
            // player before the callback runs.
            var deleteAlias = this.Alias;
            var deletePlayerId = this.playerId;
            DialogPage.Show("Tip", LanguageManager.GetValue("RemoveFriendMsg", this.Alias), string.Empty, "Cancel", null, "Okay", () =>
            {
                ProfileMgr.FriendSysProfile.DissolveFriend(deletePlayerId, () =>
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("RemoveFriendTip1", deleteAlias));
                });
            }, true, true, null, "H_BTN_Red_S");
        }
    }
}
