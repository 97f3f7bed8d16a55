// The PvP and online battles' jobs the host plays by name.
using UnityEngine;

namespace Host
{
    public static partial class Program
    {
        static Job PvpJobs(string name) => name switch
        {
            _ => null,
        };
    }
}
