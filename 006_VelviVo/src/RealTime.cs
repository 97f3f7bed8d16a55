// Time that ignores the time scale, for effects that run while the game is paused (own code from the callers).
using UnityEngine;

public static class RealTime
{
    public static float time => Time.realtimeSinceStartup;
    public static float deltaTime => Time.unscaledDeltaTime;
}
