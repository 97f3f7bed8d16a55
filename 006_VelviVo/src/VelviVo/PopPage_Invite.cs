/*
 * Shows a pop-up list of players to invite into the current group, across three tabs: friends,
 * team members and recently matched players. OnBringIn reads the group, camp and player type from
 * Param, picks the starting tab, and starts two repeating timers. One timer rebuilds the list when
 * online status changes, and the other recomputes per-player invite cooldowns. Each refresh builds
 * fresh Cache objects for the tab, merges them into a per-tab dictionary that keeps existing
 * instances, sorts it, and binds rows in SetItems. Selecting a row sends a battle-invite request
 * and stamps the send time in _playerCDDic, which drives both the cooldown check and the
 * countdown.
 */
using System.Collections.Generic;
using System.Linq;
using PolySDKApi;
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class PopPage_Invite : AbstractPage
    {
        public enum InviteType
        {
            Friend,
            TeamMember,
            Recent
        }

        // 项数据
        private readonly Collection<InviteItem> _privateItemList = new Collection<InviteItem>();

        private readonly IntProperty _privateTabIndexProperty = new IntProperty();

        private readonly BoolProperty _privateNoDataProperty = new BoolProperty();

        private readonly Property<string> _privateTipsProperty = new Property<string>();

        private readonly IntProperty _privateSingleInviteProperty = new IntProperty();

        private readonly Property<string> _privateTitleProperty = new Property<string>();

        /// <summary>
        /// Maps each tab to a dictionary of player id to cache. Entries persist across refreshes,
        /// and the dictionary's enumeration order is the display order.
        /// </summary>
        private readonly Dictionary<InviteType, Dictionary<int, InviteItem.Cache>> _inviteCache =
            new Dictionary<InviteType, Dictionary<int, InviteItem.Cache>>();

        /// <summary>
        /// Indexed by SingleInvite values 0, 1 and 2 to pick the title of a single-tab page.
        /// </summary>
        private readonly string[] _titleName = { "InviteFriends", "InviteTeammates", "InviteRecentMatchedPlayers" };

        private Camp _camp;

        /// <summary>
        /// Maps player id to the server timestamp of the last invite sent. RefreshCoolDown drops an
        /// entry once its cooldown has run out.
        /// </summary>
        private Dictionary<int, long> _playerCDDic = new Dictionary<int, long>();

        /// <summary>
        /// Limits the recent-match request to once per page instance, even across repeated
        /// OnBringIn calls.
        /// </summary>
        private bool _isRequestRecentMatchList;

        private Dravinix.Realtime.IGroup _group;
        private int _playerType;

        public Collection<InviteItem> ItemList
        {
            get { return _privateItemList; }
        }

        public int TabIndex
        {
            get { return _privateTabIndexProperty.GetValue(); }
            set { _privateTabIndexProperty.SetValue(value); }
        }

        public bool NoData
        {
            get { return _privateNoDataProperty.GetValue(); }
            set { _privateNoDataProperty.SetValue(value); }
        }

        public string Tips
        {
            get { return _privateTipsProperty.GetValue(); }
            set { _privateTipsProperty.SetValue(value); }
        }

        public int SingleInvite
        {
            get { return _privateSingleInviteProperty.GetValue(); }
            set { _privateSingleInviteProperty.SetValue(value); }
        }

        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            // Unlike the other params, the group is read with Get. Every invite request in
            // OnInvite reads its id, modes and camp counts.
            _group = Param.Get("Group", (Dravinix.Realtime.IGroup)null);
            _camp = Param.TryPopGet("Camp", Camp.None);
            _playerType = Param.TryPopGet("PlayerType", 0);
            // Values 0 to 2 select a single tab and a title from _titleName. With 3, the title is
            // empty and the page opens on the friend tab.
            SingleInvite = Param.TryPopGet("SingleInvite", 3); // 3 代表不是单独邀请
            Title = SingleInvite == 3 ? string.Empty : (_titleName[SingleInvite]).GetValue().ToTitleUpper();
            ItemList.OnItemSelect += OnInvite;

            // The recent list is requested only in multi-tab mode. UpdateCache later reads the
            // result through GetRecentMatchList.
            if (SingleInvite == 3 && !_isRequestRecentMatchList)
            {
                _isRequestRecentMatchList = true;
                // 请求最近的对战列表
                ProfileMgr.FriendSysProfile.RequestRecentMatchList();
            }

            // SingleInvite values 0 and 3 both fall through to the friend tab.
            switch (SingleInvite)
            {
                case 1: // 队友
                    OnTapTeamMember();
                    break;
                case 2: // 最近推荐
                    OnTapRecent();
                    break;
                default:
                    OnTapFriend();
                    break;
            }

            // Both timers fire immediately. The online check then runs every second and the
            // cooldown countdown every 0.1 seconds.
            InvokeRepeating("RefreshPerSec", 0f, 1f);
            InvokeRepeating("RefreshCoolDown", 0f, 0.1f);
        }

        private float CDTime
        {
            // Read from config on every access rather than cached.
            get { return CfgDataCollection.GetMiscCfgData().InviteInterval; }
        }

        /// <summary>
        /// Returns early when no invite is pending. Otherwise it writes a cooldown to every row,
        /// resetting rows with no stamp to 0.
        /// </summary>
        private void RefreshCoolDown()
        {
            if (_playerCDDic.Count == 0)
            {
                return;
            }

            var keys = _playerCDDic.Keys.ToList();
            for (var i = 0; i < ItemList.Count; i++)
            {
                var item = ItemList.GetItem(i);
                var playerId = item.Info.Id;

                if (keys.Contains(playerId))
                {
                    // Remaining time is CDTime minus the time elapsed since the stamp. For
                    // example, with CDTime 30, a stamp at 1000 and now at 1012, cd is 18 and the
                    // row shows 18. At 1030 or later cd is not positive, so the row shows 0 and
                    // the entry is removed. Fractions are truncated by the int cast.
                    var cd = CDTime - (TimeManager.Inst.ServerTimestamp - _playerCDDic[playerId]);
                    if (cd > 0)
                    {
                        item.InviteCD = (int)cd;
                    }
                    else
                    {
                        item.InviteCD = 0;
                        _playerCDDic.Remove(playerId);
                    }
                }
                else
                {
                    item.InviteCD = 0;
                }
            }
        }

        /// <summary>
        /// Rejects items that are not InviteItem and offline players, enforces the per-player
        /// cooldown, records the send time, then sends the request. Every path clears SelectedItem.
        /// </summary>
        private void OnInvite(ItemContext item)
        {
            var inviteItem = item as InviteItem;
            if (inviteItem == null)
            {
                ItemList.SelectedItem = null;
                return;
            }

            if (inviteItem.IsOnline == 0)
            {
                ItemList.SelectedItem = null;
                return;
            }

            // A value of 0 means no stamp. With a stamp, an invite is refused while less than
            // CDTime has passed: for example, CDTime 30, stamp 1000 and now 1020 gives 20 < 30,
            // which shows the wait tip.
            var last = _playerCDDic.TryGetValue(inviteItem.Info.Id, out var v) ? v : 0;
            if (last != 0 && TimeManager.Inst.ServerTimestamp - last < CDTime)
            {
                TipsMgr.Inst.Create("SendInvitationLaterTip");
                ItemList.SelectedItem = null;
                return;
            }

            // The stamp is written before the request completes, so a failed request still starts
            // the cooldown.
            if (last == 0)
            {
                _playerCDDic.Add(inviteItem.Info.Id, (long)TimeManager.Inst.ServerTimestamp);
            }
            else
            {
                _playerCDDic[inviteItem.Info.Id] = (long)TimeManager.Inst.ServerTimestamp;
            }

            // 邀请
            int spectatorCount = _group is Dravinix.Realtime.ISpectatedGroup g ? g.SpectatorCount : 0;
            // The result arrives asynchronously. Success shows a tip, while failure is only logged
            // and leaves the stamp in place.
            Client.Request("ChatLogic:SendBattleInviteMsg", Dravinix.Realtime.GroupMgr.LobbyName, _group.Id, (int)_group.GameMode,
                    (int)_group.ActMode, _group.IsFriendlyBattle, (byte)_camp, Singleton<UserProfile>.Inst.UserAlias,
                    Singleton<UserProfile>.Inst.UserAvatar,inviteItem.PlayerId, _playerType, _group.GetSameCampPlayerCount(_camp),spectatorCount)
                .OnRequestCompleted(t =>
                {
                    if (t.Success)
                    {
                        TipsMgr.Inst.Create("SentSuccessfully");
                    }
                    else
                    {
                        Debug.LogError(t.ErrorMsg);
                    }
                });
            ItemList.SelectedItem = null;
        }

        private void RefreshPerSec()
        {
            // Rebuilds only when ItemList.HasAnyOnlineStatusChanged reports true.
            if (ItemList.HasAnyOnlineStatusChanged())
            {
                RefreshList();
            }
        }

        public void OnTapFriend()
        {
            TabIndex = 0;
            RefreshList();
        }

        public void OnTapTeamMember()
        {
            TabIndex = 1;
            RefreshList();
        }

        public void OnTapRecent()
        {
            TabIndex = 2;
            RefreshList();
        }

        private void RefreshList()
        {
            UpdateCache();
            SetItems();
        }

        /// <summary>
        /// The team tab stays empty when TeamId is 0. The Select queries are lazy, so the Cache
        /// constructors run inside the foreach below.
        /// </summary>
        private void UpdateCache()
        {
            IEnumerable<InviteItem.Cache> cacheList = new List<InviteItem.Cache>();
            if (TabIndex == 0)
            {
                cacheList = ProfileMgr.FriendSysProfile.GetFriendList().Select(friend => new InviteItem.Cache(friend));
            }
            else if (TabIndex == 1)
            {
                if (Singleton<UserProfile>.Inst.TeamId != 0)
                {
                    cacheList = ProfileMgr.TeamProfile.TeamMembers.Values.Select(member => new InviteItem.Cache(member));
                }
            }
            else if (TabIndex == 2)
            {
                cacheList = ProfileMgr.FriendSysProfile.GetRecentMatchList()
                    .Select(recent => new InviteItem.Cache(recent));
            }

            var type = (InviteType)TabIndex;
            if (!_inviteCache.ContainsKey(type))
            {
                _inviteCache.Add(type, new Dictionary<int, InviteItem.Cache>());
            }

            var cache = _inviteCache[type];
            var newIds = new List<int>();
            foreach (var item in cacheList)
            {
                // The local player is never added.
                if (Singleton<UserProfile>.Inst.id == item.Id)
                {
                    continue;
                }

                if (cache.ContainsKey(item.Id))
                {
                    cache[item.Id].Update(item);
                }
                else
                {
                    cache.Add(item.Id, item);
                }

                newIds.Add(item.Id);
            }

            // Ids not seen in this pass are removed, so players who left the source list
            // disappear. The ids are copied first because the dictionary is modified inside the
            // loop.
            var ids = cache.Keys.ToList();
            for (int i = 0; i < ids.Count; i++)
            {
                if (!newIds.Contains(ids[i]))
                {
                    cache.Remove(ids[i]);
                }
            }

            // Online state 0 is mapped to 4 so that it sorts after smaller nonzero states; ties go
            // to higher VsPoint, then higher id. For example, states 2, 0 and 1 order as 1, 2, 0.
            // SetItems enumerates the rebuilt dictionary's Values in this order.
            cache = cache.OrderBy(x =>
                {
                    int onlineState = Dravinix.Realtime.OnlineStateMgr.GetOnlineIntState(x.Value.Id);
                    onlineState = onlineState == 0 ? 4 : onlineState;
                    return onlineState;
                })
                .ThenByDescending(x => x.Value.VsPoint)
                .ThenByDescending(x => x.Key)
                .ToDictionary(y => y.Key, y => y.Value);
            _inviteCache[type] = cache;
        }

        /// <summary>
        /// Shows the no-data tip when the tab is empty. It then calls SetUp on the row fetched at
        /// each consecutive index, and passes the number written to RemoveMoreoutItem.
        /// </summary>
        private void SetItems()
        {
            var type = (InviteType)TabIndex;
            var invites = _inviteCache[type].Values;
            var count = invites.Count();
            NoData = count == 0;
            if (NoData)
            {
                RefreshTips(type);
            }

            var index = 0;
            foreach (var item in invites)
            {
                // Repeats the local-player filter from UpdateCache, so index stays consecutive.
                if (item.Id == Singleton<UserProfile>.Inst.id)
                {
                    continue;
                }

                UIBindingHelper.GetItem<InviteItem>(index++, ItemList).SetUp(item);
            }

            PageHepler.RemoveMoreoutItem(index, ItemList);
        }

        private void RefreshTips(InviteType type)
        {
            var value = string.Empty;
            switch (type)
            {
                case InviteType.Friend:
                    value = "NoFriends";
                    break;
                case InviteType.TeamMember:
                    // An empty team tab tells being in a team with no other members apart from not
                    // having joined one.
                    value = Singleton<UserProfile>.Inst.InTeam ? "NoTeammates" : "NotJoinTeam";
                    break;
                case InviteType.Recent:
                    value = "DisplayRecentMatchedPlayers";
                    break;
            }

            Tips = LanguageManager.GetValue(value);
        }

        public override void OnDismiss(bool destroyed)
        {
            // Cancels both timers by the same method-name strings used in OnBringIn, then clears
            // Param, including the Group entry read with Get.
            ItemList.OnItemSelect -= OnInvite;
            CancelInvoke("RefreshPerSec");
            CancelInvoke("RefreshCoolDown");

            Param.Clear();
        }
    }
}
