/*
 * Backs one row of the blacklist page. SetUpItem fills the bindable fields from a PlayerFriendInfo
 * with the same config lookups as the application row. OnTapMove asks for confirmation before
 * asking FriendSysProfile to take the player off the blacklist. On success it shows a tip and
 * broadcasts two messenger events so other views can refresh.
 */
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class BlackListItem : UIBinding.ItemContext
    {
        private readonly UIBinding.IntProperty _privateLevelProperty = new UIBinding.IntProperty();
        private readonly UIBinding.Property<string> _privateUserAliasProperty = new UIBinding.Property<string>();
        private readonly UIBinding.IntProperty _privateVSPointProperty = new UIBinding.IntProperty();
        private readonly UIBinding.Property<string> _privateSeasonIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.BoolProperty _privateIsSingularProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.Vector2Property _privateItemSizeProperty = new UIBinding.Vector2Property();
        private readonly UIBinding.IntProperty _privateAliasTypeProperty = new UIBinding.IntProperty();
        private readonly UIBinding.BoolProperty _privateIsVipProperty = new UIBinding.BoolProperty();
        public int teamId;
        public int Level
        {
            get { return _privateLevelProperty.GetValue(); }
            set { _privateLevelProperty.SetValue(value); }
        }

        public string UserAlias
        {
            get { return _privateUserAliasProperty.GetValue(); }
            set { _privateUserAliasProperty.SetValue(value); }
        }

        public int VSPoint
        {
            get { return _privateVSPointProperty.GetValue(); }
            set { _privateVSPointProperty.SetValue(value); }
        }

        public string SeasonIcon
        {
            get { return _privateSeasonIconProperty.GetValue(); }
            set { _privateSeasonIconProperty.SetValue(value); }
        }

        public bool IsSingular
        {
            get { return _privateIsSingularProperty.GetValue(); }
            set { _privateIsSingularProperty.SetValue(value); }
        }

        public Vector2 ItemSize
        {
            get { return _privateItemSizeProperty.GetValue(); }
            set { _privateItemSizeProperty.SetValue(value); }
        }

        public int AliasType
        {
            get { return _privateAliasTypeProperty.GetValue(); }
            set { _privateAliasTypeProperty.SetValue(value); }
        }

        public bool IsVip
        {
            get { return _privateIsVipProperty.GetValue(); }
            set { _privateIsVipProperty.SetValue(value); }
        }

        #region Events

        /// <summary>
        /// Opens a confirmation dialog whose message highlights the alias. Only the OK callback
        /// sends the removal, so Cancel changes nothing.
        /// </summary>
        public void OnTapMove()
        {
            DialogPage.Show("Tip",
                LanguageManager.GetValue("MoveoutBlackListTip", LocalizeUtils.FormatStringHighlight(UserAlias)),
                string.Empty,
                "Cancel",
                null,
                "OK",
                () =>
                {
                    // The alias is captured when OK is pressed because the request completes
                    // later. By then SetUpItem may have re-populated this row with another player,
                    // and the success tip must still name the player who was removed.
                    string userAlias = UserAlias;
                    ProfileMgr.FriendSysProfile.RemoveFromBlackList(PlayerId).OnRequestSuccess(t =>
                    {
                        MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("RemoveBlacklistSuc", userAlias),
                            Color.white);
                        // Both broadcasts run only inside the success callback, so nothing is
                        // announced from here when the request does not succeed.
                        Messenger<bool>.Broadcast("UpdateWorldMsg", false);
                        Messenger.Broadcast("UpdateFriendMsg");
                    });
                },
                true, true,
                null,"H_BTN_Red_S");
        }

        #endregion

        /// <summary>
        /// Unlike ApplyFriendItem's playerId field, the id here is a property. OnTapMove and the
        /// blacklist page's bubble both read it.
        /// </summary>
        public int PlayerId { get; set; }
        public void SetUpItem(Dravinix.PlayerFriendInfo info)
        {
            PlayerId = info.id;
            teamId = info.TeamId;
            Level = CfgDataCollection.GetExpCfgData().GetLevel(info.Exp);
            UserAlias = info.UserAlias;
            SeasonIcon = UIDataUtils.GetRankSprite(CfgDataCollection.GetRankEtcCfgData().GetRank(info.Medal));
            VSPoint = CfgDataCollection.GetRankEtcCfgData().GetMedal(info.Medal);
            // VIP holds only while vipTime is later than server time. It is assigned before
            // AliasType because GetAliasType reads it.
            IsVip = info.vipTime > TimeManager.Inst.ServerTimestamp;
            AliasType = PageHepler.GetAliasType(IsVip, info.hasSMPrivilege);
        }
    }
}
