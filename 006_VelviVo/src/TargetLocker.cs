/*
 * Tracks which MissileTargets one player is locking and has locked, in two lists. SearchTargets is
 * given the current global target each call. It unlocks everything when that target is missing,
 * dead or not lockable according to the manager, and releases other targets. It then moves the
 * global target into locking, which starts a timed lock, or into locked, depending on the target's
 * own LockState. SetLocking, SetLocked and SetUnlock keep each target in at most one list.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;
using Dravinix.Base.EF5;

[System.Serializable]
public class TargetLocker
{
    private TargetLockerManager _lockerManager;
    /// <summary>
    /// Base lock duration, scaled per target in SetLocking.
    /// </summary>
    private float _lockTime = 1.0f;

    private readonly List<MissileTarget> _lockedTargetLists = new List<MissileTarget>();
    private readonly List<MissileTarget> _lockingTargetLists = new List<MissileTarget>();

    public TargetLocker(TargetLockerManager lockerManager, float lockTime)
    {
        SetPara(lockerManager, lockTime);
        AllUnlock();
    }

    public void SetPara(TargetLockerManager lockerManager, float lockTime)
    {
        _lockTime = lockTime;
        _lockerManager = lockerManager;
    }

    public void SearchTargets(UnitManager globalTarget)
    {
        if (globalTarget == null || globalTarget.Action.IsAlive == false)
        {
            AllUnlock();
            return;
        }

        // A target without a MissileTarget component leaves the current lock state untouched.
        MissileTarget globalTargetMissileTarget = globalTarget.GetComponent<MissileTarget>();
        if (globalTargetMissileTarget == null)
        {
            return;
        }

        if (_lockerManager.Canlock(globalTargetMissileTarget) == false)
        {
            AllUnlock();
            return;
        }

        // The break is required because SetUnlock removes from the list being enumerated, and
        // continuing would throw. As a result, at most one other target per list is released per
        // call.
        foreach (MissileTarget missileTarget in _lockedTargetLists)
        {
            if (missileTarget.UnitManager != globalTarget)
            {
                SetUnlock(missileTarget);
                break;
            }
        }

        foreach (MissileTarget missileTarget in _lockingTargetLists)
        {
            if (missileTarget.UnitManager != globalTarget)
            {
                SetUnlock(missileTarget);
                break;
            }
        }

        // An already locked target needs nothing. A target in the Locking state matches neither
        // branch, so its timer is not restarted.
        if (_lockedTargetLists.Contains(globalTargetMissileTarget) == false)
        {
            if (globalTargetMissileTarget.GetLockState() == LockState.Unlocked)
            {
                SetLocking(globalTargetMissileTarget, _lockerManager.GetDistance(globalTarget));
            }
            else if (globalTargetMissileTarget.GetLockState() == LockState.Locked)
            {
                SetLocked(globalTargetMissileTarget);
            }
        }
    }

    public void AllUnlock()
    {
        // Iterates backwards because SetUnlock removes entries from the same list.
        for (int index = _lockedTargetLists.Count - 1; index >= 0; index--)
        {
            MissileTarget missileTarget = _lockedTargetLists[index];
            SetUnlock(missileTarget);
        }
        for (int index = _lockingTargetLists.Count - 1; index >= 0; index--)
        {
            MissileTarget missileTarget = _lockingTargetLists[index];
            SetUnlock(missileTarget);
        }
        _lockedTargetLists.Clear();
        _lockingTargetLists.Clear();
    }

    public void NotifyDestroy(MissileTarget missileTarget)
    {
        SetUnlock(missileTarget);
    }

    /// <summary>
    /// Returns the live list, not a copy.
    /// </summary>
    public List<MissileTarget> GetTargets()
    {
        return _lockedTargetLists;
    }

    //锁定目标
    private void SetLocked(MissileTarget tgt)
    {
        // In AirFleet, targets whose action is an AAMissileAction never enter the locked list.
        if (tgt.UnitManager.Action is AAMissileAction && BattleContext.GameMode == GameMode.AirFleet)  //空战舰队，不允许锁定导弹
        {
            return;
        }
        if (_lockingTargetLists.Contains(tgt))
            _lockingTargetLists.Remove(tgt);

        if (!_lockedTargetLists.Contains(tgt))
            _lockedTargetLists.Add(tgt);
    }

    private void SetLocking(MissileTarget tgt, float distacne)
    {
        // The target's InterferMLockSpd lengthens the lock. Example: 1.0 s × (1 + 0.3) = 1.3 s.
        float lockTime = _lockTime * (1 + tgt.InterferMLockSpd);
        tgt.BeLocking(distacne, lockTime);
        if (!_lockingTargetLists.Contains(tgt))
            _lockingTargetLists.Add(tgt);

        if (_lockedTargetLists.Contains(tgt))
            _lockedTargetLists.Remove(tgt);
    }

    private void SetUnlock(MissileTarget tgt)
    {
        // UnLocked is called on the target even when it is in neither list.
        tgt.UnLocked();
        if (_lockingTargetLists.Contains(tgt))
            _lockingTargetLists.Remove(tgt);

        if (_lockedTargetLists.Contains(tgt))
            _lockedTargetLists.Remove(tgt);
    }
}
