/*
 * Popup for building or upgrading one air base facility, received as facilityData on first open or
 * on refresh. RefreshPage derives all bound state from that facility. This covers its upgrade
 * state and block reason and the next level's config. It also fills cost rows when the facility
 * waits to upgrade, or a list of other prosperity buildings when a command center is at max level.
 * A repeating call refreshes the remaining time and diamond price every second until OnDismiss
 * cancels it. Build and finish-now taps both go through the purchase workflow before DoUpgrade
 * sends the request and hides the page.
 */
using UIBinding;
using UnityEngine;
using System.Collections.Generic;
using Dravinix;
using DG.Tweening;

namespace VelviVo
{
    public class PopPage_UpgradeFacility : AbstractPage
    {
        private AirbaseFacilityConfig _nextLevelConfig;
        private AirbaseFacilityDetail _detail;
        private string _facilityName;
        [Property] public AirbaseFacilityUpgradeState State { get; set; }
        [Property] public int Level { get; set; }
        [Property] public bool IsBuild { get; set; }
        [Property] public bool IsCenter { get; set; }

        [Property] public string Title { get; set; }
        [Property] public string Desc { get; set; }
        [Property] public string Time { get; set; }
        [Property] public int CostVal { get; set; }
        [Property] public bool MoneyEnough { get; set; }
        [Property] public bool ShowInfo { get; set; }
        [Collection("CostResModel")] public Collection<CostResModel> CostList { get; }
        [Collection("SupplyProsperityItem")]
        public Collection<SupplyProsperityItem> BuildingList { get; }
        private AirbaseFacilityData Facility { get; set; }
        public override void OnCreate()
        {
            _detail = GetComponentInChildren<AirbaseFacilityDetail>();
        }

        public override void OnBringIn()
        {
            // When coming back to this page, the facility kept from before is reused instead of
            // popping a new parameter.
            if (!IsReturning)
            {
                Facility = Param.TryPopGet("facilityData", (AirbaseFacilityData)null);
            }
            RefreshPage();
        }

        public override void OnRefresh()
        {
            Facility = Param.TryPopGet("facilityData", (AirbaseFacilityData)null);
            RefreshPage();
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            CancelInvoke();
        }

