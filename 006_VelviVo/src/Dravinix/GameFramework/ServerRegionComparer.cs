// Equality of ServerRegion keys without boxing, for dictionaries keyed by region.
using System.Collections.Generic;

namespace Dravinix.GameFramework
{
    public class ServerRegionComparer : IEqualityComparer<ServerRegion>
    {
        public bool Equals(ServerRegion x, ServerRegion y) => x == y;
        public int GetHashCode(ServerRegion obj) => (int)obj;
    }
}
