/*
 * Runs the tutorial for the first mission as a linear state machine over FightTutorialState.
 * EnterState records each state in a history list, cancels pending Invoke calls and shows that
 * step's dialog. It then either schedules CompleteState after a delay or waits for player input
 * polled in Update or for an event from Messenger. CompleteState maps every finished state to its
 * successor. The control choice branches into a tilt path (c states) or a control-pad path (d
 * states), and both rejoin at e01_IntroRoll. Other systems query the history through CurFTState,
 * IsAerobaticOpen, ForbidControl and ForbidEnterMission to gate what the player may do.
 */
using System;
using GA;
using UnityEngine;
using Random = UnityEngine.Random;
using Dravinix.Base.EF5;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Photon;
using UnityEngine.SceneManagement;
using VelviVo;
using Dravinix;
using SGData = Dravinix.SGData;

namespace Dravinix
{
	/// <summary>
	/// 新手引导，只用于任务第一关
	/// 新手引导分为四节，每节分为几个步骤，知道步骤是否完成，多少秒后自动完成，或者点击完成
	/// </summary>
	public class TutorialController : MonoSingleton<TutorialController>
	{
		/// <summary>
		/// Falls back to a00_Init when no instance exists, so callers can query the step even when
		/// no tutorial is running.
		/// </summary>
		public static FightTutorialState CurFTState
		{
			get
			{
				if(Inst == null)						
					return FightTutorialState.a00_Init;
				return Inst._curFtState;
			}
		}
		FightTutorialState _curFtState;
		/// <summary>
		/// The state whose completion DoDelayCompleteState will fire; only one delayed completion
		/// can be pending at a time.
		/// </summary>
		FightTutorialState _delayFtState;
		/// <summary>
		/// Player plane hierarchy, replaced each time CreatePlayerPlane runs, including the respawn
		/// after the player is destroyed.
		/// </summary>
		UnitHierarchyKeeper Keeper;
		UnitHierarchyKeeper NpcKeeper;
		/// <summary>
		/// Every state entered so far, each stored once. The gating queries read this history, not
		/// the current state, so a flag stays set after the step ends until OnTapRestart clears it.
		/// </summary>
		List<FightTutorialState> _allEnterState = new List<FightTutorialState>();
		public bool IsNewbie { get; private set; }
		HUDPage __hudPage;
		/// <summary>
		/// Seconds the current hold gesture has been kept up without a break; it is reset on
		/// entering a hold state and whenever the input drops below the threshold.
		/// </summary>
		float _tiltSustain;

		public TutorialController()
		{
			IsNewbie = false;
		}

		/// <summary>
		/// Group ids for Invoker delays. ClearInvokerGroup cancels both when leaving for the
		/// hangar, which drops a pending respawn scheduled by OnPlayerDestroy.
		/// </summary>
		public const int InvokerGroup = 3000;
		public const int InvokerGroupGUI = 3001;

        /// <summary>
        /// Creates the tutorial HUD page on first use and then shows the prompt for the current
        /// state. The argument to WarnHandleJoystick selects the direction: 2 for left, 0 for right
        /// and 1 for up or down.
        /// </summary>
        void BringInHUDTutorialPage() {
			if (ttPage == null) {
				ttPage = (HUDTutorialPage_UGUI)PageMgr.ShowPopPage("HUDTutorialPage_UGUI");
			}
			switch(_curFtState) {
            case FightTutorialState.c04_LeftTilt:
				ttPage.WarnLeftTilt();
                break;
            case FightTutorialState.c05_RightTilt:
				ttPage.WarnRightTilt();
                break;
            case FightTutorialState.e02_LeftRoll:
				ttPage.WarnSwipeLeft(0.5f);
                break;
            case FightTutorialState.e03_RightRoll:
				ttPage.WarnSwipeRight(0.5f);
                break;
            case FightTutorialState.e05_FlipFlop:
				ttPage.WarnSwipeDown(0.5f);
                break;
            case FightTutorialState.e07_FireMissile:
				ttPage.WarnFireMissile();
                break;
            case FightTutorialState.e08_FireCannon:
				ttPage.WarnFireCannon();
                break;
            case FightTutorialState.d02_FlyToLeft:
				ttPage.WarnHandleJoystick(2);
                break;
            case FightTutorialState.d03_FlyToRight:
				ttPage.WarnHandleJoystick(0);
                break;
            case FightTutorialState.d04_FlyUpOrDown:
				ttPage.WarnHandleJoystick(1);
                break;
            // These states, and any state without a case (such as e11_RemoveControl), only make
            // sure the page exists.
            case FightTutorialState.e04_RollComplete:
            case FightTutorialState.e06_FlipFlopComplete:
                break;
			}
        }

		/// <summary>
		/// Clears the prompts but keeps the ttPage reference, so the next BringInHUDTutorialPage
		/// reuses the same page instead of opening another.
		/// </summary>
		void DismissHUDTutorialPage() {
			if (ttPage != null) {
				ttPage.Clear();
			}
		}

