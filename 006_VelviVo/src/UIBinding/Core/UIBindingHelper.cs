// The game's UI binding framework: helpers for filling collections (own code written from the callers).
namespace UIBinding
{
    public static class UIBindingHelper
    {
        // The item at index, or a new one appended when the collection is shorter.
        public static T GetItem<T>(int index, Collection<T> collection) where T : ItemContext, new()
        {
            T item = collection.GetItem(index);
            if (item != null) return item;
            item = new T();
            collection.Add(item);
            return item;
        }
    }
}
