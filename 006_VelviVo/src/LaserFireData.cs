/*
 * Extends FireData with a single target position.
 */
using UnityEngine;

public class LaserFireData : FireData
{
    public Vector3 TargetPos;
}
