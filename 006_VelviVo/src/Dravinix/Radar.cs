/*
 * Draws radar arrows that point from the player's unit toward other units and toward capture
 * flags. Nothing changes while the game is paused. All arrows are hidden when the player unit is
 * missing or dead, or while the entry animation plays. Construct fixes one of two layouts. The
 * general mode pools arrows and assigns one per living unit, keyed by hash code, and also drives
 * the registered flag arrows. Fleet strike mode uses fixed pairs of arrows for destroyers,
 * carriers and planes, with one arrow per camp. These are rebound through SetUpRadarArrow and
 * refreshed through OnUpdate in a fixed order each frame.
 */
using System.Collections.Generic;
using Photon;
using UnityEngine;
using Dravinix.Base.EF5;

namespace Dravinix
{
    public class Radar : MonoSingleton<Radar>
    {
        /// <summary>
        /// Sets the number of arrows created up front for the general pool and the initial capacity
        /// of its map and queue.
        /// </summary>
        private static int PreInitSize = 5;
        private static ArrowBehaviour ArrowPrefab => Loader.ArrowRadarLoader();

        private readonly Vector3 _arrowLocalPosition = new Vector3(0, -50, 0);
        private readonly Vector3 _flagArrowLocalPosition = new Vector3(0, 0, 0);

        /// <summary>
        /// Holds the arrows assigned to units, keyed by each unit's hash code cast to int. Released
        /// arrows move to the available queue.
        /// </summary>
        private readonly Dictionary<int, ArrowBehaviour> _arrows = new Dictionary<int, ArrowBehaviour>(PreInitSize);
        private readonly Queue<ArrowBehaviour> _availableArrows = new Queue<ArrowBehaviour>(PreInitSize);

        /// <summary>
        /// Holds flag arrows keyed by flag index. Each is created once in RegisterFlag and is never
        /// returned to a pool; it is only scaled to zero while not needed.
        /// </summary>
        private readonly Dictionary<int, ArrowBehaviour> _flagArrows = new Dictionary<int, ArrowBehaviour>(3);
        
        
        /// <summary>
        /// Each fleet strike list holds two arrows: index 0 serves camp 1 and index 1 serves camp
        /// 2.
        /// </summary>
        private readonly List<ArrowBehaviour> _destroyerArrows = new List<ArrowBehaviour>(2); // 驱逐舰箭头
        private readonly List<ArrowBehaviour> _carrierArrows = new List<ArrowBehaviour>(2);    // 航母箭头
        private readonly List<ArrowBehaviour> _planeArrows = new List<ArrowBehaviour>(2);      // 飞机箭头

        
        private bool _isFleetStrikeMode;
        /// <summary>
        /// Arrows are shown only when the units manager exists, the player unit is present and
        /// alive, and no entry animation is playing.
        /// </summary>
        private bool NeedDisplayArrows()
        {
            if (BattlefieldUnitsMgr.Exist() 
                && BattlefieldUnitsMgr.Inst.PlayerUnitManager != null 
                && BattlefieldUnitsMgr.Inst.PlayerUnitManager.Action.IsAlive)
            {
                if (EnterAnimMgr.Inst.IsPlaying)
                {
                    return false;
                }
                return true;
            }

            return false;
        }

        private void HideAllArrow()
        {
            foreach (var arrow in _arrows.Values)
            {
                arrow.Visible = false;
            }
            foreach (var arrow in _flagArrows.Values)
            {
                arrow.Visible = false;
            }
            foreach (var arrow in _destroyerArrows)
            {
                arrow.Visible = false;
            }
            foreach (var arrow in _carrierArrows)
            {
                arrow.Visible = false;
            }
            foreach (var arrow in _planeArrows)
            {
                arrow.Visible = false;
            }
            
        }