        void RefreshPage()
        {
            if (Facility == null)
            {
                HideNow(true);
                return;
            }
            IsCenter = Facility.FacilityType == AirbaseFacilityType.Center;
            _facilityName = LocalizeUtils.GetAirbaseFacilityName(Facility.CfgId);
            Title = LocalizeUtils.ToTitleUpper(_facilityName);
            ShowInfo = Facility.FacilityType != AirbaseFacilityType.Logistics && Facility.FacilityType != AirbaseFacilityType.Laboratory;
            Level = Facility.Level;
            // The Time line below shows an empty string when this next-level config is null.
            _nextLevelConfig = CfgDataCollection.GetAirbaseFacilityCfgData().GetConfig(Facility.CfgId, Level + 1);
            AirbaseFacilityUpgradeBlockReason upgradeBlockReason;
            int param;
            State = Facility.GetUpgradeState(out upgradeBlockReason, out param);
            // Only block reasons that need a text set Desc, and for any other reason it keeps its
            // earlier value. param is the required center level for CenterLevel, and the key
            // passed to GetTechNode for the tech cases.
            switch (upgradeBlockReason)
            {
                case AirbaseFacilityUpgradeBlockReason.CenterLevel:
                    Desc = LanguageManager.GetValue("CenterLevelLimitTip", _facilityName, param);
                    break;
                case AirbaseFacilityUpgradeBlockReason.TechNode:
                case AirbaseFacilityUpgradeBlockReason.BothLimit:
                    int seasonId = ProfileMgr.AirbaseSeasonProfile.ServerSeasonId;
                    AirbaseSeasonTechConfig techConfig = CfgDataCollection.GetAirbaseSeasonTechCfgData().GetConfig(seasonId);
                    Desc = LanguageManager.GetValue("ProjectLimitTip", _facilityName, AirbaseFacilityUtils.GetNodeName(techConfig.GetTechNode(param)));
                    break;
            }
            IsBuild = Facility.Level > 0;
            // Attributes show the next level for a built, non-max facility. Otherwise they show
            // the current level, so a level 0 facility shows Cur.
            _detail.Init(Facility.Id, Level, IsBuild && State != AirbaseFacilityUpgradeState.MaxLevel ? AirbaseFacilityAttrState.Next : AirbaseFacilityAttrState.Cur);
            if (State == AirbaseFacilityUpgradeState.WaitToUpgrade)
            {
                // One cost row per resource in UpgradeNeed, each also given its icon scale and
                // whether the player holds enough of it.
                int costTypeCount = _nextLevelConfig.UpgradeNeed.Count;
                for (int i = 0; i < costTypeCount; i++)
                {
                    ResCost cost = _nextLevelConfig.UpgradeNeed[i];
                    string costType = cost.CostType;
                    int val = cost.CostValue;
                    CostResModel item = CostList.GetItem<CostResModel>(i);
                    item.Init(cost);
                    item.Scale = UIDataUtils.GetCostSpriteScale(costType);
                    item.MoneyEnough = ResHelper.IsResEnough(costType, val, false);
                }
                PageHepler.RemoveMoreoutItem(costTypeCount, CostList);
            }
            else if (State == AirbaseFacilityUpgradeState.MaxLevel && IsCenter)
            {
                ShowBuildingsSupplyProsperity();
            }
            Time = _nextLevelConfig != null ? TimeFormatter.FormatTime(_nextLevelConfig.UpgradeSecond) : string.Empty;
            RefreshCostVal();
            // RefreshPerSec runs at once and then every second, until OnDismiss calls
            // CancelInvoke.
            InvokeRepeating(nameof(RefreshPerSec), 0f, 1f);
        }

        /// <summary>
        /// Fills BuildingList in two passes. First come live facilities that give prosperity and
        /// can still be upgraded under this center level. Then come unbuilt types from config whose
        /// built count is below LimitCnt. cnt is counted before NeedFilter, so a maxed building
        /// still fills a slot. A type with LimitCnt 2 and two built is not offered, while with one
        /// built it is offered once.
        /// </summary>
        private void ShowBuildingsSupplyProsperity()
        {
            //显示繁荣度
            var facilities = ProfileMgr.AirbaseProfile.Facility;
            int idx = 0;

            var cnt = new Dictionary<AirbaseFacilityType, int>();
            var centerLev = Level;
            // Filters out the center itself, maxed or upgrading facilities, and those whose next
            // level needs a higher center level than this one.
            bool NeedFilter(AirbaseFacilityData facilityData)
            {
                //本身为指挥中心
                if (facilityData.FacilityType == AirbaseFacilityType.Center)
                {
                    return true;
                }
                if (facilityData.IsMaxLevel)
                {
                    return true;
                }
                if (facilityData.IsUpgrading)
                {
                    return true;
                }
                if (centerLev < facilityData.NextLevelConfig.CenterLevelNeed)
                {
                    return true;
                }
                return false;
            }
            foreach (var data in facilities)
            {
                var facilityData = data.Value;
                if (facilityData is not {IsAlive: true}) continue;
                // With ?. a null config gives null and null <= 0 is false. So a facility is
                // skipped only when both configs exist and neither supplies prosperity.
                if (facilityData.Config?.SupplyProsperity <= 0 && facilityData.NextLevelConfig?.SupplyProsperity <= 0) continue;
                var facilityCnt = cnt.GetValueOrDefault(facilityData.FacilityType, 0) + 1;
                cnt[facilityData.FacilityType] = facilityCnt;
                if (NeedFilter(facilityData)) continue;
                BuildingList.GetItem<SupplyProsperityItem>(idx++).Setup(facilityData);
            }
            //显示未建造的基地
            var facilitysConfig = CfgDataCollection.GetAirbaseFacilityCfgData().GetAllFacilityConfigsSupplyProsperity();
            foreach (var config in facilitysConfig)
            {
                if (config.SupplyProsperity <= 0 || centerLev < config.CenterLevelNeed) continue;
                var type = (AirbaseFacilityType)config.Id;
                if (cnt.ContainsKey(type) && cnt[type] >= config.LimitCnt) continue;
                BuildingList.GetItem<SupplyProsperityItem>(idx++).Setup(config);
            }
            PageHepler.RemoveMoreoutItem(idx, BuildingList);
        }

