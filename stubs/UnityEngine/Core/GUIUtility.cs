// Stand-in for UnityEngine.GUIUtility (plain .NET): the system copy buffer is held in memory.
namespace UnityEngine
{
    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = string.Empty;
    }
}
