/*
 * Lists other players' pending friend applications. InitPage reads the applications from
 * FriendSysProfile, orders them by timestamp, drops applicants who are already friends and binds
 * one ApplyFriendItem per remaining entry, trimming any surplus rows. The page redraws on
 * FriendOthersApplyListUpdate only while it is shown, since it subscribes in OnBringIn and
 * unsubscribes in OnDismiss.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;
using VelviVo;

namespace VelviVo
{
    public class Friend_Apply : AbstractPage
    {
        private readonly UIBinding.BoolProperty _privateHasApplyProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.Collection<ApplyFriendItem> _privateItemList = new UIBinding.Collection<ApplyFriendItem>();
        public Vector2 bubblePosToRightEdge = new Vector2(-1203f, 0f);
        public bool HasApply
        {
            get { return _privateHasApplyProperty.GetValue(); }
            set { _privateHasApplyProperty.SetValue(value); }
        }

        public UIBinding.Collection<ApplyFriendItem> ItemList
        {
            get { return _privateItemList; }
        }

        #region PageLifeCircle

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            InitPage();
            ItemList.OnItemSelect += ClickListItem;
            // Subscribed after the first InitPage, so the page is filled once on entry even if no
            // update event arrives.
            Messenger.AddListener("FriendOthersApplyListUpdate", InitPage);
        }

        public override void OnDismiss(bool destroyed)
        {
            ItemList.OnItemSelect -= ClickListItem;
            Messenger.RemoveListener("FriendOthersApplyListUpdate", InitPage);
        }

        #endregion

        void InitPage()
        {
            var applyList = ProfileMgr.FriendSysProfile.GetOthersApplyList();
            var showApplyList = new List<PlayerFriendInfo>();
            // Sorted before filtering, so the shown rows keep the order produced by the timestamp
            // comparison.
            Sort.BubbleSort<PlayerFriendInfo>(applyList,(x, y) => x.timestamp < y.timestamp);
            foreach (var apply in applyList)
            {
                if (!ProfileMgr.FriendSysProfile.IsFriend(apply.id))
                {
                    showApplyList.Add(apply);
                }
            }
            var dataCount = showApplyList.Count;

            HasApply = dataCount > 0;
            if (HasApply)
            {
                for (int i = 0; i < dataCount; i++)
                {
                    var info = showApplyList[i];
                    var item = UIBinding.UIBindingHelper.GetItem<ApplyFriendItem>(i, ItemList);
                    item.SetUpItem(info);
                    // Visible marks applications the profile still reports as new; IsSingular
                    // alternates starting with true on row 0.
                    item.Visible = ProfileMgr.FriendSysProfile.IsNewFriendApply(info.id);
                    item.IsSingular = i % 2 == 0;
                }
            }

            // Uses the filtered count, so an empty or fully filtered list removes every row.
            PageHepler.RemoveMoreoutItem(dataCount, ItemList);
        }

        #region Events

        public void ClickListItem(UIBinding.ItemContext itemContext)
        {
            if (itemContext is ApplyFriendItem item)
            {
                var pos = PageHepler.CalcNewAnchorPos(item.ItemSize, new Vector2(0.5f, 0.5f), new Vector2(1, 0.5f),
                    bubblePosToRightEdge);
                PageHepler.CallFriendBubble(item.playerId, item.UserAlias,item.teamId, pos, BubbleDirection.right);
            }

            ItemList.SelectedItem = null;
        }

        #endregion
    }
}
