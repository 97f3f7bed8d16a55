/*
 * Keeps one on-screen target rectangle for each eligible, living unit other than the player's,
 * reusing rectangle objects from a queue. Construct pre-creates a few parked far above the parent.
 * Each LateUpdate assigns a rectangle to every qualifying unit that lacks one, keyed by the unit's
 * hash code, then updates them, recycling a rectangle whose update reports false. In the camp-flag
 * infinite battle mode, flag keepers get separate flag rectangles keyed by flag index; these are
 * created once and never recycled.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix.Base.EF5;
using Photon;
using GameController;

namespace Dravinix
{
    public class TargetRectMgr : MonoSingleton<TargetRectMgr>
    {
        private readonly Queue<TargetRect> _availableTargetRects
            = new Queue<TargetRect>(PreInitSize);

        private readonly Dictionary<int, TargetRect> _targetRects
            = new Dictionary<int, TargetRect>(PreInitSize);

        private readonly Dictionary<int, FlagTargetRect> _targetFlagTargetRects
            = new Dictionary<int, FlagTargetRect>();

        /// <summary>
        /// Sets how many rectangles Construct pre-creates and the starting capacity of the pool and
        /// the map.
        /// </summary>
        private static int PreInitSize = 5;

        private static TargetRect TargetRectPrefab => Loader.TargetRectLoader();

        private static FlagTargetRect FlagTargetRectPrefab => Loader.FlagTargetRectLoader();

        protected override void Construct()
        {
            for (int i = 0; i < PreInitSize; i++)
            {
                var spawnTargetRect = Instantiate(TargetRectPrefab, base.transform);
                // Parked 100000 units above the parent until InitTarget gives it a unit.
                spawnTargetRect.transform.localPosition = Vector3.up * 100000f;
                _availableTargetRects.Enqueue(spawnTargetRect);
            }
        }

        /// <summary>
        /// Returns null when the unit has no rectangle.
        /// </summary>
        public TargetRect GetTargetRect(int actorNr)
        {
            if (!_targetRects.ContainsKey(actorNr))
            {
                return null;
            }
            return _targetRects[actorNr];
        }

        /// <summary>
        /// Camp-flag flags and fleet-strike radar units and flags never get one. Air base
        /// facilities get one if they are a defense facility or type 10101; otherwise only once
        /// their HP progress drops below 1. Air base drones get one only after more than 3 seconds
        /// of real time since creation. All other units qualify.
        /// </summary>
        private bool CanHasTargetRect(GameMode gameMode, UnitManager unitManager)
        {
            if (gameMode == GameMode.PHOTON_INFINITE_BATTLE_CAMPFLAG && unitManager.SpecificType == SpecificType.Flag)
            {
                return false;
            }

            if (GameModeHelper.IsFleetStrikeMode(gameMode) &&
                (unitManager.SpecificType == SpecificType.RadarUnit ||
                 unitManager.SpecificType == SpecificType.Flag))
            {
                return false;
            }

            if (unitManager.Action is AirBaseFacilityAction airbaseFacilityAction)
            {
                if ((int)airbaseFacilityAction.FacilityType == 10101
                    || CfgDataCollection.GetAirbaseFacilityCfgData().IsDefenseFacility(
                        (int)airbaseFacilityAction.FacilityType))
                {
                    return true;
                }

                return airbaseFacilityAction.GetHpProgress() < 1;
            }
            else
            {
                var actor = unitManager.HashCode;
                if (BattlefieldMgr.Inst.GetUnit(actor) is AirbaseDroneAgent airbaseDroneAgent)
                {
                    return airbaseDroneAgent.CreateTime + 3f < Time.realtimeSinceStartup;
                }
            }

            return true;
        }

        private void LateUpdate()
        {
            IEnumerable<UnitManager> otherUnits = BattlefieldUnitsMgr.Inst.GetOtherUnits();
            foreach (var unitManager in otherUnits)
            {
                if (!CanHasTargetRect(BattleContext.GameMode, unitManager))
                {
                    continue;
                }

                if (!unitManager.Action.IsAlive)
                {
                    continue;
                }

                // A unit keeps the rectangle it already has, so each hash code maps to at most one
                // rectangle.
                if (_targetRects.ContainsKey(unitManager.HashCode))
                {
                    continue;
                }

                TargetRect targetRect;
                // The pool grows on demand when the pre-created rectangles run out; rectangles are
                // never destroyed here.
                if (_availableTargetRects.Count > 0)
                {
                    targetRect = _availableTargetRects.Dequeue();
                }
                else
                {
                    targetRect = Instantiate(TargetRectPrefab, base.transform);
                    targetRect.transform.localPosition = Vector3.up * 100000f;
                }

                targetRect.InitTarget(unitManager);
                _targetRects.Add(unitManager.HashCode, targetRect);
            }

            if (BattleContext.GameMode == GameMode.PHOTON_INFINITE_BATTLE_CAMPFLAG && BattlefieldMgr.Inst.GameController)
            {
                var gameController = (BattlefieldMgr.Inst.GameController as InfiniteBattleCampFlagController);
                foreach (var flag in gameController.FlagKeepers)
                {
                    if (!_targetFlagTargetRects.ContainsKey(flag.FlagIndex))
                    {
                        var targetRect = Instantiate(FlagTargetRectPrefab, base.transform);
                        targetRect.transform.localPosition = Vector3.up * 100000f;
                        targetRect.InitTarget(flag);
                        _targetFlagTargetRects.Add(flag.FlagIndex, targetRect);
                    }
                }
            }

            // Removing from a Dictionary inside its foreach would break the enumeration, so the
            // loop stops right after the first removal. At most one rectangle is recycled per
            // frame, and rectangles after it in the loop are not updated in that frame.
            foreach (var targetRect in _targetRects)
            {
                var targetRectImage = targetRect.Value;
                var destroyed = !targetRectImage.UpdateTargetRect();
                if (!destroyed) continue;
                _targetRects.Remove(targetRect.Key);
                _availableTargetRects.Enqueue(targetRectImage);
                break;
            }

            // Flag rectangles ignore the update result and remain for the whole battle.
            foreach (var targetFlagTargetRect in _targetFlagTargetRects)
            {
                var targetRectImage = targetFlagTargetRect.Value;
                targetRectImage.UpdateTargetRect();
            }
        }

        protected override void Release()
        {
        }
    }
}
