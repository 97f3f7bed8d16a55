/*
 * Shows order history in pages. Refresh resets the page state and loads page 0. Further pages load
 * when the user pulls the scroll view past its bottom by more than LoadThreshold. Each successful
 * page is appended to _displayOrderList, and then every row is rebound from the start, cloning the
 * template for any missing rows. An empty page marks the list as complete, so later pulls do
 * nothing until Refresh. IsLoading both blocks overlapping loads and drives the loading indicator;
 * OnEnable asks each existing row to update itself.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Dravinix.OneSDK;

namespace Dravinix.LanviRo
{
    public class LanviRoSubOrderList : MonoBehaviour
    {
        public List<OrderItem> OrderItems = new List<OrderItem>();

        public ScrollRect OrderListScrollRect;
        public GameObject OrderListNoOrder;
        public GameObject OrderListLoading;
        public OrderItem OrderItemTemplate;
        public Transform OrderListContent;
        public System.Action<DisplayOrderData> OnTapInfoAction;
        /// <summary>
        /// Holds every page loaded so far; only Refresh clears it.
        /// </summary>
        private readonly List<DisplayOrderData> _displayOrderList = new List<DisplayOrderData>();
        /// <summary>
        /// How far, in UI units, the content must be pulled past its bottom before the next page
        /// loads.
        /// </summary>
        private const float LoadThreshold = 50;

        private bool _isLoading = false;

        /// <summary>
        /// The setter stores the flag before the destroyed check, so the flag stays correct even
        /// after destruction. Every change also hides the no-order marker; Refresh decides again
        /// whether to show it once loading ends.
        /// </summary>
        private bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                if (this == null)
                {
                    Debug.Log($"LanviRoSubOrderList 已被销毁，无法继续操作。");
                    return;
                }
                OrderListLoading.SetActive(value);
                OrderListNoOrder.SetActive(false);
            }
        }

        private int _curPage = 0;

        private bool _allLoaded = false;

        private void Awake()
        {
            OrderListScrollRect.onValueChanged.AddListener(OnOrderListScrollValueChanged);
        }

        private async void OnOrderListScrollValueChanged(Vector2 position)
        {
            if (IsLoading)
            {
                return;
            }

            // A negative normalized y means the content is pulled beyond its bottom edge; together
            // with positive vertical velocity this is the pull-to-load gesture.
            if (OrderListScrollRect.normalizedPosition.y <= -0.1 && OrderListScrollRect.velocity.y > 0)
            {
                // Example: content height 1200 and viewport 800 give 400. An anchored y of 460 is
                // 60 past it, over the threshold of 50, so a page loads; 440 gives 40 and nothing
                // loads.
                var maxScrollPosition = OrderListScrollRect.content.rect.height - OrderListScrollRect.viewport.rect.height;
                if (OrderListScrollRect.content.anchoredPosition.y - maxScrollPosition > LoadThreshold)
                {
                    await QueryDisplayOrderList();
                }
            }
        }


        private async UniTask QueryDisplayOrderList()
        {
            if (_allLoaded)
            {
                return;
            }

            IsLoading = true;
            try
            {
                var result = await OneSDKMgr.Inst.QueryDisplayOrderList(_curPage);
                // The component may have been destroyed while the request was in flight.
                if (this == null)
                {
                    Debug.Log($"LanviRoSubOrderList 已被销毁，无法继续操作。");
                    return;
                }
                if (result.Successful)
                {
                    var list = result.Data;
                    // An empty page is the end signal. _curPage advances only on a non-empty page,
                    // so after a failed request the next pull asks for the same page again.
                    if (list.Count == 0)
                    {
                        _allLoaded = true;
                    }
                    else
                    {
                        _curPage++;
                        _displayOrderList.AddRange(list);
                    }

                    // Rebinds every row from index 0, not only the new ones, and grows the pool as
                    // the list grows.
                    for (int i = 0; i < _displayOrderList.Count; i++)
                    {
                        if (i >= OrderItems.Count)
                        {
                            OrderItems.Add(Instantiate(OrderItemTemplate, OrderListContent));
                        }

                        OrderItems[i].SetOrderData(_displayOrderList[i]);
                        OrderItems[i].OnTapInfoAction = OnTapInfoAction;
                    }
                }
                else
                {
                    LanviRoBasePage.ErrTips(result);
                }
            }
            finally
            {
                // In finally so a thrown request still clears the flag and hides the loading
                // indicator.
                IsLoading = false;
            }
        }

        public async void Refresh()
        {
            // Refresh is ignored while a page is loading, so it cannot reset state under an active
            // request.
            if (IsLoading)
            {
                return;
            }

            foreach (var item in OrderItems)
            {
                item.gameObject.SetActive(false);
            }

            // State is reset before the query, so page 0 is requested and its rows replace the old
            // ones.
            _curPage = 0;
            _displayOrderList.Clear();
            _allLoaded = false;
            await QueryDisplayOrderList();
            if (this == null)
            {
                Debug.Log($"LanviRoSubOrderList 已被销毁，无法继续操作。");
                return;
            }
            // Shown whenever the list is empty after loading, which also includes a failed first
            // request.
            OrderListNoOrder.gameObject.SetActive(_displayOrderList.Count == 0);
        }

        private void OnEnable()
        {
            foreach (var item in OrderItems)
            {
                // Rows refresh on every enable. Before the first load the pool is empty and
                // nothing happens.
                item.UpdateItem();
            }
        }
    }
}
