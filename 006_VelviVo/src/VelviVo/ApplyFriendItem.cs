/*
 * Backs one row of the incoming friend-application list. SetUpItem copies a PlayerFriendInfo into
 * bindable properties, converting raw experience and medal values through config tables, and the
 * two tap handlers answer the application through FriendSysProfile. The row keeps playerId and
 * teamId as plain fields so the handlers and the owning page's bubble can address the applicant
 * after binding. Both handlers refuse to act when the applicant is already a friend.
 */
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class ApplyFriendItem : UIBinding.ItemContext
    {
        private readonly UIBinding.IntProperty _privateLevelProperty = new UIBinding.IntProperty();
        private readonly UIBinding.Property<string> _privateUserAliasProperty = new UIBinding.Property<string>();
        private readonly UIBinding.IntProperty _privateVSPointProperty = new UIBinding.IntProperty();
        private readonly UIBinding.Property<string> _privateSeasonIconProperty = new UIBinding.Property<string>();
        /// <summary>
        /// Set by the list page from row parity: rows 0, 2 and 4 get true, rows 1 and 3 get false.
        /// </summary>
        private readonly UIBinding.BoolProperty _privateIsSingularProperty = new UIBinding.BoolProperty();
        /// <summary>
        /// Set by Friend_Apply from IsNewFriendApply for this applicant; SetUpItem leaves it
        /// untouched.
        /// </summary>
        private readonly UIBinding.BoolProperty _privateVisibleProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.Vector2Property _privateItemSizeProperty = new UIBinding.Vector2Property();
        private readonly UIBinding.IntProperty _privateAliasTypeProperty = new UIBinding.IntProperty();
        private readonly UIBinding.BoolProperty _privateIsVipProperty = new UIBinding.BoolProperty();
        public int playerId;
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

        public bool Visible
        {
            get { return _privateVisibleProperty.GetValue(); }
            set { _privateVisibleProperty.SetValue(value); }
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


        /// <summary>
        /// Checks friendship first, so a row for someone already added only shows the AlreadyFriend
        /// tip. Otherwise it passes 0 to HandleFriendApply, where OnTapAgree passes 1 plus the
        /// alias. The rejection tip is shown right after the request is sent, without waiting for a
        /// reply.
        /// </summary>
        public void OnTapRefuse()
        {
            if (ProfileMgr.FriendSysProfile.IsFriend(playerId))
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("AlreadyFriend");
                return;
            }
            ProfileMgr.FriendSysProfile.HandleFriendApply(playerId, 0);

            MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("YouRejectOthers",UserAlias), Color.white);
        }

        public void OnTapAgree()
        {
            if (ProfileMgr.FriendSysProfile.IsFriend(playerId))
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("AlreadyFriend");
                return;
            }
            ProfileMgr.FriendSysProfile.HandleFriendApply(playerId, 1, UserAlias);
        }

        public void SetUpItem(Dravinix.PlayerFriendInfo info)
        {
            playerId = info.id;
            teamId = info.TeamId;
            // Level comes from total experience through the experience config. The season icon and
            // VSPoint both come from the rank config, keyed by the medal value.
            Level = CfgDataCollection.GetExpCfgData().GetLevel(info.Exp);
            UserAlias = info.UserAlias;
            SeasonIcon = UIDataUtils.GetRankSprite(CfgDataCollection.GetRankEtcCfgData().GetRank(info.Medal));
            VSPoint = CfgDataCollection.GetRankEtcCfgData().GetMedal(info.Medal);
            // VIP status is live: it is true only while vipTime is later than the current server
            // timestamp, so an expired vipTime gives false. It must be set before AliasType,
            // because GetAliasType reads IsVip.
            IsVip = info.vipTime > TimeManager.Inst.ServerTimestamp;
            AliasType = PageHepler.GetAliasType(IsVip, info.hasSMPrivilege);
        }
    }
}
