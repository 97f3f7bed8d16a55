/*
 * Stores control-surface angles in a ScriptableObject keyed by string. Each RudderAngle entry
 * holds per-name maps for spoilers, horizontal trails, front horizontal trails and wings, plus a
 * single vertical trail angle.
 */
using System;
using UnityEngine;

[Serializable]
public class RudderAngle
{
    public StringVector3Dictionary Spoiler;
    public StringFloatDictionary HorizontalTrail;
    public StringFloatDictionary FrontHorizontalTrail;
    public StringFloatDictionary Wing;
    public float VerticalTrail;
}

[Serializable]
public class StringRudderAngleDictionary : SerializableDictionary<string, RudderAngle> { }

[CreateAssetMenu(fileName = "RudderAngleData.asset", menuName = "RudderAngleData", order = 2100)]
public class RudderAngleData : ScriptableObject
{
    public StringRudderAngleDictionary RudderAngles;
    public bool EnableSpeedDownEffect = true;
}
