// The game's own resource ids of the two main currencies, as passed to PageHepler.Init for a page's economy bar.
namespace VelviVo
{
    public static class CoinKey
    {
        public const string Gold = "gold";
        public const string Diamond = "diamond";
    }
}