		/// <summary>
		/// Lazily caches the already open HUDPage; it returns null if that page is not open.
		/// </summary>
		HUDPage hudPage
		{
			get
			{
				if(__hudPage == null)
				{
					__hudPage = (HUDPage)PageMgr.GetExistedPage("HUDPage");
				}
				return __hudPage;
			}
		}

		void ClearInvokerGroup()
		{
			Invoker.Inst.CancelInvokeEventByGroupId(InvokerGroup);
			Invoker.Inst.CancelInvokeEventByGroupId(InvokerGroupGUI);
		}

		bool isChineseLanguage;
		/// <summary>
		/// The language flag is read once; several steps shorten their auto-advance delay by one to
		/// two seconds for Chinese text.
		/// </summary>
		protected override void Construct()
		{
			this.isChineseLanguage = LanguageManager.IsChinese();
		}

		/// <summary>
		/// Pairs with AddListener in Start; both lists must name the same events and handlers, or a
		/// handler stays registered after release.
		/// </summary>
		protected override void Release()
		{
			RemoveListener();
		}

		/// <summary>
		/// The order matters: listeners must be registered before MissionStart can enter a state
		/// that waits for a Messenger event.
		/// </summary>
		void Start()
		{
			AddListener();
			
			LoadPlaneModel();

			MissionStart();
		}
		void Update ()
		{
			// Hold gestures: c04 and c05 need any tilt in the right direction held for more than 2
			// seconds. Any frame without it resets the timer, so a player who tilts for 1.5 s,
			// centres, then tilts again starts over from zero.
			if (_curFtState == FightTutorialState.c04_LeftTilt) {				
				if (ControlInputMgr.Inst.Output.x < -0.0001f) {					
					_tiltSustain += Time.deltaTime;
					if (_tiltSustain > 2f) {
						CompleteState(_curFtState);
					}
				} else {					
					_tiltSustain = 0;
				}
			} else if (_curFtState == FightTutorialState.c05_RightTilt) {				
				if (ControlInputMgr.Inst.Output.x > 0.0001f) {					
					_tiltSustain += Time.deltaTime;
					if (_tiltSustain > 2f) {
						CompleteState(_curFtState);
					}
				} else {					
					_tiltSustain = 0;
				}
			} else if (_curFtState == FightTutorialState.d02_FlyToLeft) {				
				// Near full deflection is required: if maxAcceleration.x were 1, Output.x must
				// stay below -0.99 for more than 3 seconds. d03 mirrors this on the right, and d04
				// accepts either sign of y.
				if (ControlInputMgr.Inst.Output.x < -FlightAcceleration.maxAcceleration.x + 0.01f) {					
					_tiltSustain += Time.deltaTime;
					if (_tiltSustain > 3f) {
						CompleteState(_curFtState);
					}
				} else {					
					_tiltSustain = 0;
				}
			} else if (_curFtState == FightTutorialState.d03_FlyToRight) {				
				if (ControlInputMgr.Inst.Output.x > FlightAcceleration.maxAcceleration.x - 0.01f) {					
					_tiltSustain += Time.deltaTime;
					if (_tiltSustain > 3f) {
						CompleteState(_curFtState);
					}
				} else {					
					_tiltSustain = 0;
				}
			} else if (_curFtState == FightTutorialState.d04_FlyUpOrDown) {					
				if (Mathf.Abs(ControlInputMgr.Inst.Output.y) > FlightAcceleration.maxAcceleration.y - 0.01f) {					
					_tiltSustain += Time.deltaTime;
					if (_tiltSustain > 3f) {
						CompleteState(_curFtState);
					}
				} else {					
					_tiltSustain = 0;
				}
			}

			// The Space key jumps straight to the reset step from any state. Because the jump
			// bypasses CompleteState, the skipped states are never reported.
			if(Input.GetKeyDown(KeyCode.Space))
			{
				EnterState(FightTutorialState.e10_ResetPlayerPos);
			}

			// Once control has been removed, the player plane is pinned every frame at the reset
			// point with zero rotation. This lasts as long as the history holds e11_RemoveControl.
			if(_allEnterState.Contains(FightTutorialState.e11_RemoveControl))
			{
				if(Keeper != null)
				{					
					Keeper.transform.position = new Vector3(0,1500,0);
					Keeper.transform.rotation = Quaternion.identity;
				}
			}
		}

		/// <summary>
		/// Coroutine started by e10_ResetPlayerPos. It stops autopilot, waits for any running
		/// aerobatic maneuver to end, fades to black, and then moves the plane to the reset point
		/// before advancing.
		/// </summary>
		IEnumerator ResetPlayerPos()
        {
			yield return new WaitUntil(()=>Keeper != null);
			// The 'as' cast yields null if Keeper is not a PlayerPlaneHierarchyKeeper, and the
			// next line would then fail.
			var _keeper = Keeper as PlayerPlaneHierarchyKeeper;
			var playerControl = _keeper.ExecuteOrder.playerControl;
			_keeper.ExecuteOrder.playerAutoPilot.EndAutoPiloting();
			yield return new WaitUntil(()=> !playerControl.IsAerobatic);
			Messenger<bool>.Broadcast("ShowAutopilot",true);
		    // The move and the completion happen inside the fade callback, so the jump is hidden
		    // behind the black screen.
		    FadeControl.InstAC.ToBlack(()=> {
				Keeper.transform.position = new Vector3(0,1500,0);
				Keeper.transform.rotation = Quaternion.identity;
				_keeper.FighterRotate.transform.rotation = Quaternion.identity;
				// A zero delay still goes through Invoke, so the advance to e11_RemoveControl
				// happens on a later frame rather than inside the fade callback.
				CompleteStateDelay(_curFtState,0f);
			});
	    }

