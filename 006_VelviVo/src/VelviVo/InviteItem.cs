/*
 * Holds one row of the invite list. The nested Cache is a snapshot of a player's id, level, alias,
 * online state and points, built from either a team member or a friend record. The item exposes
 * bindable properties that the list view reads. SetUp copies a cache into those properties and
 * keeps the cache as Info, and PlayerId and the page's cooldown lookups read through Info. The
 * item's InviteCD property is not touched by SetUp and is written separately from the cache's own
 * InviteCd.
 */
using System;
using UIBinding;
using Dravinix;
using Dravinix.Realtime;

namespace VelviVo
{
    public class InviteItem : ItemContext, IOnlineState
    {
        /// <summary>
        /// Snapshot keyed by player id. The page keeps one instance per player per tab and
        /// refreshes it in place through Update, so an instance outlives list rebuilds.
        /// </summary>
        public class Cache
        {
            private int _inviteCd;
            public int Level { get; private set; }
            public int Id { get; private set; }
            public string UserAlias { get; private set; }
            public int Online { get; private set; }
            public int VsPoint { get; private set; }

            public int InviteCd
            {
                get { return _inviteCd; }
                // Negative values are dropped silently, keeping the old cooldown and firing no
                // callback. Any accepted value, even an unchanged one, invokes OnCDUpdate.
                private set
                {
                    if (value < 0)
                    {
                        return;
                    }
                    _inviteCd = value;
                    OnCDUpdate?.Invoke(_inviteCd);
                }
            }

            public Action<int> OnCDUpdate { get; set; }

            public Cache(TeamMember member)
            {
                Id = member.id;
                Level = member.Level;
                // Online state comes live from OnlineStateMgr by id, not from the member record.
                Online = OnlineStateMgr.GetOnlineIntState(Id);
                VsPoint = member.VSPoint;
                UserAlias = member.UserAlias;
                InviteCd = 0;
            }

            public Cache(PlayerFriendInfo friend)
            {
                Id = friend.id;
                // Level is derived from experience and VsPoint from the medal value through config
                // tables, so this constructor fills the same fields as the team one from different
                // sources.
                Level = CfgDataCollection.GetExpCfgData().GetLevel(friend.Exp);
                Online = OnlineStateMgr.GetOnlineIntState(Id);
                VsPoint = CfgDataCollection.GetRankEtcCfgData().GetMedal(friend.Medal);
                UserAlias = friend.UserAlias;
                InviteCd = 0;
            }

            /// <summary>
            /// Id and InviteCd are kept. Only the display fields are overwritten, and online state
            /// is re-read for this instance's own Id rather than taken from info.
            /// </summary>
            public void Update(Cache info)
            {
                Level = info.Level;
                Online = OnlineStateMgr.GetOnlineIntState(Id);
                VsPoint = info.VsPoint;
                UserAlias = info.UserAlias;
            }
        }

        // 项数据
        private readonly BoolProperty _privateIsOddProperty = new BoolProperty();
        private readonly IntProperty _privateLevelProperty = new IntProperty();
        private readonly Property<string> _privateUserAliasProperty = new Property<string>();
        private readonly IntProperty _privateIsOnlineProperty = new IntProperty();
        private readonly IntProperty _privateVsPointProperty = new IntProperty();
        private readonly IntProperty _privateInviteCDProperty = new IntProperty();

        public bool IsOdd
        {
            get { return _privateIsOddProperty.GetValue(); }
            set { _privateIsOddProperty.SetValue(value); }
        }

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

        public int IsOnline
        {
            get { return _privateIsOnlineProperty.GetValue(); }
            set { _privateIsOnlineProperty.SetValue(value); }
        }

        public int VsPoint
        {
            get { return _privateVsPointProperty.GetValue(); }
            set { _privateVsPointProperty.SetValue(value); }
        }

        public int InviteCD
        {
            get { return _privateInviteCDProperty.GetValue(); }
            set { _privateInviteCDProperty.SetValue(value); }
        }

        /// <summary>
        /// Reading this before SetUp has assigned Info throws a NullReferenceException.
        /// </summary>
        public int PlayerId
        {
            get { return Info.Id; }
        }

        public Cache Info { get; private set; }

        public void SetUp(Cache cache)
        {
            // Positions 1, 3, 5 and so on are odd, so index 0 gives false. It is recomputed on
            // every SetUp because the row's position can differ between calls.
            IsOdd = PositionIndex % 2 == 1;
            Info = cache;
            Level = cache.Level;
            IsOnline = cache.Online;
            VsPoint = cache.VsPoint;
            UserAlias = cache.UserAlias;
        }
    }
}
