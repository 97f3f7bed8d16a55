/*
 * Extends FireData with a target hash code, a left-side byte flag, and launch position and Euler
 * angles.
 */
using UnityEngine;

public class MissileFireData : FireData
{
    public byte TargetHashCode;
    public byte IsLeft;
    public Vector3 Position;
    public Vector3 EulerAngles;
}
