// The game's own component that AppearanceControl puts on plane renderers for static occlusion culling in battle (holds no state).
using UnityEngine;

namespace Dravinix
{
    public class StaticOccluderController : MonoBehaviour
    {
    }
}
