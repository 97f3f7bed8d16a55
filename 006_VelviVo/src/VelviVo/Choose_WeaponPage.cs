/*
 * Shows a scrollable list of one weapon category, either 炮弹 or 导弹, chosen by the page index, and
 * lets the player pick one entry. OnRefresh reads the page parameters and rebuilds the list. The
 * rebuild preselects the active weapon, refreshes the info panel and scrolls to it. Selections are
 * reported to the parent PopPage_Choose, and confirming is refused while the selected item is
 * forbidden by the current group's restriction. Weapon-switch messages rebuild the list, and group
 * updates recompute only the forbid flags.
 */
using System.Collections;
using DG.Tweening;
using Messegers;
using UIBinding;
using UIBinding.Attr;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using Dravinix.Realtime;

namespace VelviVo
{
    public class Choose_WeaponPage : AbstractPage
    {
        /// <summary>
        /// Code to highlight when the list is built: the "code" page parameter if one was given,
        /// otherwise the profile's active missile or cannon for the current category.
        /// </summary>
        private string _activeCode;
        private WeaponType _weaponType;
        private string selectCode;
        public ScrollRect rect;

        [PropertyGen("")] public string WeaponIcon { get; set; }

        [PropertyGen("")] public string Name { get; set; }

        [PropertyGen("")] public string Effect { get; set; }
        
        [PropertyGen("-1")] public int PageIdx { get; set; }
        [PropertyGen] public readonly Collection<WeaponChooseItem> WeaponList = new Collection<WeaponChooseItem>();
        /// <summary>
        /// The item currently marked Selected. RefreshWeaponInfo and OnTapConfirm read it, and
        /// OnItemSelect clears its flag when another item is chosen.
        /// </summary>
        private WeaponChooseItem _lastSelectItem;
        public override void OnCreate()
        {
  
        }

        public override void OnBringIn()
        {
            // Builds the list before the handlers are attached. OnDismiss detaches the same three
            // handlers.
            OnRefresh();
            WeaponList.OnItemSelect += OnItemSelect;
            Messenger.AddListener("SwitchActiveWeapon" , InitWeaponList);
            GroupMgr.OnGroupUpdateEvent += OnGroupUpdate;
        }

        public override void OnRefresh()
        {
            // A missing "pageIdx" gives 0, which InitWeaponList maps to 炮弹; only 1 maps to 导弹.
            PageIdx = Param.TryPopGet("pageIdx", 0);
            selectCode = Param.TryPopGet("code" , string.Empty);
            InitWeaponList();
        }

        public override void OnDismiss(bool destroyed)
        {
            WeaponList.OnItemSelect -= OnItemSelect;
            Messenger.RemoveListener("SwitchActiveWeapon" , InitWeaponList);
            GroupMgr.OnGroupUpdateEvent -= OnGroupUpdate;
        }

        private void InitWeaponList()
        {
            _weaponType = PageIdx == 1 ? WeaponType.导弹 : WeaponType.炮弹;
            // A non-empty selectCode wins over the profile. For example, opening with code "X"
            // highlights X even when the profile's active cannon is another weapon.
            _activeCode = !string.IsNullOrEmpty(selectCode) ? selectCode :
                    _weaponType == WeaponType.导弹 ? ProfileMgr.WeaponProfile.ActiveMissile : ProfileMgr.WeaponProfile.ActiveCannon;

            var data = CfgDataCollection.GetWeaponPropertyCfgData().GetWeaponCodeList(_weaponType);
            // Stays -1 until the first item whose code equals _activeCode is reached, so a
            // duplicate code later in the list cannot move the highlight.
            var activeIndex = -1;
            for (int i = 0; i < data.Count; i++)
            {
                // Reuses or creates the bound item at position i, so repeated rebuilds refill the
                // same rows.
                var item = UIBindingHelper.GetItem<WeaponChooseItem>(i , WeaponList);
                var code = data[i];
                var property = CfgDataCollection.GetWeaponPropertyCfgData().GetWeaponProperty(code);
                var price = CfgDataCollection.GetWeaponPriceCfgData().GetWeaponPrice(code);
                item.code = code; 
                item.Name = code.GetWeaponName();
                item.Icon = UIDataUtils.GetWeaponSprite(property.WeaponType, property.Id);
                // -1 marks a free weapon. RefreshWeaponInfo treats it as contributing no attribute
                // bonus, and OnItemSelect only blocks items with exactly 0 left.
                item.LeftNum = price.IsFree ? -1 : ProfileMgr.WeaponProfile.GetAmountLeft(code);
                if (_activeCode == code && activeIndex == -1)
                {
                    activeIndex = i;
                }

                RefreshForbid(item);
            }

            // If the active code is not in the list, -1 becomes 0 and the first weapon is selected
            // instead. For example, list [A, B, C] with active B gives index 1, and active Z gives
            // index 0.
            activeIndex = Mathf.Max(0 , activeIndex);
            OnItemSelect(WeaponList.GetItem(activeIndex));
            StartCoroutine(FocusActiveWeaponItem(activeIndex));
        }

