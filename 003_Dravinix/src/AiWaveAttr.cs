/*
 * Describes a wave as a list of entries, each pairing a level with an amount; ToString serializes
 * that list through MiniJSON.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;
using UnityEngine;

public class AiWaveUnit
{
    public int level;
    public int amount;

    public override string ToString()
    {
        return $"[AiWaveUnit: level={level}, amount={amount}]";
    }
}

public class AiWave
{
    /// <summary>
    /// Starts as an empty list rather than null, so entries can be added at once.
    /// </summary>
    public List<AiWaveUnit> unitList = new List<AiWaveUnit>();

    public override string ToString()
    {
        return $"[AiWave: unitList={Json.Serialize(unitList)}]";
    }
}
