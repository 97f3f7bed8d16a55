/*
 * Settings tab for control and graphics options. OnBringIn copies current values from
 * LocalSettings, FPSController and QualityController into bindable properties. The tap handlers
 * change only those properties. OnDismiss writes them all back and applies FPS and quality, so
 * nothing takes effect until the tab closes, and every dismissal rewrites every value whether
 * changed or not.
 */
namespace VelviVo
{
    using Dravinix;

    /// <summary>
    /// 设置-定制。
    /// </summary>
    public class Setting_Customize : AbstractPage
    {
        /// <summary>
        /// 屏幕滑动的操作方式 0：重力感应 1：触屏操作
        /// </summary>
        public int SwipeScreenType
        {
            get => _privateSwipeScreenTypeProperty.GetValue();
            set => _privateSwipeScreenTypeProperty.SetValue(value);
        }
        private readonly UIBinding.IntProperty _privateSwipeScreenTypeProperty = new UIBinding.IntProperty();

        // 禁止眼镜蛇
        public bool IsBanCobra
        {
            get => _privateIsBanCobraProperty.GetValue();
            set => _privateIsBanCobraProperty.SetValue(value);
        }
        private readonly UIBinding.BoolProperty _privateIsBanCobraProperty = new UIBinding.BoolProperty();

        // 禁止后空翻
        public bool IsBanBackflip
        {
            get => _privateIsBanBackflipProperty.GetValue();
            set => _privateIsBanBackflipProperty.SetValue(value);
        }
        private readonly UIBinding.BoolProperty _privateIsBanBackflipProperty = new UIBinding.BoolProperty();

        /// <summary>
        /// 画面FPS当前选中的质量设置下标。
        /// </summary>
        public int FPSIndex
        {
            get => _privateFPSIndexProperty.GetValue();
            set => _privateFPSIndexProperty.SetValue(value);
        }
        private readonly UIBinding.IntProperty _privateFPSIndexProperty = new UIBinding.IntProperty();

        /// <summary>
        /// 画质当前选中的质量设置下标。
        /// </summary>
        public int PicIndex
        {
            get => _privatePicIndexProperty.GetValue();
            set => _privatePicIndexProperty.SetValue(value);
        }
        private readonly UIBinding.IntProperty _privatePicIndexProperty = new UIBinding.IntProperty();

        // 隐私权限显示with隐藏
        public bool PermissionVisible
        {
            get => _privatePermissionVisibleProperty.GetValue();
            set => _privatePermissionVisibleProperty.SetValue(value);
        }
        private readonly UIBinding.BoolProperty _privatePermissionVisibleProperty = new UIBinding.BoolProperty();

        /// <summary>
        /// 页面创建时回调。
        /// </summary>
        public override void OnCreate()
        {

        }

        /// <summary>
        /// 页面进入界面回调。
        /// </summary>
        public override void OnBringIn()
        {
            SwipeScreenType = ProfileMgr.LocalSettings.SwipeScreenType;
            IsBanCobra = ProfileMgr.LocalSettings.BanCobra;
            IsBanBackflip = ProfileMgr.LocalSettings.BanBackflip;
            FPSIndex = FPSController.FPSQuality;
            PicIndex = (int)QualityController.QualityLevel;
            // Always shown when this tab opens.
            PermissionVisible = true;
        }

        // 页面关闭界面回调。
        public override void OnDismiss(bool destroyed)
        {
            // Runs on every dismissal, including when destroyed, and commits whatever the
            // properties hold.
            ProfileMgr.LocalSettings.SwipeScreenType = SwipeScreenType;
            ProfileMgr.LocalSettings.BanCobra = IsBanCobra;
            ProfileMgr.LocalSettings.BanBackflip = IsBanBackflip;

            FPSController.SetFPSQuality(FPSIndex);

            QualityController.ApplyQualityLevel(PicIndex);
        }

        /// <summary>
        /// 按键模式-摇杆。
        /// </summary>
        public void ClickKeyPostion()
        {
            // The airbase variant of the key-position page is used while AirbasePage is active.
            if (PageMgr.IsPageActive("AirbasePage"))
            {
                PageMgr.ShowBasePage("AirbaseKeyPositionPage");
            }
            else
            {
                PageMgr.ShowBasePage("KeyPositionPage");
            }
        }

        /// <summary>
        /// 屏幕滑动的操作方式。
        /// <para>0：重力感应 ；1：触屏操作。</para>
        /// </summary>
        /// <param name="param">参数为滑动类型下标。</param>
        public void OnTapSwipeScreen(object[] param)
        {
            // An empty array is ignored. The first element must be a boxed int, or the cast
            // throws.
            if (param.Length == 0)
            {
                return;
            }
            SwipeScreenType = (int)param[0];
            // Choosing mode 0 calls Play(false) on CameraCloseUp, but only if that singleton
            // exists.
            if (SwipeScreenType == 0 && MonoSingleton<CameraCloseUp>.Exist())
            {
                MonoSingleton<CameraCloseUp>.Inst.Play(false);
            }
        }

        /// <summary>
        /// 禁止眼镜蛇功能的状态设置。
        /// </summary>
        public void OnTapBanCobra()
        {
            IsBanCobra = !IsBanCobra;
        }

        /// <summary>
        /// 禁止后空翻功能的状态设置。
        /// </summary>
        public void OnTapBanBackflip()
        {
            IsBanBackflip = !IsBanBackflip;
        }

        /// <summary>
        /// 设置画面FPS。
        /// </summary>
        public void OnTapFPS(object[] param)
        {
            if (param.Length == 0)
            {
                return;
            }
            int idx = (int)param[0];
            // Raising the FPS index needs confirmation, while lowering or keeping it applies at
            // once. For example, with FPSIndex 1, tapping 2 sets 2 only after OK, and tapping 0
            // sets 0 immediately. Cancel leaves it at 1.
            if (FPSIndex < idx)
            {
                DialogPage.Show("Tip", "SwitchFPSMsg", string.Empty, "Cancel", null, "OK", () =>
                {
                    FPSIndex = idx;
                },
                true, true, null,
                "H_BTN_Red_S");
            }
            else
            {
                FPSIndex = idx;
            }
        }

        /// <summary>
        /// 设置画质。
        /// </summary>
        public void OnTapPic(object[] param)
        {
            // PicIndex changes only if CheckSupport accepts the index; otherwise a tip is shown
            // and the old index stays.
            CheckSupport((int)param[0], (i) =>
            {
                PicIndex = i;
            });
        }

        /// <summary>
        /// 权限设置
        /// </summary>
        public void OnTapPrivacySettings()
        {
            ParentPage.ShowTabPage("Setting_Privacy");
        }

        /// <summary>
        /// Invokes the action with idx when the quality level is supported, and shows the
        /// HDNotSupportedTip tip otherwise. A null action is simply skipped.
        /// </summary>
        private static void CheckSupport(int idx, System.Action<int> action)
        {
            if (QualityController.IsSupportQualityLevel(idx))
            {
                action?.Invoke(idx);
            }
            else
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("HDNotSupportedTip");
            }
        }
    }
}
