/*
 * Shows recently matched players with live online state. RecentMatchItem extends AddFriendItem
 * with two bindable fields for the online display. Friend_Match requests the recent-match list
 * once per page instance and redraws on FriendMatchUpdate. While shown, it also polls every second
 * and redraws only when OnlineStatusHelper reports a changed state among the rows. OnDismiss
 * removes the listener and cancels the poll.
 */
using System.Linq;
using UnityEngine;
using Dravinix;
using Dravinix.Realtime;
using VelviVo;
using Time = UnityEngine.Time;

namespace VelviVo
{
    public class RecentMatchItem : AddFriendItem, IOnlineState
    {
        private readonly UIBinding.IntProperty _privateIsOnlineProperty = new UIBinding.IntProperty();
        /// <summary>
        /// Constructed with true; Refresh also sets it true on every bind.
        /// </summary>
        private readonly UIBinding.BoolProperty _privateOnlineVisibleProperty = new UIBinding.BoolProperty(true);
        public int IsOnline
        {
            get { return _privateIsOnlineProperty.GetValue(); }
            set { _privateIsOnlineProperty.SetValue(value); }
        }

        public bool OnlineVisible
        {
            get { return _privateOnlineVisibleProperty.GetValue(); }
            set { _privateOnlineVisibleProperty.SetValue(value); }
        }
    }

    public class Friend_Match : AbstractPage
    {
        public UnityEngine.UI.ScrollRect scroll;
        private readonly UIBinding.BoolProperty _privateNoMatchProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.Collection<RecentMatchItem> _privateItemList = new UIBinding.Collection<RecentMatchItem>();
        /// <summary>
        /// Set on the first OnBringIn and never cleared, so later visits rely on the data already
        /// in the profile and on FriendMatchUpdate.
        /// </summary>
        private bool isRequestRecentMatchList;

        public Vector2 bubblePosToRightEdge = new Vector2(-1203f, 0f);

        public bool NoMatch
        {
            get { return _privateNoMatchProperty.GetValue(); }
            set { _privateNoMatchProperty.SetValue(value); }
        }

        public UIBinding.Collection<RecentMatchItem> ItemList
        {
            get { return _privateItemList; }
        }

        #region PageLifeCircle

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            Refresh();
            Messenger.AddListener("FriendMatchUpdate", Refresh);
            // The scroll jumps back to the top only on a fresh entry, not when IsReturning is set,
            // so returning keeps the previous position.
            if (scroll != null && !IsReturning)
            {
                scroll.verticalNormalizedPosition = 1;
            }

            if (!isRequestRecentMatchList)
            {
                isRequestRecentMatchList = true;
                // NoMatch is cleared while the request is pending. The Refresh that already ran
                // above may have set it true for an empty list, and the update event resets it
                // from the real count.
                NoMatch = false;
                ProfileMgr.FriendSysProfile.RequestRecentMatchList();
            }
            ItemList.OnItemSelect += ClickListItem;

            InvokeRepeating(nameof(RefreshPerSec), 0f, 1f);
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("FriendMatchUpdate", Refresh);
            ItemList.OnItemSelect -= ClickListItem;
            // CancelInvoke with no name stops every Invoke on this component, including the
            // per-second poll.
            CancelInvoke();
        }

        #endregion

        void RefreshPerSec()
        {
            if (OnlineStatusHelper.HasAnyOnlineStatusChanged(ItemList))
            {
                Refresh();
            }
        }

        void Refresh()
        {
            var playerList = ProfileMgr.FriendSysProfile.GetRecentMatchList();
            var dataCount = playerList.Count;

            // Lists of zero or one entry skip sorting. Otherwise the newest timestamp comes first,
            // and equal timestamps fall back to the medal value, highest first.
            if (dataCount > 1)
            {
                playerList = playerList.OrderByDescending(x => x.timestamp)
                    .ThenByDescending(x => CfgDataCollection.GetRankEtcCfgData().GetMedal(x.Medal)).ToList();
            }

            for (int i = 0; i < dataCount; i++)
            {
                var item = UIBinding.UIBindingHelper.GetItem<RecentMatchItem>(i, ItemList);
                var playerInfo = playerList[i];

                item.SetUpItem(playerInfo);
                item.IsOnline = OnlineStateMgr.GetOnlineIntState(playerInfo.id);
                item.OnlineVisible = true;
            }
            NoMatch = dataCount <= 0;

            PageHepler.RemoveMoreoutItem(dataCount, ItemList);
        }

        #region Events
        public void ClickListItem(UIBinding.ItemContext itemContext)
        {
            // Matches on AddFriendItem, which every RecentMatchItem is, so all rows open the
            // bubble.
            if (itemContext is AddFriendItem item)
            {
                var pos = PageHepler.CalcNewAnchorPos(item.ItemSize, new Vector2(0.5f, 0.5f), new Vector2(1, 0.5f),
                    bubblePosToRightEdge);
                PageHepler.CallFriendBubble(item.PlayerId, item.UserAlias,item.teamId, pos, BubbleDirection.right);
            }
            ItemList.SelectedItem = null;
        }
        #endregion
    }
}
