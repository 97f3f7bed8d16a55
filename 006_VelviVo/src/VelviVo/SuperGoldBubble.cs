/*
 * Shows a popup bubble for spending a super-gold resource on a plane upgrade. OnBringIn reads the
 * plane code and computes the stock text and the CanUse flag. OnTapUse then either explains why
 * the resource can't be used or swaps the upgrade page for the super-gold upgrade page.
 */
namespace VelviVo
{
	using global::UnityEngine;
	using global::UnityEngine.UI;
	using global::Dravinix;

	public class SuperGoldBubble : AbstractBubble
	{
		public bool CanUse
		{
			get
			{
				return this._privateCanUseProperty.GetValue();
			}
			set
			{
				this._privateCanUseProperty.SetValue(value, false);
			}
		}

		public string AmtStr
		{
			get
			{
				return this._privateAmtStrProperty.GetValue();
			}
			set
			{
				this._privateAmtStrProperty.SetValue(value, false);
			}
		}

		public override void OnBringIn()
		{
			base.OnBringIn();
			this.planeCode = Param.TryPopGet<string>("planeCode", string.Empty);
			int limitAmount = CfgDataCollection.GetBpPropMiscCfgData().GetLimitAmount("CJJB", Singleton<UserProfile>.Inst.Level);
			this.sGoldAmt = ResHelper.GetResAmount("CJJB");
			// With 3 held and a limit of 10, the text is the localized label followed by "3/10";
			// the limit depends on the player's level.
			this.AmtStr = LanguageManager.GetAddColonValue("StockAmount", AppendPos.Tail) + string.Format("{0}/{1}", this.sGoldAmt, limitAmount);
			int planeLevel = ProfileMgr.PlaneLevelProfile.GetPlaneLevel(this.planeCode);
			int ownBlueprint = ProfileMgr.BlueprintProfile.GetOwnBlueprint(this.planeCode);
			int upgradeBlueprint = CfgDataCollection.GetPlaneUpgradeCfgData().GetUpgradeBlueprint(this.planeCode, planeLevel);
			// Usable only with at least one unit held and enough owned blueprints for the upgrade
			// requirement at the plane's current level; e.g. 5 owned against 8 required gives
			// false.
			this.CanUse = (this.sGoldAmt > 0 && ownBlueprint >= upgradeBlueprint);
		}

		public override void PlaceArrowAndBody()
		{
		}

		public void OnTapUse()
		{
			if (!this.CanUse)
			{
				// The tip tells apart the two reasons CanUse can be false, checking stock first.
				if (this.sGoldAmt <= 0)
				{
					MonoSingletonAC<TipsMgr>.Inst.Create("NoSuperGoldTip");
				}
				else
				{
					MonoSingletonAC<TipsMgr>.Inst.Create("NeedMoreBp", UIDataUtils.RED_TXT_COLOR);
				}
			}
			else
			{
				PageMgr.Hide("PopPage_UpgradePlanePage", true, true);
				PageMgr.ShowTipPage("PopPage_UpgradeBySuperGold", PageParam.Hash(new object[]
				{
					"planeCode",
					this.planeCode
				}));
			}
		}

		private string planeCode;

		private int sGoldAmt;

		private readonly UIBinding.BoolProperty _privateCanUseProperty = new UIBinding.BoolProperty();

		private readonly UIBinding.Property<string> _privateAmtStrProperty = new UIBinding.Property<string>();
	}
}
