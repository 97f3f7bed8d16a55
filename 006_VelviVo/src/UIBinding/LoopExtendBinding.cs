/*
 * Feeds a LoopItemContainer from a collection. Each inserted item is kept in a map by collection
 * index. When the container initializes a view at a realIndex, it receives the item stored under
 * that index. Each insert, remove or clear schedules a layout refresh at the end of the frame,
 * with refreshCoro preventing a second coroutine. needReStartCoro remembers a refresh that was
 * stopped by disabling, so OnEnable can schedule it again.
 */
using UnityEngine;

namespace UIBinding
{
    public abstract class LoopExtendBinding : ItemCollectionExtendBinding
    {
        public VelviVo.LoopItemContainer ItemWrapper;
        /// <summary>
        /// Maps collection position to item context; entries are kept through OnItemsClear.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<int, ItemContext> _itemsMap = new System.Collections.Generic.Dictionary<int, ItemContext>();
        private Coroutine refreshCoro = null;
        private bool needReStartCoro;
        
        protected override void OnValidate()
        {
            base.OnValidate();
            if (ItemWrapper == null)
            {
                ItemWrapper = GetComponent<VelviVo.LoopItemContainer>();
            }
        }

        public override void Awake()
        {
            base.Awake();
            this.OnValidate();
            if (ItemWrapper != null)
            {
                ItemWrapper.onInitializeItem += OnInitializeItem;
            }
        }

        /// <summary>
        /// A realIndex with no stored item leaves that view's context as it was.
        /// </summary>
        private void OnInitializeItem(ItemModelView modelView, int index, int realIndex)
        {
            if (_itemsMap.ContainsKey(realIndex))
            {
                modelView.SetContext(_itemsMap[realIndex], realIndex);
            }
        }
        
        public override void OnItemInsert(int position, ItemContext item)
        {
            // Items are only appended, so nothing is shifted; a refill after a clear overwrites
            // the entries OnItemsClear kept.
            _itemsMap[position] = item;
            // Drops the cached state of the view at this position, but only while the container is
            // active in the hierarchy.
            if (ItemWrapper != null && ItemWrapper.gameObject.activeInHierarchy)
                ((ModelView) ItemWrapper.GetModeView(position)).ClearCache();
            UpdateLoopContainer();
        }

        public override void OnItemRemove(int position)
        {
            // Removal drops this key. Keys above it are shifted down to follow the
            // collection's new order.
            if (_itemsMap.ContainsKey(position))
            {
                _itemsMap.Remove(position);
            }
            // Example: keys {0,1,2,3} and removing 1 deletes key 1, then moves 2→1 and 3→2,
            // leaving {0,1,2}.
            ShiftKeys(position + 1, -1);
            UpdateLoopContainer();
        }

        /// <summary>
        /// Moves every key at or above from by delta. Keys are visited in ascending order for a
        /// negative delta and descending for a positive one, so each move lands on a key already
        /// vacated. Example with delta +1 and keys 2 and 3: 3→4 runs first, then 2→3.
        /// </summary>
        private void ShiftKeys(int from, int delta)
        {
            var keys = new System.Collections.Generic.List<int>(_itemsMap.Keys);
            keys.Sort();
            if (delta > 0) keys.Reverse();
            foreach (var key in keys)
            {
                if (key < from) continue;
                var value = _itemsMap[key];
                _itemsMap.Remove(key);
                _itemsMap[key + delta] = value;
            }
        }

        public override void OnItemsClear()
        {
            UpdateLoopContainer();
        }

        void UpdateLoopContainer()
        {
            // Stops scroll momentum first, so the container does not keep moving through the
            // relaid-out items.
            if (ItemWrapper != null && !ItemWrapper.ScrollRect.velocity.Equals(Vector2.zero))
                ItemWrapper.ScrollRect.StopMovement();
            // Only one refresh coroutine runs at a time. Changes made before it finishes are
            // covered by that refresh, because it runs after them at the end of the frame.
            if (ItemWrapper != null && refreshCoro == null && gameObject.activeInHierarchy)
            {
                needReStartCoro = true;
                refreshCoro = StartCoroutine(Coroutine_LayoutRefresh());
            }
        }

        public System.Collections.IEnumerator Coroutine_LayoutRefresh()
        {
            // Waiting for the end of the frame folds all changes made in this frame into one
            // LayoutRefresh.
            yield return global::Yielders.EndOfFrame;
            ItemWrapper.LayoutRefresh();
            refreshCoro = null;
            needReStartCoro = false;
        }
        
        /// <summary>
        /// needReStartCoro is cleared only when a refresh completes, so a refresh stopped by
        /// OnDisable is scheduled again here.
        /// </summary>
        void OnEnable()
        {
            if (needReStartCoro && refreshCoro == null)
                UpdateLoopContainer();
        }

        private void OnDisable()
        {
            // needReStartCoro stays true here, so OnEnable can restart the refresh.
            if (refreshCoro != null)
            {
                StopCoroutine(refreshCoro);
                refreshCoro = null;
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            if(refreshCoro!=null)
                StopCoroutine(refreshCoro);
            if (ItemWrapper != null)
            {
                ItemWrapper.onInitializeItem -= OnInitializeItem;
            }
        }
    }
}
