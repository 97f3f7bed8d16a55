/*
 * Base for bindings that mirror a model-view collection. Bind finds the collection at Path and
 * subscribes the abstract insert, remove and clear handlers and the virtual select handler. It
 * then replays each existing item as an insert at its index, so the subclass starts in sync.
 * Unbind removes the same four subscriptions, drops the reference and calls OnItemsClear so the
 * subclass can empty itself.
 */
using UnityEngine;
using VelviVo;

namespace UIBinding
{

    public abstract class ItemCollectionExtendBinding : SingleBinding
    {
        private Collection _collection;

        /// <summary>
        /// Returns 0 while unbound.
        /// </summary>
        public int ItemsCount
        {
            get
            {
                if (_collection != null)
                    return _collection.ItemsCount;
                else
                    return 0;
            }
        }

        public abstract void OnItemInsert(int position, ItemContext item);
        public abstract void OnItemRemove(int position);
        public abstract void OnItemsClear();
        
        protected override void Unbind()
        {
            if (_collection != null)
            {
                _collection.OnItemInsert -= this.OnItemInsert;
                _collection.OnItemRemove -= this.OnItemRemove;
                _collection.OnItemsClear -= this.OnItemsClear;
                _collection.OnItemSelect -= this.OnItemSelect;
                _collection = null;
                // Runs after the reference is cleared, so ItemsCount reads 0 inside the clear
                // handler.
                OnItemsClear();
            }
        }

        protected override void OnValidate()
        {
            if (!string.IsNullOrEmpty(Path) && !Application.isPlaying)
            {
                Path = Path.Trim();
                int split = Path.IndexOf('.');
            }
        }

        protected override void Bind()
        {
            // Path is passed by ref, so GetModelView may rewrite it before FindCollection reads
            // it.
            ModelView mv = GetModelView(ref Path);
            if (mv == null) return;

            _collection = mv.FindCollection(Path);
            if (_collection == null)
            {
                // A missing collection leaves nothing subscribed and marks the binding as not
                // found.
                IsPropertyFound = false;
                return;
            }

            _collection.OnItemInsert += this.OnItemInsert;
            _collection.OnItemRemove += this.OnItemRemove;
            _collection.OnItemsClear += this.OnItemsClear;
            _collection.OnItemSelect += this.OnItemSelect;
            IsPropertyFound = true;

            // Items already in the collection before binding produce no insert events, so they are
            // replayed here in index order.
            for (int i = 0; i < _collection.ItemsCount; i++)
            {
                var item = _collection.GetBaseItem(i);
                OnItemInsert(i, item);
            }
        }

        public virtual void OnItemSelect(ItemContext itemContext)
        {
        }
    }
}
