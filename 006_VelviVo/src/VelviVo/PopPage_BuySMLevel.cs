/*
 * Popup for buying one season-manual level with diamonds. OnCreate loads the title and both
 * configs once. OnBringIn resolves the season, derives the current and next level from the profile
 * score, and sets the price. OnTapConfirm checks the level cap and season end, runs the diamond
 * purchase, and only inside its callback sends the level purchase request. On success that request
 * shows the treasure tip if needed, notifies SeasonManualPage and analytics, then hides the popup.
 */
using VelviVo;
using cfgdata;
using UnityEngine;
using UIBinding;
using VelviVo;
using Dravinix;

namespace VelviVo
{
	using GAM = GA.GameAnalysis;
    public class PopPage_BuySMLevel : AbstractPage
    {
		private SeasonManualCfgSeason season;
		private SeasonManualRewardCfgData rwdCfg;
		private SeasonManualCfgData sznManCfg;
		private int maxLevel;
		private int curLevel;

		public string Title
		{
			get { return _privateTitleProperty.GetValue(); }
			set { _privateTitleProperty.SetValue(value, false); }
		}
        private readonly Property<string> _privateTitleProperty = new Property<string>();
		public int NextLevel
		{
			get { return _privateNextLevelProperty.GetValue(); }
			set { _privateNextLevelProperty.SetValue(value, false); }
		}
        private readonly IntProperty _privateNextLevelProperty = new IntProperty();
		public int CostVal
		{
			get { return _privateCostValProperty.GetValue(); }
			set { _privateCostValProperty.SetValue(value, false); }
		}
        private readonly IntProperty _privateCostValProperty = new IntProperty();
		public bool MoneyEnough
		{
			get { return _privateMoneyEnoughProperty.GetValue(); }
			set { _privateMoneyEnoughProperty.SetValue(value, false); }
		}
        private readonly BoolProperty _privateMoneyEnoughProperty = new BoolProperty();
		public int SeasonId
		{
			get { return _privateSeasonIdProperty.GetValue(); }
			set { _privateSeasonIdProperty.SetValue(value, false); }
		}
        private readonly IntProperty _privateSeasonIdProperty = new IntProperty();

		public override void OnCreate()
		{
			this.Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("GuideLevel"));
			this.rwdCfg = CfgDataCollection.GetSeasonManualRewardCfgData();
			this.sznManCfg = CfgDataCollection.GetSeasonManualCfgData();
		}

		public override void OnBringIn()
		{
			double timestamp = TimeManager.Inst.ServerTimestamp;
			this.season = this.sznManCfg.GetSeasonAtGivenTime(timestamp);
            // Falls back to the season saved in the profile when no season covers the current
            // server time. At least one lookup must return a season, because its id is read
            // without a check.
            if(this.season == null)
            {
                this.season = this.sznManCfg.GetSeasonById(ProfileMgr.SeasonManualProfile.GetSeasonId());
            }
			int curScore = ProfileMgr.SeasonManualProfile.GetCurrentScore();
			this.SeasonId = this.season.id;
			this.maxLevel = this.rwdCfg.GetMaxLevel(this.SeasonId);
			this.curLevel = this.rwdCfg.GetLevel(this.SeasonId, curScore);
			// For example, a score that maps to level 7 offers level 8.
			this.NextLevel = this.curLevel + 1;
			RefreshPrice();
		}

		private void RefreshPrice()
		{
			// The price is a flat per-level diamond cost from config, the same whichever level is
			// bought.
			this.CostVal = this.sznManCfg.DiamondPerLev;
			this.MoneyEnough = ResHelper.IsResEnough("diamond", this.CostVal);
		}

		private void OnTapConfirm()
		{
			// With maxLevel 50 and curLevel 50, NextLevel is 51, so the tap returns with no tip
			// shown.
			if (this.NextLevel > this.maxLevel)
			{
				return;
			}

			if (this.season == null)
			{
				MonoSingletonAC<TipsMgr>.Inst.Create("EventEnd");
				return;
			}

			if (this.season.closeTimestamp - TimeManager.Inst.ServerTimestamp < 0)
			{
				MonoSingletonAC<TipsMgr>.Inst.Create("EventEnd");
				return;
			}

			// Captured before the purchase callbacks run, so they report the level the purchase
			// started from; analytics gets oldLevel + 1, the level bought.
			int oldLevel = this.curLevel;
			var costRes = new ResCost("diamond", this.CostVal);
			Singleton<PurchaseWorkflow>.Inst.StartPurchase(costRes, () =>
			{
				ProfileMgr.SeasonManualProfile.PurchaseLevel().OnRequestSuccess((t) =>
				{
					if (ProfileMgr.SeasonManualProfile.IsTreasureOpen())
					{
						PageMgr.ShowTipPage("TipPage_TreasureOpen");
					}

					if (PageMgr.IsPageActive("SeasonManualPage"))
					{
						(PageMgr.GetExistedPage("SeasonManualPage") as SeasonManualPage).OnPurchaseLevelSuccess(oldLevel);
					}

					GAM.GA_SeasonManualBuyLevel(oldLevel + 1);
					this.Hide();
				});
			});
		}
    }
}
