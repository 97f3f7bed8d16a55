using UnityEngine;


//震荡手雷
public class StunGrenadesTrace : MissileTrace
{
    /// <summary>
    /// 震荡手雷的目标都是会被影响的-不能传null
    /// </summary>
    /// <param name="fireId"></param>
    /// <param name="attackerUnitManager"></param>
    /// <param name="missileProperty"></param>
    /// <param name="startSpeed"></param>
    /// <param name="rotateSpeed"></param>
    /// <param name="targetUnitManager"></param>
    /// <param name="targetMissile"></param>
    /// <param name="isLocal"></param>
    public void SetUpStunGrenades(short fireId, UnitManager attackerUnitManager, MissileProperty missileProperty, float startSpeed, Vector3 rotateSpeed,
        UnitManager targetUnitManager, MissileTrace targetMissile,bool isLocal)
    {
        // Must be set before SetUp, which reads it to skip the model swap and the trail effect.
        _isStunGrenades = true;
        SetUp(fireId, attackerUnitManager, missileProperty, startSpeed, rotateSpeed, targetUnitManager, targetMissile);
    }
}
