/*
 * Bound model for PopPage_EquipmentPage. It holds the material rows, the page texts and the
 * Repository tab's batch-recycle state. ClickButton switches tabs by indexing TapPageName,
 * broadcasts whether the Install tab is active, tells a PopPage_Alteration parent about the new
 * index and refreshes the owning page's rows. The repository handlers forward to
 * Equipment_Storage, which is looked up once and then cached. ListCompare is a static sort for
 * equipment detail lists, ordered by type weight, level, effect index and attribute value.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class PopPage_EquipmentPageModel : PopPageModel3
    {
        readonly UIBinding.Collection<PartsItem> _privatePartsItemList = new UIBinding.Collection<PartsItem>();
        public UIBinding.Collection<PartsItem> PartsItemList
        {
            get => _privatePartsItemList;
        }

        /// <summary>
        /// Entry 0 is an empty name, so tab indices 1 to 3 match Button1Text to Button3Text.
        /// </summary>
        public readonly List<string> TapPageName = new List<string> {
            "",
            "Equipment_Create",
            "Equipment_Install",
            "Equipment_Storage"
        };

        readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }

        /// <summary>
        /// 仓库状态tips显示
        /// </summary>
        readonly UIBinding.Property<string> _privateRepositoryStatusProperty = new UIBinding.Property<string>();
        public string RepositoryStatus {
            get => _privateRepositoryStatusProperty.GetValue();
            set => _privateRepositoryStatusProperty.SetValue(value);
        }
        
        /// <summary>
        /// 回收箱选项 状态
        /// </summary>
        readonly UIBinding.BoolProperty _privateRecyclingBoxStatusProperty = new UIBinding.BoolProperty();
        public bool RecyclingBoxStatus
        {
            get => _privateRecyclingBoxStatusProperty.GetValue();
            set => _privateRecyclingBoxStatusProperty.SetValue(value);
        }

        readonly UIBinding.Property<string> _privateSelectTipProperty = new UIBinding.Property<string>();
        public string SelectTip
        {
            get => _privateSelectTipProperty.GetValue();
            set => _privateSelectTipProperty.SetValue(value);
        }

        readonly UIBinding.IntProperty _privateItemsCountProperty = new UIBinding.IntProperty();
        public int ItemsCount
        {
            get => _privateItemsCountProperty.GetValue();
            set => _privateItemsCountProperty.SetValue(value);
        }

        readonly UIBinding.IntProperty _privateSelectCountProperty = new UIBinding.IntProperty();
        public int SelectCount
        {
            get => _privateSelectCountProperty.GetValue();
            set => _privateSelectCountProperty.SetValue(value);
        }
        
        readonly UIBinding.BoolProperty _privateShowBtnAddProperty = new UIBinding.BoolProperty();
        public bool ShowBtnAdd
        {
            get => _privateShowBtnAddProperty.GetValue();
            set => _privateShowBtnAddProperty.SetValue(value);
        }

        readonly UIBinding.Property<bool> _privateIsSelectAllProperty = new UIBinding.Property<bool>();
        public bool IsSelectAll
        {
            get => _privateIsSelectAllProperty.GetValue();
            set => _privateIsSelectAllProperty.SetValue(value);
        }
        
        /// <summary>
        /// This is null when the base page is not a PopPage_EquipmentPage, and ClickButton then
        /// skips the row refresh.
        /// </summary>
        private PopPage_EquipmentPage curPage;
        public string PartType;

        /// <summary>
        /// Each repository handler fills this on first use, so the storage page is looked up at
        /// most once while lookups keep succeeding.
        /// </summary>
        private Equipment_Storage storagePage;

        /// <summary>
        /// A lower weight sorts first: Implant, Crane, Combat, then General. Types not listed get 0
        /// and sort ahead of all four.
        /// </summary>
        private static Dictionary<EquipmentType, int> equipSortWeight = new Dictionary<EquipmentType, int>()
        {
            { EquipmentType.Implant, 1 },
            { EquipmentType.Crane, 2 },
            { EquipmentType.Combat, 3 },
            { EquipmentType.General, 4 },
        };

        public PopPage_EquipmentPageModel(AbstractPage basePage) : base(basePage) {
            curPage = basePage as PopPage_EquipmentPage;
        }

        /// <summary>
        /// index[0] is the tab and the optional index[1] is the inner tab, defaulting to 0.
        /// Convert.ToInt32 accepts any boxed numeric type, but a tab outside 0 to 3 throws when
        /// TapPageName is indexed.
        /// </summary>
        public override void ClickButton(params object[] index) {
            Index = Convert.ToInt32(index[0]);
            int tabIndex = 0;
            if (index.Length >= 2)
                tabIndex = Convert.ToInt32(index[1]);
            // 装配页判断
            Messenger<bool>.Broadcast(Messegers.MSG_InEquipInstallPage, Index == 2);
            if (Page.ParentPage is PopPage_Alteration parent)  
                parent.StandardModel.ControlCameraClose(Index);
            if (curPage != null)
                curPage.RefreshOwnParts();
            Page.ShowTabPage(TapPageName[Index], PageParam.Hash("tabIndex", tabIndex));
        }

        public void OnTapTheme()
        {
            PageHepler.ShowThemePlaneBubble(MonoSingleton<Han>.Inst.CurrentPlaneCode);
        }

        /// <summary>
        /// With an empty storage, only a tip is shown and recycle mode is not entered; otherwise
        /// select-all is cleared before the recycle box opens.
        /// </summary>
        public void OnTapBatchRecycling()
        {
            if (ItemsCount <= 0) {
                MonoSingletonAC<TipsMgr>.Inst.Create("NoEquipmentInStorage");
                return;
            }
            IsSelectAll = false;
            RecyclingBoxStatus = true;
            if (storagePage == null)
                storagePage = PageMgr.GetPage("Equipment_Storage") as Equipment_Storage;
            storagePage.OnTapBatchRecycling();
        }

        public void OnTapCancel()
        {
            RecyclingBoxStatus = false;
            if (storagePage == null)
                storagePage = PageMgr.GetPage("Equipment_Storage") as Equipment_Storage;

            storagePage.OnTapCancel();
        }

        public void OnTapSelectAll()
        {
            // The flag is flipped first, so the storage page receives the new value.
            IsSelectAll = !IsSelectAll;
            if (storagePage == null)
                storagePage = PageMgr.GetPage("Equipment_Storage") as Equipment_Storage;
            storagePage.OnTapSelectAll(IsSelectAll);
        }

        public void OnTapRecycle()
        {
            // Recycling needs at least one selected item; with none, a tip is shown and the
            // storage page is not called.
            if (SelectCount <= 0) {
                MonoSingletonAC<TipsMgr>.Inst.Create("RecycleEquipmentTip");
                return;
            }
            if (storagePage == null)
                storagePage = PageMgr.GetPage("Equipment_Storage") as Equipment_Storage;
            storagePage.OnTapRecycle();
        }

        public void OnTapAdd()
        {
            // 扩容
            PageMgr.ShowPopPage("PopPage_AddEquipRep");
        }

        private static int GetEquipmentSortWeight(EquipmentType equipmentType) {
            int result = 0;
            // TryGetValue already leaves result at 0 when the key is missing; the assignment makes
            // that default explicit.
            if (!equipSortWeight.TryGetValue(equipmentType, out result)) {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// The list is sorted in place by weight ascending, then level descending, then effectIdx
        /// ascending, then attribute value descending. Example: two Crane items of level 3 and
        /// level 5 put level 5 first. List.Sort is not stable, so items that compare equal may
        /// change order.
        /// </summary>
        public static void ListCompare(List<EquipmentRecordIndexDetail> equipDetailList)
        {
            equipDetailList.Sort((EquipmentRecordIndexDetail x, EquipmentRecordIndexDetail y) => {

                int xOrder = GetEquipmentSortWeight(x.equipType);
                int yOrder = GetEquipmentSortWeight(y.equipType);
                if (xOrder != yOrder) {
                    // Weights range from 0 to 4, so this subtraction cannot overflow.
                    return xOrder - yOrder;
                }

                if (x.level != y.level)
                {
                    // The operands are reversed here so that higher levels come first.
                    return y.level - x.level;
                }

                if (x.effectIdx != y.effectIdx)
                {
                    return x.effectIdx - y.effectIdx;
                }

                var xAttrValue = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentAttrValue(x.code, x.level, x.idxInLevel, x.effectIdx);
                var yAttrValue = CfgDataCollection.GetEquipmentAttrCfgData().GetEquipmentAttrValue(y.code, y.level, y.idxInLevel, y.effectIdx);
                // Mathf.Epsilon is the smallest positive float, so only values that are
                // practically identical count as equal.
                if (Mathf.Abs(xAttrValue - yAttrValue) < Mathf.Epsilon)
                {
                    return 0;
                }

                // The larger attribute value sorts first.
                if (xAttrValue > yAttrValue)
                    return -1;
                else
                    return 1;
            });
        }

    }
}
