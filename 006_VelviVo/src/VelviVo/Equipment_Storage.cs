/*
 * Drives the equipment storage page, which lists spare equipment and handles batch recycling.
 * OnBringIn subscribes to the reclaim and profile-update messages and to the list's select event,
 * caches the PopPage_EquipmentPage whose model shows counts and tips, and calls Refresh; OnDismiss
 * removes those same subscriptions. recyclingBoxStatus decides what a tap does: it either opens a
 * single item's recycle page or toggles the item into RecycleIdList, which OnTapRecycle hands to
 * the batch recycle page.
 */
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using Dravinix;
using DravinixExtension;

namespace VelviVo
{
    public class Equipment_Storage:AbstractPage<Equipment_StorageModel>
    {
        private PopPage_EquipmentPage equipmentPage = null;
        /// <summary>
        /// While true, taps toggle selection for batch recycling and Refresh does nothing, so the
        /// selection survives refresh messages.
        /// </summary>
        [HideInInspector]
        public bool recyclingBoxStatus = false;
        public override void OnBringIn()
        {
            Messenger.AddListener("ReclaimEquipmentSuccess", Refresh);
            Messenger.AddListener("UserProfileUpdate", Refresh);
            StandardModel.OwnEquipItemList.OnItemSelect += ItemClick;
            if (equipmentPage == null)
            {
                equipmentPage = PageMgr.GetPage("PopPage_EquipmentPage") as PopPage_EquipmentPage;
            }
            equipmentPage.StandardModel.RecyclingBoxStatus = false;
            this.recyclingBoxStatus = false;
            Refresh();
        }
        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("ReclaimEquipmentSuccess", Refresh);
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
            StandardModel.OwnEquipItemList.OnItemSelect -= ItemClick;
        }
        public override void OnCreate()
        {
        }

        public void OnTapBatchRecycling()
        {
            recyclingBoxStatus = true;
        }
        public void OnTapCancel()
        {
            recyclingBoxStatus = false;
            // The flag is cleared first because Refresh returns at once while it is set. The
            // refresh then empties RecycleIdList and clears every selection mark.
            Refresh();
        }
        public void OnTapSelectAll(bool isSelectAll)
        {
            // The list is cleared first, so repeated select-all taps never add an index twice.
            // Only active items are touched, which keeps hidden leftover items out of it.
            RecycleIdList.Clear();
            for (int i = 0; i < StandardModel.OwnEquipItemList.Count; i++)
            {
                var context = UIBindingHelper.GetItem<OwnEquipItem>(i, StandardModel.OwnEquipItemList);
                if (context.Active)
                {
                    context.IsSelect = isSelectAll;
                    if (isSelectAll)
                    {
                        RecycleIdList.Add(context.EquipIdx);
                    }
                }
            }
            if (equipmentPage == null)
            {
                equipmentPage = PageMgr.GetPage("PopPage_EquipmentPage") as PopPage_EquipmentPage;
            }
            equipmentPage.StandardModel.SelectCount = RecycleIdList.Count;
            equipmentPage.StandardModel.SelectTip = RecycleIdList.Count.ToString() + '/' + equipmentPage.StandardModel.ItemsCount.ToString();
        }
        public void OnTapRecycle()
        {
            PageMgr.ShowPopPage("PopPage_BatchRecycleEquip", PageParam.Hash("equipIdx", this.RecycleIdList));
        }

        /// <summary>
        /// Index strings of the equipment picked for batch recycling: select-all rebuilds it, item
        /// taps toggle entries, and Refresh clears it.
        /// </summary>
        private List<string> RecycleIdList = new List<string>();
        public void Refresh()
        {
            if (this.recyclingBoxStatus)
            {
                return;
            }
            RecycleIdList.Clear();
            this.recyclingBoxStatus = false;
            //取出储藏架的装备
            var allIdxs = ProfileMgr.EquipProfile.SpareEquipList;
            var equipDataList = new List<EquipmentRecordIndexDetail>();
            for (int i = 0; i < allIdxs.Count; i++)
            {
                var data = EquipmentRecordIndexDetail.DissectToDetail(allIdxs[i]);
                // Records that fail to decode are skipped, so itemCount can be lower than the
                // length of the profile's list.
                if (!data.isValid) continue;

                equipDataList.Add(data);
            }

            // The list passes through ListCompare before items are filled, so the display follows
            // whatever order it has after that call.
            PopPage_EquipmentPageModel.ListCompare(equipDataList);
            int itemCount = 0;
            for (int i = 0; i < equipDataList.Count; i++)
            {
                var EquipListItem = GetCreateItem(i);
                EquipListItem.SetUp(equipDataList[i].fullIdx, equipDataList[i]);
                EquipListItem.IsSelect = false;
                itemCount++;
            }

            // The bound collection never shrinks. Items past itemCount stay in it and are only
            // deactivated: 6 records after 8 were shown hides the last 2.
            for (int i = itemCount, n = StandardModel.OwnEquipItemList.Count; i < n; i++)
            {
                var prop = GetCreateItem(i);
                prop.DeActive();
            }

            //上面居中的文本
            var capacity = ProfileMgr.GameEtcProfile.EquipRep;
            // Relies on equipmentPage having been fetched in OnBringIn. The add button shows only
            // while capacity is below the configured maximum, and the status reads stored items
            // over capacity, such as 7/20.
            equipmentPage.StandardModel.ShowBtnAdd = capacity < CfgDataCollection.GetMiscCfgData().EquipRepMaxVolume;
            equipmentPage.StandardModel.RepositoryStatus = itemCount.ToString() + '/' + capacity.ToString();

            equipmentPage.StandardModel.SelectCount = RecycleIdList.Count;
            equipmentPage.StandardModel.SelectTip = RecycleIdList.Count.ToString() + '/' + itemCount.ToString();
            equipmentPage.StandardModel.ItemsCount = itemCount;
        }
        /// <summary>
        /// Reuses the item at idx when the collection is long enough and otherwise appends a new
        /// one. Callers walk indexes upward from 0, so the appended item lands at idx.
        /// </summary>
        private OwnEquipItem GetCreateItem(int idx)
        {
            var list = StandardModel.OwnEquipItemList;
            if (list.Count > idx)
            {
                var EquipItem = list.GetItem(idx);
                return EquipItem;
            }
            var boxItem = new OwnEquipItem();
            list.Add(boxItem);
            return boxItem;
        }

        public void ItemClick(ItemContext context)
        {
            if (context is OwnEquipItem item)
            {
                if (this.recyclingBoxStatus)
                {
                    // RecycleIdList is toggled from the selection state before the flip, and
                    // IsSelect flips only after the counts and the tip are updated.
                    if (item.IsSelect)
                    {
                        RecycleIdList.Remove(item.EquipIdx);
                    }
                    else
                    {
                        RecycleIdList.Add(item.EquipIdx);
                    }
                    if (equipmentPage == null)
                    {
                        equipmentPage = PageMgr.GetPage("PopPage_EquipmentPage") as PopPage_EquipmentPage;
                    }
                    equipmentPage.StandardModel.SelectCount = RecycleIdList.Count;
                    equipmentPage.StandardModel.SelectTip = RecycleIdList.Count.ToString() + '/' + equipmentPage.StandardModel.ItemsCount.ToString();
                    item.IsSelect = !item.IsSelect;
                }
                else
                {
                    PageMgr.ShowPopPage("PopPage_RecycleEquipPage", PageParam.Hash("equipFullIdx", item.EquipIdx));
                }
            }
            // The collection's selection is cleared after every tap, in either mode.
            StandardModel.OwnEquipItemList.SelectedItem = null;
        }
    }
}
