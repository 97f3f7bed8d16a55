/*
 * Lets the player choose the airbase attack setup: planes when ActiveIndex is below 1, and
 * missile, cannon or bomb weapons on the tabs above that. On bring-in it copies the saved setup
 * into working lists (_tempPlanes, _tempWeapons) and baseline copies (inputPlanes, inputWeapons),
 * then fills the bound card collections. Each tap edits only the working lists and re-renders the
 * cards. Closing writes the working lists back to AirbaseProfile. If they differ from the
 * baseline, it sends a config request whose success callback shows a tip, tells the carrier
 * facility, runs the caller's close action and hides the page; with no change it closes at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UIBinding;
using VelviVo;
using AOT;
using YooAsset;
using Cysharp.Threading.Tasks;

namespace Dravinix
{
    [AOT.GenerateHotfixWrapper]
    public class PopPage_ConfigAttack : AbstractPage
    {
        private readonly IntProperty _privateActiveIndexProperty = new IntProperty();
        private readonly Property<string> _privateTipProperty = new Property<string>();

        /// <summary>
        /// Tab selector: below 1 shows planes; 1, 2 and 3 show weapon lists, and any other value of
        /// 1 or more falls back to the missile list.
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
        /// Hint line, rewritten by each selection-status refresh: a plane count summary on the
        /// plane tab, a weapon type prompt on weapon tabs.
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

        /// <summary>
        /// Card contexts are reused by position across refreshes, and items past the current list
        /// length are trimmed.
        /// </summary>
        private readonly Collection<SelectPlaneCardContext> _planeList = new Collection<SelectPlaneCardContext>();
        public Collection<SelectPlaneCardContext> PlaneList => _planeList;

        private readonly Collection<WeaponChooseItem> _weaponList = new Collection<WeaponChooseItem>();
        public Collection<WeaponChooseItem> WeaponList => _weaponList;

        /// <summary>
        /// Highest plane category allowed for attack, read from the profile on each bring-in; cards
        /// ranked above it are locked.
        /// </summary>
        private PlaneCategory _requiredCategory;
        private int maxPlaneCnt;
        /// <summary>
        /// Working plane selection in tap order; a plane's slot number is its index plus one.
        /// </summary>
        private readonly List<string> _tempPlanes = new List<string>();
        /// <summary>
        /// Three weapon slots, one per weapon type, addressed through
        /// AirbaseUtils.GetWeaponStoreSlot; a null slot means nothing is chosen for that type.
        /// </summary>
        private readonly string[] _tempWeapons = new string[3];
        /// <summary>
        /// Caller-supplied callback, run once when the page closes and then dropped.
        /// </summary>
        private Action closeHandle;

        /// <summary>
        /// Snapshot of the setup at bring-in, used only to decide whether closing needs a server
        /// request.
        /// </summary>
        private readonly List<string> inputPlanes = new List<string>();
        private readonly string[] inputWeapons = new string[3];

        [NoToLua]

        public override void OnCreate()
        {
        }

        [NoToLua]
        public override void OnBringIn()
        {
            // Both limits must be set before InputPlanes, which trims the saved planes by
            // maxPlaneCnt.
            _requiredCategory = ProfileMgr.AirbaseProfile.MaxAttackPlaneCategory;
            maxPlaneCnt = ProfileMgr.AirbaseProfile.MaxAttackPlaneCount;

            InputPlanes();
            InputWeapons();

            // Runs after InputWeapons, so anything it writes into _tempWeapons is not mirrored
            // into inputWeapons.
            ProfileMgr.AirbaseProfile.FillAttackWeapon(_tempWeapons);
            // Both parameters are popped, so this bring-in consumes them; index defaults to 0, the
            // plane tab.
            closeHandle = Param.TryPopGet<Action>("closeAction", null);
            int index = Param.TryPopGet("index", 0);
            OnTapBtn(new object[] { index });
            // Handlers are attached after the first render and detached in OnDismiss, so a
            // bring-in and dismiss pair leaves no extra subscription.
            PlaneList.OnItemSelect += OnSelectPlane;
            WeaponList.OnItemSelect += OnSelectWeapon;
        }

        /// <summary>
        /// Copies at most maxPlaneCnt saved attack planes into both lists in saved order; five
        /// saved planes with a limit of 3 keep the first three.
        /// </summary>
        private void InputPlanes()
        {
            var savedPlanes = ProfileMgr.AirbaseProfile.GetAttackPlanes(_requiredCategory);
            _tempPlanes.Clear();
            inputPlanes.Clear();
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
        /// Clears both arrays, then copies at most three saved weapons slot by slot; slots with no
        /// saved entry stay null.
        /// </summary>
        private void InputWeapons()
        {
            Array.Clear(_tempWeapons, 0, _tempWeapons.Length);
            Array.Clear(inputWeapons, 0, inputWeapons.Length);
            var savedWeapons = ProfileMgr.AirbaseProfile.AttackWeapons;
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
        /// param[0], when present, must be a boxed int; indices of 1 and up render weapons, lower
        /// ones render planes.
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
        /// 1-based position in the working selection, 0 when unselected: with _tempPlanes = [A, B],
        /// B gives 2 and C gives 0. It is also handed to the sort helper and used for card badges.
        /// </summary>
        private int GetPlaneSlot(string planeCode)
        {
            return _tempPlanes.IndexOf(planeCode) + 1;
        }

        private void RefreshPlane()
        {
            var planeLevelProfile = ProfileMgr.PlaneLevelProfile;
            // The true flag and GetPlaneSlot go to the shared sort helper; the defense page passes
            // false here.
            var list = PlaneSortUtils.GetSortedPlaneForAirbase(_requiredCategory, true, GetPlaneSlot);

            var count = 0;
            foreach (var sortData in list)
            {
                var item = UIBindingHelper.GetItem<SelectPlaneCardContext>(count++, PlaneList);
                var plane = sortData.planeCode;
                item.SetPlaneCode(plane);
                item.IsDefenseHangar = false;
                // A plane already in the defense setup is marked as used elsewhere.
                item.IsOtherUsed = ProfileMgr.AirbaseProfile.DefensePlanes.Contains(plane);
                item.PlaneSprite = UIDataUtils.GetBlueprintPlaneTexturePath(plane);
                item.CategorySprite = UIDataUtils.GetBlueprintCategoryIcon(sortData.category);
                item.LevelSprite = UIDataUtils.GetBlueprintLevelBgSprite(sortData.category);
                item.PlaneLevel = planeLevelProfile.GetDisplayPlaneLevel(plane);
                item.PlaneName = LocalizeUtils.GetPlaneShortName(plane);
                item.PlaneScore = ProfileMgr.PlaneProfile.GetPlaneScore(plane);
                // Locked when its category ranks above the allowed one or defense already uses it;
                // OnSelectPlane gives the two cases different messages.
                item.CantSelect = sortData.category > _requiredCategory || item.IsOtherUsed;
            }
            // Drops leftover cards past count, then re-applies slot numbers.
            PageHepler.RemoveMoreoutItem<Collection<SelectPlaneCardContext>>(count, PlaneList);
            RefreshPlaneSelectStatus();
        }

        /// <summary>
        /// Tapping a selected card removes it. Tapping an unselected card runs checks in this
        /// order: locked by category (the tip shows the carrier level that category needs), full
        /// selection, used by defense, then append. Each refused case returns before re-rendering.
        /// </summary>
        void OnSelectPlane(ItemContext context)
        {
            // The list's own selection is cleared every time; selection state lives in _tempPlanes
            // instead.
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
                        int jobLevel = CfgDataCollection.GetAirbaseFacilityCfgData().AircraftCarrierLevelNeed[category];
                        TipsMgr.Inst.Create(LanguageManager.GetValue("AircraftnotUsed_Tip", jobLevel, category.ToString()));
                        return;
                    }
                    // The limit is read fresh from the profile here instead of from maxPlaneCnt.
                    int maxAttackPlaneCount = ProfileMgr.AirbaseProfile.MaxAttackPlaneCount;
                    if (_tempPlanes.Count >= maxAttackPlaneCount)
                    {
                        TipsMgr.Inst.Create(LanguageManager.GetValue("MaxPlaneTip", maxAttackPlaneCount));
                        return;
                    }
                    if (context1.IsOtherUsed)
                    {
                        TipsMgr.Inst.Create("AirbasePlaneConfigTip1");
                        return;
                    }
                    AddPlane(context1.PlaneCode);
                }
            }

            // Re-renders so the slot badges and the sorted order reflect the edit.
            RefreshPlaneSelectStatus();
            RefreshPlane();
        }
        
        /// <summary>
        /// Appends at the end, so later picks get higher slot numbers; a code already present is
        /// ignored.
        /// </summary>
        void AddPlane(string planeCode)
        {
            if (_tempPlanes.Contains(planeCode)) return;
            _tempPlanes.Add(planeCode);
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not shift entries not yet visited; removing a plane
        /// moves every later plane down one slot.
        /// </summary>
        void RemovePlane(string planeCode)
        {
            for (int i = _tempPlanes.Count - 1; i >= 0; i--)
            {
                if (_tempPlanes[i].Equals(planeCode)) _tempPlanes.RemoveAt(i);
            }
        }

        /// <summary>
        /// The tip shows the profile's attack limit, the required category label and how many
        /// planes are picked, for example 2 picked against a limit of 3.
        /// </summary>
        private void RefreshPlaneSelectStatus()
        {
            for (var i = 0; i < PlaneList.Count; i++)
            {
                var planeContext = PlaneList.GetItem(i);
                planeContext.SetSelectedNum(GetPlaneSlot(planeContext.PlaneCode));
            }

            int attackPlaneCnt = ProfileMgr.AirbaseProfile.MaxAttackPlaneCount;
            string requireLabel = LocalizeUtils.GetPlaneCategoryRequireLabel(ProfileMgr.AirbaseProfile.MaxAttackPlaneCategory);
            Tip = LanguageManager.GetValue("SelectAttackAircraft_Tip", attackPlaneCnt, requireLabel, _tempPlanes.Count);
        }

        /// <summary>
        /// Confirm and close share one path, so both persist the selection.
        /// </summary>
        private void OnTapConfirm()
        {
            OnTapClose();
        }

        /// <summary>
        /// Order-sensitive: the same planes in a different order count as a change.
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
        /// Compares the three slots by string value; two null slots are equal.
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

        protected override void OnTapClose()
        {
            // Working selections are written to the profile before the change check, whatever the
            // request later returns.
            ProfileMgr.AirbaseProfile.ChangeAttackWeapon(_tempWeapons);
            ProfileMgr.AirbaseProfile.ChangeAttackPlane(_tempPlanes);
            if (IsWeaponChanged() || IsPlaneChanged())
            {
                // Hiding, the close action and the facility update happen only inside the success
                // callback; if it never runs, the page stays open.
                ProfileMgr.AirbaseProfile.ConfigAttackPlane().OnRequestSuccess(t =>
                {
                    TipsMgr.Inst.Create("ConfigureSuccess");
                    // The carrier facility is told only when the site manager exists.
                    if (MonoSingleton<AirbaseFacilitySiteMgr>.Exist())
                    {
                        var facility = MonoSingleton<AirbaseFacilitySiteMgr>.Inst.FindFacility(AirbaseFacilityTypeUtils
                             .GetFacilityId(AirbaseFacilityType.Carrier));
                        if (facility is AirbaseCarrierFacility carrierFacility)
                        {
                            carrierFacility.OnAttackPlaneChange();
                        }
                    }
                    // Cleared after invoking so the action cannot fire twice.
                    closeHandle?.Invoke();
                    closeHandle = null;
                    Hide();
                });
            }
            else
            {
                closeHandle?.Invoke();
                closeHandle = null;
                Hide();
            }
        }

        #region Weapon

        /// <summary>
        /// Rebuilds the list for the current weapon tab, then re-applies selection marks, which may
        /// also drop out-of-stock picks.
        /// </summary>
        void RefreshWeapon()
        {
            WeaponType weaponType = GetShowWeaponType();
            FillWeapon(weaponType);
            RefreshWeaponSelectStatus();
        }

        /// <summary>
        /// Index 2 maps to cannon and 3 to bomb; 1 and every other value land on missile.
        /// </summary>
        WeaponType GetShowWeaponType()
        {
            switch (ActiveIndex)
            {
                case 2:
                    return WeaponType.Cannon;
                case 3:
                    return WeaponType.Bomb;
                default:
                case 1:
                    return WeaponType.Missile;
            }
        }

        void FillWeapon(WeaponType weaponType)
        {
            var weapons = CfgDataCollection.GetWeaponPropertyCfgData().GetWeaponCodeList(weaponType);
            RefreshWeapon(weapons, weaponType);
        }

        /// <summary>
        /// LeftNum is -1 for free weapons and the remaining stock otherwise. CantUse is set when
        /// the weapon's Id exceeds MaxAttackWeaponId: Id 7 against a maximum of 5 is locked.
        /// </summary>
        void RefreshWeapon(List<string> weapons, WeaponType weaponType)
        {
            var count = 0;
            int maxWeaponId = ProfileMgr.AirbaseProfile.MaxAttackWeaponId;
            foreach (string code in weapons)
            {
                var item = UIBindingHelper.GetItem<WeaponChooseItem>(count++, WeaponList);
                item.code = code;
                item.Name = LocalizeUtils.GetWeaponName(code);
                item.Icon = UIDataUtils.GetWeaponSprite(code);
                WeaponProperty weaponProperty =
                    CfgDataCollection.GetWeaponPropertyCfgData().GetWeaponProperty(code);
                WeaponPrice weaponPrice = CfgDataCollection.GetWeaponPriceCfgData().GetWeaponPrice(code);
                item.LeftNum = weaponPrice.IsFree ? -1 : ProfileMgr.WeaponProfile.GetAmountLeft(code);
                item.weaponType = weaponType;
                item.CantUse = weaponProperty.Id > maxWeaponId;
                item.weaponProperty = weaponProperty;
            }
            PageHepler.RemoveMoreoutItem<Collection<WeaponChooseItem>>(count, WeaponList);
        }

        /// <summary>
        /// A weapon counts as selected only if it sits in a slot and has stock (LeftNum of -1 or
        /// above 0). A slotted weapon with zero stock is cleared from its slot here.
        /// </summary>
        private void RefreshWeaponSelectStatus()
        {
            for (var i = 0; i < WeaponList.Count; i++)
            {
                var weaponContext = WeaponList.GetItem(i);
                bool selected = _tempWeapons.Contains(weaponContext.code);
                weaponContext.Selected = selected && (weaponContext.LeftNum == -1 || weaponContext.LeftNum > 0);
                if (selected && !weaponContext.Selected)
                {
                    RemoveWeapon(weaponContext.code, weaponContext.weaponType);
                }
            }

            Tip = LanguageManager.GetValue("ChooseWeapons_Tip", GetWeaponTypeName());
        }

        /// <summary>
        /// Only indices 1 to 3 have names; any other index puts an empty string into the tip.
        /// </summary>
        private string GetWeaponTypeName()
        {
            switch (ActiveIndex)
            {
                case 1:
                    return LanguageManager.GetValue("Missile");
                case 2:
                    return LanguageManager.GetValue("Cannon");
                case 3:
                    return LanguageManager.GetValue("Bomb");
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Each weapon type owns one slot, so removal empties the whole slot for that type.
        /// </summary>
        void RemoveWeapon(string weaponCode, WeaponType weaponType)
        {
            int storeSlot = AirbaseUtils.GetWeaponStoreSlot(weaponType);
            _tempWeapons[storeSlot] = null;
        }

        /// <summary>
        /// Overwrites whatever the type's slot held before.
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
            // The slot comes from the weapon's configured type, looked up by code. It returns true
            // with that slot index when the slot already holds a weapon.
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
        /// Tapping an already selected weapon changes nothing. Otherwise a locked or out-of-stock
        /// weapon is refused with a tip, and an allowed weapon takes its type's slot, replacing any
        /// earlier pick.
        /// </summary>
        void OnSelectWeapon(ItemContext context)
        {
            WeaponList.SelectedItem = null;

            var weaponContext = context as WeaponChooseItem;
            if (weaponContext != null && !weaponContext.Selected)
            {
                if (weaponContext.CantUse)
                {
                    // The tip shows the carrier level that unlocks this weapon id.
                    int weaponNeedCarrierLevel =
                        CfgDataCollection.GetAirbaseFacilityCfgData().GetWeaponIdNeedLevel(weaponContext.weaponProperty.Id,
                            AirbaseFacilityType.Carrier);
                    TipsMgr.Inst.Create(LanguageManager.GetValue("AircraftCarrierLevelUnlockWeaponTip", weaponNeedCarrierLevel));
                    return;
                }
                // Zero stock blocks selection; free weapons carry -1 and pass this check.
                if (weaponContext.LeftNum == 0)
                {
                    TipsMgr.Inst.Create(LanguageManager.GetValue("NotEnoughWeaponTip"));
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
            // Re-marks every card after the slot change.
            RefreshWeaponSelectStatus();
        }

        #endregion
    }

}
