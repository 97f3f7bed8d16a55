/*
 * Empty MonoBehaviour with no fields or methods, so it adds no behavior.
 */
using UnityEngine;

namespace Logic.Util.Rendering
{
    public class DrawAxis : MonoBehaviour
    {
    }
}
