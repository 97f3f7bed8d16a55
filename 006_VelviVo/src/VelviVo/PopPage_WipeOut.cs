/*
 * Shows a confirm dialog for a sweep (wipe-out) of a map building, listing the rewards it would
 * give. OnBringIn takes the confirm callback and building data from the page parameters, sets the
 * tip with today's remaining and maximum sweep counts, and builds the reward rows. Rows come from
 * the game mode's config rewards, scaled down, plus key bonus stars and scaled experience.
 * Confirming runs the callback and hides the page, and OnDismiss drops both references.
 */
using System.Collections.Generic;
using UGUIFrameWork;
using UGUIFrameWork.UIData;
using UIBinding;
using UnityEngine;
using Dravinix;
using Dravinix.Base.EF5;
using Dravinix.BaseUtility;
using Dravinix.BattleResultCalc;

namespace VelviVo
{
	public class PopPage_WipeOut : AbstractPage
	{
		#region UIBinding
		private readonly BoolProperty _privateSilenceProperty= new BoolProperty();
		public bool Silence { get => _privateSilenceProperty.GetValue(); set => _privateSilenceProperty.SetValue(value); }

		private readonly BoolProperty _privateCloseVisibleProperty= new BoolProperty();
		public bool CloseVisible { get => _privateCloseVisibleProperty.GetValue(); set => _privateCloseVisibleProperty.SetValue(value); }

		private readonly Property<string> _privateTitleProperty= new Property<string>();
		public string Title { get => _privateTitleProperty.GetValue(); set => _privateTitleProperty.SetValue(value); }

		public Collection<WipeOutRewardItem> RewardList { get; } = new ();

		private readonly Property<string> _privateTipProperty= new Property<string>();
		public string Tip { get => _privateTipProperty.GetValue(); set => _privateTipProperty.SetValue(value); }
        #endregion
        /// <summary>
        /// Both are set on each bring-in and cleared on dismiss, so nothing carries over between
        /// opens.
        /// </summary>
        private MapBuilding_Common _buildingData;
        private System.Action onTapWipeOutCallback;
        
        public void OnTapConfirm()
        {
            // The callback runs before Hide, so it can still act while the page is visible.
            onTapWipeOutCallback?.Invoke();
            Hide(true);
        }

        public override void OnCreate()
        {
            Title = LanguageManager.GetValue("DTN_SD");
            CloseVisible = true;
        }

        public override void OnBringIn()
        {
            onTapWipeOutCallback = Param.TryPopGet<System.Action>("tapWipOut");
            _buildingData = Param.TryPopGet<MapBuilding_Common>("buildingData");
            // The first number is today's remaining sweep count and the second is the daily
            // maximum.
            Tip = LanguageManager.GetValue("今日剩余扫荡次数：{0}/{1}", ProfileMgr.MapBuildingProfile.GetLeftWipeOutCount(), MapBuildingProfile.MaxWipeOutCountDaily);
            RefreshRewards();
        }
        
        private void RefreshRewards()
        {
            var index = 0;
            // Without building data the index stays 0 and every old row is removed.
            if(_buildingData != null)
            {
                var level = _buildingData.MatchLevel;
                var resScale = CfgDataCollection.GetMiscCfgData().WipeOutResScale;
                var costList = GetCfgRewardList(_buildingData.GameMode, level);
                if(costList != null)
                {
                    foreach (var cost in costList)
                    {
                        // Only money resources from the config list are shown; other reward types
                        // are skipped.
                        if (ResId.IsMoneyResource(cost.CostType))
                        {
                            var item = UIBindingHelper.GetItem<WipeOutRewardItem>(index++, RewardList);
                            // The scaled value goes into a new ResCost, so the config's own object
                            // keeps its amount. Rounding is up, so 15 × 0.5 becomes 8.
                            item.SetUp(new ResCost(cost.CostType, Mathf.CeilToInt(cost.CostValue * resScale)));
                        }
                    }
                }
                // Key bonus stars are shown unscaled, and only when the mode gives any.
                var starNum = BattleResultCalc_MapMode.CalcKeyBonusStar(_buildingData.GameMode);
                if (starNum > 0)
                {
                    var keyStarItem = UIBindingHelper.GetItem<WipeOutRewardItem>(index++, RewardList);
                    keyStarItem.SetUp(new ResCost("KeyBonusStar", starNum));
                }
                var exp = CfgDataCollection.GetExpCfgData().GetRewardExp(_buildingData.GameMode, level);
                if (exp > 0)
                {
                    var expItem = UIBindingHelper.GetItem<WipeOutRewardItem>(index++, RewardList);
                    // Experience is scaled like the money rewards and rounded up, so 25 × 0.5
                    // shows as 13.
                    expItem.SetUp(new ResCost("exp", Mathf.CeilToInt(exp * resScale)));
                }
            }
            // Receives the number of rows filled in this pass so rows left from an earlier
            // building are dropped.
            PageHepler.RemoveMoreoutItem(index, RewardList);
        }


        /// <summary>
        /// Picks the reward list from the config table for the building's game mode at the given
        /// level; any other mode returns null, so only stars and experience can appear.
        /// </summary>
        private List<ResCost> GetCfgRewardList(GameMode gameMode, int level)
        {
            switch(gameMode)
            {
                case GameMode.Map_Defence:
                    return CfgDataCollection.GetMapDefenceDataMgr().GetDefenceData(level).reward;
                case GameMode.Map_Duel:
                    return CfgDataCollection.GetMapDuelDataMgr().GetDuelData(level).reward;
                case GameMode.Map_Survival:
                    return CfgDataCollection.GetMapSurvivalDataMgr().GetSurvivalData(level).reward;
                case GameMode.Map_Blitz:
                    return CfgDataCollection.GetMapBlitzDataMgr().GetBlitzData(level).reward;
                case GameMode.Map_Sweep:
                    return CfgDataCollection.GetMapSweepDataMgr().GetSweepData(level).reward;
                case GameMode.Map_Pilotless:
                    return CfgDataCollection.GetMapPilotlessDataMgr().GetPilotlessData(level).reward;
                case GameMode.Map_AirRaid:
                    return CfgDataCollection.GetMapAirRaidDataMgr().GetAirRaidData(level).reward;
                case GameMode.Map_Boss:
                    return CfgDataCollection.GetMapBossDataMgr().GetBossData(level).reward;
                default:
                    return null;
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            _buildingData = null;
            onTapWipeOutCallback = null;
        }
    }
}
