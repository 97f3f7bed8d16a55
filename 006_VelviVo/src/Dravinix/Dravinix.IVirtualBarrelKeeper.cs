/*
 * Exposes a read-only VirtualBarrel to any implementing type.
 */
namespace Dravinix
{
    public interface IVirtualBarrelKeeper
    {
        public VirtualBarrel VirtualBarrel { get; }
    }
}
