// The game's own territory declaration areas, numbered as the bid-period table's area tags (0 the whole-server declaration).
namespace Dravinix
{
    public enum TerritoryTimeType
    {
        Invalid = -1,
        Declaration = 0,
        England = 1,
        WestEurope = 2,
        EastEurope = 3,
    }
}
