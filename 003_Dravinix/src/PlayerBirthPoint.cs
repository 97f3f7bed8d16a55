/*
 * Serializable spawn point that returns random positions on the horizontal plane around point, at
 * a distance taken from minR and maxR.
 */
using System;
using UnityEngine;

namespace Dravinix
{
[Serializable]
public class PlayerBirthPoint
{
    public Vector3 point;
    public int minR = 0;
    public int maxR = 0;
    public Vector3 angle;

    public Vector3 GetRandomPoint()
    {
        // Both bounds are ints, so the integer overload runs with maxR exclusive; minR 2 and maxR
        // 5 give 2, 3 or 4, and equal bounds give minR.
        float len = UnityEngine.Random.Range(minR, maxR);
        var pos = UnityEngine.Random.insideUnitCircle;
        pos = pos.normalized * len;
        // The circle's y becomes the world z offset, so the result keeps point's height.
        return point + new Vector3(pos.x, 0, pos.y);
    }
}
}
