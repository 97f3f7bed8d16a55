// Stand-in for UnityEngine's lens-flare components (plain .NET; draws nothing).
namespace UnityEngine
{
    public sealed class FlareLayer : Behaviour { }

    public sealed class LensFlare : Behaviour { }
}