        private void Update()
        {
            // While paused, every arrow stays exactly as it was instead of being hidden.
            if (TimeEx.IsPaused)
            {
                return;
            }
            
            if (!NeedDisplayArrows())
            {
                // Hidden arrows in the general map keep their unit assignment; only their
                // visibility changes.
                HideAllArrow();
                return;
            }

            // 编队突袭
            if (_isFleetStrikeMode)
            {
                // Fleet strike mode uses its own fixed arrows and skips both the general pool and
                // the flag arrow updates.
                UpdateInFleetStrikeMode();
                return;
            }

            // Only living units that have no arrow yet get one. A unit keeps its arrow until that
            // arrow's OnUpdate returns false.
            foreach (var unit in BattlefieldUnitsMgr.Inst.GetOtherUnits())
            {
                if (unit.Action.IsAlive && 
                    !_arrows.ContainsKey((int) unit.HashCode))
                {
                    // AA导弹不需要显示在雷达上
                    if(BattleContext.GameMode == GameMode.AAMissileBattle &&  unit.Action is AAMissileAction){
                        continue;
                    }
                    
                    // In the air base mode, facilities whose NeedRadar returns false get no arrow.
                    // Units that are not facilities fall through and get one.
                    if (BattleContext.GameMode == GameMode.AirBaseShip )
                    {
                        var airBaseFacility = BattlefieldMgr.Inst.GetUnit(unit.HashCode) as AirBaseFacilityAgent;
                        if (airBaseFacility != null)
                        {
                            if (!airBaseFacility.NeedRadar())
                            {
                                continue;
                            }
                        }
                    }
                    
                    // A pooled arrow is reused when one is free; otherwise a new one is created,
                    // so the pool can grow beyond PreInitSize.
                    var arrow = _availableArrows.Count > 0 ? _availableArrows.Dequeue() : Instantiate(ArrowPrefab, transform);
                    arrow.transform.localPosition = _arrowLocalPosition;
                    arrow.SetUpRadarArrow(BattlefieldUnitsMgr.Inst.PlayerUnitManager, unit);
                    _arrows.Add((int) unit.HashCode, arrow);
                }
            }

            // An arrow that returns false is released to the pool. The loop breaks after one
            // removal because changing the dictionary invalidates the enumerator. Other finished
            // arrows wait for later frames, and the entries after the break are not updated in
            // this frame.
            foreach (var kv in _arrows)
            {
                var behaviour = kv.Value;
                if (!behaviour.OnUpdate())
                {
                    _arrows.Remove(kv.Key);
                    _availableArrows.Enqueue(behaviour);
                    break;
                }
            }

            // Flag arrows are toggled by scale instead of being released, so each flag keeps the
            // same arrow for the rest of this radar's life.
            foreach (var kv in _flagArrows)
            {
                var behaviour = kv.Value;
                if (!behaviour.OnUpdate())
                {
                    behaviour.transform.localScale = Vector3.zero;
                    continue;
                }
                behaviour.transform.localScale = Vector3.one;
            }
        }

        public void RegisterFlag(FlagHierarchyKeeper flagHierarchyKeeper)
        {
            // Registering the same flag index again does nothing.
            if (!_flagArrows.ContainsKey(flagHierarchyKeeper.FlagIndex))
            {
                var arrow = Instantiate(Loader.FlagArrowRadarLoader(), transform);
                arrow.transform.localPosition = _flagArrowLocalPosition;
                arrow.SetFlagArror(flagHierarchyKeeper);
                // The arrow starts at zero scale so it stays invisible until an Update pass finds
                // that its OnUpdate succeeds.
                arrow.transform.localScale = Vector3.zero;
                _flagArrows.Add(flagHierarchyKeeper.FlagIndex, arrow);
            }
        }
        
        // 更新编队突袭雷达
        private void UpdateInFleetStrikeMode()
        {
            CheckDestroyerRadar();
            CheckAircraftCarrierRadar();
            CheckPlane();
        }
        
        // 检查驱逐舰雷达
        private void CheckDestroyerRadar()
        {
            // curCamp maps the list index to camp 1 or camp 2.
            for (var index = 0; index < _destroyerArrows.Count; index++)
            {
                var curCamp = index + 1;
                var arrowBehaviour = _destroyerArrows[index];
                // Unity's object truth test is used here, so an arrow that has been destroyed is
                // skipped.
                if (!arrowBehaviour)
                {
                    continue;
                }
                UnitManager curDestroyer = null;
                // Picks the first living destroyer of this camp that is outside the camera view,
                // because destroyers already on screen need no arrow. The search runs every frame,
                // so the arrow can switch to another destroyer.
                foreach (var unit in BattlefieldUnitsMgr.Inst.GetOtherUnits())
                {
                    if (unit.SpecificType == SpecificType.Destroyer &&
                        unit.InfiniteBattleCamp == curCamp &&
                        unit.Action.IsAlive &&
                        !ArrowBehaviour.IsInCameraView(unit.transform.position))
                    {
                        curDestroyer = unit;
                        break;
                    }
                }

                if (!curDestroyer)
                {
                    arrowBehaviour.Visible = false;
                    continue;
                }
                
                //给箭头赋值unitmanager
                arrowBehaviour.SetUpRadarArrow(BattleContext.CurrentPlayer, curDestroyer);
                //更新箭头位置
                arrowBehaviour.OnUpdate() ;
            }
        }

