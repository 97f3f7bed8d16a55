/*
 * Shows a confirmation pop-up that upgrades one plane by one level for a single unit of the "CJJB"
 * resource instead of gold. OnBringIn reads the plane code from the page parameters, and
 * RefreshData fills the bound fields from the level profile and the upgrade config. OnTapConfirm
 * runs the purchase and asks the level profile to upgrade. When that succeeds it broadcasts the
 * change, shows a tip, refreshes, logs analytics, closes the page and shows a score-change tip.
 */
using UnityEngine;
using DG.Tweening;
using Dravinix;
using GA;
using UnityEngine.UI;

namespace VelviVo
{
	public class PopPage_UpgradeBySuperGold : AbstractPage
	{
		[UIBinding]
		public string Title
		{
			get;
			set;
		}

		[UIBinding]
		public string PlaneName
		{
			get;
			set;
		}

		[UIBinding]
		public string UpgradeBlueprintProgressHint
		{
			get;
			set;
		}

		[UIBinding]
		public string CategorySprite
		{
			get;
			set;
		}

		[UIBinding]
		public string PlaneSprite
		{
			get;
			set;
		}

        [UIBinding]
        public int SaveGold { get; set; }

        [UIBinding]
        public bool PlayEffect { get; set; }

		[UIBinding]
		public bool IsMax { get; set; }

        private string planeCode;
        public override void OnCreate()
        {
			Title = Dravinix.LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("UseSuperGold"));
        }

        public override void OnBringIn()
        {
			// The "planeCode" parameter defaults to an empty string when missing, and RefreshData
			// reads all of its config and profile data for this code.
			planeCode = Param.TryPopGet<string>("planeCode", string.Empty);
			RefreshData();
        }

		private void RefreshData()
		{
			int curLevel = ProfileMgr.PlaneLevelProfile.GetPlaneLevel(planeCode);
			int planeMaxLevel = CfgDataCollection.GetPlaneUpgradeCfgData().GetPlaneMaxLevel(planeCode);
			PlaneCategory category = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(planeCode);
			// At or above the configured maximum level, the confirm tap does nothing and the
			// blueprint figure below switches to the category's max value.
			IsMax = curLevel >= planeMaxLevel;

			int upgradeBlueprint = CfgDataCollection.GetPlaneUpgradeCfgData().GetUpgradeBlueprint(planeCode, curLevel);
			if (IsMax)
            {
				upgradeBlueprint = CfgDataCollection.GetPlaneUpgradeCfgData().GetMaxBlueprint(category, curLevel);
            }

			// The same number appears on both sides of the slash; a requirement of 30 gives
			// "30/30".
			UpgradeBlueprintProgressHint = string.Format("{0}", upgradeBlueprint.ToString() + "/" + upgradeBlueprint.ToString());
			CategorySprite = Dravinix.UIDataUtils.GetBlueprintCategoryIcon(category);
			PlaneSprite = Dravinix.UIDataUtils.GetBlueprintPlaneTexturePath(planeCode);
			// SaveGold holds the gold that the normal upgrade would charge at the current level.
			SaveGold = CfgDataCollection.GetPlaneUpgradeCfgData().GetUpragdeGold(planeCode, curLevel);
		}

		private void OnTapConfirm()
		{
			if (!ProfileMgr.PlaneProfile.IsPlaneUsable(planeCode, true))
			{
				return;
			}
			if (IsMax)
			{
				return;
			}

			// Read before the purchase, so the success tip shows oldLevel + 1 and analytics
			// records the pre-upgrade level, even though RefreshData has already run by then.
			int oldLevel = ProfileMgr.PlaneLevelProfile.GetPlaneLevel(planeCode);
			ResCost price = new ResCost("CJJB", 1);
			Singleton<PurchaseWorkflow>.Inst.StartPurchase(price,
				delegate
				{
					// Captured before the upgrade request so the score tip can compare it with the
					// score read after success.
					int lastScore = Dravinix.ProfileMgr.PlaneProfile.GetPlaneScore(planeCode);
					ProfileMgr.PlaneLevelProfile.UpgradePlane(planeCode, "CJJB").OnRequestSuccess(delegate (Dravinix.JsonRPCResult t)
					{
						Dravinix.GameWatchdog.SeekEvent_PlayerUpgrade();
						Messenger<string>.Broadcast("PlaneLevelUpgraded", planeCode, MessengerMode.DONT_REQUIRE_LISTENER);
						Messenger<string>.Broadcast("UpgradePlaneSuccess", planeCode, MessengerMode.DONT_REQUIRE_LISTENER);
						Messenger.Broadcast("MSG_HanPlaneSort", MessengerMode.DONT_REQUIRE_LISTENER);

						string tips = LanguageManager.GetValue("PlaneUpgrade", Dravinix.LocalizeUtils.GetPlaneFullName(planeCode), oldLevel + 1);
						Dravinix.MonoSingletonAC<TipsMgr>.Inst.Create(tips, Dravinix.UIDataUtils.GREEN_TXT_COLOR);

						PlayEffect = true;
						Dravinix.UnitsAudioHelper.PlayUIClip("BPUpgrade", false);
						RefreshData();

						GA.GameAnalysis.GA_UpgradePlane(price, planeCode, oldLevel);

						// The page closes before the score tip opens, and newScore is read after
						// RefreshData, so it reflects the new level.
						OnTapClose();
						int newScore = Dravinix.ProfileMgr.PlaneProfile.GetPlaneScore(planeCode);
						PageMgr.ShowTipPage<PlaneScoreUpdateTip>(global::PageParam.Hash(new object[]
						{
							"last",
							lastScore,
							"new",
							newScore
						}));
					});
				}, null, null);
		}

	}
}
