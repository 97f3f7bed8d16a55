// The game's own page-parameter keys; "To" is the section a store tab scrolls to (PageHepler.ToStore passes it).
namespace VelviVo
{
    public static class CustomParamKey
    {
        public const string To = "To";
    }
}
