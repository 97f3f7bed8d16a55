/*
 * Territory battle stages, from Idle (0) through Completed (4).
 */
namespace Dravinix
{
    public enum TerritoryBtState
    {
        Idle,
        Bid,
        Arranged,
        Fighting,
        Completed,
    }
}