		/// <summary>
		/// Formats the enum name into a localisation key; for example, TutorialHint.Welcome gives
		/// "tHint_Welcome".
		/// </summary>
		string GetDialogMsgKey(TutorialHint hint)
		{
			return string.Format("tHint_{0}",hint);
		}

		/// <summary>
		/// Single entry point for every step. Each case either schedules its own completion through
		/// CompleteStateDelay or leaves completion to Update, a Messenger handler or a dialog tap.
		/// </summary>
		void EnterState(FightTutorialState state)
		{
			if (!_allEnterState.Contains(state)) {
				_allEnterState.Add(state);
			}
			_curFtState = state;
			// Cancels every Invoke on this component, including a pending DoDelayCompleteState, a
			// queued popup and NotNewbieStart. Any delay a step needs must therefore be scheduled
			// after this line, as the cases below do.
			CancelInvoke();
			switch(state)
			{
				case FightTutorialState.a00_Init:
				{
					CompleteStateDelay(_curFtState, 3);
					break;
				}
				case FightTutorialState.a01_Welcome:
				{
					ShowGuideDialog(GetDialogMsgKey(TutorialHint.Welcome),null);
					CompleteStateDelay(_curFtState, 4);
					break;
				}
				case FightTutorialState.a02_FollowMe:
				{
					ShowGuideDialog(GetDialogMsgKey(TutorialHint.FollowMe),null);
					CompleteStateDelay(_curFtState, 4);
					break;
				}
				case FightTutorialState.a03_IntroPlane:
				{
					ShowGuideDialog(GetDialogMsgKey(TutorialHint.IntroPlane), null);
					CompleteStateDelay(_curFtState, 4);
					break;
				}
				case FightTutorialState.b01_ChooseControl:
				{
					// Only newbies have a dialog left open from the a-steps; returning players
					// reach b01 without one.
					if(IsNewbie)
						DismissBattlefieldGuideDialog(null);
					// No timer here: b01 completes when OnSelectControlMode receives the
					// "SelectControlMode" event. b02 has no case and waits for
					// "ConfirmSelectControl".
					Invoke("PopChooseControlPage", 0.5f);					
					break;
				}
				case FightTutorialState.c01_SelectGravityMode:
				{
					ShowGuideDialog(GetDialogMsgKey(TutorialHint.SelectGravityMode),null);
					int delay = isChineseLanguage ? 3 : 4;
					CompleteStateDelay(_curFtState, delay);
					break;
				}
				case FightTutorialState.c02_Calibrate:
				{
					ShowGuideDialog(GetDialogMsgKey(TutorialHint.Calibrate),null);
					// After 8 seconds of reading time, the calibration popup opens once the dialog
					// has hidden. The step completes through OnRecalibate.
					Invoke("PopCalibratePage", 8);
					GameAnalysis.GA_TutorialStep(TutorialStage.NewBie, "07.进行校准");
					break;
				}
				case FightTutorialState.c03_CalibrateComplete:
				{
					ShowGuideDialog(GetDialogMsgKey(TutorialHint.CalibrateComplete),null);
					int delay = isChineseLanguage ? 8 : 10;
					CompleteStateDelay(_curFtState, delay);
					break;
				}
				case FightTutorialState.c04_LeftTilt:
				{	
					_tiltSustain = 0;
					ShowGuideDialog(GetDialogMsgKey(TutorialHint.LeftTilt),null);
					BringInHUDTutorialPage();
					break;
				}
				case FightTutorialState.c05_RightTilt:
				{
					DismissHUDTutorialPage();						
					_tiltSustain = 0;
					ShowGuideDialog(GetDialogMsgKey(TutorialHint.RightTilt),null);
					BringInHUDTutorialPage();
					break;
				}
				case FightTutorialState.d01_SelectControlPadMode:
				{
					ShowGuideDialog(GetDialogMsgKey(TutorialHint.SelectControlPadMode),null);
					CompleteStateDelay(_curFtState, 3);
					break;
				}
				case FightTutorialState.d02_FlyToLeft:
				{
					ShowGuideDialog(GetDialogMsgKey(TutorialHint.FlyToLeft), null);
					BringInHUDTutorialPage();
					break;
				}
				case FightTutorialState.d03_FlyToRight:
				{
					DismissHUDTutorialPage();
					ShowGuideDialog(GetDialogMsgKey(TutorialHint.FlyToRight),null);
					BringInHUDTutorialPage();
					break;
				}
				case FightTutorialState.d04_FlyUpOrDown:
				{
					DismissHUDTutorialPage();
					ShowGuideDialog(GetDialogMsgKey(TutorialHint.FlyUpOrDown),null);
					BringInHUDTutorialPage();
					break;
				}
				case FightTutorialState.d05_FlyComplete:
				{
					DismissHUDTutorialPage();
					// The tap handler and the 3 second timer race. Whichever fires first advances
					// to e01, and that EnterState cancels the pending timer.
					ShowGuideDialog(GetDialogMsgKey(TutorialHint.FlyComplete),OnTapContinue);
					CompleteStateDelay(_curFtState, 3);
					break;
				}
				case FightTutorialState.e01_IntroRoll:
				{
					ShowGuideDialog(GetDialogMsgKey(TutorialHint.IntroRoll),null);
					CompleteStateDelay(_curFtState, 8);
					break;
				}
				case FightTutorialState.e02_LeftRoll:
				{
					ShowGuideDialog(GetDialogMsgKey(TutorialHint.LeftRoll),null);
					BringInHUDTutorialPage();
					break;
				}
				case FightTutorialState.e03_RightRoll:
				{
					DismissHUDTutorialPage();
					ShowGuideDialog(GetDialogMsgKey(TutorialHint.RightRoll),null);
					BringInHUDTutorialPage();
					break;
				}
				case FightTutorialState.e04_RollComplete:
				{
					DismissHUDTutorialPage();
					ShowGuideDialog(GetDialogMsgKey(TutorialHint.RollComplete),null);
					CompleteStateDelay(_curFtState, 6);
					break;
				}
				case FightTutorialState.e05_FlipFlop:
				{
					ShowGuideDialog(GetDialogMsgKey(TutorialHint.FlipFlop),null);
					BringInHUDTutorialPage();
					break;
				}
				case FightTutorialState.e06_FlipFlopComplete:
				{
					DismissHUDTutorialPage();
					ShowGuideDialog(GetDialogMsgKey(TutorialHint.FlipFlopComplete),null);
					int delay = isChineseLanguage ? 6 : 8;
					CompleteStateDelay(_curFtState, delay);
					break;
				}
				case FightTutorialState.e07_FireMissile:
				{
					ShowGuideDialog(GetDialogMsgKey(TutorialHint.FireMissile),null);									
					BringInHUDTutorialPage();
					break;
				}
				case FightTutorialState.e08_FireCannon:
				{
					DismissHUDTutorialPage();
					ShowGuideDialog(GetDialogMsgKey(TutorialHint.FireCannon),null);
					BringInHUDTutorialPage();
					break;
				}
				case FightTutorialState.e09_FireWeaponComplete:
				{
					DismissHUDTutorialPage();
					ShowGuideDialog(GetDialogMsgKey(TutorialHint.FireWeaponComplete),null);
					int delay = isChineseLanguage ? 4 : 6;
					CompleteStateDelay(_curFtState, delay);
					break;	
				}
				case FightTutorialState.e10_ResetPlayerPos:
				{
					DismissBattlefieldGuideDialog();
					// Started by name so that the string form of StartCoroutine is used;
					// ResetPlayerPos itself calls CompleteStateDelay when done.
					StartCoroutine("ResetPlayerPos");
					break;
				}
				case FightTutorialState.e11_RemoveControl:
				{
					BringInHUDTutorialPage();
					// Moves the flight control buttons off screen; e14_ShowWeapon brings only the
					// fire controls back.
					hudPage.ControlBtnOutScreen();
					ttPage.ShowTopTips("tHint_FlightControlDisabled");
					CompleteStateDelay(_curFtState,2);
					break;
				}
				case FightTutorialState.e12_CreateNPC:
				{
					CreateNPC();
				    ShowGuideDialog("tHint_FindEnemy",null);
                    // An enemy is spawned here; e14_ShowWeapon completes only when OnAIDestroy
                    // reports a destroyed AI.
                    CompleteStateDelay(_curFtState, 4.5f);
					break;
				}
				case FightTutorialState.e13_AutoLock:
				{
					ShowGuideDialog("tHint_AutoLock", null);
					int delay = isChineseLanguage ? 4 : 6;
                    CompleteStateDelay(_curFtState, delay);
					break;
				}
				case FightTutorialState.e14_ShowWeapon:
		        {
					// The missile prompt is shown only after the fire buttons have finished moving
					// on screen.
					hudPage.FireControlBtnInScreen(() => {
						ShowGuideDialog("tHint_MissileAutoTrack",null);
						ttPage.WarnFireMissile();
					});
					break;
				}
				case FightTutorialState.e15_DestroyEnemyComplete:
				{
					Messenger<bool>.Broadcast("ShowAutopilot",false);
					DismissHUDTutorialPage();
					ShowGuideDialog(GetDialogMsgKey(TutorialHint.DestroyEnemyComplete),null);
					int delay = isChineseLanguage ? 5 : 7;
					CompleteStateDelay(_curFtState, delay);
					break;
				}
				case FightTutorialState.e16_ComeBackToHangar:
				{	
					// The last step has no timer; it waits for the Hangar button, which calls
					// OnTapReturnHangar.
					ShowGuideDialog(GetDialogMsgKey(TutorialHint.ComeBackToHangar),null, OnTapReturnHangar, LanguageManager.GetValue("HANGAR"));
					break;
				}
			}
		}

