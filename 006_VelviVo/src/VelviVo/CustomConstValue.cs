// Fixed values the pages use (own code from the callers).
namespace VelviVo
{
    public static class CustomConstValue
    {
        public const int SecondsADay = 24 * 60 * 60;
    }
}
