// Shared yield instructions for coroutines (one WaitForSeconds per duration).
using System.Collections.Generic;
using UnityEngine;

public static class Yielders
{
    private static readonly Dictionary<float, WaitForSeconds> Seconds = new Dictionary<float, WaitForSeconds>();

    public static readonly WaitForEndOfFrame EndOfFrame = new WaitForEndOfFrame();

    public static WaitForSeconds GetWaitForSeconds(float seconds)
    {
        if (!Seconds.TryGetValue(seconds, out var wait)) Seconds[seconds] = wait = new WaitForSeconds(seconds);
        return wait;
    }

    /// <summary>A new one each call: a real-time wait counts from when it is made.</summary>
    public static WaitForSecondsRealtime GetWaitForSecondsRealtime(float seconds) => new WaitForSecondsRealtime(seconds);
}
