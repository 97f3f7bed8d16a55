/*
 * Holds the stats shared by units, covering interference, armour recovery, hit points and bonuses
 * tied to energy or armour levels.
 */
using System;
using Dravinix.ObscuredTypes;

[Serializable]
public class UnitProperty
{
    public ObscuredFloat InterferMTraceAbility = 0;
    public ObscuredFloat InterferMLockRng = 0;
    public ObscuredFloat InterferMLockSpd = 0;
    public ObscuredFloat ArmorRecoverPerSec = 0;

    public ObscuredFloat OriginalHP;
    public ObscuredFloat ExtraHP;

    /// <summary>
    /// Recomputed on every read as the float sum of the two parts.
    /// </summary>
    public float TotalHP { get { return (float)OriginalHP + (float)ExtraHP; } }

    public ObscuredFloat LowEnergy_EnergyRec = 0;
    public ObscuredFloat HighEnergy_DmgRdc = 0;
    public ObscuredFloat LowArmor_DmgRdc = 0;
    public ObscuredFloat HightEnergy_Atk = 0;
    public ObscuredFloat HighArmor_EnergyRec = 0;
}
