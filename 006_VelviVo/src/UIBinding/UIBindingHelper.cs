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

        // Removes the items from index count on.
        public static void RemoveMoreoutItem(Collection collection, int count)
        {
            if (collection == null) return;
            for (int i = collection.ItemsCount - 1; i >= count && i >= 0; i--) collection.Remove(i);
        }
    }

    // The same helpers written index.GetItem(list), count.RemoveMoreoutItem(list) and list.RemoveMoreoutItem(count).
    public static class UIBindingHelperExtensions
    {
        public static T GetItem<T>(this int index, Collection<T> collection) where T : ItemContext, new() { return UIBindingHelper.GetItem(index, collection); }
        public static void RemoveMoreoutItem(this int count, Collection collection) { UIBindingHelper.RemoveMoreoutItem(collection, count); }
        public static void RemoveMoreoutItem(this Collection collection, int count) { UIBindingHelper.RemoveMoreoutItem(collection, count); }
    }
}
