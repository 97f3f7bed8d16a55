/*
 * Levels an object's roll back toward zero, driven by one acceleration sample per call.
 * AutoKeepBalance runs a three-state machine. In None it asks NeedAdjustBalance whether to start,
 * Prepare waits exactly one call, and Running turns the object upright around its current forward
 * axis. The turning speed comes from CalcRotateSpeedToKeepBalance, and Running ends once roll
 * falls below 0.1 degrees. NeedAdjustBalance stores each sample but judges only on every tenth
 * call.
 */
using UnityEngine;

public class PlayerBalanceKeeper
{
    /// <summary>
    /// Counts NeedAdjustBalance calls and is reset to 0 on each tenth one, so it stays between 0
    /// and 9.
    /// </summary>
    private int detectBalanceFrameIdx = 0;
    /// <summary>
    /// Overwritten on every NeedAdjustBalance call, skipped ones included, so each comparison is
    /// against the previous call's sample and not the one ten calls back.
    /// </summary>
    private Vector3 lastDetectBalanceAccele = Vector3.zero; // 用来判断手机上一次迎角
    /// <summary>
    /// Degrees per second, refreshed each Running call.
    /// </summary>
    private float rotateSpeedToKeepBalance = 0f;

    enum KeepBalanceState
    {
        None = 0,
        Prepare = 1,
        Running = 2
    }

    private KeepBalanceState kbState = KeepBalanceState.None;

    /// <summary>
    /// Roll above 5 degrees can start a correction, but only a roll below 0.1 degrees ends it, so
    /// small rolls do not retrigger it.
    /// </summary>
    private const float thresholdUpAngle = 5f;
    private const float thresholdDownAngle = 0.1f;
    private const float thresholdAccelerationX = 0.25f;
    private const float thresholdAccelerationY = 0.15f;

    private Transform thisTransform;

    public PlayerBalanceKeeper(Transform thisTransform)
    {
        this.thisTransform = thisTransform;
    }

    public void AutoKeepBalance(Vector3 currentAcceleration)
    {
        // NeedAdjustBalance runs only in this state, so the frame counter and stored sample freeze
        // while Prepare or Running is active.
        if(kbState == KeepBalanceState.None) {
            if (NeedAdjustBalance(currentAcceleration))
            {
                kbState = KeepBalanceState.Prepare;
            }
        } else if (kbState == KeepBalanceState.Prepare) {
            kbState = KeepBalanceState.Running;
        } else if (kbState == KeepBalanceState.Running) {
            // DeltaAngle folds the 0..360 Euler value into -180..180, so a z of 350 gives a roll
            // of 10.
            float zRotate = Mathf.Abs(Mathf.DeltaAngle(thisTransform.transform.eulerAngles.z, 0));
            if (zRotate >= thresholdDownAngle) {
                // Keeps the current heading, uses world up, and so gives the same facing with zero
                // roll.
                Quaternion balanceRot = Quaternion.LookRotation(thisTransform.transform.forward, Vector3.up);
                rotateSpeedToKeepBalance = CalcRotateSpeedToKeepBalance();
                // The step is capped at smoothDeltaTime times speed, e.g. 0.02 s at 15 deg/s turns
                // at most 0.3 degrees this call.
                thisTransform.transform.rotation = Quaternion.RotateTowards(thisTransform.transform.rotation, balanceRot, Time.smoothDeltaTime * rotateSpeedToKeepBalance);
            } else {
                kbState = KeepBalanceState.None;
            }
        }
    }

    private bool NeedAdjustBalance(Vector3 currentAcceleration)
    {
        Vector3 lastAccoerleration = lastDetectBalanceAccele;
        lastDetectBalanceAccele = currentAcceleration;

        detectBalanceFrameIdx++;
        // Returns false on nine of every ten calls.
        if (detectBalanceFrameIdx % 10 != 0) return false;
        detectBalanceFrameIdx = 0;

        bool rst = false;
        // Vector3.Angle gives 0..180, so this rejects a forward axis within 45 degrees of straight
        // up or straight down.
        float verticalAngle = Vector3.Angle(thisTransform.forward, Vector3.up);
        if (Mathf.Abs(Mathf.DeltaAngle(verticalAngle, 0)) < 45 ||
            Mathf.Abs(Mathf.DeltaAngle(verticalAngle, 180)) < 45)
        {
            return false;
        }
        float zRotate = Mathf.Abs(Mathf.DeltaAngle(thisTransform.transform.eulerAngles.z, 0));
        if (zRotate > thresholdUpAngle)
        {
            // True when x or y moved toward zero since the last sample, e.g. last x 0.5 and
            // current x 0.3.
            if(
                (lastAccoerleration.x > 0 && (lastAccoerleration.x - currentAcceleration.x) > 0) ||
                (lastAccoerleration.x < 0 && (lastAccoerleration.x - currentAcceleration.x) < 0) ||
                (lastAccoerleration.y > 0 && (lastAccoerleration.y - currentAcceleration.y) > 0) ||
                (lastAccoerleration.y < 0 && (lastAccoerleration.y - currentAcceleration.y) < 0)
            ) {
                rst = true;
            }
            // Also true when either axis is already near level. Both tests apply only when roll
            // exceeds 5 degrees.
            if(
                Mathf.Abs(currentAcceleration.x) < thresholdAccelerationX ||
                Mathf.Abs(currentAcceleration.y) < thresholdAccelerationY
            ) {
                rst = true;
            }
        }

        return rst;
    }

    /// <summary>
    /// Roll above 40 gives 40 deg/s, roll from 20 to 40 gives the roll value itself (30 gives 30),
    /// and 20 or less gives 15. With rateFactor at 1 nothing is scaled.
    /// </summary>
    private float CalcRotateSpeedToKeepBalance()
    {
        float rets = 0f;
        float zRotate = Mathf.Abs(Mathf.DeltaAngle(thisTransform.transform.eulerAngles.z, 0));
        float rateFactor = 1f;
        if(zRotate > 40f) {
            rets = 40f * rateFactor;
        } else if(zRotate > 20f) {
            rets = zRotate * rateFactor;
        } else {
            rets = 15f * rateFactor;
        }
        return rets;
    }
}
