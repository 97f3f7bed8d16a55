// The game's UI binding framework: observable item lists that collection bindings turn into one view per item (own code).
using System;
using System.Collections.Generic;

namespace UIBinding
{
    public abstract class Collection
    {
        public event Action<int, ItemContext> OnItemInsert;
        public event Action<int> OnItemRemove;
        public event Action OnItemsClear;
        public event Action<ItemContext> OnItemSelect;

        /// <summary>
        /// Created on first use of CountProperty. Until then the Raise methods skip updating it.
        /// </summary>
        private IntProperty _countProperty;

        public abstract int ItemsCount { get; }
        public abstract ItemContext GetBaseItem(int index);
        public abstract void Remove(int index);
        internal abstract ItemContext BaseSelectedItem { get; set; }
        internal abstract ItemContext BaseLastSelectedItem { set; }

        // Bound by a path ending in ".Count".
        internal IntProperty CountProperty { get { return _countProperty ?? (_countProperty = new IntProperty(ItemsCount)); } }

        /// <summary>
        /// Listeners run before the count is updated, so CountProperty still holds the old value
        /// inside an insert, remove or clear handler.
        /// </summary>
        protected void RaiseInsert(int index, ItemContext item) { OnItemInsert?.Invoke(index, item); _countProperty?.SetValue(ItemsCount); }
        protected void RaiseRemove(int index) { OnItemRemove?.Invoke(index); _countProperty?.SetValue(ItemsCount); }
        protected void RaiseClear() { OnItemsClear?.Invoke(); _countProperty?.SetValue(ItemsCount); }

        // Selecting the already selected item does nothing; LastSelectedItem is the previous one while handlers run.
        internal void Select(ItemContext item)
        {
            // A null item is ignored, so Select never clears the selection. Clearing happens
            // through SelectedItem or on removal.
            if (item == null || BaseSelectedItem == item) return;
            BaseSelectedItem = item;
            OnItemSelect?.Invoke(item);
            BaseLastSelectedItem = item;
        }
    }

    public class Collection<T> : Collection where T : ItemContext
    {
        private readonly List<T> _items = new List<T>();
        private T _selected, _lastSelected;

        public int Count { get { return _items.Count; } }
        public override int ItemsCount { get { return _items.Count; } }
        public IReadOnlyList<T> Items { get { return _items; } }

        public T SelectedItem
        {
            get { return _selected; }
            // Setting null keeps LastSelectedItem, and unlike Select this setter raises no
            // OnItemSelect.
            set { _selected = value; if (value != null) _lastSelected = value; }
        }
        public T LastSelectedItem { get { return _lastSelected; } set { _lastSelected = value; } }
        /// <summary>
        /// Passing an item of another ItemContext type through the base throws
        /// InvalidCastException.
        /// </summary>
        internal override ItemContext BaseSelectedItem { get { return _selected; } set { _selected = (T)value; } }
        internal override ItemContext BaseLastSelectedItem { set { _lastSelected = (T)value; } }

        // Out of range gives null.
        public T GetItem(int index) { return index >= 0 && index < _items.Count ? _items[index] : null; }
        // The item at index, or a new one appended when the collection is shorter (its callers fill rows this way, as
        // UIBindingHelper.GetItem does, and trim the rest with RemoveMoreoutItem).
        public TItem GetItem<TItem>(int index) where TItem : ItemContext, new()
        {
            // An index below zero gives null, as does an existing item that is not a TItem. Past
            // the end exactly one item is appended: with 2 items, GetItem<TItem>(5) adds the item
            // at index 2.
            if (index < _items.Count) return GetItem(index) as TItem;
            var item = new TItem();
            // This compiles for any TItem but throws when TItem is not a T.
            Add((T)(ItemContext)item);
            return item;
        }
        public override ItemContext GetBaseItem(int index) { return GetItem(index); }

        public void Add(T item) { Insert(_items.Count, item); }

        private void Insert(int index, T item)
        {
            // Owner and PositionIndex are set before RaiseInsert, so listeners see the item
            // already numbered.
            _items.Insert(index, item);
            item.Owner = this;
            Renumber(index);
            RaiseInsert(index, item);
        }

        public override void Remove(int index)
        {
            if (index < 0 || index >= _items.Count) return;
            T item = _items[index];
            _items.RemoveAt(index);
            // The item is detached before RaiseRemove. A selection cleared here raises no
            // OnItemSelect.
            Detach(item);
            Renumber(index);
            RaiseRemove(index);
        }


        public bool Remove(T item)
        {
            // If one item was added twice, the first occurrence is removed.
            int index = _items.IndexOf(item);
            if (index < 0) return false;
            Remove(index);
            return true;
        }

        public void Clear()
        {
            // Clear does not renumber, so removed items keep their last PositionIndex.
            foreach (T item in _items) Detach(item);
            _items.Clear();
            RaiseClear();
        }

        private void Renumber(int from) { for (int i = from; i < _items.Count; i++) _items[i].PositionIndex = i; }

        private void Detach(T item)
        {
            // An item already moved into another collection keeps its new owner.
            if (item.Owner == this) item.Owner = null;
            // Only the current selection is cleared. LastSelectedItem can still point at the
            // removed item.
            if (_selected == item) _selected = null;
        }
    }
}
