/*
 * Builds the data for the plane upgrade pop-up and performs the gold upgrade. RefreshPage reads
 * profile and config data for PlaneCode and fills every bound property. These cover the name and
 * icon (from a shown egg plane when there is one), the gold cost and its colour, the current and
 * next level and score, blueprint progress copied from a reused BlueprintItem, and an attribute
 * text. HandleTapUpgrade checks usability and blueprints and then starts the purchase. On a
 * successful server upgrade it broadcasts, shows tips and calls RefreshPage again. PlaneCode must
 * be set before RefreshPage, as PopPage_UpgradePlanePage does.
 */
using System;
using UnityEngine;
using Dravinix;
using System.Collections.Generic;

namespace VelviVo
{
	public class PopPage_UpgradePlanePageModel : AbstractModel
	{
		/// <summary>
		/// Created on the first RefreshPage and reused after that; its SetUp supplies the sprite
		/// and progress values that are copied into the bound properties.
		/// </summary>
		public BlueprintItem BpItem;
		public string PlaneCode;

		#region UIBinding Properties
		[UIBinding]
		public string Title { get; set; }

		[UIBinding]
		public string PlaneFullName { get; set; }

		[UIBinding]
		public int NeedGold { get; set; }

		[UIBinding]
		public Color NeedGoldTxtColor { get; set; }

		[UIBinding]
		public bool IsOwned { get; set; }

		[UIBinding]
		public bool IsMaxLevel { get; set; }

		[UIBinding]
		public string LevelFrom { get; set; }

		[UIBinding]
		public string LevelTo { get; set; }

		[UIBinding]
		public int ScoreFrom { get; set; }

		[UIBinding]
		public int ScoreTo { get; set; }

		[UIBinding]
		public string UpgradedExp { get; set; }

		[UIBinding]
		public string BtnSprite { get; set; }

		[UIBinding]
		public string Attr { get; set; }

		[UIBinding]
		public bool PlayEffect { get; set; }

		[UIBinding]
		public bool IsThemePlane { get; set; }

		[UIBinding]
		public string EggActIcon { get; set; }

		[UIBinding]
		public string PlaneSprite { get; set; }

		[UIBinding]
		public string CategorySprite { get; set; }

		[UIBinding]
		public float ProgressSlider { get; set; }

		[UIBinding]
		public string FillIcon { get; set; }

		[UIBinding]
		public string ProgressDesc { get; set; }

		[UIBinding]
		public Color ProgressColor { get; set; }

		[UIBinding]
		public bool HandleActive { get; set; }

		[UIBinding]
		public string HandleIcon { get; set; }

		[UIBinding]
		public string PlaneName { get; set; }

		#endregion

		public PopPage_UpgradePlanePageModel(AbstractPage basePage) : base(basePage)
		{
		}

		public void RefreshPage()
		{
			Title = Dravinix.LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("UpgradePlaneLevel"));
			IsThemePlane = Dravinix.CfgDataCollection.GetSeasonManualCfgData().IsSeasonThemePlane(PlaneCode);
			string eggPlaneCode = Dravinix.ProfileMgr.LocalUserProfile.GetShownEggPlane(PlaneCode, false);
			string actPlaneCode = string.Empty;
			// With no shown egg plane, the name and score come from PlaneCode itself. Otherwise
			// the egg plane's name, configured icon and score are used, while levels, costs and
			// blueprints still come from PlaneCode.
			if (eggPlaneCode.IsNullOrWhiteSpace())
			{
				PlaneFullName = Dravinix.LocalizeUtils.GetPlaneFullName(PlaneCode);
				EggActIcon = string.Empty;
				actPlaneCode = PlaneCode;
			}
			else
			{
				PlaneFullName = Dravinix.LocalizeUtils.GetPlaneFullName(eggPlaneCode);
				EggPlaneAttrAddCfgItem eggPlaneItem = CfgDataCollection.GetEggPlaneAttrAddCfgData().GetEggPlaneAttrAdd(eggPlaneCode);
				EggActIcon = eggPlaneItem.Icon;
				actPlaneCode = eggPlaneCode;
			}

			int curLevelMax = CfgDataCollection.GetPlaneUpgradeCfgData().GetPlaneMaxLevel(PlaneCode);
			int curLevel = ProfileMgr.PlaneLevelProfile.GetPlaneLevel(PlaneCode);
			int nextLevel = curLevel + 1;
			int needGold = CfgDataCollection.GetPlaneUpgradeCfgData().GetUpragdeGold(PlaneCode, curLevel);

			NeedGold = needGold;
			bool isGoldEnough = ResHelper.IsResEnough("gold", needGold, false);
			// White when the player holds at least needGold gold, red otherwise.
			NeedGoldTxtColor = isGoldEnough ? UnityEngine.Color.white : UIDataUtils.RED_TXT_COLOR;

            bool isOwned = ProfileMgr.PlaneProfile.IsPlaneOwned(PlaneCode);
			
