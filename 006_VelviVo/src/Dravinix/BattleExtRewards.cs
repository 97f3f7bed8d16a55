// The game's own keys of a battle result's extra rewards (GameAnalysis reads "KeyBonusStar").
namespace Dravinix
{
    public static class BattleExtRewards
    {
        public const string KeyBonusStar = "KeyBonusStar";
    }
}
