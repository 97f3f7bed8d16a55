/*
 * Drives the add-friend page, which shows either a recommendation list or a search result in one
 * shared item collection. Requests go through FriendSysProfile and results come back as messenger
 * events. Each handler rebuilds the collection from the profile's list and records in IsRecommend
 * which list is showing, so the generic FriendAddListUpdate refresh redraws the same one. A
 * five-second countdown throttles the change-recommendation button, and OnTapAdd sends one batch
 * application for rows not yet marked. Listeners live from OnCreate to OnDestroy, while the
 * item-select handler is attached only while the page is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;
using VelviVo;

namespace VelviVo
{
    public class Friend_AddFriend : AbstractPage
    {
        private readonly UIBinding.BoolProperty _privateHasAddProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.BoolProperty _privateIsRecommendingProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.Property<string> _privateRecommendTxtProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateInputTextProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateAddFriendTextProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Collection<AddFriendItem> _privateItemList = new UIBinding.Collection<AddFriendItem>();

        /// <summary>
        /// True until the first OnBringIn, which makes the only automatic recommend request; later
        /// requests come from OnTapChange.
        /// </summary>
        private bool isFirstEnter;
        public UnityEngine.UI.ScrollRect scrollRect;
        /// <summary>
        /// Seconds left on the change-button cooldown. A value of 5 means idle;
        /// RecommendFriendCountdown counts it down and then restores 5.
        /// </summary>
        public int recommendCountdownTime = 5;
        private bool CanAddBatch;
        /// <summary>
        /// Latest search results and recommendations, re-read from the profile on each refresh.
        /// </summary>
        private List<PlayerFriendInfo> list = new List<PlayerFriendInfo>();
        private List<PlayerFriendInfo> recommendList = new List<PlayerFriendInfo>();
        /// <summary>
        /// Offset passed to CalcNewAnchorPos when placing the player bubble against the row's right
        /// edge.
        /// </summary>
        public Vector2 bubblePosToRightEdge = new Vector2(-1203f, 0f);
        public bool IsRecommend = true;

        public bool HasAdd
        {
            get { return _privateHasAddProperty.GetValue(); }
            set { _privateHasAddProperty.SetValue(value); }
        }

        public bool IsRecommending
        {
            get { return _privateIsRecommendingProperty.GetValue(); }
            set { _privateIsRecommendingProperty.SetValue(value); }
        }

        public string RecommendTxt
        {
            get { return _privateRecommendTxtProperty.GetValue(); }
            set { _privateRecommendTxtProperty.SetValue(value); }
        }

        public string InputText
        {
            get { return _privateInputTextProperty.GetValue(); }
            set { _privateInputTextProperty.SetValue(value); }
        }

        public string AddFriendText
        {
            get { return _privateAddFriendTextProperty.GetValue(); }
            set { _privateAddFriendTextProperty.SetValue(value); }
        }

        public UIBinding.Collection<AddFriendItem> ItemList
        {
            get { return _privateItemList; }
        }

        #region PageLifeCircle

        public override void OnCreate()
        {
            Messenger.AddListener("FriendRecommendUpdate", RefreshRecommend);
            Messenger.AddListener("FriendSearchResultUpdate", RefreshSearchResult);
            Messenger.AddListener("FriendAddListUpdate", RefreshList);
            isFirstEnter = true;
        }

        public override void OnBringIn()
        {
            // A value below 5 means a countdown is still running from an earlier visit, so the
            // button keeps its countdown text instead of being reset.
            if (recommendCountdownTime >= 5)
            {
                IsRecommending = false;
                RecommendTxt = LanguageManager.GetValue("Recommend");
            }
            InputText = string.Empty;

            if (isFirstEnter)
            {
                // HasAdd is set true before the first recommend response arrives; RefreshRecommend
                // recomputes it from the real count once FriendRecommendUpdate fires.
                HasAdd = true;
                ProfileMgr.FriendSysProfile.RequestRecommend();
                isFirstEnter = false;
            }

            ItemList.OnItemSelect += ClickListItem;

            if (scrollRect != null)
            {
                scrollRect.verticalNormalizedPosition = 1;
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            ItemList.OnItemSelect -= ClickListItem;
        }

        public override void OnDestroy()
        {
            Messenger.RemoveListener("FriendRecommendUpdate", RefreshRecommend);
            Messenger.RemoveListener("FriendSearchResultUpdate", RefreshSearchResult);
            Messenger.RemoveListener("FriendAddListUpdate", RefreshList);
        }

        #endregion

        /// <summary>
        /// Handler for FriendAddListUpdate. It redraws whichever list was shown last, as recorded
        /// in IsRecommend by the two refresh methods.
        /// </summary>
        public void RefreshList()
        {
            if (IsRecommend)
            {
                RefreshRecommend();
            }
            else
            {
                RefreshSearchResult();
            }
        }

        private void RefreshRecommend()
        {
            IsRecommend = true;
            recommendList = ProfileMgr.FriendSysProfile.GetRecommendList();
            AddFriendText = LanguageManager.GetValue("NoRecommendPlayer");
            RefreshList(recommendList);
        }

        private void RefreshSearchResult()
        {
            IsRecommend = false;
            StopAllCoroutines();
            list = ProfileMgr.FriendSysProfile.GetSearchResultList();
            AddFriendText = LanguageManager.GetValue("NoSearchFriendMsg");
            RefreshList(list);
        }

        /// <summary>
        /// Binds rows by a separate index that advances only for players other than the current
        /// user, so skipping oneself leaves no gap and the parity still alternates. For example,
        /// with data [A, self, B], A goes to row 0 (IsSingular true) and B to row 1 (false); index
        /// ends at 2, and rows from 2 on are removed. An empty list leaves index at 0, which clears
        /// every row.
        /// </summary>
        private void RefreshList(List<Dravinix.PlayerFriendInfo> reaList)
        {
            var dataCount = reaList.Count;
            HasAdd = dataCount > 0;

            var index = 0;
            if (HasAdd)
            {
                for (int i = 0; i < dataCount; i++)
                {
                    var friendInfo = reaList[i];
                    if (friendInfo.id != Singleton<UserProfile>.Inst.id)
                    {
                        var item = UIBinding.UIBindingHelper.GetItem<AddFriendItem>(index, ItemList);
                        item.SetUpItem(friendInfo);
                        item.IsSingular = index % 2 == 0;
                        index++;
                    }
                }
                // Recomputed after every rebuild from the rows' FriendStatu values.
                RefreshCanAddBatch();
            }

            PageHepler.RemoveMoreoutItem(index, ItemList);
        }

        #region Buttons

        /// <summary>
        /// Rejects input flagged by InputFilter first, then empty input. The input is cleared only
        /// after a search request is sent, and results arrive through FriendSearchResultUpdate.
        /// </summary>
        public void OnTapSearch()
        {
            var isTrue = false;
            InputFilter.Filter(InputText, out isTrue);

            if (isTrue)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("SensitiveWordsTip", Color.white);
                return;
            }
            if (string.IsNullOrEmpty(InputText))
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("InputPlayerNameTip", Color.white);
                return;
            }
            ProfileMgr.FriendSysProfile.RequestSearch(InputText);
            InputText = string.Empty;
        }

        /// <summary>
        /// Runs once per second through InvokeRepeating. Traced from 5: the first call runs at once
        /// and shows 5, later calls show 4, 3, 2 and 1, and the sixth call finds 0. That call
        /// restores the Recommend label, resets the value to 5 and cancels itself.
        /// </summary>
        void RecommendFriendCountdown()
        {
            if (recommendCountdownTime <= 0)
            {
                IsRecommending = false;
                RecommendTxt = LanguageManager.GetValue("Recommend");
                recommendCountdownTime = 5;
                CancelInvoke(nameof(RecommendFriendCountdown));
                return;
            }
            RecommendTxt = TimeFormatter.FormatTime(recommendCountdownTime);
            recommendCountdownTime--;
        }

        public void OnTapChange()
        {
            // The IsRecommending guard makes taps during the countdown do nothing, so at most one
            // InvokeRepeating and one recommend request run per cooldown.
            if (IsRecommending)
            {
                return;
            }
            IsRecommending = true;
            InputText = string.Empty;
            InvokeRepeating(nameof(RecommendFriendCountdown), 0f, 1f);
            ProfileMgr.FriendSysProfile.RequestRecommend();
        }

        /// <summary>
        /// The friend-count cap is checked first. Rows with FriendStatu 0 are then collected, and
        /// the feature-open check runs only when there is at least one. Candidates who are already
        /// friends, or whom the user has already applied to, are filtered out. The batch request is
        /// sent only if at least one candidate remains; otherwise NoFriendsAdded is shown.
        /// </summary>
        public void OnTapAdd()
        {
            if (ProfileMgr.FriendSysProfile.GetFriendsCount() >= CfgDataCollection.GetMiscCfgData().MaxFriendCount)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("YourFriendsListAlreadyFull", Color.white);
                return;
            }
            List<int> applyList = new List<int>();
            for (int i = 0, count = ItemList.Count; i < count; i++)
            {
                var item = ItemList.GetItem(i);
                if (item.FriendStatu == 0)
                {
                    applyList.Add(item.PlayerId);
                }
            }

            if (applyList.Count > 0)
            {
                if (!GameFuncMgr.IsFriendOpen())
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create("FriendLocked", Color.white);
                    return;
                }
            }

            if (applyList.Count > 0)
            {
                List<int> validIdList = new List<int>();
                foreach (var id in applyList)
                {
                    if (!ProfileMgr.FriendSysProfile.IsFriend(id) && !ProfileMgr.FriendSysProfile.IsMeApplyFriend(id))
                    {
                        validIdList.Add(id);
                    }
                }

                if (validIdList.Count > 0)
                {
                    ProfileMgr.FriendSysProfile.ApplyForFriendBatch(applyList).OnRequestSuccess(
                        (result) =>
                        {
                            MonoSingletonAC<TipsMgr>.Inst.Create("FriendApplicationSentSuccessfully", Color.white);
                            // Rows move from FriendStatu 0 to 1 only in this success callback, so
                            // if the request does not succeed they stay eligible for the next tap.
                            OnAddBatchSuccess();
                        });
                }
                else
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create("NoFriendsAdded", Color.white);
                }
            }

            CanAddBatch = false;
        }

        #endregion

        public void OnAddBatchSuccess()
        {
            for (int i = 0, count = ItemList.Count; i < count; i++)
            {
                var item = ItemList.GetItem(i);
                if (item.FriendStatu == 0)
                {
                    item.FriendStatu = 1;
                }
            }
            CanAddBatch = false;
        }

        /// <summary>
        /// Stops at the first row with FriendStatu 0; an empty collection gives false.
        /// </summary>
        private void RefreshCanAddBatch()
        {
            bool canAdd = false;
            for (int i = 0; i < ItemList.Count; i++)
            {
                var item = ItemList.GetItem(i);
                if (item.FriendStatu == 0)
                {
                    canAdd = true;
                    break;
                }
            }

            CanAddBatch = canAdd;
        }

        #region Events

        /// <summary>
        /// Opens the player bubble, placed from the row size and the right-edge offset, then clears
        /// the selection whatever the item type.
        /// </summary>
        public void ClickListItem(UIBinding.ItemContext itemContext)
        {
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
