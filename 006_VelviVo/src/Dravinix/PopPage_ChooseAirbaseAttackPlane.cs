/*
 * Runs the pop-up where the player reviews the airbase attack lineup: a row of plane slots, a row
 * of weapon slots and a season countdown. OnCreate allocates the weapon buffer once. OnBringIn
 * fills both lists, subscribes to their selection events and starts a one-second season timer; if
 * the map page is open, it also stops the map from taking finger input. Tapping a usable slot
 * opens PopPage_ConfigAttack with OnPlaneAndWeaponChange as its close callback, so both lists are
 * rebuilt after editing. OnDismiss undoes what OnBringIn set up, and OnTapClose runs the caller's
 * close action at most once before hiding.
 */
namespace Dravinix
{
    public class PopPage_ChooseAirbaseAttackPlane : VelviVo.AbstractPage
    {
        /// <summary>
        /// Callback taken from the page parameters on each bring-in. OnTapClose runs it and then
        /// clears it, so it fires at most once per opening.
        /// </summary>
        private System.Action closeHandle;
        
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        
        private readonly UIBinding.Property<string> _privateSeasonTimeProperty = new UIBinding.Property<string>();
        
        private readonly UIBinding.Collection<Dravinix.SelectPlaneContext> _privatePlaneList = new UIBinding.Collection<Dravinix.SelectPlaneContext>();
        
        private readonly UIBinding.Collection<Dravinix.SelectWeaponContext> _privateWeaponList = new UIBinding.Collection<Dravinix.SelectWeaponContext>();

        /// <summary>
        /// Buffer sized to AirbaseUtils.AttackWeaponCount in OnCreate and refilled by RefreshWeapon
        /// on every refresh. Its length sets how many weapon rows are written.
        /// </summary>
        private string[] weaponArray;

        /// <summary>
        /// Records that this page turned map finger input off, so OnDismiss turns it back on only
        /// in that case.
        /// </summary>
        private bool blockMapFinger;

        public string Title
        {
            get
            {
                return _privateTitleProperty.GetValue();
            }
            set
            {
                _privateTitleProperty.SetValue(value);
            }
        }
        
        public string SeasonTime
        {
            get
            {
                return _privateSeasonTimeProperty.GetValue();
            }
            set
            {
                _privateSeasonTimeProperty.SetValue(value);
            }
        }
        
        public UIBinding.Collection<Dravinix.SelectPlaneContext> PlaneList
        {
            get
            {
                return _privatePlaneList;
            }
        }
        
        public UIBinding.Collection<Dravinix.SelectWeaponContext> WeaponList
        {
            get
            {
                return _privateWeaponList;
            }
        }
        
