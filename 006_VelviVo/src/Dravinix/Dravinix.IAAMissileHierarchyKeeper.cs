/*
 * Pairs a VirtualBarrel with AAMissileControl, declared directly rather than inherited.
 */
namespace Dravinix
{
    public interface IAAMissileHierarchyKeeper
    {
        public VirtualBarrel VirtualBarrel { get; }
        public AAMissileControl Control { get; }
    }
}
