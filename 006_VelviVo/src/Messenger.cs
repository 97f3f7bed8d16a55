// The game's event hub: listeners register by event name and signature; a broadcast calls every listener of that name and exact signature.
using System;
using System.Collections.Generic;

public enum MessengerMode
{
    DONT_REQUIRE_LISTENER,
    REQUIRE_LISTENER,
}

internal static class MessengerTable
{
    /// <summary>
    /// Keyed by name and delegate type, so listeners of one name but another signature never see
    /// each other's broadcasts. An Action&lt;int&gt; and an Action&lt;string&gt; on "X" sit under
    /// two separate keys.
    /// </summary>
    private static readonly Dictionary<(string, Type), Delegate> Table = new Dictionary<(string, Type), Delegate>();

    public static void Add(string eventType, Delegate handler)
    {
        if (eventType == null || handler == null) return;
        // The lock guards only the dictionary. Handlers run outside it, after Get has returned.
        lock (Table)
        {
            // The key uses the delegate's runtime type, which for each Messenger class is the
            // Action type that Get later looks up with typeof(T).
            var key = (eventType, handler.GetType());
            // A missing key leaves d null, and Combine(null, handler) is just handler. Adding the
            // same handler twice makes it run twice per broadcast.
            Table.TryGetValue(key, out var d);
            Table[key] = Delegate.Combine(d, handler);
        }
    }

    public static void Remove(string eventType, Delegate handler)
    {
        if (eventType == null || handler == null) return;
        lock (Table)
        {
            var key = (eventType, handler.GetType());
            if (!Table.TryGetValue(key, out var d)) return;
            // Remove drops only the last matching occurrence. When nothing is left it gives null
            // and the key is deleted, so no empty entries stay behind.
            d = Delegate.Remove(d, handler);
            if (d == null) Table.Remove(key);
            else Table[key] = d;
        }
    }

    /// <summary>
    /// Returns the combined delegate for exactly type T, or null. A null eventType finds nothing,
    /// and with REQUIRE_LISTENER it is logged like any missing listener.
    /// </summary>
    public static T Get<T>(string eventType, MessengerMode mode) where T : Delegate
    {
        Delegate d = null;
        if (eventType != null)
            lock (Table) Table.TryGetValue((eventType, typeof(T)), out d);
        if (d == null && mode == MessengerMode.REQUIRE_LISTENER)
            UnityEngine.Debug.LogError($"Messenger: broadcast \"{eventType}\" ({typeof(T).Name}) requires a listener but has none.");
        // Delegates are immutable, so the caller invokes a snapshot: listeners added or removed
        // during a broadcast take effect from the next one.
        return (T)d;
    }
}

public static class Messenger
{
    public const string UserProfileUpdate = "UserProfileUpdate";

    public static void AddListener(string eventType, Action handler) => MessengerTable.Add(eventType, handler);
    public static void RemoveListener(string eventType, Action handler) => MessengerTable.Remove(eventType, handler);
    public static void Broadcast(string eventType) => Broadcast(eventType, MessengerMode.DONT_REQUIRE_LISTENER);
    /// <summary>
    /// With no listener the broadcast does nothing. An exception in one listener stops the
    /// listeners combined after it.
    /// </summary>
    public static void Broadcast(string eventType, MessengerMode mode) => MessengerTable.Get<Action>(eventType, mode)?.Invoke();
}

public static class Messenger<T>
{
    public static void AddListener(string eventType, Action<T> handler) => MessengerTable.Add(eventType, handler);
    public static void RemoveListener(string eventType, Action<T> handler) => MessengerTable.Remove(eventType, handler);
    public static void Broadcast(string eventType, T arg1) => Broadcast(eventType, arg1, MessengerMode.DONT_REQUIRE_LISTENER);
    public static void Broadcast(string eventType, T arg1, MessengerMode mode) => MessengerTable.Get<Action<T>>(eventType, mode)?.Invoke(arg1);
}

