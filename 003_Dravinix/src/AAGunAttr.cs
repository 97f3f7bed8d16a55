/*
 * Holds one level's stats for an anti-aircraft gun as a serializable data record, with no behavior
 * beyond a ToString that prints all eleven fields in declaration order for logging.
 */
using System;
using UnityEngine;

[Serializable]
public class AAGunAttr
{
    public int level;
    public int hp;
    public float damage;
    public float hotThreshold;
    public float fireRange;
    public float frequency;
    public float speed;
    public float precision;
    public float minInterval;
    public float maxInterval;
    public int gold;

    public override string ToString()
    {
        return $"[AAGunAttr: level={level}, hp={hp}, damage={damage}, hotThreshold={hotThreshold}, fireRange={fireRange}, frequency={frequency}, speed={speed}, precision={precision}, minInterval={minInterval}, maxInterval={maxInterval}, gold={gold}]";
    }
}
