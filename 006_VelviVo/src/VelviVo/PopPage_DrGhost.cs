/*
 * Runs the mode's entry popup: best wave against the cap, attempts left, cooldown and a pending
 * chest. Refresh runs once a second and on every "UserProfileUpdate" message while the page is
 * shown. It derives State, which the tap handlers check: 0 means an attempt is available, 1 means
 * none are left, and 2 means a chest is waiting to be received. While State is 2 the close button
 * is hidden and the rank page is blocked.
 */
using Photon;
using UIBinding;
using UnityEngine;
using Dravinix;
using Dravinix.Base.EF5;

namespace VelviVo
{
	public class PopPage_DrGhost : AbstractPage
	{
		private readonly Property<string> _privateTopIconProperty = new Property<string>();

		private readonly Property<string> _privateMaxWaveProperty = new Property<string>();

		private readonly IntProperty _privateStateProperty = new IntProperty();

		private readonly Property<string> _privateLeftTimesProperty = new Property<string>();

		private readonly Property<string> _privateCountdownProperty = new Property<string>();

		private readonly Property<string> _privateChestStrProperty = new Property<string>();

		private readonly Property<string> _privateDesProperty = new Property<string>();

		/// <summary>
		/// Set to true by Refresh whenever a chest is pending, and OnTapClose then refuses to close
		/// the page.
		/// </summary>
		private readonly BoolProperty _privateHideCloseBtnProperty = new BoolProperty();

		public string TopIcon
		{
			get
			{
				return _privateTopIconProperty.GetValue();
			}
			set
			{
				_privateTopIconProperty.SetValue(value, force: false);
			}
		}

		public string MaxWave
		{
			get
			{
				return _privateMaxWaveProperty.GetValue();
			}
			set
			{
				_privateMaxWaveProperty.SetValue(value, force: false);
			}
		}

		public int State
		{
			get
			{
				return _privateStateProperty.GetValue();
			}
			set
			{
				_privateStateProperty.SetValue(value, force: false);
			}
		}

		public string LeftTimes
		{
			get
			{
				return _privateLeftTimesProperty.GetValue();
			}
			set
			{
				_privateLeftTimesProperty.SetValue(value, force: false);
			}
		}

		public string Countdown
		{
			get
			{
				return _privateCountdownProperty.GetValue();
			}
			set
			{
				_privateCountdownProperty.SetValue(value, force: false);
			}
		}

		public string ChestStr
		{
			get
			{
				return _privateChestStrProperty.GetValue();
			}
			set
			{
				_privateChestStrProperty.SetValue(value, force: false);
			}
		}

		public string Des
		{
			get
			{
				return _privateDesProperty.GetValue();
			}
			set
			{
				_privateDesProperty.SetValue(value, force: false);
			}
		}

		public bool HideCloseBtn
		{
			get
			{
				return _privateHideCloseBtnProperty.GetValue();
			}
			set
			{
				_privateHideCloseBtnProperty.SetValue(value, force: false);
			}
		}

		public override void OnCreate()
		{
			Des = LanguageManager.GetValue("DrGhostIntro");
			TopIcon = "Top_Bar_Doctor";
		}

		public override void OnBringIn()
		{
			// Each step here is undone in OnDismiss: the finger input ignore, the message listener
			// and the repeating Refresh. The repeating call has a zero delay and then runs every
			// second.
			UGUIMapController.IgnoreFinger(ignore: true);
			Messenger.AddListener("UserProfileUpdate", Refresh);
			InvokeRepeating("Refresh", 0f, 1f);
		}

		public override void OnDismiss(bool destroyed)
		{
			Messenger.RemoveListener("UserProfileUpdate", Refresh);
			UGUIMapController.IgnoreFinger(ignore: false);
			CancelInvoke("Refresh");
			base.OnDismiss(destroyed);
		}