        void RefreshPerSec()
        {
            if (State == AirbaseFacilityUpgradeState.Upgrading)
            {
                // Remaining seconds by the server clock, held at zero once the finish time has
                // passed.
                double second = Facility.UpgradeFinishTime - TimeManager.Inst.ServerTimestamp;
                if (second < 0) second = 0;
                Time = TimeFormatter.FormatTime(second);
                RefreshCostVal();
            }
        }

        void RefreshCostVal()
        {
            // While upgrading or with no next level, the price is only the time-skip diamonds.
            // Otherwise diamonds for the missing resources are added.
            if (State == AirbaseFacilityUpgradeState.Upgrading || Facility.NextLevelConfig == null)
            {
                CostVal = Facility.GetUpgradeTimeDiamond();
            }
            else
            {
                CostVal = Facility.GetUpgradeTimeDiamond() + ResHelper.CalDiamondForMissing(Facility.NextLevelConfig.UpgradeNeed);
            }
            MoneyEnough = ResHelper.IsResEnough("diamond", CostVal);
        }

        void OnTapBuild()
        {
            // With no free worker, building goes straight to the finish-now confirmation using the
            // no-worker tip.
            if (ProfileMgr.AirbaseProfile.GetWorkerNum() <= 0)
            {
                UpgradeNow(true);
                return;
            }
            PurchaseWorkflow.Inst.StartPurchase(Facility.NextLevelConfig.UpgradeNeed, () => { DoUpgrade(); });
        }

        void DoUpgrade(bool finishNow = false, int diamond = 0)
        {
            // The new level and scene object are taken before the request, for use in the success
            // callback.
            int newLevel = Facility.Level + 1;
            var instance = AirbaseFacilitySiteMgr.Inst.FindFacility(Facility.Id);
            ProfileMgr.AirbaseProfile.UpgradeFacility(Facility, finishNow).OnRequestSuccess(t =>
            {
                GA.GameAnalysis.GA_AirbaseFacilityUpgrade(Facility, newLevel, diamond);
                // The start sound plays only for a normal upgrade, and only if the facility's
                // scene object was found.
                if (!finishNow && instance)
                {
                    UnitsAudioHelper.PlayClip("BuildAirbaseStart", instance.transform.position);
                }
                Hide();
            });
        }

        void OnTapUpgradeNow()
        {
            UpgradeNow();
        }

        void UpgradeNow(bool tipNoWorker = false)
        {
            // Level 0 or rebuild-needed facilities count as builds, and together with tipNoWorker
            // this picks one of four tip keys, each formatted with CostVal.
            bool isBuild = Facility.Level <= 0 || Facility.NeedRebuild;
            string tip = tipNoWorker ? (isBuild ? "CompleteBuild_Tip" : "CompleteUpgrade_Tip") : (isBuild ? "CompleteProjectBuild_Tip" : "CompleteProjectUpgrade_Tip");
            PayConfirmPage.ShowPayPage("FinishNow", LanguageManager.GetValue(tip, CostVal), string.Empty, () =>
            {
                PurchaseWorkflow.Inst.StartPurchase(new ResCost("diamond", CostVal), () => { DoUpgrade(true, CostVal); });
            }, new ResCost("diamond", CostVal), string.Empty, true);
        }

        void OnTapCancel()
        {
            Hide();
        }

        void OnTapInfo()
        {
            PageMgr.ShowPopPage<PopPage_AirbaseFacility>(PageParam.Hash("FacilityId", Facility.Id, "Level", Level));
        }
    }
}
