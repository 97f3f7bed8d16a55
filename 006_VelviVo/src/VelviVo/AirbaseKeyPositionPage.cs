/*
 * Lets the player move and resize the in-flight control items and stores each item's position and
 * scale in local settings. Stored values are kept screen-independent: loading multiplies by a
 * screen scale factor and adds an aspect-ratio offset, and saving undoes both, so InitKeyPosition
 * and RecordKeyPosition must stay inverse to each other. Tapping selects an item, the slider
 * resizes it, and a drag that starts inside it moves it, clamped to the screen. Size percentages
 * for the twelve items live in int fields that are reset to zero on dismiss, and a zero makes
 * SelectItem fall back to the stored size.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace VelviVo
{
    public class AirbaseKeyPositionPage : AbstractPage, IDragHandler,IBeginDragHandler, IEndDragHandler
    {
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
        public GameObject BombBtn;
        public GameObject PauseBtn;
        public GameObject FightStatus;
        public Slider slider;
        public string SizeNum { get => _privateSizeNumProperty.GetValue(); set => _privateSizeNumProperty.SetValue(value, false); }
		private readonly UIBinding.Property<string> _privateSizeNumProperty = new UIBinding.Property<string>();
		public bool IsJoystick { get => _privateIsJoystickProperty.GetValue(); set => _privateIsJoystickProperty.SetValue(value, false); }
		private readonly UIBinding.BoolProperty _privateIsJoystickProperty = new UIBinding.BoolProperty();
        public bool IsShow { get => this._privateIsShowProperty.GetValue(); set => this._privateIsShowProperty.SetValue(value, false); }
		private readonly UIBinding.BoolProperty _privateIsShowProperty = new UIBinding.BoolProperty();
        public string CannonLeftAmount { get => _privateCannonLeftAmountProperty.GetValue(); set => _privateCannonLeftAmountProperty.SetValue(value, false); }
		private readonly UIBinding.Property<string> _privateCannonLeftAmountProperty = new UIBinding.Property<string>();
		public string MissileLeftAmount { get => _privateMissileLeftAmountProperty.GetValue(); set => _privateMissileLeftAmountProperty.SetValue(value, false); }
		private readonly UIBinding.Property<string> _privateMissileLeftAmountProperty = new UIBinding.Property<string>();
        /// <summary>
        /// Order matters: SelectItem indexes into this list, and DisplayPage selects index 0
        /// (Joystick) or 1 (ControlPadSpeedUp).
        /// </summary>
        private List<GameObject> items;
        public RawImage BKG;
        /// <summary>
        /// On screens with a ratio of 1.9 or more, these items are shifted right by 105 and all
        /// other offset items left by 105.
        /// </summary>
        private List<string> leftItems = new List<string> { "Joystick", "ControlPadSpeedUp", "ControlPadSpeedDown", "FightStatus" };
        /// <summary>
        /// Screen-pixel bounds for clamping drags, refreshed from the current screen size on each
        /// bring-in.
        /// </summary>
        private float minH = 0f;
        private float maxH;
        private float minL=0f;
        private float maxL;
        /// <summary>
        /// Percent sizes, taken as the floor of stored size times 100 or as the slider value.
        /// </summary>
        private int joystickSize=0;
        private int controlPadSpeedUpSize = 0;
        private int controlPadSpeedDownSize = 0;
        private int networkSize = 0;
        private int posAdapterSize = 0;
        private int speedUpSize = 0;
        private int speedDownSize = 0;
        private int cannonBtnSize = 0;
        private int missileBtnSize = 0;
        private int bombBtnSize = 0;
        private int pauseBtnSize = 0;
        private int fightStatusSize = 0;
        private RectTransform selectScal;
        private GameObject lastSelectItem;
        /// <summary>
        /// Pointer position minus the item's screen position at drag start, so the item keeps the
        /// grab point under the finger.
        /// </summary>
        private Vector2 offset;

        /// <summary>
        /// 1.15 when the width/height ratio is below 1.45, otherwise 1; computed once in OnCreate.
        /// </summary>
        private float screenSize;
        /// <summary>
        /// 0 when idle, 1 while the selected item is being dragged.
        /// </summary>
        private int dragState;
        public override void OnCreate()
        {
            items = new List<GameObject>
            {Joystick,ControlPadSpeedUp,ControlPadSpeedDown,Network,SpeedAndAltitude,SpeedUp,
            SpeedDown,CannonBtn,MissileBtn,BombBtn,PauseBtn,FightStatus};
            // This must run before any InitKeyPosition, since load and save both scale by
            // screenSize.
            GetScreenToScale();
        }
        public override void OnBringIn()
        {
            this.minH = 0;
            this.maxH = Screen.height;
            this.minL = 0;
            this.maxL = Screen.width;
            this.selectScal =this.SelectBg.GetComponent<RectTransform>();
            if (Dravinix.MonoSingleton<Level2_Airbase>.Exist()){
                this.BKG.texture = Loader.TextureLoader("KeyPosSet_BKG");
				this.BKG.enabled = true;
			} else {
				this.BKG.enabled = false;
			}
            // The profile's control type goes through OnTapChangeType, which writes it to
            // LocalSettings, logs it and redraws the page.
            this.OnTapChangeType(new object[] { Dravinix.ProfileMgr.LocalUserProfile.IsControlPad ? 0 : 1 });
            this.DisplayPage();
        }
        public override void OnDismiss(bool destroyed)
		{
            joystickSize= 0;
                controlPadSpeedUpSize = 0;
                controlPadSpeedDownSize = 0;
                networkSize = 0;
                posAdapterSize = 0;
                speedUpSize = 0;
                speedDownSize = 0;
                cannonBtnSize = 0;
                 missileBtnSize = 0;
                 bombBtnSize = 0;
                 pauseBtnSize = 0;
                 fightStatusSize= 0;
			// Param is cleared so the next showing starts without the old parameters.
			this.Param.Clear();
            dragState=0;
        }
        private void DisplayPage() {
            MissileLeftAmount = string.Empty;
            CannonLeftAmount = string.Empty;
            this.IsJoystick = Dravinix.ProfileMgr.LocalSettings.IsControlPad;
            this.InitKeyPosition();
            // Preselects the Joystick when IsJoystick is true, otherwise ControlPadSpeedUp.
            this.SelectItem(new object[] { IsJoystick?0:1 });
            dragState=0;

        }
        /// <summary>
        /// isReset is passed on to GetAirbaseKeyPositionInfo, and OnTapReset uses true. Example at
        /// 1024x768 (ratio 1.33, screenSize 1.15, offset (0,-80)): a stored position of (100,200)
        /// becomes ((100,200)+(0,-80))*1.15 = (115,138), and a stored size of 0.75 gives a scale of
        /// 0.8625 and a size field of 75.
        /// </summary>
        private void InitKeyPosition(bool isReset = false)
        {
            var position = Vector2.zero;
            var size = 1f;
            for (var i = 0; i < this.items.Count; i++) {
                var item = this.items[i];
                Dravinix.ProfileMgr.LocalSettings.GetAirbaseKeyPositionInfo(item.name, ref position, ref size, isReset, false);
                var rectTrans = item.GetComponent<RectTransform>();

                rectTrans.anchoredPosition =item.name
                    =="Joystick"?position*GetItemRealSize(item.name) + GetItemRealOffset(item.name)*GetJoystickRealSize():
                    (position + GetItemRealOffset(item.name))*GetItemRealSize(item.name);
                var real_size = size * GetItemRealSize(item.name);
                rectTrans.localScale = new Vector3(real_size, real_size, real_size);
                SetItemSize(item.name, Mathf.FloorToInt(size * 100));
            }
            // Positions have just changed, so the selection frame is hidden.
            CancelSelect();
        }
        /// <summary>
        /// Items exempt from screen adaptation keep a factor of 1, so their stored values are used
        /// as is.
        /// </summary>
        private float GetItemRealSize(string name) { 
            if (AffectedByScreen(name))
            return  screenSize;
            return 1;

        }
        private float GetJoystickRealSize() {

            return screenSize ;


        }
        /// <summary>
        /// Exactly four items are exempt from both the scale factor and the offset.
        /// </summary>
        private bool AffectedByScreen(string name) {
            switch (name)
            {
                case "Network":  return false;
                case "SpeedAndAltitude": return false;
                case "PauseBtn": return false;
                case "FightStatus": return false;

                default:return true;
            }
        }
        /// <summary>
        /// Examples: 2160x1080 (ratio 2.0) gives (105,0) for left items and (-105,0) for others;
        /// 1920x1080 (1.78) gives zero; 1024x768 (1.33) gives (0,-80).
        /// </summary>
        private Vector2 GetItemRealOffset(string name) { 
            if (!AffectedByScreen(name))
                return Vector2.zero;
            
            var screenRatio = (float)Screen.width/(float)Screen.height;
            if (screenRatio >= 1.45f) { //正常
                if (screenRatio >= 1.9f) {//苹果X
                    return new Vector2(leftItems.Contains(name)?105:-105,0);}
                return new Vector2(0,0);
            }
            return new  Vector2(0,-80);

        }
        private void GetScreenToScale()
        {

            var screenRatio = (float)Screen.width/(float)Screen.height;

            // This uses the same 1.45 threshold as GetItemRealOffset, so narrow screens get both
            // the enlargement and the downward shift.
            this.screenSize  = (screenRatio < 1.45f) ? 1.15f : 1f;

        }
        /// <summary>
        /// Names not in the switch report 100.
        /// </summary>
        private int GetItemSize(string name) {
            switch (name) {
                case "Joystick": return joystickSize;
                case "ControlPadSpeedUp": return controlPadSpeedUpSize;
                case "ControlPadSpeedDown": return controlPadSpeedDownSize;
                case "Network": return networkSize;
                case "SpeedAndAltitude": return posAdapterSize;
                case "SpeedUp": return speedUpSize;
                case "SpeedDown": return speedDownSize;
                case "CannonBtn": return cannonBtnSize;
                case "MissileBtn": return missileBtnSize;
                case "BombBtn": return bombBtnSize;
                case "PauseBtn": return pauseBtnSize;
                case "FightStatus": return fightStatusSize;
                default: return 100;
            }
            
        }

        /// <summary>
        /// Names not in the switch are ignored.
        /// </summary>
        private void SetItemSize(string name,int num)
        {

            switch (name)
            {
                case "Joystick":joystickSize= num;break;
                case "ControlPadSpeedUp":controlPadSpeedUpSize = num;break;
                case "ControlPadSpeedDown":controlPadSpeedDownSize = num;break;
                case "Network":networkSize = num;break;
                case "SpeedAndAltitude":posAdapterSize = num;break;
                case "SpeedUp":speedUpSize = num;break;
                case "SpeedDown":speedDownSize = num;break;
                case "CannonBtn":cannonBtnSize = num;break;
                case "MissileBtn":missileBtnSize = num;break;
                case "BombBtn":bombBtnSize = num;break;
                case "PauseBtn":pauseBtnSize = num;break;
                case "FightStatus": fightStatusSize= num; break;
            }
        }
        private void CancelSelect()
        {
            this.lastSelectItem = null;
            this.IsShow = false;
        }

        /// <summary>
        /// param[0] must be a boxed int, and -1 clears the selection. The frame is the item rect
        /// times the real size times the slider percent plus 20 px of margin; a 100-wide item with
        /// screenSize 1.15 and slider 80 gives 100*1.15*0.8+20 = 112.
        /// </summary>
        public void SelectItem(object[] param)
        {
            var index = (int)param[0];
            if (index == -1)
            {
                this.lastSelectItem = null;
            }
            else
            {
                var position = Vector2.one;
                var size = 1f;
                //背景位置
                this.lastSelectItem = this.items[index];
                Dravinix.ProfileMgr.LocalSettings.GetAirbaseKeyPositionInfo(this.lastSelectItem.name, ref position, ref size, false, false);
                // A nonzero field holds this session's slider edit, which takes precedence over
                // the stored size.
                if (GetItemSize( this.lastSelectItem.name) == 0)
                    this.slider.value = Mathf.FloorToInt(size * 100);
                else
                    this.slider.value = GetItemSize( this.lastSelectItem.name);

                this.SelectBg.transform.localPosition = this.lastSelectItem.transform.localPosition;
                var rectTrans = this.lastSelectItem.GetComponent<RectTransform>();

                var real_size = GetItemRealSize(lastSelectItem.name);
                this.selectScal.sizeDelta = new Vector2(
                    real_size*rectTrans.rect.width*this.slider.value/100+20,
                    real_size *rectTrans.rect.height*this.slider.value/100+20);
                // As the last sibling, the selected item draws above the other controls.
                this.lastSelectItem.transform.SetAsLastSibling();
            }
            this.IsShow = index != -1;
            if (this.IsShow)
                this.SizeNum = slider.value.ToString()+"%";
        }

        /// <summary>
        /// Assumes an item is selected. Example: slider 120 on a 1.15 screen sets scale 1.38 and
        /// records 120 as the item's size.
        /// </summary>
        public void OnValueChange()        {
            this.SizeNum =this.slider.value.ToString()+"%";
            float size = this.slider.value / 100f;
            var rectTrans = this.lastSelectItem.GetComponent<RectTransform>();

            var real_size = size * GetItemRealSize(lastSelectItem.name);

            this.lastSelectItem.GetComponent<RectTransform>().localScale = new Vector3(real_size, real_size, real_size);
            this.selectScal.sizeDelta = new Vector2(rectTrans.rect.width*real_size+20,rectTrans.rect.height*real_size+20);
            SetItemSize(this.lastSelectItem.name, Mathf.FloorToInt(this.slider.value));
        }

        /// <summary>
        /// A drag starts only when idle, an item is selected and the press lands inside that item;
        /// otherwise the offset is recomputed but never used.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
			//Where the drag starts - need to calculate the offset position at the point where user clicks
			if (this.dragState == 0 && this.lastSelectItem != null) {
				var rectTran = this.lastSelectItem.GetComponent<RectTransform>();

				var pos = RectTransformUtility.WorldToScreenPoint(eventData.pressEventCamera, rectTran.transform.position);
                //当前位置与鼠标位置之差
				this.offset = eventData.position - pos;
                if (RectTransformUtility.RectangleContainsScreenPoint(rectTran, eventData.position, eventData.pressEventCamera))
                {
                    dragState = 1;
                }
            }
        }

        /// <summary>
        /// The release is tried now and again two frames later, because it needs no remaining
        /// touches and a touch ending this frame may still be counted.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            DoReleaseDragState();
            StartCoroutine(ReleaseDragState());
            return;
        }

        private IEnumerator ReleaseDragState() {
            yield return Yielders.EndOfFrame;
            yield return Yielders.EndOfFrame;
            this.DoReleaseDragState();
        }

        private void DoReleaseDragState() {
            if (dragState == 1) {
                if (this.lastSelectItem == null || IsNoTouch()) {
                    dragState = 0;
                }
            }
        }

        /// <summary>
        /// Pointer movement is ignored unless OnBeginDrag accepted the press.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
			if (dragState == 1) {
				UpdateItemPosition(eventData.position, eventData.pressEventCamera);
            }
            return;
        }
        private bool IsNoTouch() {
            return Input.touchCount < 1;
        }
        /// <summary>
        /// Reloads every item through the reset path and shows a tip.
        /// </summary>
        public void OnTapReset() {
            this.InitKeyPosition(true);
            Dravinix.MonoSingletonAC<TipsMgr>.Inst.Create("ResetTip");
        }
        public void OnTapSeve() {
            this.RecordKeyPosition();
            Dravinix.MonoSingletonAC<TipsMgr>.Inst.Create("CurrentChangeSaved");
        }

        /// <summary>
        /// Inside the airbase level this returns to the previous page. Otherwise, only while the
        /// game room is not closed, it hides this page, restores the HUD, resumes time and turns
        /// in-game audio back on.
        /// </summary>
        protected override void OnTapClose() {
            if (Dravinix.MonoSingleton<Level2_Airbase>.Exist())
                PageMgr.ReturnPage();
            else if (!Dravinix.MonoSingletonAC<Photon.GameRoomMgr>.Inst.GameClosed) {
                this.Hide(false);
                PageMgr.ShowBasePage("HUDPage");
                Dravinix.TimeEx.ResumeTime();
                Messenger<bool>.Broadcast("TurnInGameAudio", true);
            }
        }

        
        /// <summary>
        /// Inverse of InitKeyPosition: (115,138) on a 1.15 screen gives (115,138)/1.15-(0,-80) =
        /// (100,200), and a scale of 0.8625 gives 0.75. The record is "x,y,scale" with invariant
        /// culture, so the decimal point never clashes with the commas.
        /// </summary>
        private void RecordKeyPosition() {
            for (var i = 0; i < this.items.Count; i++) {
                var real_size = GetItemRealSize(items[i].name);
                var rectTrans = this.items[i].GetComponent<RectTransform>();
                 var position = items[i].name=="Joystick"?
                     (rectTrans.anchoredPosition-GetItemRealOffset(items[i].name)*GetJoystickRealSize())/GetItemRealSize(items[i].name):
                     rectTrans.anchoredPosition/real_size-GetItemRealOffset(items[i].name);
                var record = position.x.ToString("F4", CultureInfo.InvariantCulture)+","+position.y.ToString("F4", CultureInfo.InvariantCulture)+","+(rectTrans.localScale.x/real_size).ToString("F2", CultureInfo.InvariantCulture);
                Dravinix.ProfileMgr.LocalSettings.SetAirbaseKeyPositionInfo(this.items[i].name,record);
            }
            this.CancelSelect();
        }


        /// <summary>
        /// param[0] of 0 means control pad, and any other int means not control pad; the choice is
        /// saved and logged before the page redraws.
        /// </summary>
        public void OnTapChangeType(object[] param) {
            var ctrlType = (int)param[0];
            var isControlPad = ctrlType == 0;
            Dravinix.ProfileMgr.LocalSettings.IsControlPad = isControlPad;
            GA.GameAnalysis.GA_AirbaseCustomOperation(isControlPad);
            this.DisplayPage();
        }
        /// <summary>
        /// The target point is clamped to the screen (both margins are zero) and mapped onto the
        /// item's plane. If that mapping fails, the item and its frame stay where they are.
        /// </summary>
        private void UpdateItemPosition(Vector2 positionOnScreen, Camera cam)
        {
            float spaceY= 0;
            float spaceX= 0;
            Vector2 desiredPos = positionOnScreen-offset;
            if (desiredPos.x < minL+spaceX)
                desiredPos= new Vector2(){x= minL + spaceX,y= desiredPos.y };
            if (desiredPos.x > maxL-spaceX)
                desiredPos=new Vector2() { x = maxL - spaceX, y = desiredPos.y };
            if (desiredPos.y < minH +spaceY)
                desiredPos = new Vector2() { x = desiredPos.x, y = minH + spaceY };
            if (desiredPos.y > maxH - spaceY)
                desiredPos = new Vector2() { x = desiredPos.x, y = maxH - spaceY };
            if (lastSelectItem != null)
            {
                var rectTrans = lastSelectItem.GetComponent<RectTransform>();

                if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTrans, desiredPos, cam, out Vector3 gloalPosition))
                {
                    rectTrans.position=gloalPosition;
                    this.SelectBg.transform.position = gloalPosition;
                }
            }
        }
    }
}
