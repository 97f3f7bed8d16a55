/*
 * Drives an airbase drone: it looks up its own agent, may hold a short move-up phase, then turns
 * toward its target each tick, ramps up speed during the first second and fires the cannon while
 * the target is in range. AIEnter must run first, because it loads the rotate speed, cannon
 * timings and entry time that AIExcute and CannonFire read. AIExcute and CannonFire share the
 * _isDoingCannonFire flag. It lets continuous fire start only once, and AIExcute stops fire and
 * clears the flag when the target leaves range.
 */
using UnityEngine;
using Dravinix;
using Dravinix.Base.EF5;
using Photon;

public class AirbaseDroneState : AIGlobalState
{
	private float _lastCannonFireTime;
    private bool _isDoingCannonFire;
    private float _cannonHotTime;
    private float _sparkInterval;
    private float _rotateSpeed;
    private bool _moveUp = false;
    private AirbaseDroneAgent _agent;
    /// <summary>
    /// Stays zero until the agent is found. Once it is nonzero, the lookup below never repeats,
    /// because AIEnter does not reset it.
    /// </summary>
    private float _moveUpFinishTime = 0f;

    public override void AIEnter(AIEntity entity)
    {
        _rotateSpeed = entity.otherRotateSpeed;
        _isDoingCannonFire = false;
        _lastCannonFireTime = Time.time;
        entity.lastEnterStateTime = Time.time;
        _cannonHotTime = entity.aiPlaneAction.CannonProperty.HotTime;
        _sparkInterval = entity.aiPlaneAction.CannonProperty.SparkInterval;
    }

    public override bool AIExcute(ref AIEntity entity)
    {
        Transform transform = entity.AIObj.transform;

        var target = entity.targetTransform;
        // With no target, the player's unit becomes the target and is written to the entity and
        // the plane action in one statement. If there is no player unit, the tick ends early.
        if (target == null)
        {
            if (BattlefieldUnitsMgr.Inst.PlayerUnitManager == null)
            {
                return true;
            }
            target = entity.targetTransform = entity.aiPlaneAction.target = BattlefieldUnitsMgr.Inst.PlayerUnitManager.transform;
        }

        if (_agent == null && _moveUpFinishTime == 0f)
        {
            _agent = BattlefieldMgr.Inst.GetUnit(entity.aiPlaneAction.UnitManager.HashCode) as AirbaseDroneAgent;
            if (_agent != null)
            {
                _moveUp = _agent.MoveUp;
                // The move-up phase lasts a random 1.5 to 3 seconds. During it the drone neither
                // turns nor fires.
                _moveUpFinishTime = Time.time + Random.Range(1.5f, 3f);
            }
        }

        if (_moveUp)
        {
            if (Time.time > _moveUpFinishTime)
            {
                _moveUp = false;
            }
        }
        else
        {
            Vector3 targetPos = target.position;
            Quaternion lookRot = Quaternion.LookRotation(targetPos - transform.position, Vector3.up);
            AIUtilities.setRotateDirection_new2(ref entity, lookRot, _rotateSpeed);

            float localTime = Time.time - entity.lastEnterStateTime;
            // Speed rises linearly from 200 to NormalSpeed over the first second after entering.
            // At 0.5 s it is halfway between the two.
            if (localTime < 1.0f)
            {
                // 提速
                entity.aiPlaneAction.NowSpeed = Mathf.Lerp(200f, entity.aiPlaneAction.PlaneProperty.NormalSpeed, localTime);
            }

            // enterCannonDistance is compared with the squared distance, not the distance itself.
            if ((targetPos - transform.position).sqrMagnitude < entity.enterCannonDistance)
            {
                // 开炮
                CannonFire(ref entity);
            }
            else
            {
                if (_isDoingCannonFire)
                {
                    entity.aiPlaneAction.CannonFireStop();
                    _isDoingCannonFire = false;
                }
            }
        }

        return true;
    }

    public override void AIExit(AIEntity aiEntity)
    {
    }

    private void CannonFire(ref AIEntity entity)
	{
        // Sparks fire at most once per _sparkInterval. Only the first spark starts continuous fire
        // with the heat time.
        if (_lastCannonFireTime + _sparkInterval < Time.time)
        {
            _lastCannonFireTime = Time.time;
            entity.aiPlaneAction.CannonFire();
            if (!_isDoingCannonFire)
            {
                _isDoingCannonFire = true;
                entity.aiPlaneAction.CannonFireContinues(_cannonHotTime, _sparkInterval);
            }
        }
    }
}
