// The leaderboards, profile, pilot academy and world war: the jobs the host plays by name.
using UnityEngine;

namespace Host
{
    public static partial class Program
    {
        static Job WorldJobs(string name) => name switch
        {
            _ => null,
        };
    }
}
