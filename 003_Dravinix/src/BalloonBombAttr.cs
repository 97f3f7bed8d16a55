/*
 * Serializable per-level stats for a balloon bomb: integer armor, damage and gold, with a ToString
 * for logging.
 */
using System;
using UnityEngine;

[Serializable]
public class BalloonBombAttr
{
    public int level;
    public int armor;
    public int damage;
    public int gold;

    public override string ToString()
    {
        return $"[BalloonBombAttr: level={level}, armor={armor}, damage={damage}, gold={gold}]";
    }
}
