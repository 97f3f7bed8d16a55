/*
 * Extends FireData with a single target position.
 */
using UnityEngine;

public class CloudBombFireData : FireData
{
    public Vector3 TargetPos;
}
