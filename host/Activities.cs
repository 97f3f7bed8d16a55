// The main page's tasks, chests, sign-in reward and activities: the jobs the host plays by name.
using UnityEngine;

namespace Host
{
    public static partial class Program
    {
        static Job ActivityJobs(string name) => name switch
        {
            _ => null,
        };
    }
}
