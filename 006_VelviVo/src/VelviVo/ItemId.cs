// The game's own resource ids named in code; only the name is used (nameof gives the id string of a reward).
namespace VelviVo
{
    public enum ItemId
    {
        AirbaseSeasonScore,
        KeyBonusStar,
    }
}
