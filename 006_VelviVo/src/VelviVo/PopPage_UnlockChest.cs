/*
 * Shows one battle chest by slot id and offers the ways to unlock or open it. Refresh finds the
 * slot from the page parameters, or from a scene-scoped value that GetPrivilege stores before
 * going to the store. It then binds the chest's name, reward ranges, guaranteed blueprint rows,
 * costs and privilege state. A chest that is counting down gets a per-second RefreshPerSec, which
 * updates the diamond and key costs and hides the page when time runs out. The tap handlers start
 * an unlock, an open paid with diamonds or keys, or a join or cancel of the unlock queue, and the
 * queue actions call Refresh again when the server request succeeds.
 */
using System;
using System.Collections.Generic;
using BindingCore;
using UnityEngine;

namespace VelviVo
{
    using Cfg = Dravinix.CfgDataCollection;
    using Dravinix;
    using GA;

    /// <summary>
    /// One row of the guaranteed-blueprint list, filled by Refresh with a category's name, icon,
    /// color and count.
    /// </summary>
    public class LeastBpItem : UIBinding.ItemContext
    {
        private readonly UIBinding.Property<string> _privateBpNameProperty = new UIBinding.Property<string>();
        public string BpName { get => _privateBpNameProperty.GetValue(); set => _privateBpNameProperty.SetValue(value, false); }

        private readonly UIBinding.Property<string> _privateBpIconProperty = new UIBinding.Property<string>();
        public string BpIcon { get => _privateBpIconProperty.GetValue(); set => _privateBpIconProperty.SetValue(value, false); }

        private readonly UIBinding.Property<string> _privateBpNumProperty = new UIBinding.Property<string>();
        public string BpNum { get => _privateBpNumProperty.GetValue(); set => _privateBpNumProperty.SetValue(value, false); }

        private readonly UIBinding.ColorProperty _privateBpColorProperty = new UIBinding.ColorProperty();
        public Color BpColor { get => _privateBpColorProperty.GetValue(); set => _privateBpColorProperty.SetValue(value, false); }

        private readonly UIBinding.BoolProperty _privateActiveProperty = new UIBinding.BoolProperty();
        public bool Active { get => _privateActiveProperty.GetValue(); set => _privateActiveProperty.SetValue(value, false); }
    }


    public class PopPage_UnlockChest : AbstractPage
    {
        /// <summary>
        /// Integer value of a BattleChestState; a chest that is waiting shows as Got instead of its
        /// live state.
        /// </summary>
        private readonly UIBinding.IntProperty _privateChestStateProperty = new UIBinding.IntProperty();
        public int ChestState { get => _privateChestStateProperty.GetValue(); set => _privateChestStateProperty.SetValue(value, false); }

        private readonly UIBinding.BoolProperty _privateLeastShowProperty = new UIBinding.BoolProperty();
        public bool LeastShow { get => _privateLeastShowProperty.GetValue(); set => _privateLeastShowProperty.SetValue(value, false); }

        /// <summary>
        /// Whether any chest is counting down; it is set only outside the countdown branch, where
        /// it is forced to false.
        /// </summary>
        private readonly UIBinding.BoolProperty _privateAnyCountdownProperty = new UIBinding.BoolProperty();
        public bool AnyCountdown { get => _privateAnyCountdownProperty.GetValue(); set => _privateAnyCountdownProperty.SetValue(value, false); }

        private readonly UIBinding.Property<string> _privateGoldStrProperty = new UIBinding.Property<string>();
        public string GoldStr { get => _privateGoldStrProperty.GetValue(); set => _privateGoldStrProperty.SetValue(value, false); }

        private readonly UIBinding.Property<string> _privateChipStrProperty = new UIBinding.Property<string>();
        public string ChipStr { get => _privateChipStrProperty.GetValue(); set => _privateChipStrProperty.SetValue(value, false); }

        private readonly UIBinding.Property<string> _privateBpStrProperty = new UIBinding.Property<string>();
        public string BpStr { get => _privateBpStrProperty.GetValue(); set => _privateBpStrProperty.SetValue(value, false); }

        private readonly UIBinding.Collection<LeastBpItem> _privateLeastList = new UIBinding.Collection<LeastBpItem>();
        public UIBinding.Collection<LeastBpItem> LeastList => _privateLeastList;

