// Stand-in for Unity's LevelPlay ads mediation entry (plain .NET; no ads service, Init does nothing).
namespace com.unity3d.mediation
{
    public enum LevelPlayAdFormat { REWARDED }

    public static class LevelPlay
    {
        public static void Init(string appKey, string userId, LevelPlayAdFormat[] adFormats) { }
    }
}
