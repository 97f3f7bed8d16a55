/*
 * Lets the player move and resize each on-screen battle control and then save the layout. OnCreate
 * builds the ordered control list and the screen scale factor. OnBringIn sets the screen bounds
 * and background, then the control type. DisplayPage loads saved positions into each RectTransform
 * and selects a default control. Selecting a control moves the SelectBg frame onto it and sets the
 * size slider. Slider changes rescale the control, and drag events move it inside the screen.
 * Saving reverses the screen offset and scale and writes each control's position and scale back to
 * local settings. The per-control size fields cache the slider percent between selections.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Photon;
using UIBinding;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Dravinix;
using Random = UnityEngine.Random;

namespace VelviVo
{
    public class KeyPositionPage : AbstractPage, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        private readonly Property<string> _privateSizeNumProperty = new Property<string>();
        private readonly BoolProperty _privateIsJoystickProperty = new BoolProperty();
        private readonly BoolProperty _privateIsShowProperty = new BoolProperty();
        private readonly Property<string> _privateCannonLeftAmountProperty = new Property<string>();
        private readonly Property<string> _privateMissileLeftAmountProperty = new Property<string>();
        
        public string SizeNum { get => _privateSizeNumProperty.GetValue(); set => _privateSizeNumProperty.SetValue(value); }
        public bool IsJoystick { get => _privateIsJoystickProperty.GetValue(); set => _privateIsJoystickProperty.SetValue(value); }
        public bool IsShow { get => _privateIsShowProperty.GetValue(); set => _privateIsShowProperty.SetValue(value); }
        public string CannonLeftAmount { get => _privateCannonLeftAmountProperty.GetValue(); set => _privateCannonLeftAmountProperty.SetValue(value); }
        public string MissileLeftAmount { get => _privateMissileLeftAmountProperty.GetValue(); set => _privateMissileLeftAmountProperty.SetValue(value); }
        
		public GameObject SelectBg;
		public GameObject Joystick;
		public GameObject ControlPadSpeedUp;
		public GameObject ControlPadSpeedDown;
		public GameObject Network;
		public GameObject SpeedAndAltitude;
		public GameObject SpeedUp;
		public GameObject SpeedDown;
		public GameObject CannonBtn;
		public GameObject MissileBtn;
		public GameObject PauseBtn;
		public GameObject FightStatus; 
		public GameObject Spectators;
		public GameObject SpectateView;
		public Slider slider;
		public RawImage BKG;

        /// <summary>
        /// On screens with an aspect ratio of 1.9 or more, these controls shift right by 105 and
        /// every other screen-affected control shifts left by 105.
        /// </summary>
        private List<string> leftItems = new List<string>()
        {
            "Joystick", "ControlPadSpeedUp","ControlPadSpeedDown", "FightStatus"
        };
        /// <summary>
        /// Order matters: SelectItem's index points into this list, so 0 is Joystick and 1 is
        /// ControlPadSpeedUp.
        /// </summary>
        private List<GameObject> items;
		private float minH;
		private float maxH;
		private float minL;
		private float maxL;
		/// <summary>
		/// Size fields hold a percent per control; 0 means none is cached yet, and SelectItem then
		/// falls back to the saved scale.
		/// </summary>
		private int joystickSize;
		private int controlPadSpeedUpSize;
		private int controlPadSpeedDownSize;
		private int networkSize;
		private int posAdapterSize;
    	private int speedUpSize;
		private int speedDownSize;
		private int cannonBtnSize;
		private int missileBtnSize;
		private int pauseBtnSize;
		private int fightStatusSize;
		private int spectatorsSize;
		private int spectateviewSize;


		private RectTransform selectScal;
		private GameObject lastSelectItem;
		private Vector2 offset;
		/// <summary>
		/// 1.15 when the aspect ratio is below 1.45, else 1; it is computed once in OnCreate.
		/// </summary>
		private float screenSize;
		/// <summary>
		/// 0 means no drag is active and 1 means the selected control follows the pointer.
		/// </summary>
		private int dragState;


		public override void OnCreate()
		{
			items = new List<GameObject>(){ Joystick, ControlPadSpeedUp, ControlPadSpeedDown,
										Network, SpeedAndAltitude , SpeedUp, SpeedDown, CannonBtn,
										MissileBtn,PauseBtn,FightStatus, Spectators, SpectateView};
			GetScreenToScale();
		}

		public override void OnBringIn()
		{
			// The bounds are the full screen in screen pixels and are used to clamp dragged
			// positions.
			minH = 0f;
			maxH = Screen.height;
			minL = 0f;
			maxL = Screen.width;
			selectScal = SelectBg.GetComponent<RectTransform>();
			if (MonoSingleton<Level2>.Exist())
			{
				BKG.texture = Loader.TextureLoader("KeyPosSet_BKG");
				BKG.enabled = true;
			}
			else
			{
				BKG.enabled = false;
			}
			// Passes 0 for control pad and 1 otherwise; OnTapChangeType stores that choice in
			// local settings and runs DisplayPage, so DisplayPage runs once there and again on the
			// next line.
			OnTapChangeType(new object[] { ProfileMgr.LocalUserProfile.IsControlPad ? 0 : 1 });
			DisplayPage();
		}
		
		public override void OnDismiss(bool destroyed)
		{
			// Sizes are reset to 0 so the next opening reads scales from the saved settings again.
			joystickSize = 0;
			controlPadSpeedUpSize = 0;
			controlPadSpeedDownSize = 0;
			networkSize = 0;
			posAdapterSize = 0;
			speedUpSize = 0;
			speedDownSize = 0;
			cannonBtnSize = 0;
			missileBtnSize = 0;
			pauseBtnSize = 0;
			fightStatusSize = 0;
			spectatorsSize = 0;
			spectateviewSize = 0;
			Param.Clear();
			dragState = 0;
		}
		
		private void DisplayPage()
		{
			MissileLeftAmount = string.Empty;
			CannonLeftAmount = string.Empty;
			IsJoystick = ProfileMgr.LocalSettings.IsControlPad;
			InitKeyPosition();
			// A true IsJoystick selects index 0 (Joystick), and otherwise index 1
			// (ControlPadSpeedUp).
			SelectItem(new object[] { IsJoystick ? 0 : 1 });
			dragState = 0;
		}
		
		private void InitKeyPosition(bool isReset = false)
		{
		    Vector2 pos = Vector2.zero;
			float scale = 1;
			for (int i = 0; i < items.Count; i++)
			{
				var go = items[i];
				// Fills pos and scale by ref for this control's name and passes the reset flag
				// through.
				ProfileMgr.LocalSettings.GetKeyPositionInfo(go.name, ref pos, ref scale, isReset);
				RectTransform rt = go.GetComponent<RectTransform>();
				// Saved positions are converted to screen-adjusted ones: for example, at a 4:3
				// ratio (size 1.15, offset (0,-80)) a control saved at (100,200) lands at
				// (100,120)*1.15 = (115,138); the Joystick formula gives (115,230)+(0,-92), the
				// same point.
				rt.anchoredPosition = go.name == "Joystick" ? pos * GetItemRealSize(go.name) + GetItemRealOffset(go.name) * GetJoystickRealSize() : (pos + GetItemRealOffset(go.name)) * GetItemRealSize(go.name);
				float realScale = scale * GetItemRealSize(go.name);
				rt.localScale = new Vector3(realScale, realScale, realScale);
				// The size cache stores the saved scale as a floored percent, for example 1.5
				// becomes 150.
				SetItemSize(go.name, Mathf.FloorToInt(scale * 100));
			}
			// Clears the selection and hides the frame; DisplayPage selects a control again
			// afterwards.
			CancelSelect();
		}

		private float GetItemRealSize(string name)
		{
			if (AffectedByScreen(name))
			{
				return screenSize;
			}

			return 1f;
		}
		
		private float GetJoystickRealSize()
		{
			return screenSize;
		}
		
		/// <summary>
		/// Network, SpeedAndAltitude, PauseBtn and FightStatus keep a factor of 1 and no offset;
		/// all other controls follow the screen ratio.
		/// </summary>
		private bool AffectedByScreen(string name)
		{
			return name != "Network"
			       && name != "SpeedAndAltitude"
			       && name != "PauseBtn"
			       && name != "FightStatus";
		}
		
		/// <summary>
		/// For example, on a 2340x1080 screen (ratio about 2.17) CannonBtn gets (-105,0) and
		/// Joystick gets (105,0); at a ratio of 1.6 both get zero.
		/// </summary>
		private Vector2 GetItemRealOffset(string name)
		{
			if (!AffectedByScreen(name))
			{
				return Vector2.zero;
			}

			float ratio = (float)Screen.width / (float)Screen.height;
			if (ratio < 1.45f)
			{
				return new Vector2(0, -80);
			}
			if (ratio < 1.9)
			{
				return new Vector2(0, 0);
			}
			
			return new Vector2(leftItems.Contains(name) ? 105 : -105, 0);
		}

		private void GetScreenToScale()
		{
			float ratio = (float)Screen.width / (float)Screen.height;
			screenSize = ratio < 1.45f ? 1.15f : 1f;
		}
		
		/// <summary>
		/// Unknown names report 100, a full-size percent.
		/// </summary>
		private int GetItemSize(string name)
		{
			switch (name)
			{
				case "Joystick":
					return joystickSize; 
				case "ControlPadSpeedUp":
					return controlPadSpeedUpSize;
				case "ControlPadSpeedDown":
					return controlPadSpeedDownSize;
				case "Network":
					return networkSize;
				case "SpeedAndAltitude":
					return posAdapterSize;
				case "SpeedUp":
					return speedUpSize;
				case "SpeedDown":
					return speedDownSize;
				case "CannonBtn":
					return cannonBtnSize;
				case "MissileBtn":
					return missileBtnSize;
				case "PauseBtn":
					return pauseBtnSize;
				case "FightStatus":
					return fightStatusSize;
				case "Spectators":
					return spectatorsSize;
				case "SpectateView":
					return spectateviewSize;
			}
			return 100;
		}

		/// <summary>
		/// Unknown names are ignored.
		/// </summary>
		private void SetItemSize(string name, int num)
		{
			switch (name)
			{
				case "Joystick":
					joystickSize = num;
					break;
				case "ControlPadSpeedUp":
					controlPadSpeedUpSize = num;
					break;
				case "ControlPadSpeedDown":
					controlPadSpeedDownSize = num;
					break;
				case "Network":
					networkSize = num;
					break;
				case "SpeedAndAltitude":
					posAdapterSize = num;
					break;
				case "SpeedUp":
					speedUpSize = num;
					break;
				case "SpeedDown":
					speedDownSize = num;
					break;
				case "CannonBtn":
					cannonBtnSize = num;
					break;
				case "MissileBtn":
					missileBtnSize = num;
					break;
				case "PauseBtn":
					pauseBtnSize = num;
					break;
				case "FightStatus":
					fightStatusSize = num;
					break;
				case "Spectators":
					spectatorsSize = num;
					break;
				case "SpectateView":
					spectateviewSize = num;
					break;
			}
		}
		
		private void CancelSelect()
		{
			lastSelectItem = null;
			IsShow = false;
		}
		
		/// <summary>
		/// param[0] must be a boxed int: -1 clears the selection, and any other value indexes
		/// items.
		/// </summary>
		public void SelectItem(object[] param)
		{
			int index = (int) param[0];
			if (index == -1)
			{
				lastSelectItem = null;
			}
			else
			{
                Vector2 pos = Vector2.one;
                float scale = 1;
                lastSelectItem = items[index];
                ProfileMgr.LocalSettings.GetKeyPositionInfo(lastSelectItem.name, ref pos, ref scale);
                // A zero cache means the control has not been sized this session, so the saved
                // scale is shown, for example 0.75 as 75.
                if (GetItemSize(lastSelectItem.name) == 0)
                {
                    slider.value = Mathf.FloorToInt(scale * 100);
                }
                else
                {
                    slider.value = GetItemSize(lastSelectItem.name);
                }
                
                var selectPos = lastSelectItem.transform.localPosition;
                RectTransform rt = lastSelectItem.GetComponent<RectTransform>();
                float realSize = GetItemRealSize(lastSelectItem.name);
                CheckSelectSize(rt, out float width, out float height);
                CheckSelectPos(rt, ref selectPos);
                SelectBg.transform.localPosition = selectPos;
                // The frame wraps the control with 20 units of padding: width 200, factor 1.15 and
                // slider 80 give 200*1.15*0.8+20 = 204.
                selectScal.sizeDelta = new Vector2(realSize * width * slider.value / 100.0f + 20, realSize * height * slider.value / 100.0f + 20);
                // Moves the selected control last among its siblings so it draws above the others.
                lastSelectItem.transform.SetAsLastSibling();
    
            }
			IsShow = index != -1;
			if (IsShow)
			{
				SizeNum = slider.value.ToString() + "%";
			}
		}
		
		private void CheckSelectSize(RectTransform rt, out float width, out float height)
		{
			width = rt.rect.width;
			height = rt.rect.height;
			if (rt.name == "Spectators")
			{
				width += 40;
			}
		}

		private void CheckSelectPos(RectTransform rt, ref Vector3 localPos)
		{
			if (rt.name == "Spectators")
			{
				localPos.x -= 15;
			}
		}
		
		/// <summary>
		/// Needs a selected control; it is driven by the slider and reads lastSelectItem without a
		/// null check.
		/// </summary>
		public void OnValueChange()
		{
			SizeNum = slider.value.ToString() + "%";
			float value = slider.value / 100f;
			RectTransform rt = lastSelectItem.GetComponent<RectTransform>();
			float realScale = value * GetItemRealSize(lastSelectItem.name);
			rt.localScale = new Vector3(realScale, realScale, realScale);
			CheckSelectSize(rt, out float width, out float height);
			// The frame is resized with the same padding as in SelectItem, so both stay in step.
			selectScal.sizeDelta = new Vector2(width * realScale + 20, height * realScale + 20);
			// The percent is cached so that reselecting the control shows this slider value rather
			// than the saved one.
			SetItemSize(lastSelectItem.name, Mathf.FloorToInt(slider.value));
		}

		/// <summary>
		/// A drag starts only when none is active and a control is selected.
		/// </summary>
		public void OnBeginDrag(PointerEventData eventData)
		{
			if (dragState != 0 || lastSelectItem == null)
			{
				return;
			}

			RectTransform rt = lastSelectItem.GetComponent<RectTransform>();
			Vector2 itemScreenPos = RectTransformUtility.WorldToScreenPoint(eventData.pressEventCamera, rt.transform.position);
			// The pointer-to-pivot offset is kept so the control does not jump to the pointer
			// while moving.
			offset = eventData.position - itemScreenPos;
			// The drag is armed only when the press falls inside the selected control's rectangle.
			if (RectTransformUtility.RectangleContainsScreenPoint(rt, eventData.position, eventData.pressEventCamera))
			{
				dragState = 1;
			}
		}

        /// <summary>
        /// Release is tried at once and again two end-of-frame waits later, so a touch still
        /// reported just after the drag ends can clear before dragState resets.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            DoReleaseDragState();
            StartCoroutine(ReleaseDragState());
        }

        private IEnumerator ReleaseDragState()
        {
            yield return Yielders.EndOfFrame;
            yield return Yielders.EndOfFrame;
            DoReleaseDragState();
        }

        private void DoReleaseDragState()
        {
            if (dragState == 1)
            {
                // The drag ends only when no touches remain or nothing is selected; with a mouse
                // touchCount is 0, so it ends at once.
                if (lastSelectItem == null || IsNoTouch())
                {
                    dragState = 0;
                }
            }
        }

		public void OnDrag(PointerEventData eventData)
		{
			if (dragState != 1)
			{
				return;
			}
			UpdateItemPosition(eventData.position, eventData.pressEventCamera);
		}
		
		private bool IsNoTouch()
		{
			return Input.touchCount < 1;
		}
		
		/// <summary>
		/// Reapplies every control with the reset flag, then shows the reset tip.
		/// </summary>
		public void OnTapReset()
		{
			InitKeyPosition(true);
            TipsMgr.Inst.Create("ResetTip");
		}

		public void OnTapSeve()
		{
			RecordKeyPosition();
            TipsMgr.Inst.Create("CurrentChangeSaved");
        }

        /// <summary>
        /// In Level2 it just returns to the previous page; otherwise, while the game room is not
        /// closed, it goes back to the HUD, resumes time and turns in-game audio back on. When the
        /// room is closed nothing happens.
        /// </summary>
        protected override void OnTapClose()
		{
			if (MonoSingleton<Level2>.Exist())
			{
				PageMgr.ReturnPage();
			}
			else if(!GameRoomMgr.Inst.GameClosed)
			{
				Hide(false);
				PageMgr.ShowBasePage("HUDPage");
                TimeEx.ResumeTime();
				Messenger<bool>.Broadcast("TurnInGameAudio", true);
			}
		}
		
		

		
		/// <summary>
		/// Reverses InitKeyPosition: (115,138)/1.15 - (0,-80) = (100,200) recovers the saved point
		/// from the earlier example. Each entry is written as "x,y,scale" with invariant culture,
		/// so the decimal separator is always a dot.
		/// </summary>
		private void RecordKeyPosition()
		{
			for (int i = 0; i < items.Count; i++)
			{
				float realSize = GetItemRealSize(items[i].name);
				RectTransform rt = items[i].GetComponent<RectTransform>();
				Vector2 pos = items[i].name == "Joystick" ?
					(rt.anchoredPosition - GetItemRealOffset(items[i].name) * GetJoystickRealSize()) / GetItemRealSize(items[i].name)
					: (rt.anchoredPosition / realSize - GetItemRealOffset(items[i].name));
				string info = pos.x.ToString("F4", CultureInfo.InvariantCulture) + ","
				              + pos.y.ToString("F4", CultureInfo.InvariantCulture) + "," + (rt.localScale.x / realSize).ToString("F2", CultureInfo.InvariantCulture);
				ProfileMgr.LocalSettings.SetKeyPositionInfo(items[i].name, info);
			}

			CancelSelect();
		}

		public void OnTapChangeType(object[] param)
		{
			// 0 selects control pad and any other value the alternate layout; the choice is
			// recorded for analytics before the page redraws.
			bool isControlPad = (int) param[0] == 0;
			ProfileMgr.LocalSettings.IsControlPad = isControlPad;
            GA.GameAnalysis.GA_CustomOperation(isControlPad);
			DisplayPage();
		}

		/// <summary>
		/// The pointer minus the grab offset is clamped to the screen edges (w and h are 0, so
		/// there is no inset). It is then projected onto the control's plane, and the control and
		/// frame are moved there.
		/// </summary>
		private void UpdateItemPosition(Vector2 positionOnScreen, Camera cam)
		{
			float h = 0f;
			float w = 0f;

			Vector2 toMove = positionOnScreen - offset;
			if (toMove.x < minL + w)
			{
				toMove = new Vector2() { x = minL + w, y = toMove.y };
			}
			if (toMove.x > maxL - w)
			{
				toMove = new Vector2() { x = maxL - w, y = toMove.y };
			}
			if (toMove.y < minH + h)
			{
				toMove = new Vector2() { x = toMove.x, y = minH + h };
			}
			if (toMove.y > maxH - h)
			{
				toMove = new Vector2() { x = toMove.x, y = maxH - h };
			}
			if (lastSelectItem != null)
            {
                RectTransform itemRt = lastSelectItem.GetComponent<RectTransform>();
                // If the point cannot be projected the control stays where it is.
                if (RectTransformUtility.ScreenPointToWorldPointInRectangle(itemRt, toMove, cam, out var pos))
                {
                    itemRt.position = pos;
                    var selectPos = itemRt.localPosition;
                    CheckSelectPos(itemRt, ref selectPos);
                    SelectBg.transform.localPosition = selectPos;
                }
            }
		}
	}
}
