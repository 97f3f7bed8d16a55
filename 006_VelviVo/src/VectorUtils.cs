// The game's own vector checks (own code written from its users): a value is valid when no component is NaN or infinite.
using UnityEngine;

public static class VectorUtils
{
    private static bool IsFinite(float v) => !float.IsNaN(v) && !float.IsInfinity(v);

    public static bool IsValid(Vector3 v) => IsFinite(v.x) && IsFinite(v.y) && IsFinite(v.z);

    public static bool IsValid(Quaternion q) => IsFinite(q.x) && IsFinite(q.y) && IsFinite(q.z) && IsFinite(q.w) && (q.x != 0f || q.y != 0f || q.z != 0f || q.w != 0f);
}
