// Stand-in for UnityEngine.Ping (plain .NET; sends nothing): a loopback address answers at once in 0 ms, any other never answers.
using System.Net;

namespace UnityEngine
{
    public sealed class Ping
    {
        public Ping(string address)
        {
            isDone = IPAddress.TryParse(address, out IPAddress a) && IPAddress.IsLoopback(a);
            time = isDone ? 0 : -1;
        }
        public bool isDone { get; }
        public int time { get; }
    }
}
