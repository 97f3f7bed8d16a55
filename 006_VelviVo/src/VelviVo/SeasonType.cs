// The game's own special season-manual ids; season 5 is the special season (PopPage_SeasonManualOpen compares SeasonId == 5 the same way).
namespace VelviVo
{
    public enum SeasonType
    {
        FIRST_WIN_CHECK = 5,
    }
}
