/*
 * Draws a Sphere as a wire gizmo. It sets Gizmos.color, which stays set for later gizmo calls.
 */
using UnityEngine;

namespace Dravinix
{
    public static class SphereEx
    {
        public static void DrawSphere(this Sphere sphere, Color color)
        {
            Gizmos.color = color;
            Gizmos.DrawWireSphere(sphere.Center, sphere.Radius);
        }
    }
}
