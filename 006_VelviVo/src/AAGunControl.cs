using UnityEngine;
using Dravinix;

/// <summary>
/// add this component to a AA Gun to control it.
/// </summary>
public class AAGunControl : MonoBehaviour
{
    public AAGunAction Action;
    private float _lastCheckTime;
    
    /// <summary>
    /// Only the master client drives the gun. It does nothing during the entry animation, after
    /// death or once the battle is finished.
    /// </summary>
    private void LateUpdate()
    {
        if (!Photon.Pun.PhotonNetwork.IsMasterClient) return;
        if (MonoSingleton<EnterAnimMgr>.Inst.IsPlaying)
            return;
        if (!Action.IsAlive)  return;
        if (MonoSingleton<BattleManager>.Exist() && MonoSingleton<BattleManager>.Inst.IsFinished) return;
        // Obstacle checks are costly, so they run at most every 3 s.
        if (Time.time - this._lastCheckTime > 3.0f)
        {
            this.Action.CheckObstacleBetweenTarget();
            this._lastCheckTime = Time.time;
        }

        if (this.Action.target)
        {
            //when this gun is still viable
            Action.AimTarget();
            Action.FireToTarget();
        }
        else Action.target = Action.SearchNearestTarget();
        
        Action.TrySpawnFakeBullet();
    }
}