		private void Refresh()
		{
			int restAttackTimes = ProfileMgr.GM_DrGhostProfile.GetRestAttackTimes();
			int attackTimes = CfgDataCollection.GetDrGhostCfgData().AttackTimes;
			int maxWave = CfgDataCollection.GetDrGhostCfgData().MaxWave;
			int maxWave2 = ProfileMgr.GM_DrGhostProfile.MaxWave;
			// The profile's best wave is clamped to the configured cap. With a cap of 30, a best
			// of 35 shows "30/30" and a best of 12 shows "12/30".
			MaxWave = ((maxWave2 < maxWave) ? maxWave2 : maxWave) + "/" + maxWave;
			LeftTimes = restAttackTimes + "/" + attackTimes;
			Countdown = TimeFormatter.FormatTime(ProfileMgr.GM_DrGhostProfile.CoolingTime(), TimeFormatter.TimeUnitType.SMART_LOWER);
			// A pending chest takes priority over attempts, so State is 2 even when attempts
			// remain.
			if (ProfileMgr.GM_DrGhostProfile.HasBox())
			{
				HideCloseBtn = true;
				State = 2;
				int boxLevel = ProfileMgr.GM_DrGhostProfile.GetBoxLevel();
				ChestStr = LanguageManager.GetValue("GhostChestLevelLabel", (object)boxLevel);
			}
			else
			{
				HideCloseBtn = false;
				// With 2 attempts left State is 0; with 0 left it is 1.
				State = ((restAttackTimes > 0) ? 0 : 1);
			}
		}

		public void OnTapReceive()
		{
			if (State == 2)
			{
				// ReceiveDrGhostBox is not called here directly but passed as the callback of the
				// chest reward workflow.
				PageHepler.Workflow_OpenChestReward(ProfileMgr.GM_DrGhostProfile.GetBoxId(), delegate
				{
					ProfileMgr.GM_DrGhostProfile.ReceiveDrGhostBox();
				});
			}
		}

		public void OnTapOpenRank()
		{
			// The rank page cannot be opened while a chest waits; a green tip asks the player to
			// receive it first.
			if (State == 2)
			{
				MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("ReceiveRewardFirst"), Color.green);
			}
			else
			{
				PageMgr.ShowPopPage("PopPage_DrGhostRank", null);
			}
		}

		public void OnTapFight()
		{
			if (State == 0)
			{
				string currentPlaneCode = MonoSingleton<Han>.Inst.CurrentPlaneCode;
				// If the current plane is unusable and is an experience plane, the run is not
				// started. Instead a dialog's Ok action hides all popups and the bubble and
				// returns to MainPage.
				if (!ProfileMgr.PlaneProfile.IsPlaneUsable(currentPlaneCode, true) && ProfileMgr.SeasonManualProfile.IsExperiencePlane(currentPlaneCode))
				{
					DialogPage.Show("Tip", LanguageManager.GetValue("TestFeaturedPlaneEndedMsg", LocalizeUtils.GetPlaneName(currentPlaneCode, "")), null, "Ok", delegate
					{
						MonoSingleton<BGMController>.Inst.RecoverMainMenuVolume();
						PageMgr.HideAllPopPage();
						MonoSingletonAC<BubbleManager>.Inst.HideCurrentBubble();
						PageMgr.ShowBasePage("MainPage");
					});
				}
				else
				{
					// Before the offline DrGhost run starts on a random terrain, the profile is
					// snapshotted and tutorial work is stopped.
					Singleton<UserProfile>.Inst.TakeSnapshot();
					MonoSingletonAC<TutorialMgr>.Inst.StopWork(true);
					StartCoroutine(PhotonHelper.OfflineMode(GameMode.DrGhost, TerrainNameHelper.GenerateRandomTerrainExcludLast(), null));
				}
			}
			else if (State == 1)
			{
				string text = LanguageManager.GetValue("AttackTimesCooling");
				MonoSingletonAC<TipsMgr>.Inst.Create(text, Color.white);
			}
		}

		protected override void OnTapClose()
		{
			// The base close only runs when no chest is pending.
			if (!HideCloseBtn)
			{
				base.OnTapClose();
			}
		}

		public void OnTapBox()
		{
			PageMgr.ShowPopPage<PopPage_DrGhostBox>(null);
		}
	}
}
