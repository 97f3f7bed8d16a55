/*
 * Shows direction arrows for missiles that threaten the player's unit and plays a missile warning
 * that repeats faster as a missile gets closer. Callers add and remove missile traces through the
 * register methods. Each frame, Update checks every trace to see whether it threatens the player.
 * A new threat borrows a pooled ArrowBehaviour. The arrow goes back to the available queue when
 * its trace stops threatening or the arrow reports that it has finished.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix.Base.EF5;

namespace Dravinix
{
    public class MissileRadar : MonoSingleton<MissileRadar>
    {
        /// <summary>
        /// Sets the initial capacity of the arrow map and queue, and the number of arrows created
        /// up front outside fleet strike mode.
        /// </summary>
        private static int PreInitSize = 5;
        /// <summary>
        /// In fleet strike mode, at most this many missile arrows are shown at once, as enforced by
        /// IsArchiveMaxCount.
        /// </summary>
        private static int LimitSameTimeTraceCount  = 2;
        /// <summary>
        /// This is compared against a squared distance, which avoids a square root, so untargeted
        /// missiles within 3000 units can trigger a warning.
        /// </summary>
        private static float WarningDistance = 9000000f; // (3000)^2
        /// <summary>
        /// Maximum angle in degrees between a missile's forward direction and the direction to the
        /// player for an untargeted missile to count as heading toward the player.
        /// </summary>
        private static float WaringAngle = 60.0f;

        private ArrowBehaviour MissileArrowPrefab => Loader.MissileArrowRadarLoader();

        private bool _isFleetStrikeMode;
        private readonly Vector3 _arrowLocalPosition = new Vector3(0, -50, 0);
        /// <summary>
        /// Maps each alerting trace to the arrow assigned to it. Arrows move between this map and
        /// the available queue as traces start and stop alerting.
        /// </summary>
        private readonly Dictionary<MissileTrace, ArrowBehaviour> _missileArrows = new Dictionary<MissileTrace, ArrowBehaviour>(PreInitSize);
        private readonly Queue<ArrowBehaviour> _availableMissileArrows = new Queue<ArrowBehaviour>(PreInitSize);
        private readonly List<MissileTrace> _traces = new List<MissileTrace>();
        public List<MissileTrace> Traces => _traces;

        private float _lastAlertTime;
        /// <summary>
        /// Minimum time before the next warning may play. It starts at 0.1 seconds and afterwards
        /// holds the interval computed by the last warning that played.
        /// </summary>
        private float _lastAlertIntevalTime = 0.1f;
        public MissileWarning MissileWarning;

        protected override void Construct()
        {
            // The mode is read once, so it stays fixed for this radar's lifetime and also decides
            // how many arrows are created below.
            _isFleetStrikeMode = GameModeHelper.IsFleetStrikeMode(BattleContext.GameMode);
            var capacity = _isFleetStrikeMode ? LimitSameTimeTraceCount : PreInitSize;
            for (var i = 0; i < capacity; ++i)
            {
                var arrow = Instantiate(MissileArrowPrefab, transform);
                arrow.Visible = false;
                _availableMissileArrows.Enqueue(arrow);
            }
        }

        protected override void Release()
        {
        }

        public void RegisterMissile(MissileTrace trace)
        {
            _traces.Add(trace);
        }

        public void UnRegisterMissile(MissileTrace trace)
        {
            var index = _traces.IndexOf(trace);
            if (index >= 0)
            {
                _traces.RemoveAt(index);
            }
        }

        private void HideAllArrow()
        {
            foreach (var arrow in _missileArrows.Values)
            {
                arrow.Visible = false;
            }
        }

        /// <summary>
        /// Only fleet strike mode caps the number of arrows; in other modes this is always false.
        /// For example, with two arrows already visible, cnt is 2 and no new arrow is assigned.
        /// </summary>
        private bool IsArchiveMaxCount(int cnt)
        {
            return _isFleetStrikeMode && cnt >= LimitSameTimeTraceCount;
        }
        
        private void Update()
        {
            // Once the game is over, arrows keep their last state and no more warnings play.
            if (BattleManager.IsGameOver)
            {
                return;
            }
            var playerUnitManager = BattlefieldUnitsMgr.Inst.PlayerUnitManager;
            // Without a living player unit there is nothing to point from, so every arrow is
            // hidden. Only fleet strike mode also returns the arrows to the queue and clears the
            // map, so its small capped set can be assigned again.
            if (playerUnitManager == null || !playerUnitManager.Action.IsAlive)
            {
                HideAllArrow();
                if (_isFleetStrikeMode && _missileArrows.Count > 0)
                {
                    foreach (var arrow in _missileArrows)
                    {
                        var instance = arrow.Value;
                        _availableMissileArrows.Enqueue(instance);
                    }
                    _missileArrows.Clear();
                }

                return;
            }

            // Counts the arrows already showing, so the cap covers both existing arrows and those
            // added later in this frame.
            var curInstanceCnt = 0;
            if (_isFleetStrikeMode)
            {
                foreach (var kv in _missileArrows)
                {
                    if (kv.Value.Visible)
                    {
                        curInstanceCnt += 1;
                    }
                }
            }
            var alertCnt = 0;
            foreach (var trace in _traces)
            {
                var shouldAlert = false;
                // A missile aimed at the player always alerts. A missile with no target alerts
                // only if neither the player nor a teammate fired it, and it is both within range
                // and pointed roughly at the player.
                if (trace.TargetUnitManager == playerUnitManager)
                {
                    shouldAlert = true;
                }
                else if (trace.TargetUnitManager == null && trace.Attacker != playerUnitManager && !BattleContext.IsTeammate(trace.Attacker, playerUnitManager))
                {
                    var delta = playerUnitManager.Keeper.Model.position - trace.transform.position;
                    if (Vector3.SqrMagnitude(delta) < WarningDistance &&
                        Vector3.Angle(trace.transform.forward, delta) < WaringAngle)
                    {
                        shouldAlert = true;
                    }
                }

                if (shouldAlert)
                {
                    // A trace that already has an arrow keeps it. A new arrow comes from the
                    // queue, or is instantiated if the queue is empty. Once the fleet strike cap
                    // is reached no arrow is added, but the warning below still plays.
                    if (!_missileArrows.ContainsKey(trace) && !IsArchiveMaxCount(curInstanceCnt + alertCnt))
                    {
                        var instance = _availableMissileArrows.Count > 0 ? _availableMissileArrows.Dequeue() : Instantiate(MissileArrowPrefab, transform);
                        instance.transform.localPosition = _arrowLocalPosition;
                        instance.SetMissileArrow(playerUnitManager, trace.transform);
                        _missileArrows.Add(trace, instance);
                        alertCnt += 1;
                    }
                    var playerPos = playerUnitManager.Keeper.Model.position;
                    // This is called for every alerting trace, but MissileWaring limits how often
                    // the sound and on-screen warning actually appear.
                    MissileWaring((trace.transform.position - playerPos).sqrMagnitude, trace.Attacker.InfiniteBattleCamp);
                }
                else if (_missileArrows.ContainsKey(trace))
                {
                    // A trace that stops alerting hides its arrow and returns it to the queue at
                    // once.
                    var instance = _missileArrows[trace];
                    instance.Visible = false;
                    _missileArrows.Remove(trace);
                    _availableMissileArrows.Enqueue(instance);
                }
            }

            // Each arrow updates itself, and one that returns false is released to the queue. The
            // method returns right after a removal because changing the dictionary invalidates
            // this enumeration, so at most one arrow is released per frame.
            foreach (var kv in _missileArrows)
            {
                var behaviour = kv.Value;
                if (!behaviour.OnUpdate())
                {
                    _missileArrows.Remove(kv.Key);
                    _availableMissileArrows.Enqueue(behaviour);
                    return;
                }
            }
        }

        public void MissileWaring(float sqrDistance, int infinteBattleCamp)
        {
            // The interval scales with squared distance and is clamped to 0.12–1 seconds. A
            // missile 1000 units away gives 1,000,000 × 8E-7 = 0.8 s. One at 300 units gives
            // 0.072, which is raised to 0.12. One at 3000 units gives 7.2, which is cut to 1.
            var alertInteval = sqrDistance * 8E-7f;
            alertInteval = Mathf.Clamp(alertInteval, 0.12f, 1f);
            // The elapsed time is compared against the interval stored by the previous warning, so
            // a new interval only delays the next warning. As a result, nearer missiles repeat the
            // alert faster.
            if (Time.time - _lastAlertTime > _lastAlertIntevalTime)
            {
                UnitsAudioHelper.PlayUIClip("MissileIncomming",false);

                MissileWarning.ShowWarning(alertInteval, infinteBattleCamp);
                
                _lastAlertTime = Time.time;
                _lastAlertIntevalTime = alertInteval;
            }
        }
    }
}
