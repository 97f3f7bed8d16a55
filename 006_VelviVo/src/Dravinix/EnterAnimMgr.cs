/*
 * Plays the player's entry animation as a coroutine. It parks the player under UnitTrans and the
 * movie camera under CameraTrans, plays a clip chosen by game mode and terrain, then puts both
 * back. The player's parent, the camera's parent and the camera's near clip plane are saved in
 * fields before any change, and FinishPlayerBeginAnim restores them from those fields. On every
 * path that calls FinishPlayerBeginAnim, the fields are therefore written first. Infinite-battle
 * modes skip the animation but still go through the same capture-then-restore step.
 */
using System;
using System.Collections;
using Photon;
using UnityEngine;
using Dravinix.Base.EF5;

namespace Dravinix
{
    public class EnterAnimMgr : MonoSingleton<EnterAnimMgr>
    {
        /// <summary>
        /// Subtracted from the main camera's local position to place the movie camera under
        /// CameraTrans. For example, a main camera at (0, 3, -10) puts the movie camera at (0, 0.5,
        /// 6.5).
        /// </summary>
        private readonly Vector3 _animMovieCameraEnd = new Vector3(0, 2.5f, -16.5f);
        private UnityEngine.Transform _cameraParent;

        private UnityEngine.Transform _playerParent;

        public UnityEngine.Transform ActorTrans;

        public UnityEngine.Animation Animation;
        public UnityEngine.Transform CameraTrans;

        /// <summary>
        /// WatchFightMgr.DelayHandleUnitInit polls this and waits while it is true.
        /// </summary>
        [ShowInInspector] public bool IsPlaying { get; private set; }

        /// <summary>
        /// Set on both the skip path and the animated path; only Construct clears it.
        /// </summary>
        public bool WasPlayedOnce { get; private set; }
        public UnityEngine.Transform UnitTrans;

        private float _nearClipPlaneBackup;

        protected override void Construct()
        {
            WasPlayedOnce = false;
        }

        protected override void Release()
        {
        }

