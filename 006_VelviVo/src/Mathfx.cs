// The game's own angle helper: NormalizeAngleHalf maps degrees into [-180, 180) (350 becomes -10).
using UnityEngine;

public static class Mathfx
{
    public static float NormalizeAngleHalf(float angle) => Mathf.Repeat(angle + 180f, 360f) - 180f;
}
