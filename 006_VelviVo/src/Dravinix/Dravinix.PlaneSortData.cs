/*
 * Groups a plane code with its category and power value.
 */
namespace Dravinix
{
    public struct PlaneSortData
    {
        public string planeCode;
        public PlaneCategory category;
        public int planePower;
    }
}