        // 检查航母雷达
        private void CheckAircraftCarrierRadar()
        {
            for (var index = 0; index < 2; index++)
            {
                var curCamp = index + 1;
                var arrowBehaviour = _carrierArrows[index];
                if (!arrowBehaviour)
                {
                    continue;
                }

                // The carrier arrow is bound only when its target or source is missing or has been
                // destroyed. Destroyers and planes, by contrast, are looked up again every frame.
                if (!arrowBehaviour.TargetUnitManager || !arrowBehaviour.SrcUnitManager)
                {
                    var curAircraftCarrier = BattlefieldUnitsMgr.Inst.GetAircraftCarrier(curCamp);

                    // If this camp has no carrier, the arrow is left untouched for this frame.
                    if (curAircraftCarrier == null)
                    {
                        continue;
                    }
                    arrowBehaviour.SetUpRadarArrow(BattleContext.CurrentPlayer, curAircraftCarrier) ;
                }
                // A dead carrier hides its arrow but stays bound, because its target reference is
                // still set and the rebinding check above does not fire.
                if(arrowBehaviour.TargetUnitManager && arrowBehaviour.TargetUnitManager.Action.IsAlive)
                {
                    arrowBehaviour.OnUpdate() ;
                }
                else
                {
                    arrowBehaviour.Visible = false;
                }
            }
        }

        // 检查飞机位置
        private void CheckPlane()
        {
            for (var index = 0; index < 2; index++)
            {
                var curCamp = index + 1;
                var arrowBehaviour = _planeArrows[index];
                if (!arrowBehaviour)
                {
                    continue;
                }

                UnitManager curPlane = null;
                // Takes the first living bomber or fighter of this camp that is outside the camera
                // view. The arrow is rebound every frame, so it can switch to a different plane.
                foreach (var unit in BattlefieldUnitsMgr.Inst.GetOtherUnits())
                {
                    if (unit.InfiniteBattleCamp == curCamp)
                    {
                        if (unit.SpecificType == SpecificType.BombPlane ||
                            unit.SpecificType == SpecificType.FightPlane)
                        {
                            if (unit.Action.IsAlive && !ArrowBehaviour.IsInCameraView(unit.transform.position))
                            {
                                curPlane = unit;
                                break;
                            }
                        }
                    }
                }

                if (!curPlane)
                {
                    arrowBehaviour.Visible = false;
                    continue;
                }
                
                //给箭头赋值unitmanager
                arrowBehaviour.SetUpRadarArrow(BattleContext.CurrentPlayer, curPlane) ;
                //更新箭头位置
                arrowBehaviour.OnUpdate() ;
            }
        }

        // 初始化编队突袭雷达
        private void InitInFleetStrikeMode()
        {
            // Creates the six fleet strike arrows hidden, two per list, to match the two camps the
            // check methods loop over.
            for (var index = 0; index < 2; index++)
            {
                var arrow = Instantiate(ArrowPrefab, transform);
                arrow.Visible = false;
                _destroyerArrows.Add(arrow);
            }
            for (var index = 0; index < 2; index++)
            {
                var arrow = Instantiate(ArrowPrefab, transform);
                arrow.Visible = false;
                _carrierArrows.Add(arrow);
            }
            for (var index = 0; index < 2; index++)
            {
                var arrow = Instantiate(ArrowPrefab, transform);
                arrow.Visible = false;
                _planeArrows.Add(arrow);
            }
        }

        protected override void Construct()
        {
            // The mode is read once, so the choice of layout holds for this radar's lifetime.
            _isFleetStrikeMode = GameModeHelper.IsFleetStrikeMode(BattleContext.GameMode);
            if (_isFleetStrikeMode)
            {
                InitInFleetStrikeMode();
                return;
            }
            // Fills the general pool up front. Fleet strike mode leaves it empty because its
            // Update path never uses it.
            for (var i = 0; i < PreInitSize; ++i)
            {
                var arrow = Instantiate(ArrowPrefab, transform);
                arrow.Visible = false;
                _availableArrows.Enqueue(arrow);
            }
        }

        protected override void Release()
        {
        }
    }
}
