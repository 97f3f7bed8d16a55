/*
 * Extends FireData with a left-side byte flag plus launch position, Euler angles and speed
 * vectors.
 */
using UnityEngine;

public class BombFireData : FireData
{
	public byte IsLeft;
	public Vector3 Position;
	public Vector3 EulerAngles;
	public Vector3 Speed;
}
