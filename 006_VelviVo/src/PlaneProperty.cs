/*
 * Holds a plane's numeric stats on top of the shared unit stats, stored in obscured number types,
 * covering energy, speeds, damage reductions, stunt range and energy scales, and teammate bonuses.
 * Every initialised field starts at 0 except Acceleration, which starts at 50.
 */
using System;
using Dravinix.ObscuredTypes;

[Serializable]
public class PlaneProperty : UnitProperty
{
    public ObscuredFloat MaxEnergy = 0;
    public ObscuredInt PlaneLevel = 0;

    public ObscuredFloat baseMaxSpeed = 0;
    public ObscuredFloat MaxSpeed = 0;
    public ObscuredFloat NormalSpeed = 0;
    public ObscuredFloat MinSpeed = 0;
    public ObscuredFloat RotateSpeed = 0;
    public ObscuredFloat Acceleration = 50;
    public ObscuredFloat MotionConsumeReduce = 0;
    public ObscuredFloat DodgeMotionSpd = 0;

    /// <summary>
    /// These three fields have no initializer.
    /// </summary>
    public ObscuredFloat EnergyAddPerSec;
    public ObscuredFloat MissileDmgReduce;
    public ObscuredFloat CannonDmgReduce;
    public ObscuredFloat Aero_DmgRdc = 0;

    public ObscuredFloat SpeedScaleOnClimb = 0;
    public ObscuredFloat EnergyConsumeSubScaleOnAcc = 0;
    public ObscuredFloat SpeedDownScaleOnDecelerate = 0;

    public ObscuredFloat AllStuntRangeAddScale = 0;
    public ObscuredFloat RollStuntRangeAddScale = 0;
    public ObscuredFloat PitchStuntRangeAddScale = 0;
    public ObscuredFloat BackflipStuntRangeAddScale = 0;

    public ObscuredFloat AllStuntEnergySubScale = 0;
    public ObscuredFloat RollStuntEnergySubScale = 0;
    public ObscuredFloat PitchStuntEnergySubScale = 0;
    public ObscuredFloat BackflipStuntEnergySubScale = 0;

    public ObscuredFloat TeammateMTraceAbilityAddScale = 0;
    public ObscuredFloat MTraceAbilityAddScaleByTeammate = 0;
    public ObscuredFloat TeammateMTraceAbilityAddArea = 0;

    public ObscuredFloat TeammateCPrecisionAddScale = 0;
    public ObscuredFloat CPrecisionAddScaleByTeammate = 0;
    public ObscuredFloat TeammateCPrecisionAddArea = 0;
}