        private IEnumerator FocusActiveWeaponItem(int idx)
        {
            // Waits 0.2 seconds before scrolling, so the scroll content has time to lay out the
            // rebuilt rows.
            yield return new WaitForSeconds(0.2f);
            if (rect != null) rect.Move2TargetPosition(rect.content.GetChild(idx) as RectTransform, 1f);
        }

        private void RefreshWeaponInfo()
        {
            // Requires a prior successful OnItemSelect, because _lastSelectItem must be non-null
            // here.
            var code = _lastSelectItem.code;
            var property = CfgDataCollection.GetWeaponPropertyCfgData().GetWeaponProperty(code);
            Name = code.GetWeaponName();
            WeaponIcon = UIDataUtils.GetWeaponSprite(property.WeaponType, property.Id);

            var shownProperties = CfgDataCollection.GetWeaponPropertyCfgData().GetWeaponPropertyShow(code);
            var effectText = string.Empty;
            foreach (var kv in shownProperties)
            {
                var planeAttrType = PlaneAttrCalc.WeaponPropertyTypeToPlaneAttrType(kv.Key);
                var planeAttrValue = CfgDataCollection.GetPlaneBasicAttrCfgData().GetBasicAttr(planeAttrType);
                // A free item (LeftNum -1) adds nothing, so only the plane's base value is shown.
                // For example, base 100 with weapon value 20 shows "100" for a free weapon and
                // "120" otherwise.
                var weaponAttrValue = _lastSelectItem.LeftNum == -1 ? 0 : kv.Value;
                effectText = effectText + LocalizeUtils.GetWeaponPropertyName(kv.Key) + ": " + (planeAttrValue + weaponAttrValue).ToString() + "\n";
            }
            // Every line is appended with a trailing newline, and the final one is trimmed off
            // here.
            Effect = effectText.Trim('\n');
        }

        private void OnItemSelect(ItemContext context)
        {
            var item = context as WeaponChooseItem;
            if (item != null )
            {
                // An item with none left only shows a tip. The previous selection, the parent's
                // choice and the info panel stay unchanged.
                if (item.LeftNum == 0)
                {
                    TipsMgr.Inst.Create("NotEnoughWeaponTip");
                }
                else
                {
                    if (_lastSelectItem != null && item != _lastSelectItem)
                    {
                        _lastSelectItem.Selected = false;
                    }

                    (ParentPage as PopPage_Choose)?.SelectInfo(PageIdx , item.code);
                    _lastSelectItem = item;
                    _lastSelectItem.Selected = true;
                    RefreshWeaponInfo();                    
                }
            }
            WeaponList.SelectedItem = null;   //选中一次后，消除状态，避免可以连续点击
        }

        public void OnTapConfirm()
        {
            // Only the selected item's forbid flag is checked. With no selection the confirm goes
            // straight to the parent.
            if (_lastSelectItem != null && _lastSelectItem.IsForbid)
            {
                TipsMgr.Inst.Create(LanguageManager.GetValue("UnitRestrictedByCaptain" , LanguageManager.GetValue(_weaponType.ToString())));
                return;
            }
            (ParentPage as PopPage_Choose)?.ConfirmSelect();
        }

        private void OnGroupUpdate()
        {
            for (int i = 0; i < WeaponList.Count; i++)
            {
                var item = WeaponList.GetItem(i);
                RefreshForbid(item);
            }
        }

        private void RefreshForbid(WeaponChooseItem item)
        {
            if (GroupMgr.Inst.CurrentGroup?.IsFriendlyBattle == true &&
                GroupMgr.Inst.CurrentGroup.Restriction.Count > 0)
            {
                // Restriction slot 1 holds the 导弹 lock and slot 2 the 炮弹 lock. A value of 0 means
                // unlocked; otherwise it is a 1-based position in this category's code list.
                var lockPos = GroupMgr.Inst.CurrentGroup.Restriction[_weaponType == WeaponType.导弹 ? 1 : 2];
                // Only the weapon at the locked position stays allowed. For example, lockPos 2
                // leaves only the second code in the list usable.
                item.IsForbid = lockPos != 0 && item.code != CfgDataCollection.GetWeaponPropertyCfgData().GetWeaponCodeList(_weaponType)[lockPos - 1];
            }
            else
            {
                item.IsForbid = false;
            }
        }
    }
}
