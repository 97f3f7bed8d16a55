// The social page's jobs (groups, teams, team mail, friends, chat) the host plays by name.
using UnityEngine;

namespace Host
{
    public static partial class Program
    {
        static Job SocialJobs(string name) => name switch
        {
            _ => null,
        };
    }
}