		void ShowGuideDialog(string msgTxt,Action tapHandle)
		{				
			BattlefieldGuideDialog_UGUI.ShowDialog(msgTxt,tapHandle);
		}

		void ShowGuideDialog(string msgTxt, Action tapBgHandle, Action tapRightBtnHandle, string rightBtnTxt)
        {
			BattlefieldGuideDialog_UGUI.ShowDialog(msgTxt,tapBgHandle, tapRightBtnHandle, rightBtnTxt);
        }

		/// <summary>
		/// Advances from a finished state to its successor. States without a case, such as b02's
		/// entry, e16_ComeBackToHangar and any unknown value, stop the chain.
		/// </summary>
		void CompleteState(FightTutorialState state)
		{
			// Progress is reported to TDGuider only on the first play-through, as set by
			// MissionStart.
			if (IsNewbie) {
				TDGuider.CompleteFightTutorialState(state);
			}
			switch(state)
			{
				case FightTutorialState.a00_Init:
				{
					EnterState(FightTutorialState.a01_Welcome);
					break;
				}
				case FightTutorialState.a01_Welcome:
				{
					EnterState(FightTutorialState.a02_FollowMe);
					break;
				}
				case FightTutorialState.a02_FollowMe:
				{
					EnterState(FightTutorialState.a03_IntroPlane);
					break;
				}
				case FightTutorialState.a03_IntroPlane:
				{
					EnterState(FightTutorialState.b01_ChooseControl);
					break;	
				}
				case FightTutorialState.b01_ChooseControl:
				{
					EnterState(FightTutorialState.b02_ConfirmChooseControl);
					break;	
				}
				case FightTutorialState.b02_ConfirmChooseControl:
				{
					// Players who chose the real control pad go to the pad steps (d01 onward);
					// everyone else goes through the gravity calibration and tilt steps (c01
					// onward).
					if (ProfileMgr.LocalUserProfile.GetBattleRealControlPad(GameMode.TMDG))
						EnterState(FightTutorialState.d01_SelectControlPadMode);
					else
						EnterState(FightTutorialState.c01_SelectGravityMode);
					break;	
				}
				case FightTutorialState.c01_SelectGravityMode:
				{
					EnterState(FightTutorialState.c02_Calibrate);
					break;
				}
				case FightTutorialState.c02_Calibrate:
				{
					EnterState(FightTutorialState.c03_CalibrateComplete);
					break;
				}
				case FightTutorialState.c03_CalibrateComplete:
				{
					EnterState(FightTutorialState.c04_LeftTilt);
					break;
				}
				case FightTutorialState.c04_LeftTilt:
				{
					EnterState(FightTutorialState.c05_RightTilt);
					break;
				}
				case FightTutorialState.c05_RightTilt:
				{
					// The tilt path skips d01 to d05 and joins the pad path at e01_IntroRoll.
					DismissHUDTutorialPage();
					EnterState(FightTutorialState.e01_IntroRoll);
					break;
				}
				case FightTutorialState.d01_SelectControlPadMode:
				{
					EnterState(FightTutorialState.d02_FlyToLeft);
					break;
				}
				case FightTutorialState.d02_FlyToLeft:
				{
					EnterState(FightTutorialState.d03_FlyToRight);
					break;
				}
				case FightTutorialState.d03_FlyToRight:
				{
					EnterState(FightTutorialState.d04_FlyUpOrDown);
					break;
				}
				case FightTutorialState.d04_FlyUpOrDown:
				{
					EnterState(FightTutorialState.d05_FlyComplete);
					break;
				}
				case FightTutorialState.d05_FlyComplete:
				{
					EnterState(FightTutorialState.e01_IntroRoll);
					break;
				}
				case FightTutorialState.e01_IntroRoll:
				{
					EnterState(FightTutorialState.e02_LeftRoll);
					break;	
				}
				case FightTutorialState.e02_LeftRoll:
				{
					// Energy is refilled after each taught maneuver (the two rolls and the flip),
					// so the next one can be performed.
					RenewEnergy();
					EnterState(FightTutorialState.e03_RightRoll);
					break;	
				}
				case FightTutorialState.e03_RightRoll:
				{
					RenewEnergy();
					EnterState(FightTutorialState.e04_RollComplete);
					break;	
				}
				case FightTutorialState.e04_RollComplete:
				{
					EnterState(FightTutorialState.e05_FlipFlop);
					break;	
				}
				case FightTutorialState.e05_FlipFlop:
				{
					RenewEnergy();
					EnterState(FightTutorialState.e06_FlipFlopComplete);
					break;	
				}
				case FightTutorialState.e06_FlipFlopComplete:
				{
					EnterState(FightTutorialState.e07_FireMissile);
					break;	
				}
				case FightTutorialState.e07_FireMissile:
				{
					EnterState(FightTutorialState.e08_FireCannon);
					break;	
				}
				case FightTutorialState.e08_FireCannon:
				{
					EnterState(FightTutorialState.e09_FireWeaponComplete);
					break;	
				}
				case FightTutorialState.e09_FireWeaponComplete:
				{
					EnterState(FightTutorialState.e10_ResetPlayerPos);
					break;	
				}
				case FightTutorialState.e10_ResetPlayerPos:
				{
					EnterState(FightTutorialState.e11_RemoveControl);
					break;	
				}
				case FightTutorialState.e11_RemoveControl:
				{
					EnterState(FightTutorialState.e12_CreateNPC);
					break;
				}
				case FightTutorialState.e12_CreateNPC:
				{
					EnterState(FightTutorialState.e13_AutoLock);
					break;	
				}
				case FightTutorialState.e13_AutoLock:
				{
					EnterState(FightTutorialState.e14_ShowWeapon);
					break;	
				}
				case FightTutorialState.e14_ShowWeapon:
				{
					EnterState(FightTutorialState.e15_DestroyEnemyComplete);
					break;	
				}
				case FightTutorialState.e15_DestroyEnemyComplete:
				{
					EnterState(FightTutorialState.e16_ComeBackToHangar);
					break;	
				}
			}
			
		}

