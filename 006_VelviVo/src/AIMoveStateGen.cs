/*
 * A generic timed movement state. On entry it draws a random duration from configuration, scales
 * it by intelligence, stamps the entry time and fixes a heading. Each frame it may hand off to
 * target search. Once the duration has elapsed it asks SwitchState for a new move state, and it
 * steers toward the fixed heading.
 */
using UnityEngine;

public class AIMoveStateGen : AIMoveStateBeta {
	protected float sustainTime;

	/// <summary>
	/// 在入口处获取随机的持续时间
	/// </summary>
	protected float GetRandomSustainTime()
	{
		
		// The duration is zero when there is no row or no sustain list, and the state then
		// switches on the next frame.
		float sustain = 0f;
		if(Param != null && Param.sustains != null)
		{
			sustain = Param.sustains[Random.Range(0, Param.sustains.Length)];
		}
		return sustain;
	}
    
	#region 生命周期函数
	public override void AIEnter(AIEntity entity)
	{
		base.AIEnter(entity);

		sustainTime = GetRandomSustainTime();
        sustainTime *= Dravinix.CfgDataCollection.GetAIMoveStateParamCfgData().GetAiSustainScale(entity.intelligent);

		entity.lastEnterStateTime = Time.time;
		entity.lastRunAwayQuaternion = GetRotationByMoveStateType(ref entity);
	}

	public override bool AIExcute (ref AIEntity entity)
	{

		if (AIUtilities.canSearchTime (ref entity)) 
		{
			entity.sm.EnterSearchTargetState ();
			// Returning false here skips both the duration check and the steering.
			return false;
		}
		if(Time.time > entity.lastEnterStateTime + sustainTime)
		{
			AIMoveStateBeta.SwitchState(entity);
		}

		// This still steers toward the stored heading on the frame SwitchState is called.
		AIUtilities.setRotateDirection_new2 (ref entity, entity.lastRunAwayQuaternion, rotateSpeed);
		return true;
	}
	#endregion

}
