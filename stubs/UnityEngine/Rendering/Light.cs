// Stand-in for UnityEngine.Light (plain .NET; holds settings, lights nothing).
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        public int cullingMask { get; set; } = -1;
        public float shadowNormalBias { get; set; } = 0.4f;
    }
}