        private readonly UIBinding.Property<string> _privateLeftTimeProperty = new UIBinding.Property<string>();
        public string LeftTime { get => _privateLeftTimeProperty.GetValue(); set => _privateLeftTimeProperty.SetValue(value, false); }

        private readonly UIBinding.Property<string> _privateUnlockTimeProperty = new UIBinding.Property<string>();
        public string UnlockTime { get => _privateUnlockTimeProperty.GetValue(); set => _privateUnlockTimeProperty.SetValue(value, false); }

        /// <summary>
        /// Diamond cost to open at once. OnTapOpen charges this bound value, so it is only as fresh
        /// as the last Refresh or tick.
        /// </summary>
        private readonly UIBinding.IntProperty _privateAdvancePriceProperty = new UIBinding.IntProperty();
        public int AdvancePrice { get => _privateAdvancePriceProperty.GetValue(); set => _privateAdvancePriceProperty.SetValue(value, false); }

        private readonly UIBinding.BoolProperty _privateMoneyEnoughProperty = new UIBinding.BoolProperty();
        public bool MoneyEnough { get => _privateMoneyEnoughProperty.GetValue(); set => _privateMoneyEnoughProperty.SetValue(value, false); }

        private readonly UIBinding.BoolProperty _privateKeyEnoughProperty = new UIBinding.BoolProperty();
        public bool KeyEnough { get => _privateKeyEnoughProperty.GetValue(); set => _privateKeyEnoughProperty.SetValue(value, false); }

        /// <summary>
        /// Keys needed to open now, taken from the full duration in Refresh and from the time left
        /// in RefreshPerSec. OnTapOpenByKey compares it with the keys owned.
        /// </summary>
        private readonly UIBinding.IntProperty _privateNeedKeyProperty = new UIBinding.IntProperty();
        public int NeedKey { get => _privateNeedKeyProperty.GetValue(); set => _privateNeedKeyProperty.SetValue(value, false); }

        private readonly UIBinding.Property<string> _privateKeyValProperty = new UIBinding.Property<string>();
        public string KeyVal { get => _privateKeyValProperty.GetValue(); set => _privateKeyValProperty.SetValue(value, false); }

        private readonly UIBinding.Property<string> _privateLeagueStrProperty = new UIBinding.Property<string>();
        public string LeagueStr { get => _privateLeagueStrProperty.GetValue(); set => _privateLeagueStrProperty.SetValue(value, false); }

        private readonly UIBinding.Property<string> _privateChestNameProperty = new UIBinding.Property<string>();
        public string ChestName { get => _privateChestNameProperty.GetValue(); set => _privateChestNameProperty.SetValue(value, false); }

        private readonly UIBinding.Property<string> _privateChestIconProperty = new UIBinding.Property<string>();
        public string ChestIcon { get => _privateChestIconProperty.GetValue(); set => _privateChestIconProperty.SetValue(value, false); }

        private readonly UIBinding.BoolProperty _privateFreeOpenProperty = new UIBinding.BoolProperty();
        public bool FreeOpen { get => _privateFreeOpenProperty.GetValue(); set => _privateFreeOpenProperty.SetValue(value, false); }

        /// <summary>
        /// Set in Refresh: 0 with no active season, 1 with a season but no privilege, and with
        /// privilege 4 when nothing counts down, 3 when this chest has waitTime above 0, 2
        /// otherwise. A chest that is counting down always gets 4.
        /// </summary>
        private readonly UIBinding.IntProperty _privatePrivilegeStateProperty = new UIBinding.IntProperty();
        public int PrivilegeState { get => _privatePrivilegeStateProperty.GetValue(); set => _privatePrivilegeStateProperty.SetValue(value, false); }

        private readonly UIBinding.IntProperty _privateHasBPCardProperty = new UIBinding.IntProperty();
        public int HasBPCard { get => _privateHasBPCardProperty.GetValue(); set => _privateHasBPCardProperty.SetValue(value, false); }

        private readonly UIBinding.BoolProperty _privateIsLeagueChestProperty = new UIBinding.BoolProperty();
        public bool IsLeagueChest { get => _privateIsLeagueChestProperty.GetValue(); set => _privateIsLeagueChestProperty.SetValue(value, false); }


        private float _spacing = 10f;
        /// <summary>
        /// Slot of the shown chest; while it is empty, the tap handlers return without acting.
        /// </summary>
        private string slotId;

