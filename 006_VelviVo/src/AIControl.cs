/*
 * A MonoBehaviour that builds an AIEntity for one AI plane and drives it every frame. Init must
 * run before SetIntelligent, SetDfmTarget, SetAgility and SetLockRange, because those dereference
 * Entity without a check. Init creates the entity from the Keeper's root object, model and unit
 * action. It then registers global states chosen by the unit's SpecificType and the battle's game
 * mode, and enters all of them. Update runs only on the Photon master client while the game is not
 * paused. It ticks the state machine unless a TutorialController exists, then moves the root
 * forward by the action's NowSpeed.
 */
using UnityEngine;
using Dravinix;
using System;

public class AIControl : MonoBehaviour
{
	public AIPlaneHierarchyKeeper Keeper;
	
	public AIEntity Entity { get; private set; }

	private void AddGlobalState()
	{
        var selfFaction = Keeper.UnitManager.SpecificType;
		// KuziSolider units get only the drone state. Every other type gets the full set, with the
		// aerobatic variant chosen by whether the unit is non-human.
		if(selfFaction == SpecificType.KuziSolider)
		{
		    Entity.sm.AddGlobalState(new AirbaseDroneState());
		}
		else
		{
			// 剧情飞行状态
			Entity.sm.AddGlobalState (new InMovieState ());

			// 避障状态
			Entity.sm.AddGlobalState (new AvoidObstacleState ());

			// 避免过低飞行
			Entity.sm.AddGlobalState (new AvoidTerrianByHeightState ());

			// 超出限制区域辅助
			Entity.sm.AddGlobalState (new AvoidOutRangeState ());

			// 目标不存在状态
			Entity.sm.AddGlobalState (new TargetNullStateSingle ());

			// 空中格斗特技状态
			if (selfFaction == SpecificType.AerialNonHuMan || selfFaction == SpecificType.groundNonHuMan) {
				Entity.sm.AddGlobalState (new AIAerobaticStateRobot ());
			} else {
				Entity.sm.AddGlobalState (new AIAerobaticStateGeneral ());
			}

			// 速度调节状态
			Entity.sm.AddGlobalState (new AdjustSpeedState ());

	        var gameMode = Dravinix.BattleContext.GameMode;
	        var isFlagMode = gameMode  == Dravinix.Base.EF5.GameMode.PHOTON_INFINITE_BATTLE_CAMPFLAG;
	        if(isFlagMode)
	        {
	            Entity.sm.AddGlobalState(new AICaptureFlagState());
	        }
	        
	        var isHangarMode = gameMode == Dravinix.Base.EF5.GameMode.ShipWar;
	        if(isHangarMode)
	        {
	            Entity.sm.AddGlobalState(new AIAttackShip());
	        }
		}
		// Stamping lastAerobaticFinishTime here means time since the last aerobatic is measured
		// from setup rather than from zero.
		initStateData ();

		Entity.sm.EnterAllGlobalState ();
	}

	public void SetIntelligent (int grade, bool isRobot)
	{
		Entity.SetIntelligent (grade, isRobot);

		// The move state is re-evaluated right after the grade changes, so the new parameters take
		// effect immediately.
		AIUtilities.ChangeStateByDistance (Entity);
	}

	public void SetBeFiring()
	{
		// This is the only setter that tolerates being called before Init.
		if(Entity != null)
		{
            Entity.isBeFiring = true;
		}
	}

	public void SetDfmTarget(Transform srcTf)
	{
		Entity.targetTransform = srcTf;
	}

	private void initStateData ()
	{
		Entity.lastAerobaticFinishTime = Time.time;
	}

	public void SetAgility(float rotateSpeed)
	{
		Entity.setAgility(rotateSpeed);
	}
	public void SetLockRange(float lockDistance)
	{
		Entity.SetLockDistance(lockDistance);
	}
	#region 初始化

	/// <summary>
	/// 仅仅是飞机的初始化(不包括 装备  UI  等)
	/// </summary>
	public void Init ()
	{
		Entity = new AIEntity (Keeper.RootObj) {
			// 外形部分
			fighterTF = Keeper.Model,
			aiPlaneAction = (AIPlaneAction)Keeper.UnitManager.Action
		};

		AddGlobalState();
	}
	#endregion
    private void Update()
    {
        if (!Photon.Pun.PhotonNetwork.IsMasterClient)
        {
            return;
        }
        if (Dravinix.TimeEx.IsPaused)
        {
            return;
        }

		if(Entity == null)
		{
			return;
		}
		
		if (!Dravinix.MonoSingleton<Dravinix.TutorialController>.Exist() && Entity.sm != null)
        {
            Entity.sm.machineExcute();
        }

        // The plane is held still only when the enter animation is playing, its speed is positive
        // and it is groundNonHuMan. In every other case it moves forward by NowSpeed times
        // deltaTime along local z.
        if(!Dravinix.MonoSingleton<Dravinix.EnterAnimMgr>.Inst.IsPlaying 
            || Entity.aiPlaneAction.NowSpeed <= 0
            || Entity.aiPlaneAction.SpecificType != SpecificType.groundNonHuMan)
        {
            Entity.AIObj.transform.Translate (0,0,Entity.aiPlaneAction.NowSpeed * Time.deltaTime);
        }
    }

	#region Editor

	/// <summary>
	/// In the editor, fills Keeper from the same GameObject when it is unassigned.
	/// </summary>
	private void OnValidate ()
	{
		if (Keeper == null) {
			Keeper = GetComponent<AIPlaneHierarchyKeeper> ();
		}
	}

	#endregion
}
