// The project's GameObject helpers (own code from the callers).
using UnityEngine;

public static class GameObjectExtensions
{
    /// <summary>The object's component of type T, added first when it has none.</summary>
    public static T GetOrAddComponent<T>(this GameObject go) where T : Component
    {
        var c = go.GetComponent<T>();
        return c != null ? c : go.AddComponent<T>();
    }
}
