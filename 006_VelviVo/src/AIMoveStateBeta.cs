/*
 * Base for AI movement states. InitMoveState binds a move type to its configuration row and the
 * row's speed scale. AIEnter then decides whether to speed up and sets the rotation speed from
 * that row and the entity. SwitchState picks the next move type from configuration, first
 * excluding types that do not suit the current facing or a ground target, and matches the rest by
 * distance, target-relative area and height. GetRotationByMoveStateType builds the heading a state
 * steers toward from the target's yaw, or the yaw toward the target, plus the row's fixed yaw and
 * pitch offsets.
 */
using UnityEngine;
using System.Collections.Generic;
using Dravinix;

public abstract class AIMoveStateBeta : State
{
	protected AIMoveStateType msType;

	/// <summary>
	/// 加速减速的速度系数 ,距离、智能 修正飞行速度的系数
	/// </summary>
	protected float speedScale = 1;

	protected bool isSpeedUp = false;

	public AIMoveStateType MSType 
	{
		get { return msType; }
	}
	public float SpeedScale
	{
		get{ return speedScale;}
	}

	AIMoveStateParam param;

	protected float rotateSpeed;

	public AIMoveStateParam Param 
	{
		get{ return param;}
	}

	public bool IsSpeedUp
	{
		get{return isSpeedUp;}
	}

	#region 状态生命周期方法

	public virtual void AIEnter (AIEntity entity)
	{
		JudgeSpeedUp(entity);
		ResetRotateSpeed(entity);
	}

	protected void ResetRotateSpeed(AIEntity entity)
	{
		if(param == null)
		{
            // Without a configuration row or dynamic agility, states turn at otherRotateSpeed.
            // With dynamic agility, the search speed is scaled per row, so 40 with an agilityScale
            // of 1.5 turns at 60.
            rotateSpeed = entity.otherRotateSpeed;
		}
		else
		{
			if(entity.dynamicAgility)
			{
                rotateSpeed = entity.searchRotateSpeed * param.agilityScale;
			}
			else
			{
                rotateSpeed = entity.otherRotateSpeed;
			}
		}
	}

	public virtual bool AIExcute (ref AIEntity aiObj)
	{
		return true;
	}

	public virtual void AIExit (AIEntity aiObj)
	{
		// Exit restores the defaults, so speedScale stays 1 until the next entry recomputes it.
		isSpeedUp = false;
        speedScale = 1;
	}
	#endregion

	#region 辅助函数
	public void InitMoveState(AIMoveStateType moveStateType)
	{
		this.msType = moveStateType;
		this.param = CfgDataCollection.GetAIMoveStateParamCfgData().GetParam(moveStateType);
        // The row's speed scale applies from setup, and JudgeSpeedUp may later reset it to 1.
        speedScale = this.param == null ? 1 : param.speedScale;
	}

	protected void JudgeSpeedUp(AIEntity entity)
	{
		if(param == null){
			// With no row, isSpeedUp and speedScale keep their current values.
			return;
		}
		isSpeedUp = false;
		//逃离位置动态加速
		if(MSType == AIMoveStateType.Run32Speed || MSType == AIMoveStateType.Run42Speed)
		{
			isSpeedUp = true;
		}
		else if(param.trend == 1)
		{
			int aiIntelligent = entity.intelligent;
			
			if(param.disFlag == 1)
			{
				if( aiIntelligent > 1 && aiIntelligent < 5)
				{
					isSpeedUp = true;
				}
			}
			else if(param.disFlag == 2)
			{
				if( aiIntelligent <= 1)
				{
					isSpeedUp = true;
				}
				else if (aiIntelligent < 5)
				{
					isSpeedUp = true;
				}
			}
		}

        speedScale = isSpeedUp ? param.speedScale : 1;
	}
	#endregion

	#region 状态切换
	//攻击距离范围内从不同的方向，不同高度接近对方，选择不同速度进行加速接近目标（特殊处理）
	public static void SwitchState(AIEntity entity)
	{
		//统一处理朝向
		float sqrDisToTarget = AIUtilities.GetSqrDisToTarget(entity);
		int area = DetectTargetArea(entity);
		List<AIMoveStateType> without = new List<AIMoveStateType>();
		//不朝向目标
		if(!AIUtilities.IsFaceTarget(entity))
		{
            // Run-speed types are excluded when the plane is not facing the target. A ground
            // target excludes every attack, follow and run type listed.
            without.Add(AIMoveStateType.Run32Speed);
            without.Add(AIMoveStateType.Run42Speed);
		}

		if(AIUtilities.IsGroundTarget(entity))
		{
            without.Add(AIMoveStateType.Attack11);
            without.Add(AIMoveStateType.Attack1FollowTarget);
            without.Add(AIMoveStateType.Attack21);
            without.Add(AIMoveStateType.Attack2FollowTarget);
            without.Add(AIMoveStateType.Attack3FollowTarget);
            without.Add(AIMoveStateType.Attack4FollowTarget);
            without.Add(AIMoveStateType.Run32Speed);
            without.Add(AIMoveStateType.Run42Speed);
        }

		float height = AIUtilities.GetHeight(entity);
        // The squared distance, area and height together choose the row, and the state machine
        // switches to that row's move type.
        AIMoveStateParam param = CfgDataCollection.GetAIMoveStateParamCfgData().GetParamWithout(without , entity.intelligent, sqrDisToTarget, area, height);
		entity.sm.ChangeMoveToState(param.msType);
	}

