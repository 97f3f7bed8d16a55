/*
 * Binds one featured plane offer in the store. SetUp takes a PlaneEtcInfo, stores its ID in
 * planeCode, and fills the name, textures, blueprint count, scale and buy, own and refresh flags
 * from ProfileMgr and CfgDataCollection. Click, OnTapPracticePlane, ShowThemePlaneBubble and
 * OnTapRefresh all act on that planeCode, so SetUp must run first; before it, planeCode is an
 * empty string. Click either explains why the plane cannot be bought or opens a gift info popup
 * whose buy action runs the purchase workflow and then the plane purchase request. OnTapRefresh
 * swaps the featured plane for free or for 20 diamonds.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class PushPlaneItem : BaseStoreItem
    {
        private readonly UIBinding.BoolProperty _privateIsThemePlaneProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.Property<string> _privatePlaneBKGProperty = new UIBinding.Property<string>();
private readonly UIBinding.Property<string> _privateShortNameProperty = new UIBinding.Property<string>();
        private readonly UIBinding.IntProperty _privateBlueprintProperty = new UIBinding.IntProperty();

		private readonly UIBinding.Property<string> _privateBlueprintIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateScaleProperty = new UIBinding.Property<string>();
        private readonly UIBinding.BoolProperty _privateIsBuyProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.BoolProperty _privateIsCanRefreshProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.BoolProperty _privateIsStoreBasePageProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.Property<string> _privateIconCategoryProperty = new UIBinding.Property<string>();
        /// <summary>
        /// Own and IsBuy are kept apart: a push plane can be bought but not owned, a case Click
        /// reports with PurchaseSoldPlaneMsg.
        /// </summary>
        private readonly UIBinding.BoolProperty _privateOwnProperty = new UIBinding.BoolProperty();

		/// <summary>
		/// Set by SetUp from planeInfo.ID; every tap handler looks the plane up by this code.
		/// </summary>
		private string planeCode = string.Empty;

		public override void Click()
		{
            // An owned season theme plane stops here with an AlreadyOwnedPlane tip, before the
            // push-plane buy record is checked.
            if (CfgDataCollection.GetSeasonManualCfgData().IsSeasonThemePlane(planeCode))
            {
				if (ProfileMgr.PlaneProfile.IsPlaneOwned(planeCode))
				{
					MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("AlreadyOwnedPlane"), Color.white);
					return;
				}
			}

            // A push plane that is already bought shows AlreadyOwnedPlane when the plane is owned,
            // and PurchaseSoldPlaneMsg when it is not.
            if (ProfileMgr.PushPlaneProfile.IsPushPlaneBuyed(planeCode))
            {
                if (ProfileMgr.PlaneProfile.IsPlaneOwned(planeCode))
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("AlreadyOwnedPlane"), Color.white);
                }
                else
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("PurchaseSoldPlaneMsg"), Color.white);
                }
            }
            else
            {
                var planeInfo = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planeCode);
                // The popup lists what is bought: the plane itself with amount 1 under FJ, and its
                // blueprints under LT with planeInfo.GiveBlueprint as the amount.
                var goodsItem = new List<RewardContentItem>(2)
                {
                    new RewardContentItem("FJ", planeCode, 1),
                    new RewardContentItem("LT", planeCode, planeInfo.GiveBlueprint),
                };

                // GetPurchaseInfo fills buyType and cost through ref, using the user level, the
                // current season medal and the three profile checks passed as delegates. cost
                // starts as an empty resource and buyType as 0.
                var cost = ResHelper.CreateEmptyRes();
                var buyType = 0;
                CfgDataCollection.GetPlaneEtcInfoCfgData().GetPurchaseInfo(planeCode, Singleton<UserProfile>.Inst.Level, ProfileMgr.MedalProfile.GetCurrentSeasonMedal(), ref buyType, ref cost,
                                                        ProfileMgr.GameEtcProfile.IsSelledPlane, ProfileMgr.PlaneProfile.IsPlaneOwned, ProfileMgr.MapBuildingProfile.IsKilledBoss);

                // When buyType stays at 0 or below, no popup opens and the tap has no visible
                // effect.
                if (buyType > 0)
                {
                    // The popup shows planeInfo.Cost, while StartPurchase is given the cost from
                    // GetPurchaseInfo. buyType is passed on to PurchasePushPlane and to the
                    // analytics call.
                    var buyData = new BuyData(planeInfo.Cost, () =>
                                              {
                                                  // PurchasePushPlane is requested only inside the
                                                  // StartPurchase callback. The success tip, reward
                                                  // display, saved show code and analytics calls all
                                                  // run only in OnRequestSuccess.
                                                  Singleton<PurchaseWorkflow>.Inst.StartPurchase(cost, () =>
                                                                                                 {
                                                                                                     ProfileMgr.PlaneProfile.PurchasePushPlane(planeCode, buyType)
                                                                                                               .OnRequestSuccess(task =>
                                                                                                                                 {
                                                                                                                                     Messenger<string>.Broadcast("PurchasePlaneSuccess", planeCode);
                                                                                                                                     MonoSingletonAC<TipsMgr>.Inst.Create("PurchaseSuccess", Color.white);
                                                                                    
                                                                                                                                     // The reward display repeats the FJ and LT entries,
                                                                                                                                     // reading GiveBlueprint from the config again.
                                                                                                                                     PageHepler.Workflow_ShowRewardBalance(new List<RewardContentItem>
                                                                                                                                                                           {
                                                                                                                                                                               new RewardContentItem("FJ",
                                                                                                                                                                                                     planeCode,
                                                                                                                                                                                                     1),
                                                                                                                                                                               new RewardContentItem("LT",
                                                                                                                                                                                                     planeCode,
                                                                                                                                                                                                     CfgDataCollection.GetPlaneEtcInfoCfgData()
                                                                                                                                                                                                                      .GetPlaneEtcInfo(planeCode)
                                                                                                                                                                                                                      .GiveBlueprint),
                                                                                                                                                                           });
                                                                                                                                     PopPage_Store.SaveShowPlaneCode(planeCode);
                                                                                                                                     GA.GameAnalysis.GA_PurchasePlane(cost, planeCode, buyType);
                                                                                                                                     GA.GameAnalysis.GA_OwnerPlane(planeCode);
                                                                                                                                 });
                                                                                                 }, null, null);
                                              });
                PageMgr.ShowPopPage("PopPage_StoreGiftInfo", PageParam.Hash("GoodsItem", goodsItem,
                                                                             "BuyData", buyData));
            }
        }
        }

		public void OnTapPracticePlane()
		{
			// Only theme planes respond. The main page is shown first, then FocusPlane gets
			// planeCode and the local profile's egg plane for it.
			if (IsThemePlane)
			{
                PageMgr.ShowBasePage("MainPage");
				MonoSingleton<Han>.Inst.FocusPlane(planeCode, ProfileMgr.LocalUserProfile.GetEggPlane(planeCode));
			}
		}

		public void ShowThemePlaneBubble()
		{
			PageHepler.ShowThemePlaneBubble(planeCode);
		}

		public bool IsThemePlane
		{
			get { return _privateIsThemePlaneProperty.GetValue(); }
			set { _privateIsThemePlaneProperty.SetValue(value); }
		}

		public string PlaneBKG
		{
			get { return _privatePlaneBKGProperty.GetValue(); }
			set { _privatePlaneBKGProperty.SetValue(value); }
		}
		public string ShortName
		{
			get { return _privateShortNameProperty.GetValue(); }
			set { _privateShortNameProperty.SetValue(value); }
		}

		public int Blueprint
		{
			get { return _privateBlueprintProperty.GetValue(); }
			set { _privateBlueprintProperty.SetValue(value); }
		}

		public string BlueprintIcon
		{
			get { return _privateBlueprintIconProperty.GetValue(); }
			set { _privateBlueprintIconProperty.SetValue(value); }
		}

		public string Scale
		{
			get { return _privateScaleProperty.GetValue(); }
			set { _privateScaleProperty.SetValue(value); }
		}

		public bool IsBuy
		{
			get { return _privateIsBuyProperty.GetValue(); }
			set { _privateIsBuyProperty.SetValue(value); }
		}

		public bool IsCanRefresh
		{
			get { return _privateIsCanRefreshProperty.GetValue(); }
			set { _privateIsCanRefreshProperty.SetValue(value); }
		}

		public bool IsStoreBasePage
		{
			get { return _privateIsStoreBasePageProperty.GetValue(); }
			set { _privateIsStoreBasePageProperty.SetValue(value); }
		}

		public string IconCategory
		{
			get { return _privateIconCategoryProperty.GetValue(); }
			set { _privateIconCategoryProperty.SetValue(value); }
		}

		public bool Own
		{
			get { return _privateOwnProperty.GetValue(); }
			set { _privateOwnProperty.SetValue(value); }
		}

		public void SetUp(PlaneEtcInfo planeInfo, bool isStoreBasePage = false)
		{

			ResCost cost = planeInfo.Cost;

			planeCode = planeInfo.ID;

			// planeCode must be set before these profile lookups, since each of them reads it.
			IsBuy = ProfileMgr.PushPlaneProfile.IsPushPlaneBuyed(planeCode);
			Own = ProfileMgr.PlaneProfile.IsPlaneOwned(planeCode);
			if(CfgDataCollection.GetSeasonManualCfgData().IsSeasonThemePlane(planeCode))//主题飞机
			{
				//未拥有主题飞机，显示解锁价格
				SetUp(cost,!Own);
			}
			else
			{
				// Ordinary push planes pass !IsBuy instead, so for them the flag follows the push
				// purchase record rather than ownership.
				SetUp(cost,!IsBuy);
			}

			planeCode = planeInfo.ID;
			float scale = planeInfo.Scale;
			int blueprint = planeInfo.GiveBlueprint;
			ProfileMgr.PushPlaneProfile.GetPushPlaneState();

			// Theme status is read again here to drive the IsThemePlane binding that
			// OnTapPracticePlane checks.
			IsThemePlane = CfgDataCollection.GetSeasonManualCfgData().IsSeasonThemePlane(planeCode);
			// Refresh is allowed only when the push-plane profile reports neither IsOnlyPushPlane
			// nor IsFullPushPlane. When it is not allowed, OnTapRefresh uses the same two flags to
			// pick its message.
			IsCanRefresh = !ProfileMgr.PushPlaneProfile.IsOnlyPushPlane && !ProfileMgr.PushPlaneProfile.IsFullPushPlane;
			IsStoreBasePage = isStoreBasePage;

			ItemName = LocalizeUtils.GetPlaneName(planeCode);
			ShortName = LocalizeUtils.GetPlaneShortName(planeCode);
			PlaneBKG = UIDataUtils.GetPushPlaneTextureName(planeCode);
			ItemIcon = UIDataUtils.GetPlaneTexturePath(planeCode);
			Blueprint = blueprint;
			BlueprintIcon = UIDataUtils.GetBlueprintPlaneTexturePath(planeCode);
			// The scale text is the plane's float scale formatted with ToString and then used as a
			// LanguageManager key.
			Scale = LanguageManager.GetValue(scale.ToString());
			IconCategory = UIDataUtils.GetBlueprintCategoryIcon(planeInfo.Category);
		}

		public void OnTapRefresh()
		{
			// When refresh is blocked, the only-push-plane case gets a NoMorePushPlaneTip tip, and
			// any other blocked case opens PopPage_PushPlaneTipPage.
			if (!IsCanRefresh)
			{
				if (ProfileMgr.PushPlaneProfile.IsOnlyPushPlane)
				{
					MonoSingletonAC<TipsMgr>.Inst.Create("NoMorePushPlaneTip", Color.white);
				}
				else
				{
					PageMgr.ShowPopPage("PopPage_PushPlaneTipPage", null);
				}
			}
			else
			{
				// With no free refreshes left, a refresh costs 20 diamonds. The pay confirm page's
				// callback starts the purchase, and ManualFresh runs only in its success callback.
				if (ProfileMgr.PushPlaneProfile.FreeRefreshCnt <= 0)
				{
					ResCost price = new ResCost("diamond", 20);
					PayConfirmPage.ShowPayPage("ChangePlaneTitle", "ChangeFeaturedPlaneConfirmMsg", string.Empty, () => {
						Singleton<PurchaseWorkflow>.Inst.StartPurchase(price, () =>
						{
							ProfileMgr.PushPlaneProfile.ManualFresh();
							MonoSingletonAC<TipsMgr>.Inst.Create("RefreshedSuccessful", Color.white);
						}, null, null);			
					}, price, string.Empty, true, true);
				}
				else
				{
					// A free refresh only asks for confirmation and calls ManualFresh from the Ok
					// callback, with no purchase step.
					DialogPage.Show("ChangePlaneTitle", "FreeRefreshPlaneConfirmMsg", null, "Ok" , () => {
						ProfileMgr.PushPlaneProfile.ManualFresh();
						MonoSingletonAC<TipsMgr>.Inst.Create("RefreshedSuccessful", Color.white);
					}, true, true);
				}
			}
		}
	}
}
