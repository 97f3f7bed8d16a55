/*
 * Predicts where the local player's bomb will land and draws it: a live impact marker, a ring of
 * possible impact points, and markers pinned to bombs already fired. Each LateUpdate,
 * ShowIndicator refreshes the cached player, then RefreshIndicator and PlacementScale rebuild the
 * display. CalcPlacementPoint steps along a gravity arc and raycasts each segment. It leaves the
 * path in CalcPosList, whose last entry is the impact point. Because every trajectory calculation
 * overwrites that shared list, callers must read CalcPosList.Last() right after each call.
 * OnBombFire and OnBombDestroy lock and release per-bomb markers by fire id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Photon;
using UnityEngine;

namespace Dravinix
{
    /// <summary>
    /// Scene singleton, created by Init, that drives both the aiming display and the markers for
    /// bombs in flight.
    /// </summary>
    public class BombIndicatorMgr : MonoSingleton<BombIndicatorMgr>
    {
        /// <summary>
        /// Serves as the live impact marker and as the template that per-bomb markers are cloned
        /// from.
        /// </summary>
        public BombIndicator indicator;
        /// <summary>
        /// Cached by ShowIndicator each frame; stays null until a player plane with a bomb is
        /// found.
        /// </summary>
        private PlayerPlaneAction _player;

        /// <summary>
        /// Markers for fired bombs; an entry with InLock false is idle and is reused before a new
        /// clone is made.
        /// </summary>
        public List<BombIndicator> LockedBombIndicatorCache;
        public BoundingEllipse CircleRender;
        /// <summary>
        /// Two distance/width pairs: the ring width is interpolated between them by the ring
        /// centre's distance from the plane.
        /// </summary>
        public float PlacementDisMin = 100f;
        public float PlacementScaleMin = 1f;
        public float PlacementDisMax = 2000f;
        public float PlacementScaleMax = 10f;

        public float CurDistance;

        /// <summary>计算投弹点列表</summary>
        public List<Vector3> CalcPosList = new List<Vector3>();

        public List<GameObject> PlacementList = new List<GameObject>();

        private float blastArea;

        /// <summary>
        /// Intermediate values of the most recent CalcPlacementPoint call, kept as public fields.
        /// </summary>
        public float CalcHeight;
        public float CalcGravitySpeedUp;
        public float CalcTime;
        public Vector3 CalcSpeed;

        /// <summary>
        /// Returns the right bomb mount while the left one is not reloaded, and the left mount
        /// otherwise.
        /// </summary>
        private Transform _playerBombTrans
        {
            get
            {
                if (!_player.LeftBombReloaded)
                {
                    return _player.RightBombParent.transform;
                }

                return _player.LeftBombParent.transform;
            }
        }

        /// <summary>
        /// Reuses an idle cached marker or clones the template, then locks it at the impact point
        /// predicted from the release speed.
        /// </summary>
        public void OnBombFire(int fireId, Vector3 speed)
        {
            BombIndicator enableInd = LockedBombIndicatorCache.Find(o => o.InLock == false);
            if (enableInd == null)
            {
                enableInd = Instantiate(indicator, transform);
                LockedBombIndicatorCache.Add(enableInd);
            }

            enableInd.gameObject.SetActive(true);
            // Detaching from the manager keeps the marker at its world impact point while the
            // manager follows the plane.
            enableInd.transform.SetParent(null);
            CalcPlacementPoint(speed);
            // With no predicted path, the marker falls back to the live marker's current position.
            if (CalcPosList.Count > 0)
                enableInd.SetFireIdAndLock(fireId, CalcPosList.Last());
            else
                enableInd.SetFireIdAndLock(fireId, indicator.transform.position);
            // CalcPlacementPoint above overwrote the shared path with the fired bomb's arc, so the
            // live aim is rebuilt at once.
            RefreshIndicator();
        }

        /// <summary>
        /// Returns the first marker with this fire id under the manager and unlocks it, so
        /// OnBombFire can reuse it later.
        /// </summary>
        public void OnBombDestroy(int fireId)
        {
            var ind = LockedBombIndicatorCache.Find(o => o.FireId == fireId);
            if (ind != null)
            {
                ind.transform.SetParent(this.transform);
                ind.SetUnLock();
            }
        }

        protected override void Construct()
        {
            // The live marker starts hidden; RefreshIndicator hides it again whenever no path is
            // found.
            indicator.gameObject.SetActive(false);
        }

        protected override void Release()
        {
        }

        /// <summary>
        /// Creates the manager from its prefab, but only once and only in game modes that allow
        /// bombs.
        /// </summary>
        public static void Init()
        {
            if (MonoSingleton<BombIndicatorMgr>.Exist())
            {
                return;
            }

            if (!Base.EF5.GameModeHelper.CanUseBomb(BattleContext.GameMode))
            {
                return;
            }

            Instantiate(Loader.EtcUnitPrefabLoader("BombIndicatorMgr"));
        }

        /// <summary>
        /// Outside a game room this returns true without touching _player. Otherwise it also
        /// refreshes _player and returns false during the entry animation, or when there is no
        /// living plane with a bomb ready.
        /// </summary>
        private bool ShowIndicator()
        {
            if (!GameRoomMgr.Exist())
            {
                return true;
            }

            if (MonoSingleton<EnterAnimMgr>.Inst.IsPlaying || BattleContext.CurrentPlayer == null)
            {
                return false;
            }

            _player = BattleContext.CurrentPlayer.Action as PlayerPlaneAction;
            if (_player == null || !_player.IsBombReady ||
                !_player.IsAlive)
            {
                return false;
            }

            return true;
        }

        private void LateUpdate()
        {
            // ShowIndicator runs before the bomb-camera check so the cached player stays current
            // even while the ring is hidden.
            var showIndicator = ShowIndicator();
            //展示时不显示投弹指示器
            if (CameraManager.Inst.CurrentCamera == CameraManager.Inst.BombCamera)
            {
                CircleRender.gameObject.SetActive(false);
                return;
            }
            
            // The ring is toggled only when its state changes.
            if (CircleRender.gameObject.activeSelf != showIndicator)
            {
                CircleRender.gameObject.SetActive(showIndicator);
            }

            if (showIndicator == false) return;
                     
            RefreshIndicator();
            PlacementScale(); 
        }

        /// <summary>
        /// Widens the ring outline with distance. With the defaults (100→1, 2000→10), a centre 1050
        /// away gives 1 + 9/1900 × 950 = 5.5.
        /// </summary>
        private void PlacementScale()
        {
            if (CalcPosList.Count < 0 || _player == null)
            {
                return; 
            }  
            CurDistance = Vector3.Distance(CircleRender.center, _player.transform.position); 
            if (CurDistance < PlacementDisMin)
            {
                CircleRender.axisWidth = PlacementScaleMin; 
                return; 
            } 
            if (CurDistance > PlacementDisMax)
            {
                CircleRender.axisWidth = PlacementScaleMax;
                return;
            } 

            var gradient = (PlacementScaleMax - PlacementScaleMin) / (PlacementDisMax - PlacementDisMin);
            var width = PlacementScaleMin + gradient * (CurDistance - PlacementDisMin);
            width = Mathf.Max(PlacementScaleMin, Mathf.Min(width, PlacementDisMax));  
            CircleRender.axisWidth = width;
        }

        /// <summary>
        /// Moves the manager onto the plane and rebuilds the ring and the live marker from fresh
        /// trajectories.
        /// </summary>
        private void RefreshIndicator()
        {
            if (_player != null)
            {
                Transform planeTrans = _player.transform;
                // The marker is rescaled only when the blast area changes; a blast area of 40
                // gives a uniform scale of 5.
                if (!Mathf.Approximately(blastArea, _player.BombProperty.BlastArea))
                {
                    indicator.transform.localScale = _player.BombProperty.BlastArea / 8f * Vector3.one;
                    blastArea = _player.BombProperty.BlastArea; 
                }

                transform.position = planeTrans.position;
                // Only the yaw is copied, so the manager turns with the plane's heading but not
                // its pitch or roll.
                transform.EulerAnglesY(planeTrans.eulerAngles.y);
                const int angleDivision = 12;
                // With 12 divisions each step is π/6, that is 30 degrees of release angle.
                const float angleSpace = Mathf.PI * 2 / angleDivision;
                CircleRender.points.Clear();

                // Every placement object is hidden on each refresh, and nothing in this method
                // shows them again.
                foreach (var item in PlacementList)
                {
                    item.gameObject.SetActive(false);
                }
               
                if (_player.CanShowBombArea())
                {
                    // Sweeps release angles from −π upward in π/6 steps. The impact point of each
                    // angle becomes one ellipse point, and paths with no points are skipped.
                    var tem = -Mathf.PI;
                    while (tem < Mathf.PI)
                    {
                        CalcPlacementPoint(_player.GetBombSpeed(true, tem));
                        tem += angleSpace;
                        if (CalcPosList.Count > 0)
                            CircleRender.points.Add(CalcPosList.Last());
                    }

                    CircleRender.GenerateEllipse();
                }

                // The ring sweep above overwrote the shared path, so the aimed trajectory is
                // computed last and read right after.
                CalcSpeed = _player.GetBombSpeed(false, 999);

                CalcPlacementPoint(CalcSpeed);
                if (CalcPosList.Count > 0)
                {
                    indicator.UpdatePosition(CalcPosList.Last());
                    indicator.SetLaunchState(_player.CanLunchBomb());
                }
                else
                    indicator.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 计算投弹点
        /// </summary>
        private void CalcPlacementPoint(Vector3 planeSpeed)
        {
            // The list is cleared first, so an empty list is how callers learn there is no result.
            CalcPosList.Clear();
            if (_player == null || _playerBombTrans == null)
            {
                return;
            }
            
            // The height is the mount's world y, so the fall time targets y = 0; the raycasts
            // below catch ground above that level.
            CalcHeight = _playerBombTrans.position.y;
            CalcGravitySpeedUp = Mathf.Abs(_player.BombProperty.Gravity);
            var vy = (Mathf.Abs(planeSpeed.y));
            
            //获得时间
            if (planeSpeed.y > 0)
            {
                // Solves h + v·t − g·t²/2 = 0 for the positive root using the signed vertical
                // speed v. For example, v = 0, g = 10 and h = 500 give t = √10000 / 10 = 10.
                CalcTime = (vy + Mathf.Sqrt(vy * vy + 2 * CalcGravitySpeedUp * CalcHeight)) / CalcGravitySpeedUp; 
            }
            else
            {
                CalcTime = (-vy + Mathf.Sqrt(vy * vy + 2 * CalcGravitySpeedUp * CalcHeight)) / CalcGravitySpeedUp;
            }

            const int divide = 20;
            // Splits the fall into about 20 steps of at least 0.05 s each; for a 10 s fall, each
            // step is 0.5 s.
            var delta = Mathf.Max(CalcTime / divide, 0.05f);
            // The path starts BombDownDis above the mount.
            var basePos = _playerBombTrans.position + Vector3.up * BombTrace.BombDownDis;
            var t = 0.0f;
            // Each pass adds a start point, then either the hit point (and stops) or an end point.
            // Time also advances once more at the bottom of the pass, so one step between passes
            // is not covered by the main cast.
            while (t <= CalcTime)
            {
                var startPos = basePos + planeSpeed * t + Vector3.down * CalcGravitySpeedUp * t * t / 2;
                CalcPosList.Add(startPos);
                t = Mathf.Min(t + delta, CalcTime);
                var endPos = basePos + planeSpeed * t + Vector3.down * CalcGravitySpeedUp * t * t / 2;
                var hitObject = GetGameObjectBetweenPoints(startPos, endPos, out var hitPos);
                // This cast spans the step skipped between the previous pass's end point and this
                // pass's start point.
                if (hitObject == null && CalcPosList.Count >= 2)
                {
                    hitObject = GetGameObjectBetweenPoints(CalcPosList[CalcPosList.Count - 2], startPos, out hitPos);
                }
                
                if (hitObject != null)
                {
                    // The hit point ends the path, so Last() is the impact point.
                    CalcPosList.Add(hitPos);
                    break;
                }
                
                CalcPosList.Add(endPos);
                // Stops once t reaches the fall time, so the final point is the arc at y = 0.
                if (Mathf.Approximately(t, CalcTime) || t >= CalcTime)
                {
                    break;
                }

                t = Mathf.Min(t + delta, CalcTime);
            }
        }

        /// <summary>
        /// 计算两个点之间是否有物体并
        /// </summary>
        GameObject GetGameObjectBetweenPoints(Vector3 start, Vector3 end, out Vector3 hitPos)
        {
            // Casts a ray along the segment, limited to its length, and reports the first collider
            // and where it was struck; hitPos stays zero when nothing is hit.
            hitPos = Vector3.zero;
            Ray ray = new Ray(start, (end - start).normalized);
            RaycastHit hit;
            float distance = Vector3.Distance(start, end);
            // Only these four named layers count as ground for the prediction.
            LayerMask mask = LayerMask.GetMask("Water", "Default", "Hangar", "ReflectTerrain");
            if (Physics.Raycast(ray, out hit, distance, mask))
            {
                if (hit.collider != null)
                {
                    hitPos = hit.point;
                    return hit.collider.gameObject;
                }
            }

            return null;
        }
    }
}