public static class Messenger<T, U>
{
    public static void AddListener(string eventType, Action<T, U> handler) => MessengerTable.Add(eventType, handler);
    public static void RemoveListener(string eventType, Action<T, U> handler) => MessengerTable.Remove(eventType, handler);
    public static void Broadcast(string eventType, T arg1, U arg2) => Broadcast(eventType, arg1, arg2, MessengerMode.DONT_REQUIRE_LISTENER);
    public static void Broadcast(string eventType, T arg1, U arg2, MessengerMode mode) => MessengerTable.Get<Action<T, U>>(eventType, mode)?.Invoke(arg1, arg2);
}

public static class Messenger<T, U, V>
{
    public static void AddListener(string eventType, Action<T, U, V> handler) => MessengerTable.Add(eventType, handler);
    public static void RemoveListener(string eventType, Action<T, U, V> handler) => MessengerTable.Remove(eventType, handler);
    public static void Broadcast(string eventType, T arg1, U arg2, V arg3) => Broadcast(eventType, arg1, arg2, arg3, MessengerMode.DONT_REQUIRE_LISTENER);
    public static void Broadcast(string eventType, T arg1, U arg2, V arg3, MessengerMode mode) => MessengerTable.Get<Action<T, U, V>>(eventType, mode)?.Invoke(arg1, arg2, arg3);
}

public static class Messenger<T, U, V, W>
{
    public static void AddListener(string eventType, Action<T, U, V, W> handler) => MessengerTable.Add(eventType, handler);
    public static void RemoveListener(string eventType, Action<T, U, V, W> handler) => MessengerTable.Remove(eventType, handler);
    public static void Broadcast(string eventType, T arg1, U arg2, V arg3, W arg4) => Broadcast(eventType, arg1, arg2, arg3, arg4, MessengerMode.DONT_REQUIRE_LISTENER);
    public static void Broadcast(string eventType, T arg1, U arg2, V arg3, W arg4, MessengerMode mode) => MessengerTable.Get<Action<T, U, V, W>>(eventType, mode)?.Invoke(arg1, arg2, arg3, arg4);
}

public static class Messenger<T, U, V, W, X>
{
    public static void AddListener(string eventType, Action<T, U, V, W, X> handler) => MessengerTable.Add(eventType, handler);
    public static void RemoveListener(string eventType, Action<T, U, V, W, X> handler) => MessengerTable.Remove(eventType, handler);
    public static void Broadcast(string eventType, T arg1, U arg2, V arg3, W arg4, X arg5) => Broadcast(eventType, arg1, arg2, arg3, arg4, arg5, MessengerMode.DONT_REQUIRE_LISTENER);
    public static void Broadcast(string eventType, T arg1, U arg2, V arg3, W arg4, X arg5, MessengerMode mode) => MessengerTable.Get<Action<T, U, V, W, X>>(eventType, mode)?.Invoke(arg1, arg2, arg3, arg4, arg5);
}

public static class Messenger<T, U, V, W, X, Y>
{
    public static void AddListener(string eventType, Action<T, U, V, W, X, Y> handler) => MessengerTable.Add(eventType, handler);
    public static void RemoveListener(string eventType, Action<T, U, V, W, X, Y> handler) => MessengerTable.Remove(eventType, handler);
    public static void Broadcast(string eventType, T arg1, U arg2, V arg3, W arg4, X arg5, Y arg6) => Broadcast(eventType, arg1, arg2, arg3, arg4, arg5, arg6, MessengerMode.DONT_REQUIRE_LISTENER);
    public static void Broadcast(string eventType, T arg1, U arg2, V arg3, W arg4, X arg5, Y arg6, MessengerMode mode) => MessengerTable.Get<Action<T, U, V, W, X, Y>>(eventType, mode)?.Invoke(arg1, arg2, arg3, arg4, arg5, arg6);
}