        private Vector2 _originSize;
        private float _atLeastHeight;

        /// <summary>
        /// Chest loaded by the last Refresh that found one; ClickPropInfo reads its id.
        /// </summary>
        private Dravinix.BattleChest chest;

        public override void OnCreate()
        {
            
        }

        /// <summary>
        /// Refreshes only on a fresh show; when IsReturning is true, the earlier bindings are left
        /// as they are.
        /// </summary>
        public override void OnBringIn()
        {
            if (!IsReturning)
            {
                Refresh(); 
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            // Stops every timer on this component and empties Param, so the next Refresh has no
            // "slotId" parameter and must use the scene-scoped fallback.
            CancelInvoke();
            Param.Clear();
            base.OnDismiss(destroyed);
        }

        private void Refresh()
        {
            // Cancelling first keeps repeated Refresh calls, such as those from the queue
            // callbacks, from stacking RefreshPerSec timers.
            CancelInvoke();
            slotId = Param.ContainsKey("slotId") ? Param["slotId"].ToString() : string.Empty;
            if (string.IsNullOrEmpty(slotId))
            {
                // Fallback to the slot id that GetPrivilege stores under this page's name; if that
                // is empty too, Refresh returns with no bindings changed.
                slotId = Dravinix.SGData.Pop("PopPage_UnlockChest", Dravinix.SGData.DataScope.Scene) as string;
                if (string.IsNullOrEmpty(slotId))
                {
                    return;
                }
            } 
            
            chest = ProfileMgr.BattleChestProfile.GetBattleChest(slotId);
            if (chest != null)
            {
                // True when the season config has a season covering the current server time.
                var hasSeason =
                    Cfg.GetSeasonManualCfgData().GetSeasonAtGivenTime(TimeManager.Inst.ServerTimestamp) !=
                    null;

                ChestState = (int)(chest.IsWaiting ? Dravinix.BattleChestState.Got : chest.RealtimeState);
                LeagueStr = chest.GetChestLeagueTitle(out var isLeagueChest);
                IsLeagueChest = isLeagueChest;
                ChestName = chest.chestId.GetChestName();
                ChestIcon = chest.chestId.GetChestIcon();
                var goldStrObj = Dravinix.CfgDataCollection.GetLeagueBattleChestCfgData()
                    .GetRewardGoldAmountRangeByLeague(chest.league, chest.chestId);
                // Bound as "min~max", e.g. a range of 100 and 200 shows "100~200".
                GoldStr = goldStrObj.min + "~" + goldStrObj.max;
                var chipStrObj = Dravinix.CfgDataCollection.GetLeagueBattleChestCfgData()
                    .GetRewardChipAmountRangeByLeague(chest.league, chest.chestId);
                ChipStr = chipStrObj.min + "~" + chipStrObj.max;
                var bpNum = Dravinix.CfgDataCollection.GetLeagueBattleChestCfgData()
                    .GetRewardBlueprintAmountByLeague(chest.league, chest.chestId);
                BpStr = bpNum.ToString();
                var atLeastReward =
                    Cfg.GetChestCfgData().CalcAtLeastRewardBlueprint(chest.chestId, chest.league);
                var addIdx = 0;
                // Each key is a category name and each value a count. The key must be a
                // PlaneCategory member name, because Enum.Parse throws otherwise.
                foreach (var item in atLeastReward)
                {
                    var bpInfo = UIBinding.UIBindingHelper.GetItem<LeastBpItem>(addIdx, LeastList);
                    bpInfo.BpName = item.Key.GetBpTypeName();
                    bpInfo.BpNum = "x" + item.Value;
                    var category = (Dravinix.PlaneCategory)Enum.Parse(typeof(Dravinix.PlaneCategory), item.Key);
                    bpInfo.BpIcon = category.GetFreeChestBlueprintIcon();
                    bpInfo.BpColor = category.GetBlueprintCategoryIconColor();
                    ++addIdx;
                }
                
                // Passes addIdx, the number of rows filled in this pass, so LeastList can be cut
                // back to that length after an earlier, longer list.
                PageHepler.RemoveMoreoutItem(addIdx, LeastList);

                // Countdown branch: the chest is timing and not waiting, so RefreshPerSec takes
                // over the time-based costs right away and then every second.
                if (chest.RealtimeState == Dravinix.BattleChestState.Timing && !chest.IsWaiting)
                {
                    AnyCountdown = false;
                    LeastShow = addIdx > 0;
                    PrivilegeState = 4;
                    InvokeRepeating("RefreshPerSec", 0, 1);
                }
                else
                {
                    // Full diamond cost with 0 as the second argument, whereas OnTapOpenByKey
                    // passes the owned key count to price only the shortfall.
                    AdvancePrice = ProfileMgr.BattleChestProfile.GetNeedDiamond(slotId, 0);
                    MoneyEnough = Dravinix.ResHelper.IsResEnough("diamond", AdvancePrice, false);
                    LeastShow = addIdx > 0;
                    AnyCountdown = ProfileMgr.BattleChestProfile.IsAnyOneCountingDown();
                    // Time and key cost come from the chest's full duration, RealSustain, since it
                    // has not started counting down.
                    UnlockTime = Dravinix.TimeFormatter.FormatTime(chest.RealSustain);
                    NeedKey = Cfg.GetChestCfgData().GetNeedKeyAmt(chest.RealSustain);
                    KeyEnough = ProfileMgr.BattleChestProfile.GetOwnKeyAmt() >= NeedKey;
                    KeyVal = "x" + NeedKey;
                    if (hasSeason)
                    {
                        if (ProfileMgr.SeasonManualProfile.HasPrivilege())
                        {
                            // With privilege, the state depends on whether another chest is
                            // already counting down and whether this chest has waitTime above 0.
                            if (!AnyCountdown)
                            {
                                PrivilegeState = 4;
                            }
                            else if (chest.waitTime > 0)
                            {
                                PrivilegeState = 3;
                            }
                            else
                            {
                                PrivilegeState = 2;
                            }
                        }
                        else
                        {
                            PrivilegeState = 1;
                        }
                    }
                    else
                    {
                        PrivilegeState = 0;
                    }
                }
            }

            if (chest != null)
            {
                // The lookup result is shifted up by one, so a result of 0 binds as 1. The
                // blueprint-prop unlock flag is passed to the lookup.
                HasBPCard = Cfg.GetChestCfgData()
                        .HasBpCardProb(chest.chestId, chest.league, Dravinix.GameFuncMgr.IsBlueprintPropUnlock) + 1;
            }
            // Only the chest whose id equals the configured FirstChestId opens free; with no chest
            // this is false.
            FreeOpen = chest != null && chest.chestId == Cfg.GetMiscCfgData().FirstChestId;
        }

        /// <summary>
        /// Fetches the chest again on each tick and skips the tick unless it is still timing,
        /// though the timer keeps running until cancelled.
        /// </summary>
        private void RefreshPerSec()
        {
            var chest = ProfileMgr.BattleChestProfile.GetBattleChest(slotId);
            if (chest == null || chest.RealtimeState != Dravinix.BattleChestState.Timing)
            {
                return;
            }
            AdvancePrice = ProfileMgr.BattleChestProfile.GetNeedDiamond(slotId, 0);
            MoneyEnough = Dravinix.ResHelper.IsResEnough("diamond", AdvancePrice, false);
            
            var leftTime = chest.Time2Finish;
            LeftTime = Dravinix.TimeFormatter.FormatTime(leftTime);
            // Key cost follows the time left, cast to int, so it falls as the countdown runs.
            NeedKey = Cfg.GetChestCfgData().GetNeedKeyAmt((int)leftTime);
            KeyEnough = ProfileMgr.BattleChestProfile.GetOwnKeyAmt() >= NeedKey;
            KeyVal = "x" + NeedKey;
            // The page hides itself once the countdown reaches zero or less.
            if (leftTime <= 0)
            {
                Hide(false);
            }
        }

        public void OnTapUnlock()
        {
            // With no slot, a tap only plays the button sound.
            if (string.IsNullOrEmpty(slotId))
            {
                Dravinix.UnitsAudioHelper.PlayUIClip("BtnClip01");
                return;
            }
            
            Dravinix.UnitsAudioHelper.PlayUIClip("cheststartunlock");
            ProfileMgr.BattleChestProfile.UnlockChest(slotId);
            OnTapClose();
        }
        public void OnTapOpen()
        {
            if (string.IsNullOrEmpty(slotId))
            {
                return;
            }
            
            var cost = new Dravinix.ResCost("diamond", AdvancePrice);
            // The open workflow and analytics run only in the callback after the diamond purchase
            // completes, but the page closes right away either way.
            Dravinix.PurchaseWorkflow.Inst.StartPurchase(
                cost,
                () =>
                {
                    PageHepler.Workflow_OpenBattleChest(slotId, false);
                    GameAnalysis.GA_ImmediatelyOpenChestByDiamond();
                });

            OnTapClose();
        }

        public void ClickPropInfo()
        {
            // Passes the chest id under "ChestId" to the info page.
            var param = PageParam.Hash("ChestId", chest.chestId);
            PageMgr.ShowPopPage("PopPage_PropInfoPage", param);
        }
        public void OnTapOpenByKey()
        {
            // Shared success callback: opens the chest with the key flag, logs it and closes this
            // page.
            void OpenByKey()
            {
                PageHepler.Workflow_OpenBattleChest(slotId, true);
                GameAnalysis.GA_ImmediatelyOpenChestByKey();
                OnTapClose();
            }
            
            if (string.IsNullOrEmpty(slotId))
            {
                return;
            }
            
            // The free first chest opens with no key charge and completes the current guide step.
            if (FreeOpen)
            {
                Dravinix.HangarGuider.Inst.CompleteCurrentState();
                PageHepler.Workflow_OpenBattleChest(slotId, true);
                GameAnalysis.GA_ImmediatelyOpenChestByKey();
                this.OnTapClose();
                return;
            }
            
            // Until the OpenChest tutorial stage is complete, the current guide step is completed
            // here as well.
            if (!ProfileMgr.TutorialProfile.IsComplete(Dravinix.TutorialStage.OpenChest)) {
                Dravinix.HangarGuider.Inst.CompleteCurrentState();
            }

            var costs = new List<Dravinix.ResCost>();
            var keyAmt = Dravinix.ResHelper.GetResAmount("CKey");

            // Enough keys: charge NeedKey. Otherwise, charge the shortfall plus a diamond price
            // for it; e.g. NeedKey 5 with 2 owned gives a cost of 3 CKey and
            // GetNeedDiamond(slotId, 2).
            if (keyAmt >= NeedKey)
            {
                costs.Add(new Dravinix.ResCost("CKey", NeedKey));
                Dravinix.PurchaseWorkflow.Inst.StartPurchase(costs, OpenByKey);
            }
            else
            {
                costs.Add(new Dravinix.ResCost("CKey", NeedKey - keyAmt));
                int reamingCost = ProfileMgr.BattleChestProfile.GetNeedDiamond(slotId, keyAmt);
                Dravinix.PurchaseWorkflow.Inst.ShowResNotEnough(costs, reamingCost, OpenByKey);
            }
            
        }

        /// <summary>
        /// Stores slotId in scene-scoped data before opening the store, so Refresh can find the
        /// chest again after OnDismiss clears Param.
        /// </summary>
        private void GetPrivilege()
        {
            if (!Dravinix.GameFuncMgr.IsSeasonManualUnlock())
            {
                TipsMgr.Inst.Create("SeasonGuideUnlockTip");
                return;
            }
            
            Dravinix.SGData.Put("PopPage_UnlockChest", slotId, Dravinix.SGData.DataScope.Scene);
            PageHepler.ToStore(PageHepler.StoreType.SeasonManual);
        }

        /// <summary>
        /// Only acts with privilege; bindings refresh once the server request for the queue
        /// succeeds.
        /// </summary>
        private void UnlockInQueue()
        {
            if (ProfileMgr.SeasonManualProfile.HasPrivilege())
            {
                ProfileMgr.BattleChestProfile.JoinUnlockQueue(slotId).OnRequestSuccess(t =>
                {
                    Refresh();
                    GameAnalysis.GA_Chest_JoinUnlockQueue();
                });
            }
        }

        public void CancelQueue()
        {
            // On success, Refresh rebinds the chest so its state and PrivilegeState reflect the
            // removal from the queue.
            ProfileMgr.BattleChestProfile.CancelQueue(slotId).OnRequestSuccess(t =>
            {
                Refresh();
                GameAnalysis.GA_Chest_CancelQueue();
            });
        }

        public void OnTapTip()
        {
            TipsMgr.Inst.Create("UnlockOccupied");
        }
    }
}
