/// <summary>
/// An extension that reports whether any item's IsOnline differs from the current value in
/// OnlineStateMgr for its PlayerId. It stops at the first mismatch, and an empty collection returns
/// false.
/// </summary>
public static class OnlineStatusHelper
{
    public static bool HasAnyOnlineStatusChanged<T>(this UIBinding.Collection<T> modelList) where T : UIBinding.ItemContext, IOnlineState
    {
        bool changed = false;
        for (int i = 0, count = modelList.Count; i < count; i++)
        {
            T model = modelList.GetItem(i);
            if (model.IsOnline != Dravinix.Realtime.OnlineStateMgr.GetOnlineIntState(model.PlayerId))
            {
                changed = true;
                break;
            }
        }
        return changed;
    }
}