			bool isExpPlane = Dravinix.ProfileMgr.SeasonManualProfile.IsPlaneExperiencing(PlaneCode);
			// A plane being experienced counts as owned for display and for BpItem.SetUp, but the
			// attribute branch below tests isOwned and isExpPlane separately.
			IsOwned = isOwned || isExpPlane;
			IsMaxLevel = curLevel >= curLevelMax;

			LevelFrom = LanguageManager.GetValue("Lev", curLevel);
			LevelTo = LanguageManager.GetValue("Lev", nextLevel);

			Dravinix.PlaneAttrCalc info;
			// The out calculator describes the plane at its current level, and setting it to
			// nextLevel and asking again gives the preview score. At level 4, for example,
			// ScoreFrom is the level-4 score and ScoreTo the level-5 score.
			ScoreFrom = (int)Dravinix.ProfileMgr.PlaneProfile.GetPlaneScore(actPlaneCode, out info, false);
			info.SetPlaneLevel(nextLevel);
			ScoreTo = (int)info.GetPlaneScore(Dravinix.PlaneScoreType.ToUser);

			UpgradedExp = LanguageManager.GetValue("ExpValue", CfgDataCollection.GetPlaneUpgradeCfgData().GetUpragdeExp(PlaneCode, curLevel));
			Dravinix.PlaneCategory category = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(PlaneCode);
			if (BpItem == null)
			{
				BpItem = new BlueprintItem();
			}
			BpItem.SetUp(PlaneCode, IsOwned, BlueprintTemplate.Blueprint);
			PlaneSprite = BpItem.PlaneSprite;
			CategorySprite = BpItem.CategorySprite;
			ProgressSlider = BpItem.ProgressSlider;
			FillIcon = BpItem.FillIcon;
			ProgressDesc = BpItem.ProgressDesc;
			ProgressColor = BpItem.ProgressColor;
			HandleActive = BpItem.HandleActive;
			HandleIcon = BpItem.HandleIcon;
			PlaneName = string.Empty;


			string attrDesc = string.Empty;

			// 每级增加属性
			bool hasEggPlane = (ProfileMgr.EggPlaneProfile.HasUsableEggPlane(PlaneCode));
			// Three cases. An owned, experienced or egg-holding plane below max level lists the
			// per-level gain as a percentage of each basic attribute. At max level it lists full
			// attribute values with tech and equipment applied. Any other plane lists level-1
			// values with no tech or equipment.
			if (isOwned || isExpPlane || hasEggPlane)
			{
				if (curLevel < curLevelMax)
				{
					Dictionary<PlaneAttrType, float> planeAttrDataDic = CfgDataCollection.GetPlaneUpgradeAttrCfgData().GetAddAttrDic(category, nextLevel);
					foreach (var attrData in planeAttrDataDic)
					{
						float basic = CfgDataCollection.GetPlaneBasicAttrCfgData().GetBasicAttr(attrData.Key);
						// A gain of 5 on a basic value of 200 gives 5 / 200 * 100 = 2.5 before
						// formatting.
						string percToString = Dravinix.UIDataUtils.FormatFloat2(attrData.Value / basic * 100f);
						attrDesc += Dravinix.LocalizeUtils.GetPlaneAttrName(attrData.Key) + " +" + percToString + "%\n";
					}
					// Green only when BpItem reports enough blueprints; at max level or for
					// unowned planes, BtnSprite keeps whatever value it had before.
					BtnSprite = BpItem.IsBpEnough ? "H_BTN_Green_S" : "H_BTN_Gray_S";
				}
				else
				{
					Dictionary<PlaneAttrType, float> planeAttrDataDic = CfgDataCollection.GetPlaneUpgradeAttrCfgData().GetAddAttrDic(category, curLevel);
					var planeAttrSheet = new PlaneAttrCalc();
					planeAttrSheet.SetPlane(PlaneCode);
					planeAttrSheet.SetTech(ProfileMgr.TechProfile.GetTechRecordDic(PlaneCode));
					planeAttrSheet.SetEquipment(ProfileMgr.EquipProfile.GetAllActiveEquipments(PlaneCode), ProfileMgr.EquipProfile.GetAllStrengthenEquipments(PlaneCode));
					planeAttrSheet.SetPlaneLevel(ProfileMgr.PlaneLevelProfile.GetPlaneLevel(PlaneCode));
					foreach (var attrData in planeAttrDataDic)
					{
						attrDesc += Dravinix.LocalizeUtils.GetPlaneAttrName(attrData.Key) + ": " + UIDataUtils.FormatFloat2(planeAttrSheet.GetAttr(attrData.Key)) + "\n";
					}
				}
			}
			else
			{
				Dictionary<PlaneAttrType, float> planeAttrDataDic = CfgDataCollection.GetPlaneUpgradeAttrCfgData().GetAddAttrDic(category, 1);
				var planeAttrSheet = new PlaneAttrCalc();
				planeAttrSheet.SetPlane(PlaneCode);
				planeAttrSheet.SetTech(null);
				planeAttrSheet.SetEquipment(null, null);
				planeAttrSheet.SetPlaneLevel(1);
				foreach (var attrData in planeAttrDataDic)
				{
					attrDesc += Dravinix.LocalizeUtils.GetPlaneAttrName(attrData.Key) + ": " + UIDataUtils.FormatFloat2(planeAttrSheet.GetAttr(attrData.Key)) + "\n";
				}
			}

