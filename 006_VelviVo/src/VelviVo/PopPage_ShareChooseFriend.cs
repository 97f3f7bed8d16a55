/*
 * Lists the player's friends in a popup, sorted by online state and then by medal, and sends the
 * id of the tapped friend to a callback from the opener. RefreshFrientList fills the reused rows
 * and pops the "send" callback. OnSelectFrients calls that callback, then clears it, so each
 * opening sends one id at most.
 */
using Dravinix;
using Dravinix.Realtime;
using UIBinding;
using System;

namespace VelviVo
{
    public class FriendMemberItem : ItemContext
    {
        /// <summary>
        /// Friend's player id, passed to the send callback when the row is selected.
        /// </summary>
        public int playerId;
        public int Level
        {
            get => _privateLevelProperty.GetValue();
            set => _privateLevelProperty.SetValue(value);
        }

        public string UserAlias
        {
            get => _privateUserAliasProperty.GetValue();
            set => _privateUserAliasProperty.SetValue(value);
        }

        public int VSPoint
        {
            get => _privateVSPointProperty.GetValue();
            set => _privateVSPointProperty.SetValue(value);
        }

        public string SeasonIcon
        {
            get => _privateSeasonIconProperty.GetValue();
            set => _privateSeasonIconProperty.SetValue(value);
        }

        public int IsOnline
        {
            get => _privateIsOnlineProperty.GetValue();
            set => _privateIsOnlineProperty.SetValue(value);
        }

        private readonly Property<int> _privateLevelProperty = new Property<int>();
        private readonly Property<string> _privateUserAliasProperty = new Property<string>();
        private readonly Property<int> _privateVSPointProperty = new Property<int>();
        private readonly Property<string> _privateSeasonIconProperty = new Property<string>();
        private readonly Property<int> _privateIsOnlineProperty = new Property<int>();
    }

    public class PopPage_ShareChooseFriend : AbstractPage
    {
        public Collection<FriendMemberItem> Frients { get; } = new Collection<FriendMemberItem>();

        /// <summary>
        /// Callback popped from the page parameters on each refresh; it is set to null after the
        /// first send.
        /// </summary>
        private Action<int> SendFunc;

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            RefreshFrientList();
            // The selection handler is added after the list is filled and removed in OnDismiss, so
            // each opening subscribes once.
            Frients.OnItemSelect += OnSelectFrients;
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            Frients.OnItemSelect -= OnSelectFrients;
        }

        private void OnSelectFrients(ItemContext itemcontext)
        {
            if (itemcontext is FriendMemberItem mem)
            {
                SendFunc?.Invoke(mem.playerId);
                // Clearing the selection lets the same row fire a selection again.
                Frients.SelectedItem = null;
                SendFunc = null;
            }
        }

        private void RefreshFrientList()
        {
            var list = ProfileMgr.FriendSysProfile.GetFriendList();
            DravinixExtensions.QuikSort(list, Comparison);

            var index = 0;
            foreach (var player in list)
            {
                var g = index++.GetItem(Frients);
                g.UserAlias = player.UserAlias;
                // Level, rank sprite and VS points are all worked out from config data, using the
                // friend's raw Exp and Medal values.
                g.Level = CfgDataCollection.GetExpCfgData().GetLevel(player.Exp);
                g.SeasonIcon = UIDataUtils.GetRankSprite(CfgDataCollection.GetRankEtcCfgData().GetRank(player.Medal));
                g.VSPoint = CfgDataCollection.GetRankEtcCfgData().GetMedal(player.Medal);
                g.IsOnline = OnlineStateMgr.GetOnlineIntState(player.id);
                g.playerId = player.id;
            }

            // Removes the rows left over from a longer earlier list.
            PageHepler.RemoveMoreoutItem(index, Frients);

            SendFunc = Param.TryPopGet("send", (Action<int>)null);
        }

        /// <summary>
        /// Returns true when arg1 has a higher online-order value than arg2; when the values are
        /// equal, it returns true when arg1 has the smaller Medal value.
        /// </summary>
        private bool Comparison(PlayerFriendInfo arg1, PlayerFriendInfo arg2)
        {
            var arg1Priority = OnlineStateMgr.OrderByOnline(arg1.id);
            var arg2Priority = OnlineStateMgr.OrderByOnline(arg2.id);
            if (arg1Priority == arg2Priority)
            {
                return arg1.Medal < arg2.Medal;
            }

            return arg1Priority > arg2Priority;
        }
    }
}