		/// <summary>
		/// Replaces any earlier pending completion rather than queueing it; only the latest state
		/// and delay take effect.
		/// </summary>
		void CompleteStateDelay(FightTutorialState state,float delay)
		{
			_delayFtState = state;			
			CancelInvoke("DoDelayCompleteState");
			Invoke("DoDelayCompleteState",delay);
		}

		/// <summary>
		/// True while a completion for this exact state is counting down. Event handlers use it so
		/// that repeated triggers do not restart the timer: a second missile fired 2 s into the 4 s
		/// wait leaves the original deadline in place.
		/// </summary>
		bool IsDelayingComplete(FightTutorialState state)
		{
			return _delayFtState == state && IsInvoking("DoDelayCompleteState");
		}

		/// <summary>
		/// Completes the stored state, not _curFtState, so the state that scheduled the delay is
		/// the one that advances.
		/// </summary>
		void DoDelayCompleteState()
		{
			CompleteState(_delayFtState);
		}
		
		/// <summary>
		/// The calibration page opens from the dialog's hide callback, after the guide dialog has
		/// gone.
		/// </summary>
		void PopCalibratePage()
		{
			DismissBattlefieldGuideDialog(()=>
                PageMgr.ShowPopPage("PopPage_CalibratePage")
            );
		}

