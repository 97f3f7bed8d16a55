/*
 * Backs one row of an add-friend list. SetUpItem copies a PlayerFriendInfo into bound UI
 * properties, deriving level, rank icon and points from config and the friend state from the
 * friend profile. OnTapAddFriend sends a friend request from that row. FriendStatu is the state
 * both methods share: 0 means no relation, 1 a request sent by the local user, and 2 already
 * friends; only 0 lets a tap send a request.
 */
using Newtonsoft.Json;
using UnityEngine;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class AddFriendItem : ItemContext
    {
        /// <summary>
        /// Team id of the shown player, kept as a plain field and not bound to the UI.
        /// </summary>
        public int teamId = 0;
        protected readonly IntProperty _privateLevelProperty = new IntProperty();

        [UIProperty]
        public int Level { get => this._privateLevelProperty.GetValue(); set => this._privateLevelProperty.SetValue(value); }
        protected readonly Property<string> _privateUserAliasProperty = new Property<string>();

        [UIProperty]
        public string UserAlias { get => this._privateUserAliasProperty.GetValue(); set => this._privateUserAliasProperty.SetValue(value); }
        protected readonly IntProperty _privateVSPointProperty = new IntProperty();

        [UIProperty]
        public int VSPoint { get => this._privateVSPointProperty.GetValue(); set => this._privateVSPointProperty.SetValue(value); }
        protected readonly Property<string> _privateSeasonIconProperty = new Property<string>();

        [UIProperty]
        public string SeasonIcon { get => this._privateSeasonIconProperty.GetValue(); set => this._privateSeasonIconProperty.SetValue(value); }
        protected readonly IntProperty _privateFriendStatuProperty = new IntProperty();

        [UIProperty]
        public int FriendStatu { get => this._privateFriendStatuProperty.GetValue(); set => this._privateFriendStatuProperty.SetValue(value); }
        protected readonly BoolProperty _privateIsSingularProperty = new BoolProperty();

        [UIProperty]
        public bool IsSingular { get => this._privateIsSingularProperty.GetValue(); set => this._privateIsSingularProperty.SetValue(value); }
        protected readonly Vector2Property _privateItemSizeProperty = new Vector2Property();

        [UIProperty]
        public Vector2 ItemSize { get => this._privateItemSizeProperty.GetValue(); set => this._privateItemSizeProperty.SetValue(value); }

        /// <summary>
        /// Plain, unbound id; both methods use it to query the friend profile.
        /// </summary>
        public int PlayerId { get; set; }
        protected readonly IntProperty _privateAliasTypeProperty = new IntProperty();

        [UIProperty]
        public int AliasType { get => this._privateAliasTypeProperty.GetValue(); set => this._privateAliasTypeProperty.SetValue(value); }
        protected readonly BoolProperty _privateIsVipProperty = new BoolProperty();

        [UIProperty]
        public bool IsVip { get => this._privateIsVipProperty.GetValue(); set => this._privateIsVipProperty.SetValue(value); }

        public void OnTapAddFriend()
        {
            NewbieTaskUtils.HideAddFriendGuide();
            // A tap on the local user's own row shows a tip and sends nothing.
            if(this.PlayerId == Singleton<UserProfile>.Inst.id)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("无法添加自己");
                return;
            }
            if (this.FriendStatu == 0)
            {
                // Requests stop once the friend count reaches the configured maximum: with a limit
                // of 50 and 50 friends, the tap only shows the full-list tip.
                if (ProfileMgr.FriendSysProfile.GetFriendsCount() >= CfgDataCollection.GetMiscCfgData().MaxFriendCount)
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create("YourFriendsListAlreadyFull");
                    return;
                }

                ProfileMgr.FriendSysProfile.ApplyForFriend(this.PlayerId);
                // The row switches to 1 as soon as the request is issued, without waiting for a
                // reply, so a second tap sends nothing.
                this.FriendStatu = 1;
            }
        }

        public void SetUpItem(PlayerFriendInfo info)
        {
            this.PlayerId = info.id;
            this.teamId = info.TeamId;
            // Level is derived from raw experience through the experience config.
            this.Level = CfgDataCollection.GetExpCfgData().GetLevel(info.Exp);
            this.UserAlias = info.UserAlias;
            this.SeasonIcon = UIDataUtils.GetRankSprite(CfgDataCollection.GetRankEtcCfgData().GetRank(info.Medal));
            this.VSPoint = CfgDataCollection.GetRankEtcCfgData().GetMedal(info.Medal);
            if (ProfileMgr.FriendSysProfile.IsFriend(this.PlayerId))
            {
                //已经是好友
                this.FriendStatu = 2;
            }
            else
            {
                this.FriendStatu = ProfileMgr.FriendSysProfile.IsMeApplyFriend(this.PlayerId) ? 1 : 0;
            }

            // VIP holds only while vipTime is later than the server timestamp: vipTime 1000
            // against server time 900 gives true. IsVip must be set before the next line reads it
            // to pick AliasType.
            this.IsVip = info.vipTime > MonoSingleton<TimeManager>.Inst.ServerTimestamp;
            this.AliasType = PageHepler.GetAliasType(this.IsVip,info.hasSMPrivilege);
        }

    }
}
