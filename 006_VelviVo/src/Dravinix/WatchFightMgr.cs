/*
 * Runs spectating after the local player dies, and free watching for spectators. It keeps a queue
 * of watchable units in WatchingTargets, mirrored by their hash codes in WatchingTargetHashCodes.
 * Unit-die messages refresh the queue. When the local player or the watched unit dies, the last
 * queued unit is picked, the view switches to the watch camera and the HUD mode is set. The
 * handoff to WatchFightSimplify ends in a callback that sets the final HUD mode and unpauses.
 * Unit-init messages wait for the entry animation and leave watch state when the local player
 * comes back. Target cycling wraps _curWatchIndex around the queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon;
using Dravinix.Base.EF5;

namespace Dravinix
{
    /// <summary>
    /// The hash code is copied at construction, so the hash set can still be cleaned up after the
    /// entity is destroyed. The entity must be non-null here.
    /// </summary>
    public class WatchTarget
    {
        public byte hashCode;
        public UnityEngine.Transform transform;
        public UnitManager entity;

        public WatchTarget(UnityEngine.Transform transform, UnitManager entity)
        {
            this.transform = transform;
            this.entity = entity;
            this.hashCode = entity.HashCode;
        }
    }

    [RequireComponent(typeof(WatchFightSimplify))]
    public class WatchFightMgr : MonoSingleton<WatchFightMgr>
    {
        /// <summary>
        /// Added to and removed from together with WatchingTargetHashCodes. The set gives the
        /// duplicate check.
        /// </summary>
        public readonly List<WatchTarget> WatchingTargets = new List<WatchTarget>();

        public readonly HashSet<byte> WatchingTargetHashCodes = new HashSet<byte>();

        private WatchFightSimplify _watchUtil;

        public WatchFightSimplify WatchUtil => _watchUtil;

        /// <summary>
        /// May run past the queue length. WatchCurrentTarget wraps it before indexing.
        /// </summary>
        private int _curWatchIndex;

        private UnityEngine.Transform _watchTargetTrans;

        public UnityEngine.Transform WatchTargetTrans => _watchTargetTrans;

        private WatchTarget _currentTarget;

        /// <summary>
        /// Values passed to HUDPage.SetInWatchMode. OnSwitchWatchTarget only works while the HUD
        /// reports mode 3.
        /// </summary>
        private const int HUD_MODE_Translucence = 1;

        private const int HUD_MODE_Hide = 2;

        private const int HUD_MODE_Watch = 3;

        private const int HUD_MODE_Normal = 0;

        public WatchTarget CurrentWatchTarget => _currentTarget;

        /// <summary>
        /// Having no target counts as watching oneself.
        /// </summary>
        public bool IsWatchingMySelf => _currentTarget == null || _currentTarget.entity.IsMyself;

        public static bool IsWatchingUnit(byte unitHashCode)
        {
            if (!Exist())
            {
                return false;
            }

            var entity = Inst._currentTarget?.entity;
            return entity != null && entity.HashCode == unitHashCode;
        }

        private HUDPage hud;
        public HUDPage HUD
        {
            get
            {
                if (hud == null)
                {
                    // Looked up lazily and retried on each access while still null.
                    hud = VelviVo.PageMgr.GetExistedPage("HUDPage") as HUDPage;
                }

                return hud;
            }
        }

        /// <summary>
        /// True for a non-spectator who will come back: always in Arena, Revive and Infinite,
        /// otherwise only while lives remain. With no player, or for a spectator, it is false.
        /// </summary>
        private bool InShortWatching
        {
            get
            {
                var player = BattleContext.CurrentPlayer;
                if (player == null) return false;
                if (player.IsSpectator) return false;
                if (BattleContext.GameMode == GameMode.Arena
                    || BattleContext.GameMode == GameMode.Revive
                    || BattleContext.GameMode == GameMode.Infinite)
                {
                    return true;
                }
                return player.Action.LifeCount > 0;
            }
        }

        public bool InLongWatching
        {
            get
            {
                if (CameraManager.Inst.CurrentCamera != CameraManager.Inst.WatchCamera)
                {
                    return false;
                }

                // Long watching means the watch camera is active and the player will not return.
                return !InShortWatching;
            }
        }

        public Vector3 WatchDestination
        {
            get
            {
                if (_watchUtil != null)
                {
                    return _watchUtil.MainTgtPos;
                }

                return Vector3.zero;
            }
        }

        public string GetSwitchLb()
        {
            // For example, an empty queue gives "1/1", and three targets with index 4 give "3/3".
            var totalCount = Mathf.Max(1, WatchingTargets.Count);
            var curCount = Mathf.Clamp(_curWatchIndex + 1, 1, totalCount);
            return string.Format("{0}{1}/{2}", LanguageManager.GetValue("SwitchPlayer"), curCount, totalCount);
        }

        protected override void Construct()
        {
        }

        protected override void Release()
        {
        }

        void Start()
        {
            // Assigned in Start. GetWatchHashCode, WatchCurrentTarget and the destroy handler use
            // it without a null check.
            _watchUtil = this.GetComponent<WatchFightSimplify>();
        }

        void OnEnable()
        {
            Messenger<UnitManager>.AddListener("MSG_UnitInit", OnUnitInit);
            Messenger<byte, byte>.AddListener("UnitDie", OnUnitDestroy);
        }

        void OnDisable()
        {
            Messenger<UnitManager>.RemoveListener("MSG_UnitInit", OnUnitInit);
            Messenger<byte, byte>.RemoveListener("UnitDie", OnUnitDestroy);
        }

        public int GetWatchHashCode()
        {
            // A linear search for the unit whose Keeper.Root is the utility's main target. It
            // returns 0 when there is none.
            if (_watchUtil.mainTgt == null) return 0;

            foreach (var unit in MonoSingleton<BattlefieldUnitsMgr>.Inst.GetAllUnits())
            {
                if (unit.Keeper.Root == _watchUtil.mainTgt || unit.Keeper.Root == _watchUtil.mainTgt)
                {
                    return unit.HashCode;
                }
            }

            return 0;
        }

        private void OnUnitInit(UnitManager entity)
        {
            StartCoroutine(DelayHandleUnitInit(entity));
        }

        private IEnumerator DelayHandleUnitInit(UnitManager entity)
        {
            // Waiting out the entry animation matters because EnterAnimMgr ends its animation
            // early once the current camera changes. The camera change in ExitWatchState would
            // otherwise cut the animation short.
            yield return Yielders.EndOfFrame;

            if (EnterAnimMgr.Exist())
            {
                while (EnterAnimMgr.Inst.IsPlaying)
                {
                    yield return null;
                }
            }

            // The local, non-spectating unit being initialised means the player is back in play.
            if (entity != null && entity.IsMyself && !entity.IsSpectator)
            {
                ExitWatchState();
            }

            var oldCount = WatchingTargets.Count;
            RefreshWatchQueue();
            // The HUD tip refresh happens only when the queue grew.
            if (WatchingTargets.Count > oldCount)
            {
                RefreshHudWatchTip();
            }
        }

        private void RefreshHudWatchTip()
        {
            if(HUD) HUD.RefreshSwitchWatchTip();
        }

        private void OnUnitDestroy(byte hashCode, byte lifeCount)
        {
            StartCoroutine(DelayHandleUnitDestroy(hashCode, lifeCount));
        }

        private void RefreshWatchQueue()
        {
            if (!MonoSingleton<BattlefieldUnitsMgr>.Exist()) return;

            if (WatchingTargets.Count > 0)
            {
                // Walks backwards so RemoveAt does not shift unvisited entries.
                for(int i = WatchingTargets.Count - 1;i>= 0;i--)
                {
                    var target = WatchingTargets[i];
                    // The stored hashCode is used because the entity may already be null.
                    if (target.entity == null || target.entity.Action.LifeCount <= 0)
                    {
                        WatchingTargets.RemoveAt(i);
                        WatchingTargetHashCodes.Remove(target.hashCode);
                    }
                }
            }

            // New units are appended, so GetLastWatchTarget returns the most recently added one.
            foreach (var entity in MonoSingleton<BattlefieldUnitsMgr>.Inst.GetOtherUnits())
            {
                if (CanBeSpectated(entity) && !WatchingTargetHashCodes.Contains(entity.HashCode))
                {
                    WatchingTargets.Add(new WatchTarget(entity.Keeper.Root, entity));
                    WatchingTargetHashCodes.Add(entity.HashCode);
                }
            }
        }

        private bool CanBeSpectated(UnitManager member)
        {
            // Spectators are never watchable. Friendly battles allow any other unit; otherwise
            // only teammates qualify.
            if (member.IsSpectator) return false;
            if (GameRoomMgr.Inst.IsFriendlyBattle) return true;

            return BattleContext.IsPlayerTeamate(member.Camp);
        }

        private void ExitWatchState()
        {
            SetForcePause(true);
            MonoSingleton<CameraManager>.Inst.ChangeToCamera(MonoSingleton<CameraManager>.Inst.mainCamera);
            if (HUD)
            {
                HUD.SetInWatchMode(HUD_MODE_Normal);
            }
        }

        private bool IsCurrentWatchTarget(UnitManager entity)
        {
            if (entity != null && _currentTarget != null)
            {
                if (_currentTarget.entity.HashCode == entity.HashCode)
                {
                    return true;
                }
            }

            return false;
        }

        private IEnumerator DelayHandleUnitDestroy(byte hashCode, byte lifeCount)
        {
            //观战时
            if (BattleContext.IsSpectator)
            {
                // Spectator branch: after a second, it re-picks at the same index if the dead unit
                // was the current target and the reported lifeCount is at most 1. That index may
                // now hold the next unit, since the refresh can have dropped the dead one.
                yield return Yielders.GetWaitForSeconds(1);

                if (GameRoomMgr.Inst.GameClosed) yield break;

                RefreshWatchFocusTransform();
                RefreshWatchQueue();

                if (_currentTarget != null &&
                    hashCode == _currentTarget.hashCode &&
                    lifeCount <= 1)
                {
                    //自由观战，当前观察目标死亡以后立刻切换  
                    WatchCurrentTarget();
                    RefreshHudWatchTip();
                }

                yield break;
            }

            yield return Yielders.EndOfFrame;

            var unit = BattleContext.GetUnitManager(hashCode);
            // The local player's death waits an extra two seconds before continuing.
            if (hashCode == BattleContext.PlayerHashCode) yield return Yielders.GetWaitForSeconds(2);

            // A unit already alive again ends the handler.
            if (unit && unit.Action.IsAlive) yield break;

            if (!MonoSingleton<CameraManager>.Exist()) yield break;

            if (!IsValidGameStatus()) yield break;

            RefreshWatchQueue();

            // This check is only true when the local player or the currently watched unit died.
            // Otherwise it exits here.
            if (!NeedInitWatchAni(unit))
            {
                if (!InShortWatching)
                {
                    RefreshWatchFocusTransform();
                }

                yield break;
            }

            // The newest queued unit is shown while the index resets to 0. The next
            // WatchNextTarget therefore moves to entry 1 whatever was shown.
            _currentTarget = GetLastWatchTarget();
            _curWatchIndex = 0;

            RefreshWatchFocusTransform();

            var curWatchEntity = _currentTarget?.entity;
            UnityEngine.Transform watchTargetTrans = null;
            if (curWatchEntity)
            {
                watchTargetTrans = curWatchEntity.Keeper.Root;
            }

            if (InLongWatching) PhotonHelper.ClearLastPhotonRoom();

            SetForcePause(true);
            // Captured before the switch to the watch camera and handed to WatchingStartAfterDead.
            var afterWatchCamera = MonoSingleton<CameraManager>.Exist() ? MonoSingleton<CameraManager>.Inst.CurrentCamera : null;
            MonoSingleton<CameraManager>.Inst.ChangeToCamera(MonoSingleton<CameraManager>.Inst.WatchCamera);
            if (BattleContext.IsSpectator)
            {
                HUD.SetInWatchMode(HUD_MODE_Watch);
            }
            else
            {
                // Hide while long watching or when there is no target, Translucence otherwise.
                HUD.SetInWatchMode(!InShortWatching || !curWatchEntity ? HUD_MODE_Hide : HUD_MODE_Translucence);
            }
            _watchUtil.WatchingStartAfterDead(watchTargetTrans, null, afterWatchCamera, delegate
            {
                // Watch while long watching or with no target. Otherwise Normal if the target is
                // alive and Translucence if not.
                var hudMode = !InShortWatching || !curWatchEntity ? HUD_MODE_Watch
                    : curWatchEntity.Action.IsAlive ? HUD_MODE_Normal : HUD_MODE_Translucence;
                HUD.SetInWatchMode(hudMode);
                SetForcePause(false);
                if (BattleContext.IsSpectator)
                {
                    _watchUtil.SpectatorResumeWatch();
                }
            });
        }

        private bool IsValidGameStatus()
        {
            if (!MonoSingleton<BattlefieldUnitsMgr>.Exist()) return false;
            if (BattleContext.GameMode == GameMode.Unknown) return false;
            if (BattlefieldMgr.IsGameOver) return false;

            return true;
        }

        private bool NeedInitWatchAni(UnitManager entity)
        {
            var needInitWatchAni = false;

            // Never true for spectators. They take the earlier branch in DelayHandleUnitDestroy.
            if (!BattleContext.IsSpectator && entity != null && (entity.IsMyself || IsCurrentWatchTarget(entity)))
            {
                needInitWatchAni = true;
            }

            if (!needInitWatchAni) return false;

            return true;
        }

        private WatchTarget GetLastWatchTarget()
        {
            var watchCount = WatchingTargets.Count;
            if (watchCount <= 0) return null;
            
            // Returns null when the queue is empty, leaving _currentTarget null.
            return WatchingTargets[watchCount - 1];
        }

        public bool OnSwitchWatchTarget()
        {
            // Works only in Watch mode. It forces the watch camera before cycling.
            if (HUD.InWatchMode != HUD_MODE_Watch) return false;

            if (CameraManager.Inst.CurrentCamera != CameraManager.Inst.WatchCamera)
            {
                CameraManager.Inst.ChangeToCamera(CameraManager.Inst.WatchCamera);
            }

            WatchNextTarget();
            return true;
        }

        private void WatchNextTarget()
        {
            _curWatchIndex++;
            WatchCurrentTarget();
        }

        private void WatchCurrentTarget()
        {
            if (WatchingTargets.Count == 0) return;

            // For example, three targets and index 3 wrap to 0. An empty queue leaves the target
            // unchanged.
            _curWatchIndex %= WatchingTargets.Count;
            WatchTarget watchTarget = WatchingTargets[_curWatchIndex];
            _currentTarget = watchTarget;
            // In sync-and-manual mode the whole target is passed. Otherwise only its transform is.
            if (_watchUtil.WatchActionMode == WatchActionMode.SpectatorSyncAndManual)
            {
                _watchUtil.WatchAtCamera(_currentTarget);
            }
            else
            {
                _watchUtil.SwitchWatchingTgt(_currentTarget.transform);
            }

            RefreshWatchFocusTransform();
        }

        private void RefreshWatchFocusTransform()
        {
            var entity = _currentTarget?.entity;
            // With no entity or no Keeper, the previous transform is kept.
            if (entity && entity.Keeper)
            {
                var keeperRoot = entity.Keeper.Root;
                _watchTargetTrans = keeperRoot ? keeperRoot : entity.Keeper.Root;
            }
        }

        public void EnterFreeWatchState()
        {
            StartCoroutine(PrepareEnterFreeWatchState());
        }

        private IEnumerator PrepareEnterFreeWatchState()
        {
            // The do-while always waits at least one frame, then keeps waiting until the HUD
            // exists and reports ready.
            do
            { yield return Yielders.EndOfFrame; }
            while (this.HUD == null || !this.HUD.IsReady);

            RefreshWatchQueue();
            CameraManager.Inst.ChangeToCamera(CameraManager.Inst.watchCamera);
            _curWatchIndex = 0;
            WatchCurrentTarget();
            HUD.SetInWatchMode(HUD_MODE_Watch);
            SetForcePause(false);
        }

        private void SetForcePause(bool forcePause)
        {
            if (_watchUtil != null)
            {
                _watchUtil.ForcePause = forcePause;
            }
        }

        public void ChangeWatchActionMode(WatchActionMode actionMode)
        {
            if (_watchUtil != null)
            {
                _watchUtil.ChangeWatchActionMode(actionMode);
                // Re-applies the current target so the new mode takes it over.
                WatchCurrentTarget();
            }
        }
    }
}
