// The hangar's jobs from the main page (plane info, alteration, weapons, characters, lotteries) the host plays by name.
using UnityEngine;

namespace Host
{
    public static partial class Program
    {
        static Job HangarJobs(string name) => name switch
        {
            _ => null,
        };
    }
}
