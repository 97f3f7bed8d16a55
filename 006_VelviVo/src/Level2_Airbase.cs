/*
 * Level2_Airbase is the singleton for the airbase scene. Construct hands the scene's UI camera and
 * root to PageMgr, and it switches the 3D camera and facility HUD on or off whenever a base page
 * is shown. Init starts the repeating facility refresh and the AI attack checks, and Release
 * cancels them.
 */
using UnityEngine;
using VelviVo;
using Dravinix;

public class Level2_Airbase : MonoSingleton<Level2_Airbase>
{
	public Camera UICamera;
	public Camera camera3D;

	public Transform UIRoot;

	private static MapBuilding_AirbaseEnemy _enemyBuilding = null;

	/// <summary>
	/// When the stored building has a non-empty PosId, the getter returns the profile's current
	/// building for that id instead of the stored object; otherwise it returns the stored value,
	/// which may be null.
	/// </summary>
	public static MapBuilding_AirbaseEnemy EnemyBuilding
	{
		get
		{
			if(_enemyBuilding != null && !string.IsNullOrEmpty(_enemyBuilding.PosId))
				return (MapBuilding_AirbaseEnemy)ProfileMgr.MapBuildingProfile.GetMapBuilding(_enemyBuilding.PosId);

			return _enemyBuilding;
		}
		set { _enemyBuilding = value; }
	}

	public static bool IsViewEnemyAirbase
	{
		get
		{
			return EnemyBuilding != null;
		}
	}

	public static bool IsCamera3DActive
	{
		get;
		set;
	} = true;

	protected override void Construct()
	{
		PageMgr.UICam = UICamera;
		PageMgr.UIParent = UIRoot;
		PageMgr.OnBasePageShow += OnBasePageShow;

		// 基地UI环境初始化
		UIMark.MarkMgr.Init();

		BGMController.CanPlayBirdSound = null;

		UnitsAudioHelper.SetGarageEnvVolumeScale(1);
	}
	
	protected override void Release()
	{
		PageMgr.OnBasePageShow -= OnBasePageShow;

		CancelInvoke();
	}
	
	void OnBasePageShow(string pageName)
	{
		// Only the four airbase pages keep the 3D view; any other base page turns it off.
		if (pageName == "AirbasePage" || pageName == "AirbaseEnemyPage" || pageName == "AirbaseOtherPage" || pageName == "AirbaseChallengePage")
		{
			SetCamera3DActive(true);
		}
		else
		{
			SetCamera3DActive(false);
		}
	}

	/// <summary>
	/// Facilities refresh every 0.2 s starting at once, and the AI attack check runs every 60 s
	/// after an initial 60 s delay.
	/// </summary>
	public void Init()
	{
		InvokeRepeating("RefreshInterval", 0.0f, 0.2f);
		InvokeRepeating("CalcBeAttackByAI", 60f, 60f);
	}

	void RefreshInterval()
	{
		ProfileMgr.AirbaseProfile.RefreshAllFacilities();
	}
	void CalcBeAttackByAI()
	{
		ProfileMgr.AirbaseProfile.CalcBeAttackByAI();
	}

	private void SetCamera3DActive(bool active)
	{
		IsCamera3DActive = active;
		camera3D.gameObject.SetActive(active);
		AirbaseFacilityHudMgr.Inst.gameObject.SetActive(active);
	}
}
