/*
 * Adds an AAGunControl to the inherited VirtualBarrel property.
 */
namespace Dravinix
{
    public interface IAAGunHierarchyKeeper : IVirtualBarrelKeeper
    {
        public AAGunControl Control { get; }
    }
}
