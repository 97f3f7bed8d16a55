/*
 * Lets an implementer report whether a facility is being dragged.
 */
namespace Dravinix.Mnplt
{
    public interface IDraggingFacility
    {
        bool IsDraggingFacility { get; }
    }
}
