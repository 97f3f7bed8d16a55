/*
 * On the master client only, after the entry animation and while the launcher is alive, drives its
 * action each frame. Every three seconds it rechecks obstacles to the target. It aims and fires at
 * an active target, and otherwise clears the target and searches again.
 */
using UnityEngine;
using Dravinix;

public class AAMissileControl : MonoBehaviour
{
    public AAMissileAction Action;
    private float _lastCheckTime;
    
    private void Update()
    {
        if (!Photon.Pun.PhotonNetwork.IsMasterClient) return;
        if (MonoSingleton<EnterAnimMgr>.Inst.IsPlaying)
            return;
        if (!Action.IsAlive) return;
        
        if (Time.time - this._lastCheckTime > 3.0f)
        {
            Action.CheckObstacleBetweenTarget();
            this._lastCheckTime = Time.time;
        }
        // A target whose GameObject is inactive counts as no target, so it is dropped and replaced
        // through SearchTarget.
        if (Action.target && Action.target.gameObject.activeSelf)
        {
            Action.AimTarget();
            Action.FireToTarget();
        }
        else
        {
            Action.target = null;
            Action.SearchTarget();
        }
    }
}
