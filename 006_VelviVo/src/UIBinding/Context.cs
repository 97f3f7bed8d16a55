// The game's UI binding framework: data contexts that views bind to (own code written from the callers).
using UnityEngine;

namespace UIBinding
{
    // A plain data object whose Property fields bindings look up by path.
    public class Context
    {
    }

    // One element of a Collection; its view is the item made for it by a collection binding.
    public class ItemContext : Context
    {
        public int PositionIndex { get; internal set; } = -1;
        internal Collection Owner;

        // Selects this item in its collection (raising OnItemSelect once per change of selection).
        public void ClickItem() { Owner?.Select(this); }

        public virtual void Click() { ClickItem(); }
    }

    // A MonoBehaviour that is itself the data context of a view (pages, page parts); its view sits beside it.
    [RequireComponent(typeof(RootModelView))]
    public class MonoBehaviourContext : MonoBehaviour
    {
    }
}
