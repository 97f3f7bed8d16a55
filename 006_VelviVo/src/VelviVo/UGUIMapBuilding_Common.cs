/*
 * Four map-building components share the UGUIMapBuilding base and publish state through UIBinding
 * properties for the UI to read. The paid-activity, infinite-battle and DrGhost buildings
 * recompute visibility and text once a second through InvokeRepeating while enabled, and
 * CancelInvoke stops that in OnDisable. The common mission building fills its bindings once in
 * SetBuildingData and listens for the "BossBuildingFocused" message. When tapped, it opens a
 * bubble whose callbacks either focus the camera and start an offline battle or wipe out the
 * level. Every OnTapBuilding returns early while UGUIMapController reports building taps as
 * blocked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Messegers;
using UnityEngine;
using Dravinix;
using Dravinix.Base.EF5;

namespace VelviVo
{
	// 收费活动玩法建筑物逻辑
	public class UGUIMapBuilding_CommonPayActivity : UGUIMapBuilding
	{
		private MapBuilding _buildingData;
		/// <summary>
		/// Reset to None at the start of each RefreshUI and then set to the mode that is shown.
		/// OnTapBuilding passes it to the popup as "actMode", so a tap sends whatever the last
		/// refresh chose, possibly None.
		/// </summary>
		private ActMode bindActMode = ActMode.None;
		private readonly UIBinding.Property<string> _privateNameProperty = new UIBinding.Property<string>();
		
		public string Name
		{
			get { return _privateNameProperty.GetValue(); }
			set { _privateNameProperty.SetValue(value, false); }
		}
		
		private readonly UIBinding.Property<string> _privateLevelStatusProperty = new UIBinding.Property<string>();
		
		public string LevelStatus
		{
			get { return _privateLevelStatusProperty.GetValue(); }
			set { _privateLevelStatusProperty.SetValue(value, false); }
		}
		
		private readonly UIBinding.Property<string> _privateTimeLeftProperty = new UIBinding.Property<string>();
		
		public string TimeLeft
		{
			get { return _privateTimeLeftProperty.GetValue(); }
			set { _privateTimeLeftProperty.SetValue(value, false); }
		}
		
		private readonly UIBinding.BoolProperty _privateIsVisibleProperty = new UIBinding.BoolProperty();
		
		public bool IsVisible
		{
			get { return _privateIsVisibleProperty.GetValue(); }
			set { _privateIsVisibleProperty.SetValue(value, false); }
		}

		private void OnEnable()
		{
			// A delay of 0 runs the first refresh on the same enable, then every 1 second after.
			// The method is found by its name string, so renaming RefreshUI silently stops the
			// updates.
			InvokeRepeating("RefreshUI", 0f, 1f);
		}

		private void OnDisable()
		{
			// Cancels every Invoke on this behaviour, so the repeating refresh stops while
			// disabled and starts again on the next OnEnable.
			CancelInvoke();
		}
		
		public override void SetBuildingData(MapBuilding buildingData)
		{
			this._buildingData = buildingData;
		}

		/// <summary>
		/// A pending reward in any related mode wins over the running activity. If some mode's
		/// record needs receiving, the building shows "ReceiveRewardFirst" with no countdown and
		/// binds that mode. Otherwise it shows the active mode's title and countdown, or hides when
		/// the activity is locked or none is active.
		/// </summary>
		private void RefreshUI()
		{
			var now = TimeManager.Inst.ClientTrustyNowTime;
			
			var allTabCfgData = CfgDataCollection.GetCommonPayActivityCfgData();
			int timeLeft = 0;
			// Cleared before any branch, so a hidden building never keeps the mode from an earlier
			// tick.
			bindActMode = ActMode.None;
			// timeLeft is filled by GetActiveActMode and only used for the countdown text of the
			// active mode.
			ActMode activeActMode =
				allTabCfgData.GetActiveActMode(now, out timeLeft);

			ActMode[] relativeModes = CommonPayActivityProfile.relativeModes;
			bool hasRedDot = false;
			// Modes are checked in relativeModes order and the loop breaks at the first record
			// that needs receiving. If two modes have rewards pending, the earlier one is shown
			// and bound.
			foreach (var mode in relativeModes)
			{
				var record = ProfileMgr.CommonPayActivityProfile.GetActModeRecord(mode);
				var tickCfg = CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetTicketByActMode(mode);
				var box = CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetActivityBoxId(mode.ToString());

				if (record.NeedReceive())
				{
					IsVisible = true;
					LevelStatus = LanguageManager.GetValue("ReceiveRewardFirst");
					hasRedDot = true;
					TimeLeft = string.Empty;
					bindActMode = mode;
					break;
				}
			}

			if (hasRedDot)
			{
				return;
			}
			
			// The unlock check runs before the None check. When activeActMode is None the building
			// ends hidden whichever way the unlock check goes.
			if (!GameFuncMgr.IsUnlockCommonPayActivity(activeActMode))
			{
				IsVisible = false;
				return;
			}
			
			bindActMode = activeActMode;
			// 活动关闭了
			if (activeActMode == ActMode.None)
			{
				IsVisible = false;
			}
			else
			{
				IsVisible = true;
				var record = ProfileMgr.CommonPayActivityProfile.GetActModeRecord(activeActMode);
				var tickCfg = CfgDataCollection.GetBattleActivityEtcRwdCfgData().GetTicketByActMode(activeActMode);
				// The title key is "BATitle_" plus the enum name, so each playable mode needs a
				// matching language entry.
				LevelStatus = LanguageManager.GetValue("BATitle_" + activeActMode.ToString());
				// The countdown text is the "Time2Finish" prefix followed by timeLeft formatted in
				// days, hours, minutes and seconds.
				TimeLeft = LanguageManager.GetValue("Time2Finish") +
				           TimeFormatter.FormatTime(timeLeft, TimeFormatter.TimeUnitType.Dhms);
			}
		}
		
		public void OnTapBuilding()
		{
			if (MonoSingleton<UGUIMapController>.Inst.IsBlockBuildingTap())
			{
				return;
			}
			UnitsAudioHelper.PlayUIClip("ClickBuilding");

			PageParam pp = new PageParam();
			pp["actMode"] = bindActMode;
			PageMgr.ShowPopPage("PopPage_CPA", pp);
		}
	}
	
	public class UGUIMapBuilding_Common : UGUIMapBuilding
	{
		/// <summary>
		/// Icon names for normal missions by game mode. A mode missing here only logs an error in
		/// ShowNormal, and Icon keeps its previous value.
		/// </summary>
		private static Dictionary<GameMode, string> normalLevelIcon = new Dictionary<GameMode, string>
		{
			{GameMode.Map_Defence, "Icon_Mission1_Defensive"},
			{GameMode.Map_Duel, "Icon_Mission2_Duel"},
			{GameMode.Map_Survival, "Icon_Mission3_Survival"},
			{GameMode.Map_Blitz, "Icon_Mission4_Blitz"},
			{GameMode.Map_Spy, "Icon_Mission5_SPY"},
			{GameMode.Map_Sweep, "Icon_Mission6_Cleaning"},
			{GameMode.Map_Pilotless, "Icon_Mission7_UAV"},
			{GameMode.Map_AirRaid, "Icon_Mission8_Air_raid"},
		};
		
		/// <summary>
		/// Per-icon offsets looked up by ShowBoss. Icons not listed fall back to (-2, 142, 0).
		/// </summary>
		private static Dictionary<string, Vector3> iconPositionDic = new Dictionary<string, Vector3>
		{
			{"Icon_Boss", new Vector3(-2, 142, 0)},
			{"Icon_Boss_Common", new Vector3(-9.5f, 136.5f, 0)},
			{"Icon_Boss_Rare", new Vector3(0, 143, 0)},
			{"Icon_Boss_Epic", new Vector3(-4, 142, 0)}
		};
		
		
		private readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();
		
		public string Icon
		{
			get { return _privateIconProperty.GetValue(); }
			set { _privateIconProperty.SetValue(value, false); }
		}

		private readonly UIBinding.Property<string> _privateNameProperty = new UIBinding.Property<string>();

		public string Name
		{
			get { return _privateNameProperty.GetValue(); }
			set { _privateNameProperty.SetValue(value, false); }
		}

		private readonly UIBinding.Property<string> _privateLevelProperty = new UIBinding.Property<string>();
		
		public string Level
		{
			get { return _privateLevelProperty.GetValue(); }
			set { _privateLevelProperty.SetValue(value, false); }
		}

		/// <summary>
		/// Null until SetBuildingData runs. OnFocusBossBuilding checks for that because the message
		/// can arrive before data is set.
		/// </summary>
		public MapBuilding_Common BuildingData { get; private set; }
		
		private readonly UIBinding.Property<string> _privateBuildingSpriteProperty = new UIBinding.Property<string>();
		
		public string BuildingSprite
		{
			get { return _privateBuildingSpriteProperty.GetValue(); }
			set { _privateBuildingSpriteProperty.SetValue(value, false); }
		}

		private readonly UIBinding.BoolProperty _privateIsShowFrameProperty = new UIBinding.BoolProperty();

		public bool IsShowFrame
		{
			get { return _privateIsShowFrameProperty.GetValue(); }
			set { _privateIsShowFrameProperty.SetValue(value, false); }
		}

		private readonly UIBinding.BoolProperty _privateIsShowLevelFrameProperty = new UIBinding.BoolProperty();

		public bool IsShowLevelFrame
		{
			get { return _privateIsShowLevelFrameProperty.GetValue(); }
			set { _privateIsShowLevelFrameProperty.SetValue(value, false); }
		}

		private readonly UIBinding.BoolProperty _privateIsNewProperty = new UIBinding.BoolProperty();

		public bool IsNew
		{
			get { return _privateIsNewProperty.GetValue(); }
			set { _privateIsNewProperty.SetValue(value, false); }
		}

		private readonly UIBinding.BoolProperty _privatePlayNewBossProperty = new UIBinding.BoolProperty();

		public bool PlayNewBoss
		{
			get { return _privatePlayNewBossProperty.GetValue(); }
			set { _privatePlayNewBossProperty.SetValue(value, false); }
		}

		private void OnEnable()
		{
			// The subscription is paired with RemoveListener in OnDisable, so a disabled or
			// destroyed building stops receiving the focus message.
			Messenger<string>.AddListener("BossBuildingFocused", OnFocusBossBuilding);
		}

		private void OnDisable()
		{
			// Clears the boss animation flag, so re-enabling the building does not replay it
			// without a new focus message.
			PlayNewBoss = false;
			Messenger<string>.RemoveListener("BossBuildingFocused", OnFocusBossBuilding);
		}

		private void OnFocusBossBuilding(string posId)
		{
			if (BuildingData == null)
			{
				return;
			}

			// The message carries a position id. Only the building whose PosId matches turns on
			// PlayNewBoss; all other listeners ignore it.
			if (BuildingData.PosId == posId)
			{
				PlayNewBoss = true;
			}
		}

		public override void SetBuildingData(MapBuilding building)
		{
			// The building must be a MapBuilding_Common, because the switch reads BuildingType
			// from the cast result. Types other than Normal and Boss leave the bindings untouched.
			MapBuilding_Common cBuilding = building as MapBuilding_Common;
			BuildingData = cBuilding;
			switch (cBuilding.BuildingType)
			{
				case MapBuildingType.Normal:
					ShowNormal();
					break;

				case MapBuildingType.Boss:
					ShowBoss();
					break;
			}
		}

		/// <summary>
		/// Filled on each tap by GetInfoStr: targetStr gets the objective text and tipStr the intro
		/// text. Both are passed to the bubble.
		/// </summary>
		private string targetStr = string.Empty;
		private string tipStr = string.Empty;
		
		private void ShowNormal()
		{
			if (BuildingData != null)
			{
				MapBuilding_Common normalBuildingData = BuildingData;

				if (normalLevelIcon.ContainsKey(normalBuildingData.GameMode))
				{
					Icon = normalLevelIcon[normalBuildingData.GameMode];
				}
				else
				{
					Debug.LogError(normalBuildingData.GameMode + " icon 未配置");
				}
				BuildingSprite = "Build_Enemy_Base";
				IsShowFrame = true;
				IsShowLevelFrame = true;
				// A normal building shows its raw MatchLevel. Boss buildings show a config display
				// level instead.
				Level = normalBuildingData.MatchLevel.ToString();
				Name = LanguageManager.GetValue(BuildingData.GameMode.ToString());
				// Shows as new until FocusThenStartBattle flags this PosId as attacked in the
				// profile.
				IsNew = !ProfileMgr.MapBuildingProfile.IsAttackedBuilding(BuildingData.PosId);
			}
		}

		/// <summary>
		/// BuildingData must be a MapBuilding_Boss. IsCommonBoss takes precedence over the position
		/// checks. A position other than bx1, bx2 or bx3 keeps the previous Icon.
		/// </summary>
		private void ShowBoss()
		{
			MapBuilding_Boss cBuilding = BuildingData as MapBuilding_Boss;
			if (cBuilding.IsCommonBoss)
			{
				Icon = "Icon_Boss";
			}
			else if (cBuilding.PosId == "bx1")
			{
				Icon = "Icon_Boss_Common";
			}
			else if (cBuilding.PosId == "bx2")
			{
				Icon = "Icon_Boss_Gete";
			}
			else if (cBuilding.PosId == "bx3")
			{
				Icon = "Icon_Boss_Epic";
			}

			Vector3 pos = Vector3.zero;
			if (!iconPositionDic.TryGetValue(Icon, out pos))
			{
				pos = new Vector3(-2, 142, 0);
			}

			BuildingSprite = "Build_boss_Base";
			IsShowFrame = true;
			IsShowLevelFrame = true;
			// The boss config row is looked up by MatchLevel. The level text comes from its
			// displayLev and the name from its level field.
			Map_BossData bossData = CfgDataCollection.GetMapBossDataMgr().GetBossData(cBuilding.MatchLevel);
			Level = bossData.displayLev.ToString();
			Name = LocalizeUtils.GetBossName(bossData.level);
			IsNew = !ProfileMgr.MapBuildingProfile.IsAttackedBuilding(BuildingData.PosId);
		}

		public void OnTapBuilding()
		{
			if (MonoSingleton<UGUIMapController>.Inst.IsBlockBuildingTap())
			{
				return;
			}
			UnitsAudioHelper.PlayUIClip("ClickBuilding");

			// Boss titles come from GetBossName with MatchLevel. Normal titles use the game-mode
			// name as the language key, the same key ShowNormal uses for Name.
			string title = string.Empty;
			if (BuildingData.BuildingType == MapBuildingType.Boss)
			{
				title = LocalizeUtils.GetBossName(BuildingData.MatchLevel);
			}
			else
			{
				title = LanguageManager.GetValue(BuildingData.GameMode.ToString());
			}

			// The bubble's main button calls FocusThenStartBattle and its wipe-out button calls
			// OnTapWipeOut. canWipeOut is decided here at tap time.
			Action btnHandle = FocusThenStartBattle;
			Action tapWipeout = OnTapWipeOut;
			bool canWipeOut = IsCanWipeOut();
			// GetInfoStr returns the intro text and writes the objective text to targetStr. Both
			// are stored on the instance before being handed to the bubble.
			tipStr = GetInfoStr(out targetStr);

			BubbleManager.Inst.Show(
				"MapDialog_Common",
				BubbleDirection.Up,
				PageParam.Hash("title", title,
					"buildingIcon", BuildingSprite,
					"btnHandle", btnHandle,
					"icon", Icon,
					"canWipeOut", canWipeOut,
					"tapWipOut", tapWipeout,
					"buildingData", BuildingData,
					"level", Level,
				    "targetStr", targetStr,
					"tipStr", tipStr));
		}

		private void OnTapWipeOut()
		{
			// With no wipe-outs left, the player only gets a tip and no request is sent.
			if (ProfileMgr.MapBuildingProfile.GetLeftWipeOutCount() <= 0)
			{
				TipsMgr.Inst.Create("扫荡次数不足");
				return;
			}
			
			// The profile performs the wipe-out. The callback then plays the mission-complete
			// animation if that manager exists and deactivates this building, which also runs
			// OnDisable.
			ProfileMgr.MapBuildingProfile.WipeOutPos(BuildingData.PosId,BuildingData.GameMode,BuildingData.MatchLevel,() =>
			{
				if (MonoSingleton<UGUICollectionResAnimMgr>.Exist())
				{
					MonoSingleton<UGUICollectionResAnimMgr>.Inst.DisplayMissionCompleteAnim(BuildingData.PosId);
				}
				
				gameObject.SetActive(false);
			});
		}
		
		public void FocusThenStartBattle()
		{
			// If the current plane is an experience plane that can no longer be used, the battle
			// does not start. The dialog's Ok restores the menu volume, closes popups and the
			// bubble, and returns to MainPage.
			if (!ProfileMgr.PlaneProfile.IsPlaneUsable(Han.Inst.CurrentPlaneCode, true) &&
			    ProfileMgr.SeasonManualProfile.IsExperiencePlane(Han.Inst.CurrentPlaneCode))
			{
				DialogPage.Show("Tip", "TestFeaturedPlaneEndedMsg", null, "Ok", () =>
				{
					MonoSingleton<BGMController>.Inst.RecoverMainMenuVolume();
					PageMgr.HideAllPopPage();
					BubbleManager.Inst.HideCurrentBubble();
					PageMgr.ShowBasePage("MainPage");
				});	
				return;
			}

			// The building is flagged as attacked before the battle starts, so the next ShowNormal
			// or ShowBoss shows IsNew as false.
			ProfileMgr.MapBuildingProfile.FlagAttackedBuilding(BuildingData.PosId);

			if (MonoSingleton<UGUIMapController>.Exist())
			{
				// With a map controller present, the camera moves to this building first and the
				// battle waits for the coroutine. Without one, the battle starts immediately.
				MonoSingleton<UGUIMapController>.Inst.FocusMissionBuilding(BuildingData.PosId);
				StartCoroutine(WaitForFocusFinishAndThenStartBattle());
			}
			else
			{
				StartBattle();
			}
		}
		
		// 是否可以扫荡
		bool IsCanWipeOut()
		{
			// 达到扫荡等级
			if (Singleton<UserProfile>.Inst.Level < 20)
			{
				return false;
			}
			// 高级关卡不能扫荡
			if (Singleton<UserProfile>.Inst.Level <= this.BuildingData.MatchLevel)
			{
				return false;
			}
			// boss关不能扫荡
			if (this.BuildingData is MapBuilding_Boss)
			{
				return false;
			}
			// Reached only when the player is at least level 20, above the building's MatchLevel,
			// and the building is not a boss. For example, a player at level 35 passes on
			// MatchLevel 34 but fails on MatchLevel 35.
			return true;
		}

		IEnumerator WaitForFocusFinishAndThenStartBattle()
		{
			// Waits one frame before the first IsMovingToFocus check, then checks once per frame
			// until the move ends, and then pauses 0.6 seconds before starting.
			yield return null;
			while (MonoSingleton<UGUIMapController>.Inst.IsMovingToFocus)
			{
				yield return null;
			}
			yield return Yielders.GetWaitForSeconds(0.6f);
			StartBattle();
		}
		
		public void StartBattle()
		{
			// Takes a snapshot of the user profile and stops tutorial work before the battle is
			// entered.
			Singleton<UserProfile>.Inst.TakeSnapshot();

			MonoSingletonAC<TutorialMgr>.Inst.StopWork();
		
			// The battle scene is chosen from cloud config by this building's PosId.
			TerrainName scene = CfgDataCollection.GetMapCloudCfgData().GetScene(BuildingData.PosId);
			int matchLevel = BuildingData.MatchLevel;
			// The match level and PosId go into the custom properties keyed by byte codes. The
			// match level is also passed separately to OfflineMode.
			Dictionary<byte, object> opCustomProperties = new Dictionary<byte, object>() {
				{67, matchLevel},
				{202, BuildingData.PosId}
			};

			// OfflineMode runs as a coroutine on this component, so it stops if this GameObject is
			// deactivated first.
			StartCoroutine(Photon.PhotonHelper.OfflineMode(BuildingData.GameMode, scene, opCustomProperties, matchLevel));
		}

		/// <summary>
		/// Returns the mode's intro text and sets tips to its objective, both built from config
		/// rows for this MatchLevel. Modes without a case return empty text and leave tips empty.
		/// </summary>
		private string GetInfoStr(out string tips)
		{
			tips = string.Empty;
			int matchLevel = BuildingData.MatchLevel;
			switch (BuildingData.GameMode)
			{
				case GameMode.Map_Blitz:
					Map_BlitzData bdata = CfgDataCollection.GetMapBlitzDataMgr().GetBlitzData(matchLevel);
					tips = LanguageManager.GetValue("Map_Blitz_Info", bdata.tgtAiAmt);
					return LanguageManager.GetValue("Map_Blitz_Intro");

				case GameMode.Map_Boss:
					MapBuilding_Boss mapBossBuilding = this.BuildingData as MapBuilding_Boss;
					// Uses the Name already set by ShowBoss, so SetBuildingData must have run
					// before a boss building is tapped.
					tips = LanguageManager.GetValue("Map_Boss_Info", this.Name);
					return LanguageManager.GetValue("Map_Boss_Intro2", this.Name, LocalizeUtils.GetResourceBaseName(mapBossBuilding.PosId));
				
				case GameMode.Map_Defence:
					Map_DefenceData mdata = CfgDataCollection.GetMapDefenceDataMgr().GetDefenceData(matchLevel);
					tips = LanguageManager.GetValue("Map_Defence_Target", mdata.tgtAiAmt);
					return LanguageManager.GetValue("Map_Defence_Intro");
				
				case GameMode.Map_Duel:
					Map_DuelData map_DuelData = CfgDataCollection.GetMapDuelDataMgr().GetDuelData(matchLevel);
					// The displayed value is revivalTimes plus one; for example, a config value of
					// 2 shows 3.
					tips = LanguageManager.GetValue("Map_Duel_Target", map_DuelData.revivalTimes + 1);
					return LanguageManager.GetValue("Map_Duel_Intro");
				
				case GameMode.Map_Pilotless:
					Map_PilotlessData ppdata = CfgDataCollection.GetMapPilotlessDataMgr().GetPilotlessData(matchLevel);
					tips = LanguageManager.GetValue("Map_Pilotless_Info", ppdata.targetPlaneAmt, ppdata.targetPilotlessAmt);
					return LanguageManager.GetValue("Map_Pilotless_Intro");
				
				case GameMode.Map_Survival:
					Map_SurvivalData map_SurvivalData = CfgDataCollection.GetMapSurvivalDataMgr().GetSurvivalData(matchLevel);
					tips = LanguageManager.GetValue("Map_Survival_Info", map_SurvivalData.waveList.Count);
					return LanguageManager.GetValue("Map_Survival_Intro");
				
				case GameMode.Map_Sweep:
					Map_SweepData sdata = CfgDataCollection.GetMapSweepDataMgr().GetSweepData(matchLevel);
					tips = LanguageManager.GetValue("Map_Sweep_Info", sdata.killTgtAmt);
					return LanguageManager.GetValue("Map_Sweep_Intro");
				
				case GameMode.Map_AirRaid:
					Map_AirRaidData map_AirRaidData = CfgDataCollection.GetMapAirRaidDataMgr().GetAirRaidData(matchLevel);
					int count = 0;
					SpecificType type1 = (SpecificType)6;
					SpecificType type2 = (SpecificType)6;
					int amount1 = 0;
					int amount2 = 0;
					// count tallies every entry in tagetAmt, but only the first two keep their
					// type and amount.
					foreach (KeyValuePair<SpecificType, int> keyValuePair in map_AirRaidData.tagetAmt)
					{
						count++;
						if (count == 1)
						{
							type1 = keyValuePair.Key;
							amount1 = keyValuePair.Value;
						}
						else if (count == 2)
						{
							type2 = keyValuePair.Key;
							amount2 = keyValuePair.Value;
						}
					}
					// Exactly one entry uses the single-target text. Any other count, including
					// zero or more than two, uses the two-target text built from the first two
					// slots.
					if (count == 1)
					{
						string shipName = LanguageManager.GetValue("EtcUnit_" + type1);
						tips = LanguageManager.GetValue("Map_AirRaid_Info1",amount1, shipName);
					}
					else
					{
						string shipName1 = LanguageManager.GetValue("EtcUnit_" + type1);
						string shipName2 = LanguageManager.GetValue("EtcUnit_" + type2);
						tips = LanguageManager.GetValue("Map_AirRaid_Info2", amount1, shipName1, amount2, shipName2);
					}

					return LanguageManager.GetValue("Map_AirRaid_Intro");
				
				default:
					return string.Empty;
			}
		}
	}

	public class UGUIMapBuilding_InfiniteBattle : UGUIMapBuilding
	{
		private MapBuilding _buildingData;
		private readonly UIBinding.Property<string> _privateTimeLeftProperty = new UIBinding.Property<string>();
		
		public string TimeLeft
		{
			get { return _privateTimeLeftProperty.GetValue(); }
			set { _privateTimeLeftProperty.SetValue(value, false); }
		}
		
		private readonly UIBinding.BoolProperty _privateIsVisibleProperty = new UIBinding.BoolProperty();
		
		public bool IsVisible
		{
			get { return _privateIsVisibleProperty.GetValue(); }
			set { _privateIsVisibleProperty.SetValue(value, false); }
		}
		
		private readonly UIBinding.Property<bool> _privateHasRewardProperty = new UIBinding.Property<bool>();
		
		public bool HasReward
		{
			get { return _privateHasRewardProperty.GetValue(); }
			set { _privateHasRewardProperty.SetValue(value, false); }
		}
		
		private readonly UIBinding.Property<string> _privateBattleModeProperty = new UIBinding.Property<string>();
		
		public string BattleMode
		{
			get { return _privateBattleModeProperty.GetValue(); }
			set { _privateBattleModeProperty.SetValue(value, false); }
		}


		private void Start()
		{

		}

		private void OnEnable()
		{
			InvokeRepeating("RefreshUI", 0f, 1f);
		}

		private void OnDisable()
		{
			CancelInvoke();
		}
		
		public override void SetBuildingData(MapBuilding buildingData)
		{
			this._buildingData = buildingData;
		}

		/// <summary>
		/// Set by RefreshUI and read by OnTapBuilding. Branches that return early can leave
		/// curDispInfiniteBattleCfgItem holding an item from an earlier tick.
		/// </summary>
		InfiniteBattleCfgItem curDispInfiniteBattleCfgItem;
		InfiniteBattleSeasonCfgItem curSeason;

		void RefreshUI()
		{
			// The building starts each tick hidden, and each branch below decides whether to show
			// it.
			IsVisible = false;
			// 获取激活的赛季
			var allTabCfgData = CfgDataCollection.GetInfiniteBattleCfgData();
			curSeason = allTabCfgData.CheckActiveSeason();

			// 获取下一赛季的第一场通知，开始战斗在两周以内就进入开始倒计时 （无激活赛季）
			if (curSeason == null)
			{
				// With no active season, the building shows only when the next season's first
				// battle starts within 14 days. Otherwise it stays hidden with no reward flag.
				var aNextSeason = allTabCfgData.CheckNextSeason();
				if (aNextSeason == null)
				{
					HasReward = false;
					return;
				}
				else
				{
					var nextBattle = aNextSeason.CheckNextBattleCfgItem(0);
					if (nextBattle == null)
					{
						HasReward = false;
						return;
					}
					
					int timeToStart = nextBattle.GetTime2StartMathLeftTime(allTabCfgData.NowTime);
					// 两周以内显示
					if (timeToStart <= 14d * 24 * 60 * 60)
					{
						curDispInfiniteBattleCfgItem = nextBattle;
						IsVisible = true;
						TimeLeft = LanguageManager.GetValue("AirSupStartIn",
							TimeFormatter.FormatTime(timeToStart, TimeFormatter.TimeUnitType.Dhms));
						BattleMode = LocalizeUtils.GetInfiniteBattleNameLong(curDispInfiniteBattleCfgItem.BattleTypeEnum);
						HasReward = false;
						return;
					}
					else
					{
						// 休赛期，暂时不对外显示
						HasReward = false;
						return;
					}
				}
			}

			// 本赛季按钮全程显示
			IsVisible = true;
			// 检查赛季奖励
			HasReward = ProfileMgr.InfiniteBattleProfile.CurSeasonHasRewardCanReceive(curSeason.MaxSeasonRwdRank);

			// 有激活赛程
			var casBattleDay = curSeason.CheckActiveItem(ProfileMgr.InfiniteBattleProfile.TodayJoinedGroupIndex);
			// 无激活赛程
			if (casBattleDay == null)
			{
				// 倒数首场
				var prevCBD = curSeason.CheckPrevBattleCfgItem(ProfileMgr.InfiniteBattleProfile.TodayJoinedGroupIndex);
				// 是跑路 或有跑路可能的非末日，且遇上不可匹配情况
				var isDayEnd = prevCBD != null 
					&& (
						prevCBD.BattleDailyIndex == curSeason.MaxDailyCnt 
						&& (
							prevCBD.BattleGroupIndex == ProfileMgr.InfiniteBattleProfile.TodayJoinedGroupIndex
					        || prevCBD.BattleGroupIndex >= curSeason.MaxDailyGroupCnt
						)
					) || curSeason.BattleEndTime <= curSeason.NowTime;
				// isDayEnd holds when the previous battle has the last daily index and either
				// belongs to today's joined group or has a group index at or above
				// MaxDailyGroupCnt. Because && binds tighter than ||, a passed BattleEndTime alone
				// also makes it true, even when prevCBD is null.
				bool isBattleEnd = false;
				if (isDayEnd && prevCBD != null)
				{
					// The China build compares the times directly. Otherwise both times are
					// shifted back by ServerTimezoneOffsetSeconds and turned into Unix timestamps
					// before the same-day check. For an offset of 3600, both move one hour
					// earlier.
					if (GameConfigExtensions.IsChinaVersion())
					{
						isBattleEnd = TimeUtil.IsSameDay(curSeason.NowTime, prevCBD.MatchEndTime);
					}
					else
					{
						var now = TimeManager.GetUnixTimeStamp(curSeason.NowTime.
							AddSeconds(-TimeManager.ServerTimezoneOffsetSeconds));
						
						var matchend = TimeManager.GetUnixTimeStamp(prevCBD.MatchEndTime.
							AddSeconds(-TimeManager.ServerTimezoneOffsetSeconds));
						isBattleEnd = TimeUtil.IsSameDay(now, matchend);
					}
				}
				if (isBattleEnd)
				{
					curDispInfiniteBattleCfgItem = prevCBD;
					// When the previous battle ended the same day, the entrance is shown as closed
					// for that battle.
					TimeLeft = LanguageManager.GetValue("EntranceClosed");
					BattleMode = LocalizeUtils.GetInfiniteBattleNameLong(curDispInfiniteBattleCfgItem.BattleTypeEnum);
				}
				else
				{
					var nextCBD = curSeason.CheckNextBattleCfgItem(ProfileMgr.InfiniteBattleProfile.TodayJoinedGroupIndex);
					// 完全无赛事
					if (nextCBD == null)
					{
						// 排除赛季休赛阶段
						if (curSeason.BattleEndTime < curSeason.NowTime)
						{
							var nextSeason = allTabCfgData.CheckNextSeason();
							if (nextSeason == null)
							{
								return;
							}
							// After the season has ended, the next season's first battle is used
							// for the countdown if it starts within 14 days.
							nextCBD = nextSeason.CheckNextBattleCfgItem(0);
							if (nextCBD == null)
							{
								return;
							}

							int timeToStart = nextCBD.GetTime2StartMathLeftTime(allTabCfgData.NowTime);
							// 两周内显示
							if (timeToStart <= 14d * 24 * 60 * 60)
							{
								TimeLeft = LanguageManager.GetValue("AirSupRoundStartIn", nextCBD.BattleDailyIndex,
									TimeFormatter.FormatTime(timeToStart, TimeFormatter.TimeUnitType.Dhms));
								BattleMode = LocalizeUtils.GetInfiniteBattleNameLong(nextCBD.BattleTypeEnum);
								curDispInfiniteBattleCfgItem = nextCBD;
								return;
							}
							// 否则用户仍认为自己参与的是上赛季...
							else
							{
								// Beyond 14 days the season-end tip is shown, still labelled with
								// the previous battle if there was one.
								TimeLeft = LanguageManager.GetValue("SeasonEndTip");
								if (prevCBD != null)
								{
									BattleMode = LocalizeUtils.GetInfiniteBattleNameLong(prevCBD.BattleTypeEnum);
									curDispInfiniteBattleCfgItem = prevCBD;
								}
							}
						}
					}
					// 只是下一场在今天
					else
					{
						curDispInfiniteBattleCfgItem = nextCBD;
						// The round number comes from BattleDailyIndex and the countdown is the
						// time until that battle starts.
						TimeLeft = LanguageManager.GetValue("AirSupRoundStartIn", nextCBD.BattleDailyIndex,
							TimeFormatter.FormatTime(nextCBD.GetTime2StartMathLeftTime(allTabCfgData.NowTime),
								TimeFormatter.TimeUnitType.Dhms));
						BattleMode = LocalizeUtils.GetInfiniteBattleNameLong(curDispInfiniteBattleCfgItem.BattleTypeEnum);
					}
				}
			}
			// 进行中赛程
			else
			{
				curDispInfiniteBattleCfgItem = casBattleDay;
				// For a running battle, the countdown is the time until it ends rather than until
				// it starts.
				TimeLeft = LanguageManager.GetValue("RoundInMatch", casBattleDay.BattleDailyIndex, TimeFormatter.FormatTime(
					casBattleDay.GetTime2EndMathLeftTime(allTabCfgData.NowTime), TimeFormatter.TimeUnitType.Dhms));
				BattleMode = LocalizeUtils.GetInfiniteBattleNameLong(curDispInfiniteBattleCfgItem.BattleTypeEnum);
			}
		}
		
		public void OnTapBuilding()
		{
			if (MonoSingleton<UGUIMapController>.Inst.IsBlockBuildingTap())
			{
				return;
			}
			UnitsAudioHelper.PlayUIClip("ClickBuilding");

			// curSeason is null whenever no season is active, so a tap during the next-season
			// countdown does nothing after the click sound.
			if (curSeason == null)
			{
				return;
			}
			
			if (HasReward)
			{
				// Claiming the reward takes priority over opening the popup. A successful claim
				// refreshes right away instead of waiting up to a second for the next tick.
				ProfileMgr.InfiniteBattleProfile.ReceiveSeasonReward(curSeason.SeasonId, (t) =>
				{
					if (t.Success)
					{
						RefreshUI();
					}
				});
				
			}
			else if (curDispInfiniteBattleCfgItem != null)
			{
				// Opens the popup only after some refresh has chosen an item to display, passing
				// it together with the current season.
				PageMgr.ShowPopPage("PopPage_InfiniteBattle", PageParam.Hash("battleCfgItem", curDispInfiniteBattleCfgItem, "curSeason", curSeason));
			}
		}
	}

	public class UGUIMapBuilding_DrGhost : UGUIMapBuilding
	{
		private readonly UIBinding.Property<string> _privateNameProperty = new UIBinding.Property<string>();
		
		public string Name
		{
			get { return _privateNameProperty.GetValue(); }
			set { _privateNameProperty.SetValue(value, false); }
		}
		
		private readonly UIBinding.Property<string> _privateLevelProperty = new UIBinding.Property<string>();
		
		public string Level
		{
			get { return _privateLevelProperty.GetValue(); }
			set { _privateLevelProperty.SetValue(value, false); }
		}
		
		private readonly UIBinding.Property<string> _privateLevelStatusProperty = new UIBinding.Property<string>();
		
		public string LevelStatus
		{
			get { return _privateLevelStatusProperty.GetValue(); }
			set { _privateLevelStatusProperty.SetValue(value, false); }
		}
		
		private readonly UIBinding.BoolProperty _privateIsVisibleProperty = new UIBinding.BoolProperty();
		
		public bool IsVisible
		{
			get { return _privateIsVisibleProperty.GetValue(); }
			set { _privateIsVisibleProperty.SetValue(value, false); }
		}

		void Start()
		{
			// Name and the level text "90" are set once on Start. Only IsVisible changes
			// afterwards.
			Name = LanguageManager.GetValue("DrGhost");
			Level = "90";
		}

		void OnEnable()
		{
			InvokeRepeating("RefreshUI", 0f, 1f);
		}

		void OnDisable()
		{
			CancelInvoke();
		}

		MapBuilding buildingData;
		public override void SetBuildingData(MapBuilding buildingData)
		{
			this.buildingData = buildingData;
		}

		void RefreshUI()
		{
			// Visibility follows the DrGhost unlock state and is rechecked every second while
			// enabled.
			IsVisible = IsModeVisible();
		}

		bool IsModeVisible()
		{
			return GameFuncMgr.IsUnlockDrGhost();
		}

		public void OnTapBuilding()
		{
			if (MonoSingleton<UGUIMapController>.Inst.IsBlockBuildingTap())
			{
				return;
			}
			UnitsAudioHelper.PlayUIClip("ClickBuilding");
			
			PageMgr.ShowPopPage("PopPage_DrGhost");

		}
	}
}
