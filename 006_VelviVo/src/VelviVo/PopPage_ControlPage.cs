/*
 * A popup, reached from the pause page, that lets the player pick control-pad or gravity control
 * and toggle Y inversion, writing each choice to the local user profile. IsControlPad and
 * IsGravity are kept as opposites, except in the tutorial, where both start false until one is
 * picked. OnCreate sets tutorial mode. OnBringIn records the game mode and then either resets the
 * flags, pauses time and plays a hint clip, or loads the saved settings. Confirm, back and
 * tap-close either return to the pause page or end the pause.
 */
using UnityEngine;

namespace VelviVo
{
	public class PopPage_ControlPage : AbstractPage
	{
		#region       Properties
		UIBinding.BoolProperty _privateIsControlPadProperty = new UIBinding.BoolProperty();

		public bool IsControlPad
		{
			get { return _privateIsControlPadProperty.GetValue(); }
			set { _privateIsControlPadProperty.SetValue(value); }
		}

		UIBinding.BoolProperty _privateIsGravityProperty = new UIBinding.BoolProperty();

		public bool IsGravity
		{
			get { return _privateIsGravityProperty.GetValue(); }
			set { _privateIsGravityProperty.SetValue(value); }
		}

		UIBinding.BoolProperty _privateIsInvertYProperty = new UIBinding.BoolProperty();

		public bool IsInvertY
		{
			get { return _privateIsInvertYProperty.GetValue(); }
			set { _privateIsInvertYProperty.SetValue(value); }
		}

		UIBinding.BoolProperty _privateIsSelectedControlProperty = new UIBinding.BoolProperty();

		public bool IsSelectedControl
		{
			get { return _privateIsSelectedControlProperty.GetValue(); }
			set { _privateIsSelectedControlProperty.SetValue(value); }
		}
		#endregion

		/// <summary>
		/// Set in OnBringIn and used to choose the analytics call and the key position page; before
		/// that it holds the enum default.
		/// </summary>
		private Dravinix.Base.EF5.GameMode gameMode;

		public void ClickControlPad()
		{
			// Acts only on a change, so tapping the already chosen mode sends no analytics event
			// or broadcast.
			if (!IsControlPad)
			{
				IsControlPad = true;
				// Derived from IsControlPad so the two options stay mutually exclusive.
				IsGravity = !IsControlPad;
				if (gameMode == Dravinix.Base.EF5.GameMode.Airbase)
				{
					Dravinix.ProfileMgr.LocalUserProfile.IsControlPad = IsControlPad;
					GA.GameAnalysis.GA_AirbaseCustomOperation(isControlPad: true);
				}
				else
				{
					Dravinix.ProfileMgr.LocalUserProfile.IsControlPad = IsControlPad;
					GA.GameAnalysis.GA_CustomOperation(isControlPad: true);
				}
				// Records that a choice was made, which ClickConfirm requires during the tutorial.
				IsSelectedControl = true;
				Messenger.Broadcast("SelectControlMode");
			}
		}

		public void ClickGravity()
		{
			if (!IsGravity)
			{
				IsControlPad = false;
				IsGravity = !IsControlPad;
				if (gameMode == Dravinix.Base.EF5.GameMode.Airbase)
				{
					Dravinix.ProfileMgr.LocalUserProfile.IsControlPad = IsControlPad;
					GA.GameAnalysis.GA_AirbaseCustomOperation(isControlPad: false);
				}
				else
				{
					Dravinix.ProfileMgr.LocalUserProfile.IsControlPad = IsControlPad;
					GA.GameAnalysis.GA_CustomOperation(isControlPad: false);
				}
				IsSelectedControl = true;
				Messenger.Broadcast("SelectControlMode");
			}
		}

		UIBinding.BoolProperty _privateIsInTutorialProperty = new UIBinding.BoolProperty();
		public bool IsInTutorial
		{
			get { return _privateIsInTutorialProperty.GetValue(); }
			set { _privateIsInTutorialProperty.SetValue(value); }
		}

		public void ClickInvertY()
		{
			IsInvertY = !IsInvertY;
			Dravinix.ProfileMgr.LocalUserProfile.IsRevertY = IsInvertY;
		}

		public void ClickBack()
		{
			Hide();
			PageMgr.ShowPopPage("PopPage_PausePage");
		}

		public void ClickConfirm()
		{
			// In the tutorial, confirm does nothing until a control mode has been picked.
			if (IsInTutorial && !IsSelectedControl)
			{
				return;
			}

			Hide();
			if (IsInTutorial)
			{
				PopPage_PausePage.StopPause();
			}
			Messenger.Broadcast("ConfirmSelectControl");
		}

		protected override void OnTapClose()
		{
			// Tap-close is ignored in the tutorial, so the player must leave through confirm.
			if (!IsInTutorial)
			{
				Hide(true);
				PopPage_PausePage.StopPause();
			}
		}


		#region AbstractPage generated code
		public override void OnCreate()
		{
			if (Dravinix.MonoSingleton<Dravinix.TutorialController>.Exist())
			{
				// IsInTutorial is assigned only here; without a TutorialController it keeps its
				// previous value, false on a new page.
				IsInTutorial = (Dravinix.TutorialController.CurFTState) != Dravinix.FightTutorialState.END;
			}
		}
		public override void OnBringIn()
		{
			gameMode = Photon.GameRoomMgr.Inst.GameMode;
			if (IsInTutorial)
			{
				// Both modes are cleared so the tutorial player has to choose one explicitly.
				IsSelectedControl = false;
				IsControlPad = false;
				IsGravity = false;
				IsInvertY = false;
				HideElementsInTutorial();
				Dravinix.TimeEx.PauseTime();
				PageHepler.PlayUIClipOnLanguage("tHint_selectAControl");
			}
			else
			{
				// The saved control setting is looked up per game mode.
				IsControlPad = Dravinix.ProfileMgr.LocalUserProfile.GetBattleRealControlPad(gameMode);
				IsGravity = !IsControlPad;
				IsInvertY = Dravinix.ProfileMgr.LocalUserProfile.IsRevertY;
			}
		}

		public override void OnDismiss(bool destroyed)
		{
			base.OnDismiss(destroyed);
			if (IsInTutorial)
			{
				// Stops the hint clip started in OnBringIn.
				Dravinix.UnitsAudioHelper.StopCurrentUIClip();
			}
		}

		#endregion

		private void HideElementsInTutorial()
		{
			UnityUtils.SetGameOjectActive("Keyposition", false, this.transform);
			UnityUtils.SetGameOjectActive("InvertY", false, this.transform);
		}

		public void OnTapKeyposition()
		{
			PageMgr.Hide("HUDPage");
			if (gameMode == Dravinix.Base.EF5.GameMode.Airbase)
			{
				PageMgr.ShowBasePage("AirbaseKeyPositionPage");
			}
			else
			{
				PageMgr.ShowBasePage("KeyPositionPage");
			}
			PageMgr.HideAllPopPage();
		}
	}
}