		void PopChooseControlPage()
		{
			PageMgr.ShowPopPage("PopPage_ControlPage");
		}

		void DismissBattlefieldGuideDialog(Action onHide = null)
		{
			BattlefieldGuideDialog_UGUI.DismissDialog(onHide);
		}

		/// <summary>
		/// Refills the player's energy through PlayerPlaneAction; it does nothing if there is no
		/// player or the component is absent.
		/// </summary>
		void RenewEnergy()
		{
			if (BattlefieldUnitsMgr.Inst.Player != null) {
				PlayerPlaneAction playerPlaneAction = BattlefieldUnitsMgr.Inst.Player.GetComponent<PlayerPlaneAction>();
				if (playerPlaneAction != null) {
					playerPlaneAction.RenewEnergy();
				}
			}
		}

		/// <summary>
		/// Tutorial HUD page, created lazily by BringInHUDTutorialPage. It stays null until the
		/// first step that needs it, so ttPage.ShowTopTips in e11 relies on BringInHUDTutorialPage
		/// running first.
		/// </summary>
		public HUDTutorialPage_UGUI ttPage;

		void AddListener()
		{
			Messenger.AddListener("PlayerDestroy",OnPlayerDestroy);
			Messenger.AddListener("AIDestroy",OnAIDestroy);
			Messenger<string>.AddListener("PlayerFireCannon",OnPlayerFireCannon);
			Messenger<string>.AddListener("PlayerFireMissile",OnPlayerFireMissile);
			Messenger<AerobaticType,bool>.AddListener("StartAerobatic",OnStartAerobatic);
			Messenger.AddListener("Recalibrate",OnRecalibate);
			Messenger.AddListener("SelectControlMode",OnSelectControlMode);
			Messenger.AddListener("ConfirmSelectControl",OnConfirmSelectControl);
			Messenger.AddListener("Surrender",OnSurrender);
		}

		void RemoveListener()
		{
			Messenger.RemoveListener("PlayerDestroy",OnPlayerDestroy);
			Messenger.RemoveListener("AIDestroy",OnAIDestroy);
			Messenger<string>.RemoveListener("PlayerFireCannon",OnPlayerFireCannon);
			Messenger<string>.RemoveListener("PlayerFireMissile",OnPlayerFireMissile);
			Messenger<AerobaticType,bool>.RemoveListener("StartAerobatic",OnStartAerobatic);
			Messenger.RemoveListener("Recalibrate",OnRecalibate);
			Messenger.RemoveListener("SelectControlMode",OnSelectControlMode);
			Messenger.RemoveListener("ConfirmSelectControl",OnConfirmSelectControl);
			Messenger.RemoveListener("Surrender",OnSurrender);
		}