			// Every line ends in a newline, so trimming drops the last one; an empty dictionary
			// leaves Attr empty.
			Attr = attrDesc.Trim('\n');
		}

		public void OnTapUpgrade()
		{
			HandleTapUpgrade("gold");
		}

		public void ClickSuperGold()
        {
			// The plane code is passed under the same "planeCode" key that
			// PopPage_UpgradeBySuperGold reads in OnBringIn.
			MonoSingletonAC<BubbleManager>.Inst.Show("SuperGoldBubble", BubbleDirection.STAR, PageParam.Hash("planeCode", PlaneCode));
		}

		private void ShowThemePlaneBubble()
		{
			PageHepler.ShowThemePlaneBubble(PlaneCode);
		}

		#region BUTTON
		/// <summary>
		/// OnTapUpgrade always passes "gold" as useResId; the "CJJB" branch below charges 1 unit
		/// instead of the configured gold.
		/// </summary>
		private void HandleTapUpgrade(string useResId)
		{
			if (!Dravinix.ProfileMgr.PlaneProfile.IsPlaneUsable(PlaneCode, true))
			{
				return;
			}
			int curLevel = Dravinix.ProfileMgr.PlaneLevelProfile.GetPlaneLevel(PlaneCode);
			// 判断蓝图是否足够
			int curBlueprint = Dravinix.ProfileMgr.BlueprintProfile.GetOwnBlueprint(PlaneCode);
			int upgradeBlueprint = Dravinix.CfgDataCollection.GetPlaneUpgradeCfgData().GetUpgradeBlueprint(PlaneCode, curLevel);
			// When the player lacks blueprints, the lack-blueprint pop-up opens and this page
			// closes with no purchase started.
			if (curBlueprint < upgradeBlueprint)
			{
				PageMgr.ShowPopPage("PopPage_LackBluePrint", PageParam.Hash("plane", PlaneCode));
				OnTapClose();
				return;
			}

			// The tutorial step completes on the tap itself, before the purchase has run or
			// succeeded.
			if (HangarGuider.Inst.CurStateIs(TutorialStep.L5_C_UPGRADE))
			{
				HangarGuider.Inst.CompleteCurrentState();
			}

			// Cleared before purchasing; the success callback sets it back to true just before
			// refreshing.
			if (PlayEffect)
			{
				PlayEffect = false;
			}

			int cost = 0;
			if (useResId == "CJJB")
            {
				cost = 1;
			}
			else
            {
				cost = CfgDataCollection.GetPlaneUpgradeCfgData().GetUpragdeGold(PlaneCode, curLevel);
			}
			ResCost price = new ResCost(useResId, cost);
			Singleton<PurchaseWorkflow>.Inst.StartPurchase(price,
				delegate
				{
					// Read before the upgrade request and compared in the score-change tip with
					// the score read after RefreshPage.
					int lastScore = Dravinix.ProfileMgr.PlaneProfile.GetPlaneScore(PlaneCode);
					ProfileMgr.PlaneLevelProfile.UpgradePlane(PlaneCode, useResId).OnRequestSuccess(delegate (JsonRPCResult t)
					{
						Dravinix.GameWatchdog.SeekEvent_PlayerUpgrade();
						Messenger<string>.Broadcast("PlaneLevelUpgraded", PlaneCode, MessengerMode.DONT_REQUIRE_LISTENER);
						Messenger<string>.Broadcast("UpgradePlaneSuccess", PlaneCode, MessengerMode.DONT_REQUIRE_LISTENER);
						Messenger.Broadcast("MSG_HanPlaneSort", MessengerMode.DONT_REQUIRE_LISTENER);

						// curLevel was read before the purchase, so the tip names the new level
						// and analytics records the old one.
						string tips = LanguageManager.GetValue("PlaneUpgrade", Dravinix.LocalizeUtils.GetPlaneFullName(PlaneCode), curLevel + 1);
						Dravinix.MonoSingletonAC<TipsMgr>.Inst.Create(tips, Dravinix.UIDataUtils.GREEN_TXT_COLOR);

						PlayEffect = true;
						Dravinix.UnitsAudioHelper.PlayUIClip("BPUpgrade", false);
						RefreshPage();

						GA.GameAnalysis.GA_UpgradePlane(price, PlaneCode, curLevel);

						int newScore = Dravinix.ProfileMgr.PlaneProfile.GetPlaneScore(PlaneCode);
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
		#endregion
	}
}
