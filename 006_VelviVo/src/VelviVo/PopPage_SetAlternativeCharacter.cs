/*
 * Popup listing the alternative characters stored for one plane, opened with a plane code and a
 * slot id from its page parameters. Refresh builds one item per alternative and blocks those whose
 * type is already equipped in another slot of the plane. It then selects the first unblocked item.
 * Refresh runs on bring-in and on every UserProfileUpdate message. Setting and deleting ask for
 * confirmation through DialogPage, then send blocked PlaneCharLogic requests. Listeners added in
 * OnBringIn are removed in OnDismiss.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class PopPage_SetAlternativeCharacter : AbstractPage
    {
        private ScrollRect _scroll;
        public UIBinding.Collection<PlaneCharAlternativeItem> ItemList { get; } = new UIBinding.Collection<PlaneCharAlternativeItem>();

        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();

        public string Title
        {
            get { return this._privateTitleProperty.GetValue(); }
            set { this._privateTitleProperty.SetValue(value, false); }
        }

        private readonly UIBinding.BoolProperty _privateIsEmptyProperty = new UIBinding.BoolProperty();

        public bool IsEmpty
        {
            get { return this._privateIsEmptyProperty.GetValue(); }
            set { this._privateIsEmptyProperty.SetValue(value, false); }
        }

        private string PlaneCode { get; set; }

        private int SlotId { get; set; }

        private int LastSelectedIndex { get; set; }

        public override void OnCreate()
        {
            _scroll = GetComponentInChildren<ScrollRect>();
        }

        public override void OnBringIn()
        {
            // The scroll view returns to the top each time the page opens.
            _scroll.verticalNormalizedPosition = 1;
            Messenger.AddListener("UserProfileUpdate", Refresh);
            ItemList.OnItemSelect += OnTapItem;

            // Without these parameters the code is null and the slot is 0.
            PlaneCode = Param.TryPopGet<string>("planeCode", null);
            SlotId = Param.TryPopGet("slotId", 0);

            Refresh();
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
            ItemList.OnItemSelect -= OnTapItem;
        }

        private void OnTapItem(UIBinding.ItemContext item)
        {
            // The collection's SelectedItem is cleared at once. Selection lives in
            // LastSelectedIndex and the items' IsSelected flags.
            ItemList.SelectedItem = null;
            if (item is PlaneCharAlternativeItem charItem)
            {
                // A blocked item cannot become selected, and the previous selection stays.
                if (charItem.IsEquipSame)
                {
                    return;
                }

                // The null check covers an index that no longer has an item.
                PlaneCharAlternativeItem lastItem = ItemList.GetItem(LastSelectedIndex);
                if (lastItem != null)
                {
                    lastItem.IsSelected = false;
                }

                LastSelectedIndex = item.PositionIndex;
                charItem.IsSelected = true;
            }
        }

        public void OnTapDelete(PlaneCharAlternativeItem charItem)
        {
            // Sends the plane code and the item's list position. The page does not remove the item
            // itself; the list changes only when Refresh next runs.
            DialogPage.Show("Tip", "ConfirmDeleteAlternativeCharacterMsg", "", "Cancel", null, "Confirm", async () =>
            {
                await Client.BlockedRequest("PlaneCharLogic:DeleteAlternative", PlaneCode, charItem.PositionIndex);
            }, true, true, null, "H_BTN_Red_S");
        }

        public void OnTapSet()
        {
            PlaneCharAlternativeItem lastItem = ItemList.GetItem(LastSelectedIndex);
            // There is nothing to set when no item is selected or the selected item is blocked.
            if (lastItem == null || lastItem.IsEquipSame)
            {
                return;
            }

            DialogPage.Show("Tip", "ConfirmSetAlternativeCharacterMsg", "", "Cancel", null, "Confirm", async () =>
            {
                // On success a tip is shown and the page closes. On failure the page stays open.
                var ret = await Client.BlockedRequest("PlaneCharLogic:SetAlternative", PlaneCode, SlotId, ItemList.LastSelectedItem.PositionIndex);
                if (ret.Success)
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create("SetAlternativeCharacterSuccess");
                    OnTapClose();
                }
            }, true, true, null, "H_BTN_Red_S");
        }

        private void Refresh()
        {
            List<CharacterInfo> dataInfoList = ProfileMgr.PlaneCharacterProfile.GetAlternativeCharacters(PlaneCode);
            int dataCnt = dataInfoList.Count;
            // The count is shown out of 6. For example, three alternatives give "(3/6)" before
            // upper-casing.
            Title = LocalizeUtils.ToTitleUpper($"{LanguageManager.GetValue("AlternativeCharacter")} ({dataCnt}/6)");
            List<CharacterInfo> charList = ProfileMgr.PlaneCharacterProfile.GetPlaneChar(PlaneCode);
            int firstSelected = -1;
            for (int i = 0; i < dataCnt; i++)
            {
                PlaneCharAlternativeItem item = UIBinding.UIBindingHelper.GetItem<PlaneCharAlternativeItem>(i, ItemList);
                item.Init(dataInfoList[i]);
                // 是否已经装备有该角色
                bool isEquip = false;
                // Characters in the slot being edited are skipped, so an alternative of the same
                // type as the one it would replace stays selectable.
                foreach (var equip in charList)
                {
                    if (equip.SlotId == SlotId)
                    {
                        continue;
                    }
                    if (equip.PlaneCharacter.CharTypeId == dataInfoList[i].PlaneCharacter.CharTypeId)
                    {
                        isEquip = true;
                        break;
                    }
                }
                // The handler is reassigned and selection is cleared on every refresh, so item
                // state comes only from the current data.
                item.IsEquipSame = isEquip;
                item.OnDelete = OnTapDelete;
                item.IsSelected = false;
                if (!item.IsEquipSame && firstSelected < 0)
                {
                    firstSelected = i;
                }
            }

            PageHepler.RemoveMoreoutItem(dataCnt, ItemList);
            // If every item is blocked, nothing is selected.
            if (firstSelected >= 0)
            {
                ItemList.GetItem(firstSelected)?.ClickItem();
            }
            // True only when the plane has no alternatives.
            IsEmpty = dataCnt == 0;
        }
    }
}
