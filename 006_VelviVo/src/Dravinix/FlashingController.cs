// The game's own marker component of a flashing plane light renderer (AppearanceControl skips such renderers).
using UnityEngine;

namespace Dravinix
{
    public class FlashingController : MonoBehaviour
    {
    }
}