		void OnTapContinue()
		{
			CompleteState(_curFtState);
		}

		/// <summary>
		/// Clears the history, which also unpins the plane, re-locks maneuvers and lifts the
		/// control bans, then restarts the tutorial from the control choice.
		/// </summary>
		void OnTapRestart()
		{
			TimeEx.ResumeTime();
			_allEnterState.Clear();
			BGMController.Inst.PlayInGameMusic(GameRoomMgr.Inst.GameMode);
			EnterState(FightTutorialState.b01_ChooseControl);
		}

		void OnTapReturnHangar()
		{
			// Completing e16 only sends the TDGuider report, since CompleteState has no successor
			// for it. Leaving from any other state skips the report.
			if(_curFtState == FightTutorialState.e16_ComeBackToHangar)
			{
				CompleteState(_curFtState);
			}
			TimeEx.ResumeTime();			
			TutorialMgr.Inst.StopWork(true);			
			GameRoomMgr.Inst.ClearGameMode();
			ClearInvokerGroup();
			DismissHUDTutorialPage();
			// The scene to load comes from SGData under "ReturnSceneName" in Game scope, with
			// "Level2_3D" passed as the default.
			Utils.LoadLevel(SGData.PopString("ReturnSceneName", "Level2_3D", SGData.DataScope.Game));
		}

		void EmptyHandle()
		{
			
		}

		/// <summary>
		/// Uses whatever state is current, so an AI destroyed during any step schedules that step's
		/// completion 1 second later.
		/// </summary>
		void OnAIDestroy()
		{
			CompleteStateDelay(_curFtState,1f);
		}

		void OnPlayerDestroy()
		{
			// Respawns after 1 second through Invoker in InvokerGroup rather than Invoke. The
			// respawn therefore survives the CancelInvoke in EnterState, and ClearInvokerGroup can
			// still cancel it.
			Invoker.Inst.InvokeDelay(CreatePlayerPlane,1f, InvokerGroup);
		}

		void OnPlayerFireCannon(string cannonName)
		{
			// The first cannon shot starts a 4 second countdown; later shots leave it running
			// unchanged.
			if(_curFtState == FightTutorialState.e08_FireCannon && !IsDelayingComplete(_curFtState))
			{
				CompleteStateDelay(_curFtState, 4f);
			}
		}

		void OnPlayerFireMissile(string missileName)
		{
			if(_curFtState == FightTutorialState.e07_FireMissile && !IsDelayingComplete(_curFtState))
			{
				CompleteStateDelay(_curFtState, 4f);
			}
		}

		/// <summary>
		/// Only the maneuver matching the current roll or flip step counts, and only the first
		/// match starts the 4 second countdown.
		/// </summary>
		void OnStartAerobatic(AerobaticType aerobaticType,bool isHorizontalLeft)
		{
			if(_curFtState == FightTutorialState.e02_LeftRoll)
			{
				if(aerobaticType == AerobaticType.LeftRoll && !IsDelayingComplete(_curFtState))
				{					
					CompleteStateDelay(_curFtState, 4f);
				}
			}
			else if(_curFtState == FightTutorialState.e03_RightRoll)
			{
				if(aerobaticType == AerobaticType.RightRoll && !IsDelayingComplete(_curFtState))
				{
					CompleteStateDelay(_curFtState, 4f);
				}
			}
			else if(_curFtState == FightTutorialState.e05_FlipFlop)
			{
				if(aerobaticType == AerobaticType.FlipFlop && !IsDelayingComplete(_curFtState))
				{
					CompleteStateDelay(_curFtState, 4f);
				}
			}
		}

		void OnRecalibate()
		{
			// Calibration counts only during c02; recalibrating at other times does not advance
			// anything.
			if(_curFtState == FightTutorialState.c02_Calibrate)
			{
				CompleteStateDelay(_curFtState, 1f);
			}
		}

		void OnSelectControlMode()
		{
			if(_curFtState == FightTutorialState.b01_ChooseControl)
			{
				CompleteState(_curFtState);
			}
			// Runs on every control selection, whatever the step: the pause button is hidden when
			// the real control pad is selected and shown otherwise.
			bool isShow = !ProfileMgr.LocalUserProfile.GetBattleRealControlPad(GameMode.TMDG);
			UnityUtils.SetGameOjectActive("Canvas/UIParent/BaseParent/HUDPage/TopRight/PosAdapter/Container/PauseBtn", isShow, null);
		}

		void OnConfirmSelectControl()
		{
			if(_curFtState == FightTutorialState.b02_ConfirmChooseControl)
			{
				CompleteState(_curFtState);
			}
		}

        void OnSurrender()
        {
            OnTapReturnHangar();
        }

