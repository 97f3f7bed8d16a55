/*
 * Bounding sphere of a box, centered on the box with a radius of half its diagonal; a box of size
 * (2, 2, 1) has diagonal 3 and so radius 1.5.
 */
using System;
using UnityEngine;

namespace Dravinix
{
    [Serializable]
    public struct Sphere
    {
        public Vector3 Center;
        public float Radius;

        public Sphere(Bounds bounds)
        {
            Center = bounds.center;
            Radius = Vector3.Distance(bounds.max, bounds.min) / 2;
        }
    }
}
