/*
 * Static entry point for a guide popup page that shows a localized message over a character
 * figure, with tap-to-continue on empty space and an optional right button. When the page is not
 * active, ShowDialog opens it and plays the figure's entry before the bubble. When the page is
 * already up, it shrinks the current bubble and regrows it with the new text and handlers.
 * DismissDialog runs the reverse: bubble out, figure out, then the page hides. The single live
 * page is held in a static that is set in Awake and cleared in OnDestroy, and SetParam replaces
 * the tap handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
	public class BattlefieldGuideDialog_UGUI : AbstractPage
	{
        public Text label_msg;
        public GameObject rightBtn;
        public Text label_rightBtnTxt;

        public BattlefieldGuideDialogTweenCtl tweenCtl;

        System.Action onTapBgHandle;
        System.Action onTapRightBtnHandle;

        static BattlefieldGuideDialog_UGUI pageObj;
        static public BattlefieldGuideDialog_UGUI Page {
            get
            {
                return pageObj;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            pageObj = this;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            pageObj = null;
        }

        static public void ShowDialog(string msgTxt, System.Action tapHandle)
        {
            ShowDialog(msgTxt, tapHandle, null, string.Empty);
        }

        /// <summary>
        /// msgTxtKey is a language key: it is resolved for the label and also passed on to play the
        /// matching voice clip after the bubble appears.
        /// </summary>
        static public void ShowDialog(string msgTxtKey, System.Action tapBgHandle, System.Action tapRightBtnHandle, string rightBtnTxt)
        {

			if ( null == pageObj || !pageObj.gameObject.activeSelf) {
                // Opens the popup with these page parameters; the returned page is cast to this
                // type.
                var pageParam = PageParam.Hash("block", true, "alpha", 0f, "activeCollider", false);
                var page = PageMgr.ShowPopPage("BattlefieldGuideDialog", pageParam) as BattlefieldGuideDialog_UGUI;
                page.SetParam(LanguageManager.GetValue(msgTxtKey), tapBgHandle, tapRightBtnHandle, rightBtnTxt);
                page.tweenCtl.Hide(false);
				Dravinix.UnitsAudioHelper.PlayUIClip("Dialog_BringInFigure",false);
				page.tweenCtl.BringInFigure(()=> { 
                    page.tweenCtl.ShowDialog();
                    PageHepler.PlayUIClipOnLanguage(msgTxtKey, true);
                });
			} else {
                // The page is already visible, so the figure stays in place and only the bubble is
                // swapped. The new text is set after the bubble has shrunk.
                pageObj.tweenCtl.HideDialog(() => 
                {
                    pageObj.SetParam(LanguageManager.GetValue(msgTxtKey), tapBgHandle, tapRightBtnHandle, rightBtnTxt);
                    pageObj.tweenCtl.ShowDialog();
                    PageHepler.PlayUIClipOnLanguage(msgTxtKey, true);
                });
            }
        }

        /// <summary>
        /// Does nothing, and does not call onHide, when there is no page or the page is inactive.
        /// </summary>
        static public void DismissDialog(System.Action onHide)
        {
            if (null != pageObj && pageObj.gameObject.activeSelf)
            {
                // When the tween object is inactive there is nothing to animate, so the page hides
                // at once.
                if( pageObj.tweenCtl.IsActive )
                {
                    pageObj.tweenCtl.HideDialog(()=> {

                        pageObj.tweenCtl.BringOutFigure(()=> {
                            pageObj.Hide(false);
                            onHide?.Invoke();
                        });
                    });
                }
                else
                {
                    pageObj.Hide(false);
                    onHide?.Invoke();
                }
            }
        }

        public override void OnCreate()
		{
		
		}

        /// <summary>
        /// The subscription follows the enable state, so a disabled page receives no taps.
        /// </summary>
        private void OnEnable()
        {
            ExtFingerGestures.OnTapEvt += OnTapBackground;
        }

        private void OnDisable()
        {
            ExtFingerGestures.OnTapEvt -= OnTapBackground;
        }

        /// <summary>
        /// Returns early when there is no UI camera. A tap counts as background only if no 2D
        /// collider on the UI layers lies under it, so taps that land on such a collider do not
        /// continue.
        /// </summary>
        void OnTapBackground(TapGesture gesture)
        {
            if (!CameraManager.Exist() || CameraManager.Inst.UICamera == null)
            {
                return;
            }

            var tapPos = gesture.Position;
            var uiPos = CameraManager.Inst.UICamera.ScreenToWorldPoint(new Vector3(tapPos.x, tapPos.y, 0));
            var hitObj = Physics2D.OverlapPoint(new Vector3(uiPos.x, uiPos.y), LayerMgr.LayerMask_AllUI);

            if (hitObj == null)
            {
                OnTapContinue();
            }
        }

        public void OnTapContinue()
        {
            if (null != onTapBgHandle)
            {
                onTapBgHandle();
            }
        }

		public void OnTapRightBtn()
		{
            if (null != onTapRightBtnHandle)
            {
                onTapRightBtnHandle();
            }
		}

		void SetParam(string msgTxt, System.Action tapHandle, System.Action tapRightBtnHandle, string rightBtnTxt)
		{
            label_msg.text = msgTxt;
            _ResetBtnHandle(tapHandle, tapRightBtnHandle, rightBtnTxt);
		}

        void _ResetBtnHandle(System.Action tapHandle, System.Action tapRightBtnHandle, string rightBtnTxt)
        {
            onTapBgHandle = tapHandle;
            onTapRightBtnHandle = tapRightBtnHandle;
            label_rightBtnTxt.text = rightBtnTxt;
            // The right button shows only when a handler is given; the two-argument ShowDialog
            // passes null, which hides it.
            rightBtn.SetActive(onTapRightBtnHandle != null);
        }

        public override void OnBringIn()
		{

		}

        public override void OnDismiss(bool destroyed)
        {
			base.OnDismiss(destroyed);
			// Stops the current UI clip, such as the voice clip started by ShowDialog, when the
			// page closes.
			Dravinix.UnitsAudioHelper.StopCurrentUIClip();
        }

		public override void OnFinishBringIn()
		{
			base.OnFinishBringIn();
		}
	}
}