        /// <summary>
        /// Resolves the NPC level into an AI plane code, then a plane name, then a prefab name, and
        /// loads that prefab for the enemy that CreateNPC spawns later.
        /// </summary>
        void LoadPlaneModel()
        {			
			string aiPlaneName = CfgDataCollection.GetPlaneCodeMgr().GetPlaneName(CfgDataCollection.GetAIPlaneAttrCfgData().GetAttr(TutorialMgr.Inst.GetNPCLevel()).GetPlaneCode());
			string aiModelName = CfgDataCollection.GetPlaneCodeMgr().GetPlanePrefabName(aiPlaneName);
            Loader.OtherPlanePrefabLoader(aiModelName);
        }

		void MissionStart()
		{
			FadeControl.Inst.ToTransparent();
			CreatePlayerPlane();
			// The NewBie stage is marked complete as soon as the tutorial starts, so only the
			// first run sets IsNewbie. A later run skips the welcome steps and TDGuider reporting,
			// even if the first run was not finished.
			if(!ProfileMgr.TutorialProfile.IsComplete(TutorialStage.NewBie))
			{
				IsNewbie = true;
				ProfileMgr.TutorialProfile.CompleteStage(TutorialStage.NewBie);
			}
			FightTimeMgr.Inst.Timing();
			if(IsNewbie)
				EnterState(FightTutorialState.a00_Init);
			else
				Invoke("NotNewbieStart", 3);		
		}

		void NotNewbieStart()
		{
			EnterState(FightTutorialState.b01_ChooseControl);
		}
		/// <summary>
		/// Builds the player's tutorial plane with the currently equipped weapon trims at the TMDG
		/// birth point for the current terrain. With a single life, each destruction goes through
		/// OnPlayerDestroy and a fresh plane.
		/// </summary>
		void CreatePlayerPlane()
		{
			string planeType = TutorialMgr.Inst.GetTutorialPlane();
			string cannonTrim = ProfileMgr.WeaponProfile.ActiveCannonTrim;
			string missileTrim = ProfileMgr.WeaponProfile.ActiveMissileTrim;
			string bombTrim = ProfileMgr.WeaponProfile.ActiveBombTrim;
			Vector3 playerPoint = CfgDataCollection.GetBirthPointCfgData().GetPlayerPoint(GameMode.TMDG, GameRoomMgr.Inst.TerrainName);
			Vector3 playerAngle = CfgDataCollection.GetBirthPointCfgData().GetPlayerAngle(GameMode.TMDG, GameRoomMgr.Inst.TerrainName);
			Keeper = Game.CloudContainer.CreatePlayerPlane(planeType, "", cannonTrim, missileTrim, bombTrim, playerPoint, playerAngle, lifeCount: 1);
		}

		void CreateNPC()
		{
			// The enemy uses the NPC level from TutorialMgr and spawns at a fixed point and
			// heading.
			UnitPos data = new UnitPos(SpecificType.Player, TutorialMgr.Inst.GetNPCLevel());
			data.camp = Camp.Enemy;
			data.position = new Vector3(500,2700,1850);
			data.angle = new Vector3(90,0,0);
			NpcKeeper = Game.CloudContainer.CreateUnit(data);
			StartCoroutine("DelayCloseAiControl");           
		}

		/// <summary>
		/// The enemy AI runs for 7 seconds and is then disabled, which leaves the enemy without AI
		/// control for the rest of the step.
		/// </summary>
		IEnumerator DelayCloseAiControl()
		{
			yield return  new WaitForSeconds(7);
			if(NpcKeeper != null)
			{
				NpcKeeper.GetComponent<AIControl>().enabled = false;
			}
		}

		/// <summary>
		/// A maneuver is unlocked once its teaching step has been entered, and all of them lock
		/// again from the reset step onward. For example, after e03 has been entered, RightRoll
		/// returns true until e10_ResetPlayerPos is reached. Types without a branch always return
		/// false.
		/// </summary>
		public bool IsAerobaticOpen(AerobaticType aerobaticType)
		{
			bool result = false;
			if(_allEnterState.Contains(FightTutorialState.e10_ResetPlayerPos))
			{
				return false;
			}
			if(aerobaticType == AerobaticType.LeftRoll)
			{
				result = _allEnterState.Contains(FightTutorialState.e02_LeftRoll);
			}
			else if(aerobaticType == AerobaticType.RightRoll)
			{
				result = _allEnterState.Contains(FightTutorialState.e03_RightRoll);
			}
			else if(aerobaticType == AerobaticType.FlipFlop)
			{
				result = _allEnterState.Contains(FightTutorialState.e05_FlipFlop);
			}
			else if(aerobaticType == AerobaticType.RollComplete)
			{
				result = _allEnterState.Contains(FightTutorialState.e06_FlipFlopComplete);
			}
			return result;
		}

		/// <summary>
		/// True from e10_ResetPlayerPos onward for the rest of the session, unless OnTapRestart
		/// clears the history.
		/// </summary>
		public bool ForbidControl()
		{
			if(_allEnterState.Contains(FightTutorialState.e10_ResetPlayerPos))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Goes true one step later than ForbidControl, from e11_RemoveControl onward.
		/// </summary>
		public bool ForbidEnterMission()
		{
			if(_allEnterState.Contains(FightTutorialState.e11_RemoveControl))
			{
				return true;
			}
			return false;
		}
	}
}
