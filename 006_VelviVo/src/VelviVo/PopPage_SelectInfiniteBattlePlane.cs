/*
 * Lets the player choose planes for an infinite battle. Owned planes, plus each usable egg plane
 * variant of them, fill one list, and paid rent slots fill another. OnBringIn subscribes the tap
 * handlers and reads the battle config, season and callback from the page parameters. Refresh then
 * rebuilds both lists and the selection state. curSelectedPlaneCodeList keeps the chosen codes in
 * pick order and selectedItems keeps the matching owned-list items; the tap handlers keep the two
 * in step, and RefreshNoText renumbers items from the list order. OnDismiss saves the code list to
 * the local profile, runs the callback and unsubscribes the handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using Dravinix;

namespace VelviVo
{
    public class PopPage_SelectInfiniteBattlePlane : AbstractPage
    {
        //自动生成部分
        public bool CanTapBtn
        {
            get { return _privateCanTapBtnProperty.GetValue(); }
            set { _privateCanTapBtnProperty.SetValue(value, false); }
        }

        public string PlaneRentTips
        {
            get { return _privatePlaneRentTipsProperty.GetValue(); }
            set { _privatePlaneRentTipsProperty.SetValue(value, false); }
        }

        public int ActiveIndex
        {
            get { return _privateActiveIndexProperty.GetValue(); }
            set { _privateActiveIndexProperty.SetValue(value, false); }
        }

        public bool HavEggPlaneCode
        {
            get { return _privateHavEggPlaneCodeProperty.GetValue(); }
            set { _privateHavEggPlaneCodeProperty.SetValue(value, false); }
        }

        public UIBinding.Collection<SelectInfiniteBattlePlaneItem> OwnPlaneList
        {
            get { return _privateOwnPlaneList; }
        }

        public UIBinding.Collection<SelectInfiniteBattlePlaneItem> NtOwnPlaneList
        {
            get { return _privateNtOwnPlaneList; }
        }

        private readonly UIBinding.Property<bool> _privateCanTapBtnProperty = new UIBinding.Property<bool>();
        private readonly UIBinding.Property<string> _privatePlaneRentTipsProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<int> _privateActiveIndexProperty = new UIBinding.Property<int>();
        private readonly UIBinding.Property<bool> _privateHavEggPlaneCodeProperty = new UIBinding.Property<bool>();
        private readonly UIBinding.Collection<SelectInfiniteBattlePlaneItem> _privateOwnPlaneList = new UIBinding.Collection<SelectInfiniteBattlePlaneItem>();
        private readonly UIBinding.Collection<SelectInfiniteBattlePlaneItem> _privateNtOwnPlaneList = new UIBinding.Collection<SelectInfiniteBattlePlaneItem>();
        

        public override void OnCreate()
        {
            
        }

        public override void OnBringIn()
        {
            // Handlers are added on every bring-in and removed in OnDismiss. Each show must be
            // paired with a dismiss, or a handler stays subscribed twice and runs twice per tap.
            OwnPlaneList.OnItemSelect += OnTapOwnItem;
            NtOwnPlaneList.OnItemSelect += OnTapRentItem;
            // The page parameters are read by these keys: "battleCfgItem", "curSeason" and
            // "callBack". Refresh also reads "planeList". Refresh depends on the first two being
            // present.
            curDispInfiniteBattleCfgItem = Param.Get<InfiniteBattleCfgItem>("battleCfgItem");
            curSeason = Param.Get<InfiniteBattleSeasonCfgItem>("curSeason");
            OnSelecedSucc = Param.Get<Action>("callBack");
          
            Refresh();
        }

        public override void OnDismiss(bool destroyed)
        {
            // The selection is saved under a key taken from the battle config item, and this
            // happens before the callback runs. The callback may be null.
            ProfileMgr.LocalUserProfile.SetChoosePlanes_InfiniteBattle(curSelectedPlaneCodeList, curDispInfiniteBattleCfgItem.GetLocalProfileSavePlaneKey());
            if (OnSelecedSucc != null)
            {
                OnSelecedSucc();
            }

            // Handlers are unsubscribed after the base dismiss and after the callback has run.
            base.OnDismiss(destroyed);

            OwnPlaneList.OnItemSelect -= OnTapOwnItem;
            NtOwnPlaneList.OnItemSelect -= OnTapRentItem;
            
        }
        
        /// <summary>
        /// Holds plain plane codes or egg plane codes in the order they were picked; a code's
        /// position plus one is the "No.n" label. Refresh assigns the "planeList" parameter list
        /// itself when one is given, so changes here also change that list.
        /// </summary>
        public List<string> curSelectedPlaneCodeList = new List<string>();


        InfiniteBattleCfgItem curDispInfiniteBattleCfgItem;
        InfiniteBattleSeasonCfgItem curSeason;
        Action OnSelecedSucc;

        private void Refresh()
        {
            // The same basic plane of the battle's category is offered in every rent slot.
            var rentPlaneCode = CfgDataCollection.GetPlaneEtcInfoCfgData().GetBasicPlaneByPlaneCategory(curDispInfiniteBattleCfgItem.BattlePlaneCategory);
            // The tip's format arguments are the maximum rent count and the rent plane's full
            // name.
            PlaneRentTips = string.Format(LanguageManager.GetValue("RentPlaneTip"),curDispInfiniteBattleCfgItem.MaxRentPlaneCnt, LocalizeUtils.GetPlaneFullName(rentPlaneCode));
            // selectedItems is rebuilt from the FillData results below, so the old entries are
            // dropped first.
            selectedItems.Clear();
            //构造自己拥有的飞机
            var planeList = Param.Get<List<string>>("planeList");
            var planeConfig = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneList(curDispInfiniteBattleCfgItem.BattlePlaneCategory);
            curSelectedPlaneCodeList = planeList != null ? planeList : new List<string>();

            var tp = ProfileMgr.PlaneProfile;
            var etcInfo =  CfgDataCollection.GetPlaneEtcInfoCfgData();
            // Orders owned planes before unowned ones (bOwn - aOwn puts 1 ahead of 0). Within the
            // same ownership, the higher score comes first. Example: owned A scoring 120, owned B
            // scoring 300 and unowned C sort as B, A, C.
            planeConfig.Sort((a, b) =>
            {
                var aOwn = tp.IsPlaneOwned(a) ? 1 : 0;
                var bOwn = tp.IsPlaneOwned(b) ? 1 : 0;

                if (aOwn == bOwn)
                {
                    var aScore = ProfileMgr.PlaneProfile.GetPlaneScore(a, out _, false, default(PlaneScoreType));
                    var bScore = ProfileMgr.PlaneProfile.GetPlaneScore(b, out _, false, default(PlaneScoreType));

                    return (int)(bScore - aScore);
                }

                return bOwn - aOwn;
            });
            
            // index counts the items actually placed, not the loop counter. Closed planes add no
            // item, and each usable egg plane adds an extra item.
            int index = 0;
            var havEggPlaneCode = false;
            for (int i = 0; i < planeConfig.Count; i++)
            {
                var planeCode = planeConfig[i];
                
                // Planes whose info is not marked open are left out of the list.
                if (!CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planeCode).IsOpen)
                {
                    continue;
                }
                SelectInfiniteBattlePlaneItem item = UIBinding.UIBindingHelper.GetItem<SelectInfiniteBattlePlaneItem>(index++, OwnPlaneList);

                item.FillData(planeCode, "",curSelectedPlaneCodeList);
                // Only items both selected and owned go into selectedItems. FillData already makes
                // Selected false for unowned rows.
                if (item.Selected && item.Owned)
                {
                    selectedItems.Add(item);
                }
                
                // Each usable egg plane of this base plane gets its own item directly after the
                // base item. The item carries both codes, and its selection is matched on the egg
                // code.
                var eggPlaneCfg = CfgDataCollection.GetEggPlaneAttrAddCfgData().GetEggPlaneCodeList(planeCode);
                
                if (eggPlaneCfg != null)
                {
                    foreach (var eggPlane in eggPlaneCfg)
                    {
                        if (ProfileMgr.EggPlaneProfile.CanUseEggPlane(eggPlane.EggPlaneCode
                                                                          ))
                        {
                            item = UIBinding.UIBindingHelper.GetItem<SelectInfiniteBattlePlaneItem>(index++, OwnPlaneList);

                            item.FillData(planeCode, eggPlane.EggPlaneCode,curSelectedPlaneCodeList);
                            if (item.Selected && item.Owned)
                            {
                                selectedItems.Add(item);
                            }

                            havEggPlaneCode = true;
                        }
                    }
                }
            }

            HavEggPlaneCode = havEggPlaneCode;
            
            // Called with the number of items filled, so that item count is what the list ends up
            // with.
            PageHepler.RemoveMoreoutItem<UIBinding.Collection<SelectInfiniteBattlePlaneItem>>(index, OwnPlaneList);
            
 //构造租赁的飞机
            index = 0;
            // Builds up to MaxRentPlaneCnt rent slots and stops at the first slot whose plane is
            // not open or that has no rent cost. Example: a maximum of 3 with costs only for slots
            // 0 and 1 gives two rent items.
            for (int i = 0; i < curDispInfiniteBattleCfgItem.MaxRentPlaneCnt; i++)
            {
                var tmpPlaneCode = rentPlaneCode;
                if (!CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(tmpPlaneCode).IsOpen)
                {
                    break;
                }
                
                // index and i stay equal in this loop because it only breaks and never skips, so
                // the cost is looked up for the same slot number that is checked against
                // RentPlaneIdxList below.
                var costInfo = curSeason.CheckPlaneRentResCost(curDispInfiniteBattleCfgItem.BattlePlaneCategory,index);
                if (costInfo == null)
                {
                    break;
                }
                SelectInfiniteBattlePlaneItem item = UIBinding.UIBindingHelper.GetItem<SelectInfiniteBattlePlaneItem>(index++, NtOwnPlaneList);
                item.PlaneSprite = UIDataUtils.GetBlueprintPlaneTexturePath(tmpPlaneCode);
                item.PlaneName = LocalizeUtils.GetPlaneShortName(tmpPlaneCode);
                item.Selected = ProfileMgr.InfiniteBattleProfile.RentPlaneIdxList != null &&
                                ProfileMgr.InfiniteBattleProfile.RentPlaneIdxList.Contains(i);
                var category = etcInfo.GetPlaneCategory(tmpPlaneCode);
                item.LevelSprite = UIDataUtils.GetBlueprintLevelBgSprite(category);
                // Rent items always show level 1 and the plane's basic score, not the player's own
                // upgrades.
                item.PlaneLevelHint = LanguageManager.GetValue("Lev", 1);
                item.CategoryColor = UIDataUtils.GetBlueprintCategoryIconColor(category);
                item.CategorySprite = UIDataUtils.GetBlueprintCategoryIcon(category);
                item.Score = ((int)ProfileMgr.PlaneProfile.GetPlaneBasicScore(tmpPlaneCode, default(PlaneScoreType))).ToString();
                // Owned and IsRectPlane are set to true here, while FillData sets IsRectPlane to
                // false for owned-list rows.
                item.Owned = true;
                item.PlaneCode = tmpPlaneCode;
                item.IsRectPlane = true;
                item.RentResIocn = UIDataUtils.GetCostSprite(costInfo.CostType, false);
                item.RentResNum = costInfo.CostValue;
                item.RentResCost = costInfo;
            }
            PageHepler.RemoveMoreoutItem<UIBinding.Collection<SelectInfiniteBattlePlaneItem>>(index, NtOwnPlaneList);
            
            // The confirm button is enabled once owned picks plus rented planes reach the minimum.
            // Example: a minimum of 3 with 2 owned picks and 1 rented gives true.
            CanTapBtn = (selectedItems.Count + ProfileMgr.InfiniteBattleProfile.RentPlaneCnt) >= curDispInfiniteBattleCfgItem.MinSelectPlaneCnt;
        }

        /// <summary>
        /// Rents a slot after a series of checks, a cost confirmation and a purchase. An already
        /// rented slot is ignored. Closed entrances, an ended season and a full selection each show
        /// a tip instead.
        /// </summary>
        public void OnTapRentItem(UIBinding.ItemContext itemContext)
        {
            SelectInfiniteBattlePlaneItem item = itemContext as SelectInfiniteBattlePlaneItem;
            if (item != null)
            {
                // The collection's selection is cleared. The rented state is shown through each
                // item's Selected flag.
                NtOwnPlaneList.SelectedItem = null;

                if (item.Selected)
                {
                    return;
                }
                if (curDispInfiniteBattleCfgItem.MatchEndTime<CfgDataCollection.GetInfiniteBattleCfgData().NowTime)
                {
                    TipsMgr.Inst.Create(LanguageManager.GetValue("EntranceClosed"));
                    return;
                }

                if (curSeason.BattleEndTime < curSeason.NowTime)
                {
                    TipsMgr.Inst.Create(LanguageManager.GetValue("SeasonEndTip"));
                    return;
                }

                // Renting is only allowed on the same day as the match start.
                if (!TimeUtil.IsSameDay(curDispInfiniteBattleCfgItem.MatchStartTime, CfgDataCollection.GetInfiniteBattleCfgData().NowTime))
                {
                    TipsMgr.Inst.Create(LanguageManager.GetValue("EntranceClosed"));
                    return;
                }
                
                // Rejects the tap when picks plus rentals already fill the limit. Example with a
                // maximum of 6: 4 owned picks plus 2 rented is 6, which is greater than 5, so the
                // tap is rejected.
                if ((selectedItems.Count+ProfileMgr.InfiniteBattleProfile.RentPlaneCnt) > curDispInfiniteBattleCfgItem.MaxSelectPlaneCnt - 1 || curSelectedPlaneCodeList.Count > curDispInfiniteBattleCfgItem.MaxSelectPlaneCnt - 1)
                {
                    TipsMgr.Inst.Create(LanguageManager.GetValue("MaxPlaneTip", 6));
                   
                    return;
                }

                PayConfirmPage.ShowPayPage(LanguageManager.GetValue("RentPlane"),
                    LanguageManager.GetValue("RentPlaneConfirmMsg",LocalizeUtils.GetPlaneFullName(item.PlaneCode)),
                    "",
                    LanguageManager.GetValue("Cancel"), null,
                    item.RentResCost, () =>
                    {
                        // The same-day check is repeated inside the confirm callback because time
                        // passes while the dialog is open.
                        if (!TimeUtil.IsSameDay(curDispInfiniteBattleCfgItem.MatchStartTime, CfgDataCollection.GetInfiniteBattleCfgData().NowTime))
                        {
                            TipsMgr.Inst.Create(LanguageManager.GetValue("EntranceClosed"));
                            return;
                        }
                        Singleton<Dravinix.PurchaseWorkflow>.Inst.StartPurchase(item.RentResCost, () =>
                        {
                            // After a successful purchase, the profile rents by the item's
                            // PositionIndex, and RefreshRentPlaneSelected runs as the completion
                            // callback.
                            ProfileMgr.InfiniteBattleProfile.RentPlane(item.PositionIndex, RefreshRentPlaneSelected);
                        });
                    }, LanguageManager.GetValue("Rent"));
            }
        }

        /// <summary>
        /// Ignores the RPC result and rereads RentPlaneIdxList for every rent item, matching on
        /// PositionIndex. It then recomputes CanTapBtn so the button reflects the new rental count.
        /// </summary>
        void RefreshRentPlaneSelected(JsonRPCResult callback)
        {
          for (int i = 0; i < NtOwnPlaneList.Count; i++)
          {
              var item = NtOwnPlaneList.GetItem(i) as SelectInfiniteBattlePlaneItem;
              if (item != null)
              {
                  item.Selected = ProfileMgr.InfiniteBattleProfile.RentPlaneIdxList != null &&
                                  ProfileMgr.InfiniteBattleProfile.RentPlaneIdxList.Contains(
                                      item.PositionIndex);
              }
          }
           
           CanTapBtn = (selectedItems.Count + ProfileMgr.InfiniteBattleProfile.RentPlaneCnt) >= curDispInfiniteBattleCfgItem.MinSelectPlaneCnt;

        }
        
        /// <summary>
        /// Owned-list items that are currently selected. Its count plus the profile's RentPlaneCnt
        /// is checked against the minimum and maximum selection counts.
        /// </summary>
        List<SelectInfiniteBattlePlaneItem> selectedItems = new List<SelectInfiniteBattlePlaneItem>();

        /// <summary>
        /// Toggles an owned item. Deselecting removes both its codes and clears its number.
        /// Selecting first drops any other variant of the same plane, then checks the limits, and
        /// asks for confirmation when rentals already fill the slots. Early returns skip the
        /// renumbering at the end.
        /// </summary>
        private void OnTapOwnItem(UIBinding.ItemContext itemContext)
        {
            SelectInfiniteBattlePlaneItem item = itemContext as SelectInfiniteBattlePlaneItem;
            if (item != null)
            {
                OwnPlaneList.SelectedItem = null;

                if (!item.Owned)
                {
                    TipsMgr.Inst.Create(LanguageManager.GetValue("NotOwnedPlaneTip"));
                    return;
                }

                if (item.Selected)
                {
                    //取消选中
                    item.Selected = !item.Selected;
                    // Both codes are removed because the list holds whichever code the item was
                    // picked by. Removing a code that is not present changes nothing.
                    curSelectedPlaneCodeList.Remove(item.PlaneCode);
                    curSelectedPlaneCodeList.Remove(item.EggPlaneCode);
                    item.IndexNum = "";
                    selectedItems.Remove(item);
                }
                else
                {
                    if (!item.Selected)
                    {
                        // Clears any selected entry with the same base plane or the same egg code,
                        // so only one variant of a plane is picked at a time. Example: if base
                        // plane X is selected, tapping an egg variant of X deselects X first.
                        RemovePlane(item.PlaneCode, item.EggPlaneCode);
                    }

                    //优先判断界限值问题
                    if ((selectedItems.Count) > curDispInfiniteBattleCfgItem.MaxSelectPlaneCnt - 1 || curSelectedPlaneCodeList.Count > curDispInfiniteBattleCfgItem.MaxSelectPlaneCnt - 1)
                    {
                        TipsMgr.Inst.Create(LanguageManager.GetValue("MaxPlaneTip", 6));
                        return;
                    }

                    // Owned picks plus rentals already reach the maximum. The item is only added
                    // if the player presses OK in the replace-rent dialog, which then renumbers
                    // the items itself.
                    if ((selectedItems.Count + ProfileMgr.InfiniteBattleProfile.RentPlaneCnt) >= curDispInfiniteBattleCfgItem.MaxSelectPlaneCnt)
                    {
                        var rentPlaneCode = CfgDataCollection.GetPlaneEtcInfoCfgData().GetBasicPlaneByPlaneCategory(curDispInfiniteBattleCfgItem.BattlePlaneCategory);
                        var rentCostMsg = LanguageManager.GetValue("ReplaceRentPlaneConfirmMsg",  LocalizeUtils.GetPlaneFullName(rentPlaneCode),LocalizeUtils.GetPlaneFullName(item.PlaneCode));
                        DialogPage.Show(LanguageManager.GetValue("ChoosePlane"), rentCostMsg, "",LanguageManager.GetValue("Cancel"),null,LanguageManager.GetValue("Ok"),() =>
                        {
                            item.Selected = !item.Selected;
                            // An egg variant is stored by its egg code and a base plane by its
                            // plane code, which matches how FillData and RefreshNoText look items
                            // up.
                            curSelectedPlaneCodeList.Add(!item.IsEggPlane?item.PlaneCode:item.EggPlaneCode);
                            selectedItems.Add(item);
                            RefreshNoText();
                        },true,true,null,"H_BTN_Red_S");
                        return;
                    }
                    item.Selected = !item.Selected;
                    curSelectedPlaneCodeList.Add(!item.IsEggPlane?item.PlaneCode:item.EggPlaneCode);
                    selectedItems.Add(item);
                }
                
                CanTapBtn = (selectedItems.Count + ProfileMgr.InfiniteBattleProfile.RentPlaneCnt) >= curDispInfiniteBattleCfgItem.MinSelectPlaneCnt;
            }
            RefreshNoText();
        }

        /// <summary>
        /// Walks both lists backwards so that RemoveAt does not shift entries that are still
        /// unvisited. GetRealPlaneCode maps each stored code to a base plane code and the out value
        /// owerPlane. The egg comparison only counts when eggPlaneCode is non-empty; otherwise all
        /// base rows, whose egg codes are empty, would match each other.
        /// </summary>
        private void RemovePlane(string planeCode, string eggPlaneCode)
        {
            for (int i = curSelectedPlaneCodeList.Count - 1; i >= 0; i--)
            {
                var realPlane = PlaneCodeMgr.GetRealPlaneCode(curSelectedPlaneCodeList[i], out var owerPlane);
                if (realPlane == planeCode || (owerPlane == eggPlaneCode && !string.IsNullOrEmpty(eggPlaneCode)))
                {
                    curSelectedPlaneCodeList.RemoveAt(i);
                }
            }

            for (int i = selectedItems.Count - 1; i >= 0; i--)
            {
                if (selectedItems[i].PlaneCode == planeCode || (selectedItems[i].EggPlaneCode == eggPlaneCode  && !string.IsNullOrEmpty(eggPlaneCode)))
                {
                    // Items in selectedItems are selected, so toggling the flag clears it.
                    selectedItems[i].Selected = !selectedItems[i].Selected;
                    selectedItems[i].IndexNum = "";
                    selectedItems.RemoveAt(i);
                }
            }
        }
        
        /// <summary>
        /// Labels each selected item with its position in curSelectedPlaneCodeList plus one.
        /// Example: with the list [A, E1, C], the item whose egg code is E1 shows "No.2".
        /// </summary>
        private void RefreshNoText()
        {
            foreach (var item in selectedItems)
            {
                int cnt = curSelectedPlaneCodeList.IndexOf(string.IsNullOrEmpty(item.EggPlaneCode) ? item.PlaneCode : item.EggPlaneCode) + 1; 
                item.IndexNum = item.Selected? "No." + cnt:"";
            }
        }

        public void OnTapOK()
        {
            // The same minimum rule as CanTapBtn, checked again here so that tapping OK cannot
            // close the page with too few planes.
            if ((selectedItems.Count + ProfileMgr.InfiniteBattleProfile.RentPlaneCnt) < curDispInfiniteBattleCfgItem.MinSelectPlaneCnt)
            {
                TipsMgr.Inst.Create(LanguageManager.GetValue("PlaneRequiredTip"));
                return;
            }
            
            Hide();
        }
        
        public void OnTapBtn(object[]param)
        {
            // param[0] is unboxed to int, which throws if the first argument is missing or is not
            // an int.
            ActiveIndex = (int) param[0];
        }
    }
}
