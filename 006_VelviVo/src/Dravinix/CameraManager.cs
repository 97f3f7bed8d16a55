/*
 * Owns the scene's cameras and switches between them. ChangeToCamera disables the temp, main,
 * movie, bomb and watch cameras and enables the requested one. It then applies the map's far clip
 * plane and broadcasts MSG_SwitchWatchCamera, which BombCameraUtil listens to. Other systems reach
 * the current and main camera through CurrentCamera or through delegates that Construct hands to
 * AudioManager and AnimalController. ChangeToTempCamera starts a coroutine that shakes the temp
 * camera, lifts it over the map and then watches planes until another camera takes over, while
 * ShowMovieCamera and UnShowMovieCamera bracket movie playback and Update can mirror the movie
 * camera onto the main camera.
 */
using System.Collections;
using System.Collections.Generic;
using Dravinix.BattleEfx;
using Dravinix.Base.EF5;
using UnityEngine;
using System;

namespace Dravinix
{
    public class CameraManager : MonoSingleton<CameraManager>
    {
        /// <summary>
        /// 摄像机远点
        /// </summary>
        public static float FarClipPlane = 18000;

        /// <summary>
        /// 部分特殊模式下的远点
        /// </summary>
        public static float SuperFarClipPlane = 45000;

        public static float NearClipPlane = 2;

        /// <summary>
        /// Starts at 0, below NearClipPlane, which marks it as not yet computed.
        /// </summary>
        private float _finalFarClipPlane;

        private float FinalFarClipPlane
        {
            get
            {
                if (_finalFarClipPlane < NearClipPlane)
                {
                    // Chosen once from the terrain on first use: the three listed maps get
                    // SuperFarClipPlane, any other map FarClipPlane.
                    _finalFarClipPlane = BattleContext.TerrainName == TerrainName.MapGkci2 ||
                                         BattleContext.TerrainName == TerrainName.MapGkci3 ||
                                         BattleContext.TerrainName == TerrainName.MapGkci4
                        ? SuperFarClipPlane
                        : FarClipPlane;
                }

                return _finalFarClipPlane;
            }
        }

        [ShowInInspector] private Camera _currentCamera;

        public Camera UICamera;

        public Camera MainCamera;

        public Camera TempCamera;

        public Camera MovieCamera;

        public Camera BombCamera;

        public Camera WatchCamera;

        public Camera CurrentCamera
        {
            get
            {
                // Reading this with no current camera switches to the temp camera, which disables
                // the others and broadcasts the switch message.
                if (_currentCamera == null)
                {
                    ChangeToCamera(tempCamera);
                }

                return _currentCamera;
            }
        }

        public Camera tempCamera
        {
            get { return TempCamera; }
        }

        public Camera movieCamera
        {
            get { return MovieCamera; }
        }

        public Camera mainCamera
        {
            get { return MainCamera; }
        }

        public Camera bombCamera
        {
            get { return BombCamera; }
        }

        public Camera watchCamera
        {
            get { return WatchCamera; }
        }

        /// <summary>
        /// Handed out as delegates in Construct, so callers get the camera at call time rather than
        /// a stored reference.
        /// </summary>
        private Camera GetCurrentCamera()
        {
            return CurrentCamera;
        }

        private Camera GetMainCamera()
        {
            return mainCamera;
        }

        protected override void Construct()
        {
            tempCamera.farClipPlane = FinalFarClipPlane;
            movieCamera.farClipPlane = FinalFarClipPlane;
            tempCamera.nearClipPlane = NearClipPlane;
            movieCamera.nearClipPlane = NearClipPlane;
            AudioManager.GetCurrentCamera = GetCurrentCamera;
            AnimalController.GetMainCamera = GetMainCamera;
        }

        protected override void Release()
        {
            AudioManager.GetCurrentCamera = null;
            AnimalController.GetMainCamera = GetMainCamera;
        }

        public void ChangeToCamera(Camera newCamera)
        {
            if (newCamera == null)
            {
                return;
            }

            // Leaving the temp camera puts it back under this transform, since PlayerDieCameraMove
            // may have parented it to _tempParent.
            if (_currentCamera == tempCamera
                && newCamera != tempCamera)
            {
                tempCamera.transform.parent = transform;
            }

            // Disabling the current camera first also covers one outside the five known cameras;
            // UICamera is never touched.
            if (_currentCamera)
            {
                _currentCamera.enabled = false;
            }

            if (tempCamera)
            {
                tempCamera.enabled = false;
            }

            if (mainCamera)
            {
                mainCamera.enabled = false;
            }

            if (movieCamera)
            {
                movieCamera.enabled = false;
            }

            if (bombCamera)
            {
                bombCamera.enabled = false;
            }

            if (watchCamera)
            {
                watchCamera.enabled = false;
            }

            // Enabled before the broadcast so listeners such as BombCameraUtil.WhetherExecute see
            // the new state.
            newCamera.enabled = true;

            _currentCamera = newCamera;
            // Replaces any far plane set before the call, including the one ChangeToTempCamera and
            // ShowMovieCamera copy in.
            _currentCamera.farClipPlane = FinalFarClipPlane;

            if (MonoSingleton<InstanceObjMgr>.Exist())
            {
                MonoSingleton<InstanceObjMgr>.Inst.ChangeCamera(_currentCamera);
            }

            Messenger.Broadcast("MSG_SwitchWatchCamera");
        }

