// Stand-in for the UnityEngine.Playables namespace the parts import (plain .NET; nothing plays).
namespace UnityEngine.Playables
{
    public enum DirectorWrapMode { Hold = 0, Loop = 1, None = 2 }
}
