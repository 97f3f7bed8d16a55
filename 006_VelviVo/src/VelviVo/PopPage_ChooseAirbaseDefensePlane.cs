/*
 * Shows the airbase defense setup: four plane slots and the defense weapon slots, both filled from
 * AirbaseProfile, plus a season countdown refreshed every second. OnBringIn adds the subscriptions
 * to item selection and to the "AirbaseProfileUpdate" message, and OnDismiss removes them. Each
 * bring-in therefore needs a matching dismiss to avoid duplicate handlers. Tapping a usable plane
 * slot or any weapon slot opens the configuration popup at the matching index, and a profile
 * update rebuilds both lists.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class PopPage_ChooseAirbaseDefensePlane : AbstractPage
    {
        #region UIBinding

        private readonly Property<string> _privateTitleProperty = new Property<string>();

        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }

        private readonly BoolProperty _privateCanConfigProperty = new BoolProperty();

        public bool CanConfig
        {
            get => _privateCanConfigProperty.GetValue();
            set => _privateCanConfigProperty.SetValue(value);
        }

        private readonly Property<string> _privateSeasonTimeProperty = new Property<string>();

        public string SeasonTime
        {
            get => _privateSeasonTimeProperty.GetValue();
            set => _privateSeasonTimeProperty.SetValue(value);
        }

        private readonly Collection<SelectPlaneContext> _privatePlaneList = new Collection<SelectPlaneContext>();

        public Collection<SelectPlaneContext> PlaneList => _privatePlaneList;

        private readonly Collection<SelectWeaponContext> _privateWeaponList = new Collection<SelectWeaponContext>();

        public Collection<SelectWeaponContext> WeaponList => _privateWeaponList;

        #endregion

        /// <summary>
        /// All four slots are shown regardless of the unlock count; MaxDefensePlaneCount decides
        /// which of them are usable.
        /// </summary>
        private readonly int maxPlaneCnt = 4;

        public override void OnCreate()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("DefenseConfiguration"));
        }

        public override void OnBringIn()
        {
            CanConfig = ProfileMgr.AirbaseProfile.CanConfigDefensePlane(out _);
            RefreshPlane();
            RefreshWeapon();
            PlaneList.OnItemSelect += OnSelectPlane;
            WeaponList.OnItemSelect += OnSelectWeapon;
            InvokeRepeating(nameof(RefreshSeasonInfo), 0, 1);
            Messenger.AddListener("AirbaseProfileUpdate", OnPlaneAndWeaponChange);
        }

        public override void OnDismiss(bool destroyed)
        {
            CancelInvoke();
            Messenger.RemoveListener("AirbaseProfileUpdate", OnPlaneAndWeaponChange);
            PlaneList.OnItemSelect -= OnSelectPlane;
            WeaponList.OnItemSelect -= OnSelectWeapon;
            base.OnDismiss(destroyed);
        }
        
        private void RefreshPlane()
        {
            var planeList = ProfileMgr.AirbaseProfile.DefensePlanes;
            var maxCount = ProfileMgr.AirbaseProfile.MaxDefensePlaneCount;
            for (var i = 0; i < maxPlaneCnt; i++)
            {
                var context = UIBindingHelper.GetItem<SelectPlaneContext>(i, PlaneList);
                // Example: with two defense planes and MaxDefensePlaneCount 3, slots 0 and 1 show
                // codes, slot 2 is empty but usable, and slot 3 is empty and locked.
                var code = i < planeList.Count ? planeList[i] : string.Empty;
                context.Setup(code, i < maxCount);
            }
        }

        private void RefreshWeapon()
        {
            var weaponList = ProfileMgr.AirbaseProfile.DefenseWeapons;
            // The loop is sized by the profile's weapon count rather than a fixed count, so items
            // left from an earlier, longer list are not reset here.
            for (var i = 0; i < weaponList.Count; i++)
            {
                var context = UIBindingHelper.GetItem<SelectWeaponContext>(i, WeaponList);
                // The slot position alone decides which weapon type is shown as required.
                context.RequiredWeaponType = AirbaseUtils.GetRequiredWeaponType(i);
                var weapon = weaponList[i];
                context.weaponCode = weapon;
                context.WeaponIcon = UIDataUtils.GetWeaponSprite(weapon);
                context.WeaponName = LocalizeUtils.GetWeaponName(weapon);
            }
        }

        private void RefreshSeasonInfo()
        {
            if (ProfileMgr.AirbaseSeasonProfile.CheckSeasonState(out var delta) == AirBaseSeasonState.OngoIng)
            {
                SeasonTime = LanguageManager.GetValue("SeasonExpireIn") + TimeFormatter.FormatTime(delta, TimeFormatter.TimeUnitType.auto);
            }
            else
            {
                SeasonTime = LanguageManager.GetValue("SeasonEndTip");
                // Stops the per-second refresh once the season is no longer ongoing; CancelInvoke
                // without arguments also stops any other repeating invoke on this component.
                CancelInvoke();
            }
        }

        private void OnSelectPlane(ItemContext context)
        {
            // 清除焦点
            PlaneList.SelectedItem = null;
            if (context is SelectPlaneContext planeContext)
            {
                if (!planeContext.CanUse)
                {
                    var cfgData = CfgDataCollection.GetAirbaseFacilityCfgData();
                    // PositionIndex is zero-based, so tapping slot 2 asks for the facility level
                    // needed to hold 3 planes.
                    var requiredLevel = cfgData.GetPlaneCntNeedLevel(context.PositionIndex + 1, AirbaseFacilityType.planeCount);
                    MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("DefenseHangarLevelUnlockTip", $"<color=#FF0000>{requiredLevel}</color>"));
                    return;
                }

                // Every usable plane slot opens the config page at index 0, and weapon slots use
                // index 1 and up.
                PageMgr.ShowPopPage("PopPage_ConfigDefense", PageParam.Hash("index", 0));
            }
        }

        private void OnSelectWeapon(ItemContext context)
        {
            // Weapon slots are shifted past index 0, which planes use, so weapon slot 0 opens
            // config index 1.
            var index = context.PositionIndex + 1;
            PageMgr.ShowPopPage("PopPage_ConfigDefense", PageParam.Hash("index", index));
            // 清除焦点
            WeaponList.SelectedItem = null;
        }

        private void OnPlaneAndWeaponChange()
        {
            RefreshPlane();
            RefreshWeapon();
        }
    }
}
