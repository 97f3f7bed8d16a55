/*
 * Holds a unit's lock-on state against missiles and mirrors it on the unit's target rectangle.
 * BeLocking sets Locking, and after the given time BeLockedByMis moves the state to Locked.
 * UnLocked cancels the pending switch and returns to Unlocked, which also happens when a
 * PlayerDestroy message arrives. Disabling the object broadcasts MissileTargetManagerDestroy with
 * this target.
 */
using UnityEngine;
using Dravinix;

public class MissileTarget : MonoBehaviour
{
    private LockState _lockState;

    public UnitManager UnitManager;

    /// <summary>
    /// Returns 0 when the unit, its action or its property is missing; InterferMLockSpd works the
    /// same way.
    /// </summary>
    public float InterferMLockRng
    {
        get
        {
            if (this.UnitManager != null && this.UnitManager.Action != null &&
                this.UnitManager.Action.UnitProperty != null)
            {
                return this.UnitManager.Action.UnitProperty.InterferMLockRng;
            }

            return 0f;
        }
    }

    public float InterferMLockSpd
    {
        get
        {
            if (this.UnitManager != null && this.UnitManager.Action != null &&
                this.UnitManager.Action.UnitProperty != null)
            {
                return this.UnitManager.Action.UnitProperty.InterferMLockSpd;
            }

            return 0f;
        }
    }

    private void OnValidate()
    {
        // In the editor, fills an empty UnitManager from the same object.
        if (this.UnitManager == null)
            this.UnitManager = GetComponent<UnitManager>();
    }

    void Awake()
    {
        Messenger.AddListener("PlayerDestroy", OnPlayerDestroy);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener("PlayerDestroy", OnPlayerDestroy);
    }

    void OnDisable()
    {
        Messenger<MissileTarget>.Broadcast("MissileTargetManagerDestroy", this, MessengerMode.DONT_REQUIRE_LISTENER);
    }

    public LockState GetLockState()
    {
        return _lockState;
    }

    public void BeLocking(float distance, float time)
    {
        _lockState = LockState.Locking;

        // BeLockedByMis is scheduled by name, so repeated BeLocking calls queue several calls; the
        // first one to run cancels the rest through CancelInvoke.
        Invoke("BeLockedByMis", time);
        if (this.UnitManager != null)
        {
            TargetRect rect = GetTargetRect(this.UnitManager.HashCode);
            if (rect != null)
            {
                rect.Locking(distance, time);
            }
        }
    }

    void BeLockedByMis()
    {
        CancelInvoke();

        _lockState = LockState.Locked;

        if (this.UnitManager != null)
        {
            TargetRect rect = GetTargetRect(this.UnitManager.HashCode);
            if (rect != null)
            {
                rect.Locked();
            }
        }
    }

    public void UnLocked()
    {
        CancelInvoke();
        _lockState = LockState.Unlocked;

        if (this.UnitManager != null)
        {
            TargetRect rect = GetTargetRect(this.UnitManager.HashCode);
            if (rect != null)
            {
                rect.UnLock();
            }
        }
    }

    public bool CanBeLook()
    {
        // UnitManager must be set here. The target cannot be looked at while an airbase keeper's
        // ShieldIng is true.
        AirbaseCenterHierarchyKeeper airbaseKeeper =
            this.UnitManager.Keeper as AirbaseCenterHierarchyKeeper;
        if (airbaseKeeper != null)
        {
            return !airbaseKeeper.ShieldIng;
        }

        return true;
    }

    private static TargetRect GetTargetRect(int actorNr)
    {
        // Without a TargetRectMgr, no rectangle is updated.
        if (!TargetRectMgr.Exist())
            return null;
        else
            return TargetRectMgr.Inst.GetTargetRect(actorNr);
    }

    private void OnPlayerDestroy()
    {
        UnLocked();
    }
}
