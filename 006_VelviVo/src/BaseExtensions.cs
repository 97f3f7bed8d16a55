// Small helpers the game calls as extensions: ForEach over any sequence, and IsTrue for 0/1 flags.
using System;
using System.Collections.Generic;

public static class BaseExtensions
{
    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
        foreach (var item in source) action(item);
    }

    public static bool IsTrue(this int value) => value != 0;
    public static bool IsTrue(this byte value) => value != 0;
}
