/*
 * Runs the close-up view of the current plane. On showing, it resolves the plane code, fills the
 * name and alias labels and subscribes to tap and double-tap gestures, which dismissing removes.
 * The UI overlay is hidden by a button and brought back by a single tap, with two flags keeping
 * that pair in step. Capture combines the 3D camera and the Capture layer of the 2D camera into
 * one texture and opens the share page with it, but only for a plane the player can use.
 */
using Dravinix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace VelviVo
{
	public class CloseUpPage : AbstractPage
	{
		/// <summary>
		/// Objects switched on and off together by ToggleUI.
		/// </summary>
		public GameObject[] UIGos;
		/// <summary>
		/// ClickCapture finds its cameras by exact equality of cullingMask with these masks.
		/// </summary>
		public LayerMask laymask2d;
		public LayerMask laymask3d;

		public string Title { get => _privateTitleProperty.GetValue (); set => _privateTitleProperty.SetValue (value); }
		private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
		        
		public string CurrentPlaneName { get => _privateCurrentPlaneNameProperty.GetValue (); set => _privateCurrentPlaneNameProperty.SetValue (value); }
		private readonly UIBinding.Property<string> _privateCurrentPlaneNameProperty = new UIBinding.Property<string>();
		        
		public string CurrentPlaneShortName { get => _privateCurrentPlaneShortNameProperty.GetValue (); set => _privateCurrentPlaneShortNameProperty.SetValue (value); }
		private readonly UIBinding.Property<string> _privateCurrentPlaneShortNameProperty = new UIBinding.Property<string>();
		        
		public string UserAlias { get => _privateUserAliasProperty.GetValue (); set => _privateUserAliasProperty.SetValue (value); }
		private readonly UIBinding.Property<string> _privateUserAliasProperty = new UIBinding.Property<string>();
		        
		public string SwitchRotateModeBtnSprite { get => _privateSwitchRotateModeBtnSpriteProperty.GetValue (); set => _privateSwitchRotateModeBtnSpriteProperty.SetValue (value); }
		private readonly UIBinding.Property<string> _privateSwitchRotateModeBtnSpriteProperty = new UIBinding.Property<string>();
        
		public bool CaptureVisible { get => _privateCaptureVisibleProperty.GetValue (); set => _privateCaptureVisibleProperty.SetValue (value); }
		private readonly UIBinding.BoolProperty _privateCaptureVisibleProperty = new UIBinding.BoolProperty();

		public override void OnCreate()
		{
			Title = LanguageManager.GetValue("View").ToTitleUpper();
			CaptureVisible = true;
		}

		/// <summary>
		/// tapEnable is always the inverse of UIShown, both initially and after each ToggleUI, so
		/// single taps act only while the overlay is hidden.
		/// </summary>
		private bool tapEnable = false;
		private bool UIShown = true;

		public void OnTapEvt(TapGesture gesture)
		{
			// A tap while a UI object is selected is ignored, so it does not also restore the
			// overlay.
			if (tapEnable && !IsTouchedUI() && !UIShown)
			{
				ToggleUI();
			}
		}

		public void OnDoubleTapEvt(TapGesture gesture)
		{
			if (MonoSingleton<FingerRect>.Inst.Contains(gesture.StartPosition))
			{
				MonoSingleton<CameraCloseUp>.Inst.Action(false);
			}
		}

		public override void OnBringIn()
		{
			// A non-blank egg plane code takes precedence over the regular plane code;
			// ClickCapture makes the same choice for its ownership check.
			var planeCode = MonoSingleton<Han>.Inst.CurrentEggPlaneCode.IsNullOrWhiteSpace()
				? MonoSingleton<Han>.Inst.CurrentPlaneCode
				: MonoSingleton<Han>.Inst.CurrentEggPlaneCode;
			CurrentPlaneName = LocalizeUtils.GetPlaneName(planeCode);
			CurrentPlaneShortName = LocalizeUtils.GetPlaneShortName(planeCode);
			UserAlias = Singleton<UserProfile>.Inst.UserAlias;
			RefreshSwitchRotateModeBtnSprite();
			ExtFingerGestures.OnTapEvt += OnTapEvt;
			ExtFingerGestures.OnDoubleTapEvt += OnDoubleTapEvt;
		}

		public override void OnFinishBringIn()
		{
			MonoSingleton<Han>.Inst.Active3DCamera(true);
			UnitsAudioHelper.SetGarageEnvVolumeScale(1);
			base.OnFinishBringIn();
		}

		public override void OnDismiss(bool destroyed)
		{
			ExtFingerGestures.OnTapEvt -= OnTapEvt;
			ExtFingerGestures.OnDoubleTapEvt -= OnDoubleTapEvt;
		}
		
		public override void OnFinishDismiss(bool destroyed)
		{
			base.OnFinishDismiss(destroyed);
		}

		public void ClickHideUI()
		{
			if (UIShown)
			{
				ToggleUI();
				// Hiding the UI also stops auto rotation if it was on.
				if (Han.AutoRotate)
				{
					Han.SwitchAutoRotate();
				}
			}
		}

		private void ToggleUI()
		{
			// The rotate button sprite is refreshed just before the overlay reappears, since
			// ClickHideUI may have switched auto rotation off.
			if (!UIShown)
			{
				RefreshSwitchRotateModeBtnSprite();
			}
			for (int i = 0; i < UIGos.Length; i++)
			{
				// Objects are set to the opposite of the flag before the flag flips, so shown
				// becomes hidden and the other way round.
				UIGos[i].SetActive(!UIShown);
			}
			UIShown = !UIShown;
			tapEnable = !UIShown;
		}

		public void OnTapSwitch()
		{
			Han.SwitchAutoRotate();
			RefreshSwitchRotateModeBtnSprite();
		}

		private void RefreshSwitchRotateModeBtnSprite()
		{
			SwitchRotateModeBtnSprite = Han.AutoRotate ? "Icon_Rotation_Auto" : "Icon_Rotation_Manual";
		}

		public void ClickBack()
		{
			MonoSingleton<CameraCloseUp>.Inst.Action(false);
		}
		
		public bool IsTouchedUI()
		{
			return EventSystem.current.currentSelectedGameObject != null;
		}
		
		public void ClickCapture()
		{
			var planeOwned = false;
			if (MonoSingleton<Han>.Inst.CurrentEggPlaneCode.IsNullOrWhiteSpace())
			{
				planeOwned = ProfileMgr.PlaneProfile.IsPlaneOwned(MonoSingleton<Han>.Inst.CurrentPlaneCode);
			}
			else
			{
				planeOwned = ProfileMgr.EggPlaneProfile.CanUseEggPlane(MonoSingleton<Han>.Inst.CurrentEggPlaneCode);
			}

			if (!planeOwned)
			{
				TipsMgr.Inst.Create(LanguageManager.GetValue("PurchasePlaneFirst"), UIDataUtils.RED_TXT_COLOR);
				return;
			}
			Camera cameraBK = null;
			Camera camera2d = null;
			Camera[] allcams = Camera.allCameras;
			for (int i = 0; i < allcams.Length; i++)
			{
				// If several cameras match a mask, the last one wins; if either camera is missing,
				// no capture is taken and nothing is shown.
				if (allcams[i].cullingMask == laymask2d)
				{
					camera2d = allcams[i];
				}
				else if (allcams[i].cullingMask == laymask3d)
				{
					cameraBK = allcams[i];
				}
			}
			if (cameraBK != null && camera2d != null)
			{
				cameraBK.enabled = false;
				camera2d.enabled = false;
				int width = Screen.width;
				int height = Screen.height;
				var rt = RenderTexture.GetTemporary(width, height, 16);
				cameraBK.targetTexture = rt;
				cameraBK.Render();

				int cullingMask = camera2d.cullingMask;
				// For the overlay pass, the 2D camera draws only the Capture layer on top of the
				// 3D image in the same texture; its own mask is saved and restored below.
				camera2d.cullingMask = 1 << LayerMask.NameToLayer("Capture");
				camera2d.targetTexture = rt;
				camera2d.Render();

				RenderTexture mRt = RenderTexture.active;
				// ReadPixels reads from the active render texture, so rt is made active first and
				// the previously active texture is restored at the end.
				RenderTexture.active = rt;
				var tx = new Texture2D(width, height, TextureFormat.RGB24, false);
				tx.ReadPixels(new Rect(0, 0, width, height), 0, 0);
				tx.Apply(false);
				// The temporary texture returns to the pool once its pixels are copied; tx is not
				// released here but handed to the share page.
				RenderTexture.ReleaseTemporary(rt);

				camera2d.cullingMask = cullingMask;
				cameraBK.targetTexture = null;
				camera2d.targetTexture = null;
				cameraBK.enabled = true;
				camera2d.enabled = true;
				RenderTexture.active = mRt;

				PageMgr.ShowTipPage("SharePage", PageParam.Hash("texture", tx));
			}
		}
	}
}