        public override void OnCreate()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("AIrbaseDeployment"));
            weaponArray = new string[AirbaseUtils.AttackWeaponCount];

        }

        public override void OnBringIn()
        {
            // TryPopGet falls back to null when no closeAction was passed, and OnTapClose uses ?.
            // to cover that case.
            closeHandle = Param.TryPopGet("closeAction", (System.Action)null);
            RefreshPlane();
            RefreshWeapon();

            PlaneList.OnItemSelect += OnSelectPlane;
            WeaponList.OnItemSelect += OnSelectWeapon;

            // The first call runs at once (delay 0), then once every second until OnDismiss runs
            // or the season is no longer ongoing.
            InvokeRepeating(nameof(RefreshSeasonInfo), 0f, 1f);

            if (VelviVo.PageMgr.IsPageActive("MapUIPage"))
            {
                blockMapFinger = true;
                VelviVo.UGUIMapController.IgnoreFinger(true);
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            if (blockMapFinger)
            {
                VelviVo.UGUIMapController.IgnoreFinger(false);
                blockMapFinger = false;
            }
            
            // CancelInvoke with no argument stops every pending Invoke on this behaviour, which
            // here is the season timer.
            CancelInvoke();
            PlaneList.OnItemSelect -= OnSelectPlane;
            WeaponList.OnItemSelect -= OnSelectWeapon;
            base.OnDismiss(destroyed);
        }

        #region Function

        /// <summary>
        /// Plane names come from the highest unlocked category. Slots past the returned list are
        /// shown empty, and only the first MaxAttackPlaneCount slots are usable. Example: 5 slots,
        /// max 3, two names gives slots 0–1 named, slot 2 empty but usable, and slots 3–4 locked.
        /// </summary>
        private void RefreshPlane()
        {
            PlaneCategory category = ProfileMgr.AirbaseProfile.MaxAttackPlaneCategory;
            var planeArray = ProfileMgr.AirbaseProfile.GetAttackPlanes(category);
            var totalCount = AirbaseUtils.AttackPlaneCount;
            var maxCount = ProfileMgr.AirbaseProfile.MaxAttackPlaneCount;
            for(int i = 0; i < totalCount; i++)
            {
                // Every index below totalCount is written on each refresh, so no name from an
                // earlier lineup stays in these slots.
                var context = UIBinding.UIBindingHelper.GetItem<SelectPlaneContext>(i, PlaneList);
                string planeName = planeArray != null && i < planeArray.Count ? planeArray[i] : string.Empty;
                context.Setup(planeName, i < maxCount, false);
            }
        }

        private void RefreshWeapon()
        {
            ProfileMgr.AirbaseProfile.FillAttackWeapon(weaponArray);
            for (int i = 0; i < weaponArray.Length; i++)
            {
                var context = UIBinding.UIBindingHelper.GetItem<SelectWeaponContext>(i, WeaponList);
                // Each slot's required weapon type is fixed by its index. When the slot is empty,
                // that type picks the placeholder icon.
                context.RequiredWeaponType = AirbaseUtils.GetRequiredWeaponType(i);
                string path = weaponArray[i];
                context.weaponCode = path;
                // A null or empty code means the slot holds no weapon, so the weapon icon is
                // cleared and the type placeholder is shown. A filled slot clears the placeholder
                // instead.
                if (!string.IsNullOrEmpty(path))
                {
                    context.WeaponIcon = UIDataUtils.GetWeaponSprite(path);
                    context.WeaponName = LocalizeUtils.GetWeaponName(path);
                    context.EmptyIcon = string.Empty;
                }
                else
                {
                    context.WeaponIcon = string.Empty;
                    context.EmptyIcon = UIDataUtils.GetWeaponEmptyIcon(context.RequiredWeaponType);
                }
            }
        }
        
        private void RefreshSeasonInfo()
        {
            int left = 0;
            // CheckSeasonState reports the remaining time through left, which is shown only while
            // the season is ongoing.
            if (ProfileMgr.AirbaseSeasonProfile.CheckSeasonState(out left) == AirBaseSeasonState.OngoIng)
            {
                SeasonTime = LanguageManager.GetValue("SeasonExpireIn") + TimeFormatter.FormatTime(left);
            }
            else
            {
                SeasonTime = LanguageManager.GetValue("SeasonEndTip");
                // Once the season is not ongoing the text is final, so the repeating call stops
                // itself.
                CancelInvoke();
            }
        }

        #endregion
        
        #region Event
        
        private void OnSelectPlane(UIBinding.ItemContext context)
        {
            // The selection is cleared first, so the list holds no selected item after any tap,
            // including one that returns early.
            PlaneList.SelectedItem = null;
            
            if (context is not SelectPlaneContext planeContext)
                return;

            if (!planeContext.CanUse)
            {
                // PositionIndex is 0-based, but the config lookup takes a plane count. Tapping
                // locked slot 3 therefore asks which carrier level allows 4 planes, and that level
                // is shown in red inside the localized tip.
                var needLevel = CfgDataCollection.GetAirbaseFacilityCfgData().GetPlaneCntNeedLevel(context.PositionIndex + 1, AirbaseFacilityType.AircraftCarrier);
                MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create(LanguageManager.GetValue("AircraftCarrierLevelUnlockTip",string.Format("<color=#FF0000>{0}</color>" , needLevel)));
                return;
            }
            // Every usable plane slot opens the config page at index 0, while weapon slots use
            // indexes from 1.
            VelviVo.PageMgr.ShowPopPage(nameof(PopPage_ConfigAttack),
                PageParam.Hash("index", 0, "closeAction", new System.Action(OnPlaneAndWeaponChange)));
        }
        
        private void OnSelectWeapon(UIBinding.ItemContext context)
        {
            
            // Weapon slot 0 maps to config index 1, slot 1 to index 2, and so on, because index 0
            // is used by the plane slots.
            int index = context.PositionIndex+ 1;
            
            VelviVo.PageMgr.ShowPopPage(nameof(PopPage_ConfigAttack),
                PageParam.Hash("index",index,"closeAction",new System.Action(OnPlaneAndWeaponChange)));
            WeaponList.SelectedItem = null;
        }

        /// <summary>
        /// Close callback given to PopPage_ConfigAttack. It rebuilds both lists from the profile so
        /// edits show up at once.
        /// </summary>
        private void OnPlaneAndWeaponChange()
        {
            RefreshPlane();
            RefreshWeapon();
        }

        #endregion
        

        protected override void OnTapClose()
        {
            // The handle is null after the first call, so a second tap only hides the page.
            closeHandle?.Invoke();
            closeHandle = null;
            Hide();
        }
    }
}
