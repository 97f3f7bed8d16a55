/*
 * Serializable record that holds only a ship island's hit points and can be printed for logging.
 */
using System;
using UnityEngine;

[Serializable]
public class ShipIslandAttr
{
    public int hp;

    public override string ToString()
    {
        return $"[ShipIslandAttr: hp={hp}]";
    }
}