	/// <summary>
	/// 从攻击敌方那里飞过去突然背对敌人的补偿策略
	/// </summary>
	private bool isBackOfTarget(ref AIEntity srcEntity)
	{
		return AIUtilities.isBackOfTarget(ref srcEntity);
	}

	protected Quaternion GetRotationByMoveStateType(ref AIEntity entity)
	{
		return GetRotationByMoveStateType(msType, ref entity);
	}

	protected Quaternion GetRotationByMoveStateType(AIMoveStateType moveStateType, ref AIEntity entity)
	{
		if (param == null) 
		{
			return Quaternion.identity;
		}

		Transform self = entity.AIObj.transform;
		Transform target = entity.targetTransform;

		if(target == null)
		{
			return Quaternion.identity;
		}

		Quaternion rotation = Quaternion.identity;
		Vector3 tempEuler = Vector3.zero;

		// rotFlag 1 starts from the direction pointing from self to the target. Otherwise it
		// starts from the target's own orientation. Only the yaw of either is used below.
		if(param.rotFlag == 1)//看向目标的旋转角度
		{
			// LookRotation from self to target, so heading points toward the target.
			rotation = Quaternion.LookRotation(target.position - self.position);
			tempEuler = rotation.eulerAngles;
		}
		else
		{
			tempEuler = target.eulerAngles;
		}

        // 全方向目标判断
        if (param.relFlag == 1)
        {
            // With relFlag 1, being behind the target selects the rotAtBak offsets instead of
            // rotAtFwd.
            if (isBackOfTarget(ref entity))
            {
                // The offsets apply in order: base yaw, then extra yaw, then pitch about the
                // resulting local x axis. A base yaw of 90 with offsets (10, 30) gives a heading
                // of yaw 120 pitched 10 degrees.
                rotation = 
                    Quaternion.Euler(0, tempEuler.y, 0)*
                    Quaternion.Euler(0, param.rotAtBak.y, 0)*
                    Quaternion.Euler(param.rotAtBak.x, 0, 0);
            }
            else
            {
                rotation = 
                    Quaternion.Euler(0, tempEuler.y, 0)*
                    Quaternion.Euler(0, param.rotAtFwd.y, 0)*
                    Quaternion.Euler(param.rotAtFwd.x, 0, 0);
            }
        }
        else
        {
            rotation = 
                    Quaternion.Euler(0, tempEuler.y, 0)*
                    Quaternion.Euler(0, param.rotAtFwd.y, 0)*
                    Quaternion.Euler(param.rotAtFwd.x, 0, 0);
        }

		return rotation;
	}

    /// <summary>
    /// 探测目标方向
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    public static int DetectTargetArea(AIEntity entity)
    {
        return DetectTargetArea(entity.AIObj.transform, entity.targetTransform);
    }

    public static int DetectTargetArea(Transform meTrans, Transform targetTrans)
	{
		int area = 0;

		// Returns 0 when either transform is missing. Valid results are 1 to 8.
		if(meTrans == null || targetTrans == null)
		{
			return area;
		}

		// This vector points from the target to this plane. Flattening it and the target's axes to
		// the xz plane makes altitude irrelevant.
		Vector3 vecMe = meTrans.position - targetTrans.position;
		Vector3 forward = targetTrans.forward;
    	Vector3 right = targetTrans.right;
		
		//将高度影响抹除（只保留xz平面）
        vecMe.y = forward.y = right.y = 0;

		bool mayBeBack = false;
        //中间判断点
        if (Vector3.Dot(right, vecMe) > 0) //在目标右方
        {
            mayBeBack = true;
        }

        // The angle is measured from the target's forward, from 0 to 180. On the right side, below
        // 45 gives 1, up to 90 gives 2, up to 135 gives 3, and the rest gives 4. The left side
        // mirrors this as 8, 7, 6 and 5. A plane directly behind has an angle of 180 and lands in
        // 4 or 5. A plane exactly on the forward-back line counts as left.
        float angle = Vector3.Angle(forward, vecMe);

		if(mayBeBack)//在目标右侧
		{
			if(angle < 135 && angle >= 90)//右后
			{
				area = 3;
			}
			else if(angle < 90 && angle >= 45)//右前
			{
				area = 2;
			}
            else if(angle < 45 && angle >= 0)
            {
                area = 1;
            }
            else
            {
                area = 4;
            }
		}
		else//在目标左侧
		{
			if(angle < 135 && angle >= 90)//左后
			{
				area = 6;
			}
			else if(angle < 90 && angle >= 45)//左前
			{
				area = 7;
			}
			else if(angle < 45 && angle >= 0)
			{
				area = 8;
			}
            else
            {
                area = 5;
            }
		}
		return area;
	}

	#endregion
}
