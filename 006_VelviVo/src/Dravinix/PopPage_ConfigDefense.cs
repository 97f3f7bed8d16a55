/*
 * Lets the player choose the airbase defense setup: planes when ActiveIndex is below 1, and
 * missile or cannon weapons otherwise. Bring-in copies the saved defense planes and two weapon
 * slots into working lists and baseline copies, then renders the active tab. Taps edit only the
 * working lists. Closing always goes through OnTapConfirm, which writes the working lists to
 * AirbaseProfile. If they differ from the baseline, it sends a config request whose success
 * callback shows a tip, tells the defense hangar facility and hides the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UIBinding;
using AOT;
using YooAsset;
using VelviVo;

namespace Dravinix
{
    [AOT.GenerateHotfixWrapper]
    public class PopPage_ConfigDefense : AbstractPage
    {
        private readonly IntProperty _privateActiveIndexProperty = new IntProperty();
        private readonly Property<string> _privateTipProperty = new Property<string>();


        /// <summary>
        /// Tab selector: below 1 shows planes, 2 shows cannons, and any other value of 1 or more
        /// shows missiles.
        /// </summary>
        public int ActiveIndex
        {
            get
            {
                return _privateActiveIndexProperty.GetValue();
            }
            set
            {
                _privateActiveIndexProperty.SetValue(value, false);
            }
        }

        /// <summary>
        /// Hint line, rewritten on every selection-status refresh.
        /// </summary>
        public string Tip
        {
            get
            {
                return _privateTipProperty.GetValue();
            }
            set
            {
                _privateTipProperty.SetValue(value, false);
            }
        }

        private readonly Collection<SelectPlaneCardContext> _planeList = new Collection<SelectPlaneCardContext>();
        public Collection<SelectPlaneCardContext> PlaneList => _planeList;

        private readonly Collection<WeaponChooseItem> _weaponList = new Collection<WeaponChooseItem>();
        public Collection<WeaponChooseItem> WeaponList => _weaponList;

        /// <summary>
        /// Highest plane category allowed for defense, read from the profile on each bring-in.
        /// </summary>
        private PlaneCategory _requiredCategory;
        /// <summary>
        /// Weapons whose config Id exceeds this are locked.
        /// </summary>
        private int _maxUseWeaponId;
        private int maxPlaneCnt;
        /// <summary>
        /// Working plane selection in tap order; slot number is index plus one.
        /// </summary>
        private readonly List<string> _tempPlanes = new List<string>();
        /// <summary>
        /// Two slots, one per weapon type, addressed through AirbaseUtils.GetWeaponStoreSlot; null
        /// means empty.
        /// </summary>
        private readonly string[] _tempWeapons = new string[2];

        /// <summary>
        /// Snapshot taken on bring-in, used only to decide whether a server request is needed.
        /// </summary>
        private readonly List<string> inputPlanes = new List<string>();
        private readonly string[] inputWeapons = new string[2];

        [NoToLua]

        public override void OnCreate()
        {
        }

        [NoToLua]
        public override void OnBringIn()
        {
            _requiredCategory = ProfileMgr.AirbaseProfile.MaxDefensePlaneCategory;
            _maxUseWeaponId = ProfileMgr.AirbaseProfile.MaxDefenseWeaponId;
            // All three limits must be set before InputPlanes, which trims by maxPlaneCnt.
            maxPlaneCnt = ProfileMgr.AirbaseProfile.MaxDefensePlaneCount;

            InputPlanes();
            InputWeapons();

            // The popped index defaults to 0, the plane tab; this page reads no close action.
            int index = Param.TryPopGet("index", 0);
            OnTapBtn(new object[] { index });
            // Attached after the first render and removed in OnDismiss.
            PlaneList.OnItemSelect += OnSelectPlane;
            WeaponList.OnItemSelect += OnSelectWeapon;
        }

        /// <summary>
        /// Copies at most maxPlaneCnt saved defense planes into both lists; a limit of 1 keeps only
        /// the first saved plane.
        /// </summary>
        private void InputPlanes()
        {
            _tempPlanes.Clear();
            inputPlanes.Clear();
            var savedPlanes = ProfileMgr.AirbaseProfile.DefensePlanes;
            for (int i = 0; i < savedPlanes.Count; i++)
            {
                if (i < maxPlaneCnt)
                {
                    _tempPlanes.Add(savedPlanes[i]);

                    inputPlanes.Add(_tempPlanes[i]);
                }
            }
        }

        /// <summary>
        /// Copies at most two saved weapons; missing entries leave their slot null.
        /// </summary>
        private void InputWeapons()
        {
            Array.Clear(_tempWeapons, 0, _tempWeapons.Length);
            Array.Clear(inputWeapons, 0, inputWeapons.Length);
            var savedWeapons = ProfileMgr.AirbaseProfile.DefenseWeapons;
            for (int i = 0; i < savedWeapons.Count; i++)
            {
                if (i < _tempWeapons.Length)
                {
                    _tempWeapons[i] = savedWeapons[i];
                    inputWeapons[i] = _tempWeapons[i];
                }
            }
        }

        [NoToLua]
        public override void OnDismiss(bool destroyed)
        {
            PlaneList.OnItemSelect -= OnSelectPlane;
            WeaponList.OnItemSelect -= OnSelectWeapon;
            base.OnDismiss(destroyed);
        }

        /// <summary>
        /// param[0], when present, must be a boxed int.
        /// </summary>
        private void OnTapBtn(object[] param)
        {
            if (param.Length > 0)
            {
                int index = (int)param[0];
                ActiveIndex = index;
            }

            if (ActiveIndex >= 1)
            {
                RefreshWeapon();
            }
            else
            {
                RefreshPlane();
            }
        }

        /// <summary>
        /// 1-based slot, 0 when absent: with [A, B], A gives 1 and C gives 0.
        /// </summary>
        private int GetPlaneSlot(string planeCode)
        {
            return _tempPlanes.IndexOf(planeCode) + 1;
        }

        private void RefreshPlane()
        {
            var planeLevelProfile = ProfileMgr.PlaneLevelProfile;
            // The false flag and GetPlaneSlot go to the shared sort helper; the attack page passes
            // true.
            var list = PlaneSortUtils.GetSortedPlaneForAirbase(_requiredCategory, false, GetPlaneSlot);

            var count = 0;
            foreach (var sortData in list)
            {
                var item = UIBindingHelper.GetItem<SelectPlaneCardContext>(count++, PlaneList);
                var plane = sortData.planeCode;
                item.SetPlaneCode(plane);
                item.IsDefenseHangar = true;
                // A plane already in the attack setup is marked as used elsewhere.
                item.IsOtherUsed = ProfileMgr.AirbaseProfile.AttackPlanes.Contains(plane);
                item.PlaneSprite = UIDataUtils.GetBlueprintPlaneTexturePath(plane);
                item.CategorySprite = UIDataUtils.GetBlueprintCategoryIcon(sortData.category);
                item.LevelSprite = UIDataUtils.GetBlueprintLevelBgSprite(sortData.category);
                item.PlaneLevel = planeLevelProfile.GetDisplayPlaneLevel(plane);
                item.PlaneName = LocalizeUtils.GetPlaneShortName(plane);
                item.PlaneScore = ProfileMgr.PlaneProfile.GetPlaneScore(plane);
                // Locked above the allowed category or when attack already uses it.
                item.CantSelect = sortData.category > _requiredCategory || item.IsOtherUsed;
            }
            PageHepler.RemoveMoreoutItem<Collection<SelectPlaneCardContext>>(count, PlaneList);
            RefreshPlaneSelectStatus();
        }

        /// <summary>
        /// Removes a selected plane, or checks in this order before appending: category lock (the
        /// tip shows the defense hangar level needed), full selection, used by attack. Refused taps
        /// return without re-rendering.
        /// </summary>
        void OnSelectPlane(ItemContext context)
        {
            PlaneList.SelectedItem = null;

            var context1 = context as SelectPlaneCardContext;
            if (context1 != null)
            {
                if (context1.Selected)
                {
                    RemovePlane(context1.PlaneCode);
                }
                else
                {
                    if (context1.CantSelect && !context1.IsOtherUsed)
                    {
                        PlaneCategory category =
                            CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(context1.PlaneCode);
                        int jobLevel = CfgDataCollection.GetAirbaseFacilityCfgData().DefenseHangarLevelNeed[category];
                        TipsMgr.Inst.Create(LanguageManager.GetValue("DefenseAircraftnotUsed_Tip", jobLevel, category.ToString()));
                        return;
                    }
                    // Uses the cached limit from bring-in, unlike the attack page, which rereads
                    // the profile.
                    if (_tempPlanes.Count >= maxPlaneCnt)
                    {
                        TipsMgr.Inst.Create(LanguageManager.GetValue("MaxPlaneTip", maxPlaneCnt));
                        return;
                    }
                    if (context1.IsOtherUsed)
                    {
                        TipsMgr.Inst.Create("AirbasePlaneConfigTip2");
                        return;
                    }
                    AddPlane(context1.PlaneCode);
                }
            }

            // Re-renders so the badges and the sort order follow the edit.
            RefreshPlaneSelectStatus();
            RefreshPlane();
        }
        
        /// <summary>
        /// Appends in tap order and ignores duplicates.
        /// </summary>
        void AddPlane(string planeCode)
        {
            if (_tempPlanes.Contains(planeCode)) return;
            _tempPlanes.Add(planeCode);
        }

        /// <summary>
        /// Reverse walk keeps indices valid while removing; later planes move down one slot.
        /// </summary>
        void RemovePlane(string planeCode)
        {
            for (int i = _tempPlanes.Count - 1; i >= 0; i--)
            {
                if (_tempPlanes[i].Equals(planeCode)) _tempPlanes.RemoveAt(i);
            }
        }

        private void RefreshPlaneSelectStatus()
        {
            for (var i = 0; i < PlaneList.Count; i++)
            {
                var planeContext = PlaneList.GetItem(i);
                planeContext.SetSelectedNum(GetPlaneSlot(planeContext.PlaneCode));
            }

            // A limit of 1 uses a singular message; any other limit shows the count, e.g. "deploy
            // 3" style text with the category label.
            string requireLabel = LocalizeUtils.GetPlaneCategoryRequireLabel(_requiredCategory);
            if (maxPlaneCnt == 1)
            {
                Tip = LanguageManager.GetValue("DeployOnePlane", requireLabel);
            }
            else
            {
                Tip = LanguageManager.GetValue("DeployAmoutPlane", maxPlaneCnt, requireLabel);
            }
        }

        /// <summary>
        /// Order-sensitive comparison against the bring-in snapshot.
        /// </summary>
        private bool IsPlaneChanged()
        {
            if (_tempPlanes.Count != inputPlanes.Count)
            {
                return true;
            }
            for (int i = 0; i < _tempPlanes.Count; i++)
            {
                if (_tempPlanes[i] != inputPlanes[i])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Slot-by-slot string comparison over the two slots; null equals null.
        /// </summary>
        private bool IsWeaponChanged()
        {
            for (int i = 0; i < _tempWeapons.Length; i++)
            {
                if (_tempWeapons[i] != inputWeapons[i])
                {
                    return true;
                }
            }
            return false;
        }

        private void OnTapConfirm()
        {
            // Writes to the profile before the change check, so the profile holds the working
            // selection even if no request is sent or it fails.
            ProfileMgr.AirbaseProfile.ChangeDefenseWeapon(_tempWeapons);
            ProfileMgr.AirbaseProfile.ChangeDefensePlane(_tempPlanes);
            if (IsWeaponChanged() || IsPlaneChanged())
            {
                // The page hides only on success; the defense hangar facility is refreshed when
                // the site manager exists.
                ProfileMgr.AirbaseProfile.ConfigDefensePlane().OnRequestSuccess(t =>
                {
                    TipsMgr.Inst.Create("ConfigureSuccess");
                    if (MonoSingleton<AirbaseFacilitySiteMgr>.Exist())
                    {
                        var facility = MonoSingleton<AirbaseFacilitySiteMgr>.Inst.FindFacility(AirbaseFacilityTypeUtils
                             .GetFacilityId(AirbaseFacilityType.HangarDefense));
                        if (facility is AirbaseHangarFacility hangarFacility)
                        {
                            hangarFacility.OnPlaneChange();
                        }
                    }
                    Hide();
                });
            }
            else
            {
                Hide();
            }
        }

        /// <summary>
        /// Closing saves as well, through the same confirm path.
        /// </summary>
        protected override void OnTapClose()
        {
            OnTapConfirm();
        }

        #region Weapon
        private void RefreshWeapon()
        {
            // Only two weapon tabs: index 2 is cannon, every other index is missile.
            WeaponType weaponType = ActiveIndex == 2 ? WeaponType.Cannon : WeaponType.Missile;
            FillWeapon(weaponType);
            RefreshWeaponSelectStatus();
        }

        private void FillWeapon(WeaponType weaponType)
        {
            // Uses the filtered code list, not the full list the attack page uses.
            var weapons = CfgDataCollection.GetWeaponPropertyCfgData().GetFilterWeaponCodeList(weaponType);
            RefreshWeapon(weapons, weaponType);
        }

        /// <summary>
        /// Defense weapons have no stock count, so LeftNum is always -1; CantUse compares the
        /// weapon Id with _maxUseWeaponId, e.g. Id 4 against a maximum of 3 is locked.
        /// </summary>
        private void RefreshWeapon(List<string> weapons, WeaponType weaponType)
        {
            var count = 0;
            foreach (string code in weapons)
            {
                var item = UIBindingHelper.GetItem<WeaponChooseItem>(count++, WeaponList);
                item.code = code;
                item.Name = LocalizeUtils.GetWeaponName(code);
                item.Icon = UIDataUtils.GetWeaponSprite(code);
                item.LeftNum = -1;
                WeaponProperty weaponProperty =
                    CfgDataCollection.GetWeaponPropertyCfgData().GetWeaponProperty(code);
                item.CantUse = weaponProperty.Id > _maxUseWeaponId;
                item.weaponType = weaponType;
                item.weaponProperty = weaponProperty;
            }
            PageHepler.RemoveMoreoutItem<Collection<WeaponChooseItem>>(count, WeaponList);
        }

        /// <summary>
        /// Selection is plain slot membership; with no stock, nothing is cleared here.
        /// </summary>
        private void RefreshWeaponSelectStatus()
        {
            for (var i = 0; i < WeaponList.Count; i++)
            {
                var weaponContext = WeaponList.GetItem(i);
                weaponContext.Selected = _tempWeapons.Contains(weaponContext.code);
            }

            Tip = LanguageManager.GetValue("ChooseWeapons_Tip", GetWeaponTypeName());
        }

        /// <summary>
        /// Index 1 and 2 have names; others give an empty string.
        /// </summary>
        private string GetWeaponTypeName()
        {
            switch (ActiveIndex)
            {
                case 1:
                    return LanguageManager.GetValue("Missile");
                case 2:
                    return LanguageManager.GetValue("Cannon");
                default:
                    return String.Empty;
            }
        }

        void RemoveWeapon(WeaponType weaponType)
        {
            int storeSlot = AirbaseUtils.GetWeaponStoreSlot(weaponType);
            _tempWeapons[storeSlot] = null;
        }

        /// <summary>
        /// Writes the code into its type's slot, replacing any earlier pick.
        /// </summary>
        void AddWeapon(string weaponCode, WeaponType weaponType)
        {
            int storeSlot = AirbaseUtils.GetWeaponStoreSlot(weaponType);
            _tempWeapons[storeSlot] = weaponCode;
        }

        /// <summary>
        /// 检查是否已经选择了同类型武器
        /// </summary>
        private bool AlreadySelectSameTypeWeapon(string weaponCode, out int index)
        {
            index = -1;
            // The slot comes from the configured type of the weapon; it returns true with that
            // slot index when the slot is already filled.
            WeaponType? weaponType = CfgDataCollection.GetWeaponPropertyCfgData().GetWeaponProperty(weaponCode)?.WeaponType;
            if (weaponType == null) return true;
            int storeSlot = AirbaseUtils.GetWeaponStoreSlot(weaponType.Value);
            if (!string.IsNullOrEmpty(_tempWeapons[storeSlot]))
            {
                index = storeSlot;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tapping a selected weapon changes nothing. A locked weapon shows the defense hangar
        /// level that unlocks it; otherwise the weapon takes its type's slot.
        /// </summary>
        void OnSelectWeapon(ItemContext context)
        {
            WeaponList.SelectedItem = null;

            var weaponContext = context as WeaponChooseItem;
            if (weaponContext != null && !weaponContext.Selected)
            {
                if (weaponContext.CantUse)
                {
                    int weaponNeedCarrierLevel =
                        CfgDataCollection.GetAirbaseFacilityCfgData().GetWeaponIdNeedLevel(weaponContext.weaponProperty.Id,
                            AirbaseFacilityType.HangarDefense);
                    TipsMgr.Inst.Create(LanguageManager.GetValue("DefenseHangarLevelUnlockWeaponTip", weaponNeedCarrierLevel));
                    return;
                }
                if (AlreadySelectSameTypeWeapon(weaponContext.code, out var index))
                {
                    _tempWeapons[index] = weaponContext.code;
                }
                else
                {
                    AddWeapon(weaponContext.code, weaponContext.weaponType);
                }
            }
            // Re-marks every card and resets the tip after the change.
            RefreshWeaponSelectStatus();
        }

        #endregion
    }

}
