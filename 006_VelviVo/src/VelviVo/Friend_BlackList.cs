/*
 * Shows the blacklist, rebuilt by Refresh on entry and on every FriendBlackUpdate while the page
 * is visible. Rows are ordered by online state and then by a medal-derived value. They are bound
 * into BlackListItem rows by index and trimmed to the list length, and tapping a row opens the
 * player bubble.
 */
using System.Linq;
using UnityEngine;
using Dravinix;
using Dravinix.Realtime;
using VelviVo;

namespace VelviVo
{
    public class Friend_BlackList : AbstractPage
    {
        private readonly UIBinding.BoolProperty _privateHasBlackListProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.Collection<BlackListItem> _privateItemList = new UIBinding.Collection<BlackListItem>();
        public Vector2 bubblePosToRightEdge = new Vector2(-1203f, 0f);

        public bool HasBlackList
        {
            get { return _privateHasBlackListProperty.GetValue(); }
            set { _privateHasBlackListProperty.SetValue(value); }
        }

        public UIBinding.Collection<BlackListItem> ItemList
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
            ItemList.OnItemSelect += ClickListItem;
            Messenger.AddListener("FriendBlackUpdate", Refresh);
        }

        public override void OnDismiss(bool destroyed)
        {
            ItemList.OnItemSelect -= ClickListItem;
            Messenger.RemoveListener("FriendBlackUpdate", Refresh);
        }

        #endregion
        
        void Refresh()
        {
            var blackList = ProfileMgr.FriendSysProfile.GetBlackList();
            var dataCount = blackList.Count;

            HasBlackList = dataCount > 0;
            if (HasBlackList)
            {
                // Online state 0 is sorted as 4. With states [0, 2], the keys become 4 and 2, so
                // the second player comes first. Ties fall back to the medal value from the rank
                // config, highest first.
                blackList = blackList.OrderBy(x =>
                {
                    var onlineIntState = OnlineStateMgr.GetOnlineIntState(x.id);
                    onlineIntState = onlineIntState == 0 ? 4 : onlineIntState;
                    return onlineIntState;
                }).ThenByDescending(x => CfgDataCollection.GetRankEtcCfgData().GetMedal(x.Medal)).ToList();
                // dataCount was read before sorting, and OrderBy keeps every element, so the count
                // still matches.
                for (int i = 0; i < dataCount; i++)
                {
                    var info = blackList[i];
                    var item = UIBinding.UIBindingHelper.GetItem<BlackListItem>(i, ItemList);
                    item.SetUpItem(info);
                    item.IsSingular = i % 2 == 0;
                }
            }

            // With an empty blacklist, dataCount is 0 and every existing row is removed.
            PageHepler.RemoveMoreoutItem(dataCount, ItemList);
        }

        #region Events

        public void ClickListItem(UIBinding.ItemContext itemContext)
        {
            if (itemContext is BlackListItem item)
            {
                var pos = PageHepler.CalcNewAnchorPos(item.ItemSize, new Vector2(0.5f, 0.5f), new Vector2(1, 0.5f),
                    bubblePosToRightEdge);
                PageHepler.CallFriendBubble(item.PlayerId, item.UserAlias, item.teamId, pos, BubbleDirection.right);
            }

            ItemList.SelectedItem = null;
        }

        #endregion

    }
}
