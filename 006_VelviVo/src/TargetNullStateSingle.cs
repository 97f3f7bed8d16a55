/*
 * Retargets a plane to the nearest valid enemy on each tick. It skips retargeting while the
 * attack-ship state is running and for 3 seconds after it. GetTarget scans every battlefield unit
 * by squared distance, and IsTarget decides validity from the game mode, camp flag and teammate
 * status. AIExcute always returns false. The chosen transform, or null when no unit qualifies, is
 * written to both the entity and its plane action.
 */
using UnityEngine;
using Dravinix.Base.EF5;
using Dravinix;
using Photon;

public class TargetNullStateSingle : AIGlobalState
{
    /// <summary>
    /// Starts at zero, so targeting is also held off during the first 3 seconds of game time.
    /// </summary>
    private float _lastAIAttackShipTime = 0f;

    public override void AIEnter(AIEntity aiObj)
    {
        
    }

    public override bool AIExcute(ref AIEntity aiObj)
    {
        // While the last global state is the attack-ship one, this time is refreshed on each tick,
        // so the 3 second pause counts from that state's final tick.
        if (aiObj.sm.LastGlobalState is AIAttackShip)
        {
            _lastAIAttackShipTime = Time.time;
            return false;
        }

        if (Time.time - _lastAIAttackShipTime < 3f)
        {
            return false;
        }

        var trans = aiObj.AIObj.transform;

        aiObj.targetTransform = GetTarget(trans, aiObj.aiPlaneAction.UnitManager);

        aiObj.aiPlaneAction.target = aiObj.targetTransform;

        return false;
    }

    private Transform GetTarget(Transform me, UnitManager selfUnitManager)
    {
        var allUnits = MonoSingleton<BattlefieldUnitsMgr>.Inst.GetAllUnits();
        if (allUnits == null)
        {
            return null;
        }

        // A value of -1 marks that no candidate has been seen yet. The first match sets the
        // minimum, and later ones replace it only when strictly closer, so ties keep the earlier
        // unit.
        float minDist = -1f;
        Transform closestTarget = null;
        for (int i = 0; i < allUnits.Count; i++)
        {
            var unit = allUnits[i];
            if (IsTarget(selfUnitManager, unit))
            {
                float dist = Vector3.SqrMagnitude(unit.transform.position - me.position);
                if (minDist < 0f)
                {
                    minDist = dist;
                    closestTarget = unit.transform;
                }
                if (dist < minDist)
                {
                    minDist = dist;
                    closestTarget = unit.transform;
                }
            }
        }
        return closestTarget;
    }

    private bool IsTarget(UnitManager selfUnitManager, UnitManager otherUnitManager)
    {
        if(selfUnitManager == null || otherUnitManager == null)
        {
            return false;
        }
        // The game mode is read from GameRoomMgr here, not from BattleContext.
        var gameMode = MonoSingletonAC<GameRoomMgr>.Inst.GameMode;
        if (gameMode == GameMode.MISSION_BattlefieldDefend)
        {
            // In battlefield defend, these four unit types are never targets; any other
            // non-teammate is.
            var otherSpecificTypeType = otherUnitManager.SpecificType;
            if (otherSpecificTypeType == SpecificType.CAI || otherSpecificTypeType == SpecificType.XIE || otherSpecificTypeType == SpecificType.PAR || otherSpecificTypeType == SpecificType.SArmy)
            {
                return false;
            }
            return !BattleContext.IsTeammate(selfUnitManager, otherUnitManager);
        }
        else
        {
            bool isTarget = false;
            if (gameMode == GameMode.SIEGEWAR_BasePVE)
            {
                if (!BattleContext.IsTeammate(selfUnitManager, otherUnitManager))
                {
                    // Base PVE: alliance units target only enemy-camp units, while units of any
                    // other camp target every non-teammate.
                    if (selfUnitManager.UnitFlag == (int)Camp.ALLIANCE)
                    {
                        if (otherUnitManager.UnitFlag == (int)Camp.ENEMY)
                        {
                            isTarget = true;
                        }
                    }
                    else
                    {
                        isTarget = true;
                    }
                }
            }
            else if (gameMode == GameMode.SIEGEWAR_BaseEscort)
            {
                if (!BattleContext.IsTeammate(selfUnitManager, otherUnitManager))
                {
                    // Base escort: alliance units target only enemy-camp units, and units of any
                    // other camp target only alliance units.
                    if (selfUnitManager.UnitFlag == (int)Camp.ALLIANCE)
                    {
                        if (otherUnitManager.UnitFlag == (int)Camp.ENEMY)
                        {
                            isTarget = true;
                        }
                    }
                    else
                    {
                        if (otherUnitManager.UnitFlag == (int)Camp.ALLIANCE)
                        {
                            isTarget = true;
                        }
                    }
                }
            }
            else
            {
                // In any other mode, every non-teammate is a target.
                if (!BattleContext.IsTeammate(selfUnitManager, otherUnitManager))
                {
                    isTarget = true;
                }
            }

            return isTarget;
        }
    }

    public override void AIExit(AIEntity aiObj)
    {

    }
}