        [InspectorButton()]
        public void ChangeToTempCamera(bool cameraShake)
        {
            tempCamera.transform.parent = transform;
            if (_currentCamera != null)
            {
                tempCamera.transform.position = _currentCamera.transform.position;
                tempCamera.fieldOfView = _currentCamera.fieldOfView;
                tempCamera.farClipPlane = _currentCamera.farClipPlane;
                tempCamera.nearClipPlane = _currentCamera.nearClipPlane;
                // Adds the trail layer on top of whatever the current camera renders.
                tempCamera.cullingMask = _currentCamera.cullingMask | LayerMgr.LayerMask_Trail;
                tempCamera.transform.rotation = _currentCamera.transform.rotation;
            }

            ChangeToCamera(tempCamera);
            movieCamera.transform.parent = transform;
            StartCoroutine(PlayerDieCameraMove(cameraShake));
        }

        private GameObject _tempParent;

        private IEnumerator PlayerDieCameraMove(bool cameraShake)
        {
            var passTime = 0f;
            var orgPos = tempCamera.transform.position;

            // Created once and reused on later calls.
            if (_tempParent == null)
            {
                _tempParent = new GameObject("TempCameraParent");
            }

            Vector3 pos = tempCamera.transform.position;
            // The shake pivot is kept at least 100 units high; the camera keeps its world position
            // when parented, so its local offset absorbs the difference.
            if (pos.y < 100)
            {
                pos.y = 100;
            }

            _tempParent.transform.position = pos;
            _tempParent.transform.rotation = tempCamera.transform.rotation;
            tempCamera.transform.parent = _tempParent.transform;
            // Shakes for at most 5 seconds of game time and stops early once another camera is
            // current.
            while (cameraShake && passTime < 5)
            {
                if (CurrentCamera != tempCamera)
                {
                    break;
                }

                passTime += Time.deltaTime;
                // factor = 1 - clamp(passTime, 0, 1): 1 at the start, 0.5 at half a second and 0
                // from one second on, so the sway of at most one degree per axis dies out while
                // the loop idles until 5 seconds.
                float factor = 1f - Mathf.Lerp(0, 1, passTime / 1);
                float angleX = factor * Mathf.Sin(passTime * 17);
                float angleY = factor * Mathf.Sin(passTime * 20);
                float angleZ = factor * Mathf.Sin(passTime * 34);
                // Local angles are relative to _tempParent, which holds the original rotation, so
                // the sway centres on the original view.
                tempCamera.transform.localEulerAngles = new Vector3(angleX, angleY, angleZ);
                yield return null;
            }

            tempCamera.transform.parent = transform;
            var position = orgPos;
            //有的玩家漏火箭打到终点
            position.y = BattleContext.TerrainName == TerrainName.MapGkci4 ? 3000 : 1500;
            // Same horizontal spot, raised to a fixed height and pitched 30 degrees down.
            tempCamera.transform.position = position;
            tempCamera.transform.eulerAngles = new Vector3(30, 0, 0);

            Transform lookTarget = null;
            UnitManager lookUnitManager = null;
            var camereOffsetPos = new Vector3(0, 0, -50);
            var lastChangeCameraTime = Time.realtimeSinceStartup;
            var isFollowTarget = false;
            // Runs every frame until another camera becomes current; paused frames skip all work.
            while (true)
            {
                if (TimeEx.IsPaused)
                {
                    yield return null;
                    continue;
                }

                if (CurrentCamera != tempCamera)
                {
                    break;
                }

                // A destroyed model compares equal to null under Unity's equality, and a unit with
                // zero lives also drops the target.
                if (lookTarget == null || lookUnitManager.Action.LifeCount == 0)
                {
                    lookTarget = null;
                    lookUnitManager = null;

                    // Without a target the view turns slowly about world Y at 5 degrees per
                    // second.
                    tempCamera.transform.Rotate(new Vector3(0, 5 * Time.deltaTime, 0), Space.World);
                    if (BattleContext.IsVersusMode)
                    {
                        // First choice is the first teammate plane in unit-list order.
                        var allUnits = MonoSingleton<BattlefieldUnitsMgr>.Inst.GetAllUnits();
                        foreach (var item in allUnits)
                        {
                            if (item.Action is PlaneActionBase && item != null &&
                                MonoSingleton<BattlefieldUnitsMgr>.Inst.IsTeammate(item.Camp, item.InfiniteBattleCamp))
                            {
                                lookTarget = item.Keeper.Model;
                                lookUnitManager = item;
                                break;
                            }
                        }

                        if (lookTarget == null && GameModeHelper.IsInfiniteBattleMode(BattleContext.GameMode))
                        {
                            // The comparator returns -1 when only a is flagged by IsInactive, so
                            // flagged units move to the front before the first enemy plane is
                            // picked.
                            allUnits.Sort((a, b) =>
                            {
                                var activeA = MonoSingleton<global::Photon.BattlefieldMgr>.Inst.IsInactive(a.HashCode) ? 1 : 0;
                                var activeB = MonoSingleton<global::Photon.BattlefieldMgr>.Inst.IsInactive(b.HashCode) ? 1 : 0;
                                return activeB - activeA;
                            });

                            foreach (var item in allUnits)
                            {
                                if (item.Action is PlaneActionBase && item != null &&
                                    !MonoSingleton<BattlefieldUnitsMgr>.Inst.IsTeammate(item.Camp,
                                        item.InfiniteBattleCamp))
                                {
                                    lookTarget = item.Keeper.Model;
                                    lookUnitManager = item;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Follow mode places the camera at camereOffsetPos in the target's local space
                    // and rolls with it; otherwise the camera stays put and only turns toward the
                    // target.
                    if (isFollowTarget)
                    {
                        pos = lookTarget.TransformPoint(camereOffsetPos);
                        tempCamera.transform.position = RaycastUtil.EnsureNoTerrainOcclusion(pos, 100f);
                        tempCamera.transform.LookAt(lookTarget, lookTarget.up);
                    }
                    else
                    {
                        tempCamera.transform.LookAt(lookTarget);
                    }
                    // Every 4 real seconds, regardless of time scale, follow mode always turns off
                    // and otherwise turns on with a 50 percent chance, so following never spans
                    // two windows in a row.
                    if (Time.realtimeSinceStartup - lastChangeCameraTime > 4)
                    {
                        lastChangeCameraTime = Time.realtimeSinceStartup;
                        if (isFollowTarget)
                        {
                            isFollowTarget = false;
                        }
                        else
                        {
                            isFollowTarget = UnityEngine.Random.value > 0.5f;
                        }

                        var offset = UnityEngine.Random.onUnitSphere;
                        // When the target is below 400 units, a downward offset is mirrored upward
                        // so the camera stays above it.
                        if (lookTarget.position.y < 400 && offset.y < 0)
                        {
                            offset.y = -offset.y;
                        }

                        if (isFollowTarget)
                        {
                            // Follow distance of 30 to 60 units along the same random direction.
                            camereOffsetPos = offset * UnityEngine.Random.Range(30f, 60f);
                        }

                        // Jumps to 300 units along the target's local Z plus 100 units in the
                        // random direction; in follow mode the next frame moves it to the follow
                        // offset.
                        pos = lookTarget.TransformPoint(new Vector3(0, 0, 300)) + offset * 100;
                        tempCamera.transform.position = RaycastUtil.EnsureNoTerrainOcclusion(pos, 100f);
                        tempCamera.transform.LookAt(lookTarget);
                    }
                }

                yield return null;
            }
        }

        public void ShowMovieCamera()
        {
            if (mainCamera != null)
            {
                movieCamera.farClipPlane = mainCamera.farClipPlane;
                movieCamera.cullingMask = mainCamera.cullingMask | LayerMgr.LayerMask_Trail;
            }

            movieCamera.fieldOfView = MiscData.NormalFieldView;
            // One below the UI camera's depth, so the movie renders first and the UI is drawn over
            // it.
            movieCamera.depth = UICamera.depth - 1;
            movieCamera.gameObject.SetActive(true);
            // Mirroring onto the main camera is turned on only when a game room with spectators
            // exists.
            syncMain2Movie = MonoSingletonAC<global::Photon.GameRoomMgr>.Exist() && MonoSingletonAC<global::Photon.GameRoomMgr>.Inst.HasSpectator;
            ChangeToCamera(movieCamera);
        }

        public void UnShowMovieCamera()
        {
            // No effect unless the movie camera is current; reading CurrentCamera may itself
            // switch to the temp camera when none is current.
            if (CurrentCamera == movieCamera)
            {
                movieCamera.enabled = false;
                movieCamera.depth = -100;
                movieCamera.transform.parent = transform;
                syncMain2Movie = false;
                ChangeToCamera(mainCamera);
            }
        }

        private bool syncMain2Movie;

        private void Update()
        {
            // While syncing, the main camera copies the movie camera's position, rotation and
            // field of view each frame.
            if (syncMain2Movie && movieCamera.enabled)
            {
                mainCamera.transform.position = movieCamera.transform.position;
                mainCamera.transform.rotation = movieCamera.transform.rotation;
                mainCamera.fieldOfView = movieCamera.fieldOfView;
            }
        }
    }
}
