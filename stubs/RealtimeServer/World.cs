// The territories' commands of the realtime server stand-in, in memory.
using System.Text.Json.Nodes;

namespace RealtimeServerStandIn
{
    public sealed partial class RealtimeServer
    {
        // The area's commands; null for another area's.
        private JsonObject WorldRun(Session s, string cmd, JsonObject data) => cmd.ToLowerInvariant() switch
        {
            _ => null,
        };
    }
}
