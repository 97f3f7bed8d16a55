/*
 * Holds serializable laser stats (damage, precision, range, speed, stay time and reload time) and
 * carries no level field.
 */
using System;
using UnityEngine;

[Serializable]
public class LaserAttr
{
    public float damage;
    public float precision;
    public float fireRange;
    public float speed;
    public float stayTime;
    public float reloadTime;

    public override string ToString()
    {
        return $"[LaserAttr: damage={damage}, precision={precision}, fireRange={fireRange}, speed={speed}, stayTime={stayTime}, reloadSpd={reloadTime}]";
    }
}