        [InspectorButton]
        public IEnumerator PlayPlayerBeginAnim(bool revive)
        {
            // The skip branch is taken for an infinite-battle mode unless this is a revive.
            // GameMode.InfiniteBattle skips even on revive, so revives in the other infinite modes
            // fall through to the full animation.
            if (GameModeHelper.IsInfiniteBattleMode(BattleContext.GameMode))
            {
                if (!revive || BattleContext.GameMode == GameMode.InfiniteBattle)
                {
                    MonoSingleton<CameraManager>.Inst.ChangeToCamera(MonoSingleton<CameraManager>.Inst.MainCamera);
                    yield return Yielders.GetWaitForSecondsRealtime(1f);
                    IsPlaying = false;
                    WasPlayedOnce = true;

                    // Nothing was reparented on this path, so the current parents and near clip
                    // plane are captured first and the restore leaves them as they are.
                    var skipPlayer = MonoSingleton<BattlefieldUnitsMgr>.Inst.Player;
                    if (skipPlayer != null) _playerParent = skipPlayer.transform.parent;
                    var skipCamera = MonoSingleton<CameraManager>.Inst.MovieCamera;
                    _cameraParent = skipCamera.transform.parent;
                    _nearClipPlaneBackup = skipCamera.nearClipPlane;
                    FinishPlayerBeginAnim();
                    if (!BattleManager.IsGameOver) Messenger<bool>.Broadcast("ToggleHUD", true);

                    yield break;
                }
            }

            // Set before the revive fade wait, so pollers already see the animation as playing
            // during the fade.
            IsPlaying = true;

            if (revive)
            {
                MonoSingleton<FadeControl>.Inst.FadeOutThenFadeIn(true, null);
                yield return Yielders.GetWaitForSecondsRealtime(0.5f);
            }

            if (!BattleManager.IsGameOver) Messenger<bool>.Broadcast("ToggleHUD", true);

            var playerGo = MonoSingleton<BattlefieldUnitsMgr>.Inst.Player;
            // Nothing has been reparented yet, so this exit clears IsPlaying without calling
            // FinishPlayerBeginAnim.
            if (playerGo == null)
            {
                Debug.LogError("Player Is Null");
                IsPlaying = false;
                MonoSingleton<CameraManager>.Inst.ChangeToTempCamera(false);
                yield break;
            }

            // Puts the actor and unit pivots at the origin and the camera pivot 200 units forward.
            // Each play therefore starts from the same rig pose.
            ResetHierarchy();
            _playerParent = playerGo.transform.parent;
            // Aligns this rig with the player's current pose, so the animated pivots start where
            // the player stands.
            transform.position = playerGo.transform.position;
            transform.rotation = playerGo.transform.rotation;
            playerGo.transform.parent = UnitTrans;
            playerGo.transform.localRotation = Quaternion.identity;
            playerGo.transform.localPosition = Vector3.zero;
            var moveCamera = MonoSingleton<CameraManager>.Inst.MovieCamera;
            // Saved before it is overwritten with the configured value, and restored in
            // FinishPlayerBeginAnim.
            _nearClipPlaneBackup = moveCamera.nearClipPlane;
            moveCamera.nearClipPlane = CfgDataCollection.GetAppCfgData().EnterAnimCameraNCP;
            _cameraParent = moveCamera.transform.parent;
            moveCamera.transform.parent = CameraTrans;
            var vector3 = MonoSingleton<CameraManager>.Inst.MainCamera.transform.localPosition - _animMovieCameraEnd;
            moveCamera.transform.localPosition = vector3;
            moveCamera.transform.localRotation = Quaternion.identity;
            MonoSingleton<CameraManager>.Inst.ShowMovieCamera();
            var idx = GetEnterAnimIdx(GameRoomMgr.Inst.GameMode, GameRoomMgr.Inst.TerrainName, Animation.GetClipCount());
            // GetEnterAnimIdx is zero-based while clip names start at 1. For example, Classic
            // gives 1, which becomes "PlayerEnterAnim2".
            ++idx;
            var animClipName = "PlayerEnterAnim" + idx;
            Animation.clip = Animation.GetClip(animClipName);
            Animation.Play();
            WasPlayedOnce = true;
            // Stops when the clip ends, or as soon as any other camera becomes current. Either way
            // the restore below runs.
            while (Animation.isPlaying)
            {
                if (MonoSingleton<CameraManager>.Inst.CurrentCamera != moveCamera)
                {
                    break;
                }

                yield return null;
            }

            FinishPlayerBeginAnim();
        }

        /// <summary>
        /// Arena, Revive, Infinite and MissionTraining always get index 3, and Classic gets 1.
        /// Other modes pick at random with an exclusive upper bound: Fort yields 0–3, and other
        /// terrains yield 0 to totalAnimCnt−1.
        /// </summary>
        private int GetEnterAnimIdx(GameMode gameMode, TerrainName terrainName, int totalAnimCnt)
        {
            var res = 0;

            if (gameMode == GameMode.Arena ||
                gameMode == GameMode.Revive ||
                gameMode == GameMode.Infinite ||
                gameMode == GameMode.MissionTraining)
            {
                res = 3;
            }
            else if (gameMode == GameMode.Classic)
            {
                res = 1;
            }
            else
            {
                res = terrainName == TerrainName.Fort ? UnityEngine.Random.Range(0, 4) : UnityEngine.Random.Range(0, totalAnimCnt);
            }

            return res;
        }

        private void ResetHierarchy()
        {
            ActorTrans.localPosition = Vector3.zero;
            ActorTrans.localRotation = Quaternion.identity;
            CameraTrans.localPosition = Vector3.zero + Vector3.forward * 200;
            CameraTrans.localRotation = Quaternion.identity;
            UnitTrans.localPosition = Vector3.zero;
            UnitTrans.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// The player may be gone by now, so its restore is guarded. The movie camera's is not.
        /// </summary>
        private void FinishPlayerBeginAnim()
        {
            var player = MonoSingleton<BattlefieldUnitsMgr>.Inst.Player;
            if (player != null)
            {
                player.transform.parent = _playerParent;
            }

            var moveCamera = MonoSingleton<CameraManager>.Inst.MovieCamera;
            moveCamera.nearClipPlane = _nearClipPlaneBackup;
            moveCamera.transform.parent = _cameraParent;
            MonoSingleton<CameraManager>.Inst.UnShowMovieCamera();
            IsPlaying = false;
            FlightAcceleration.ResetInput();
        }
    }
}
