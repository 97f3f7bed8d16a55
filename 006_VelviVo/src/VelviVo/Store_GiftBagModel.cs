/*
 * A bindable view model for the store's gift-bag page. Most offers are described by three values:
 * an open flag, a time string and a collection of items. The season manual and the free festival
 * gift also carry extra display values. Each public property reads and writes a readonly binding
 * object, and each collection is exposed only through a getter. None of these values are filled in
 * by this class. Its tap and purchase methods read config and profile state directly, then send a
 * request, start an in-app purchase, open a page or show a tip.
 */
using UIBinding;
using Dravinix;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace VelviVo
{
    /// <summary>
    /// Every binding object below is created inline when the model is built, so all properties and
    /// collections exist as soon as the constructor returns.
    /// </summary>
    public class Store_GiftBagModel : AbstractModel
    {
        /// <summary>
        /// Hands the owning page to AbstractModel. Nothing else needs setting, because every
        /// backing object is initialized at its declaration.
        /// </summary>
        public Store_GiftBagModel(AbstractPage basePage) : base(basePage) { }

        /// <summary>
        /// Each backing object is readonly, so any holder of the reference keeps the same object
        /// for the model's whole life. Only its value changes, through SetValue.
        /// </summary>
        private readonly Property<string> _privateSeasonManualTimeProperty = new();
        public string SeasonManualTime
        {
            get => _privateSeasonManualTimeProperty.GetValue();
            set => _privateSeasonManualTimeProperty.SetValue(value);
        }
        private readonly BoolProperty _privateSeasonManualOpenProperty = new();
        public bool SeasonManualOpen
        {
            get => _privateSeasonManualOpenProperty.GetValue();
            set => _privateSeasonManualOpenProperty.SetValue(value);
        }
        /// <summary>
        /// Scale is held as a string rather than a number. Whoever sets it decides the format.
        /// </summary>
        private readonly Property<string> _privateSMScaleProperty = new();
        public string SMScale
        {
            get => _privateSMScaleProperty.GetValue();
            set => _privateSMScaleProperty.SetValue(value);
        }
        private readonly Property<string> _privateSMPriceProperty = new();
        public string SMPrice
        {
            get => _privateSMPriceProperty.GetValue();
            set => _privateSMPriceProperty.SetValue(value);
        }
        /// <summary>
        /// Stored as an int through IntProperty, unlike the string-typed values beside it.
        /// </summary>
        private readonly IntProperty _privateSMIdProperty = new();
        public int SMId
        {
            get => _privateSMIdProperty.GetValue();
            set => _privateSMIdProperty.SetValue(value);
        }
        private readonly Property<string> _privateSMAvatarProperty = new();
        public string SMAvatar
        {
            get => _privateSMAvatarProperty.GetValue();
            set => _privateSMAvatarProperty.SetValue(value);
        }
        /// <summary>
        /// Plain bool flag with the same get/set pattern. Nothing in this class reads it to choose
        /// a branch.
        /// </summary>
        private readonly BoolProperty _privateIsSpecialSeasonProperty = new();
        public bool IsSpecialSeason
        {
            get => _privateIsSpecialSeasonProperty.GetValue();
            set => _privateIsSpecialSeasonProperty.SetValue(value);
        }
        private readonly Property<string> _privateFestivalGiftTimeProperty = new();
        public string FestivalGiftTime
        {
            get => _privateFestivalGiftTimeProperty.GetValue();
            set => _privateFestivalGiftTimeProperty.SetValue(value);
        }
        /// <summary>
        /// Built on the generic Property&lt;bool&gt;, while many neighbouring flags use
        /// BoolProperty. Callers see a plain bool either way.
        /// </summary>
        private readonly Property<bool> _privateFestivalSaleOpenProperty = new();
        public bool FestivalSaleOpen
        {
            get => _privateFestivalSaleOpenProperty.GetValue();
            set => _privateFestivalSaleOpenProperty.SetValue(value);
        }
        /// <summary>
        /// Only a getter is exposed, so callers change this collection's contents in place. They
        /// cannot swap it for a new instance.
        /// </summary>
        private readonly Collection<FestivalGiftItem> _privateFestivalGiftItemList = new();
        public Collection<FestivalGiftItem> FestivalGiftItemList => _privateFestivalGiftItemList;
        private readonly Property<bool> _privateReviewFestivalOpenProperty = new();
        public bool ReviewFestivalOpen
        {
            get => _privateReviewFestivalOpenProperty.GetValue();
            set => _privateReviewFestivalOpenProperty.SetValue(value);
        }
        /// <summary>
        /// A second list of the same FestivalGiftItem type, kept apart from FestivalGiftItemList
        /// and paired with ReviewFestivalOpen.
        /// </summary>
        private readonly Collection<FestivalGiftItem> _privateReviewFestivalGiftItemList = new();
        public Collection<FestivalGiftItem> ReviewFestivalGiftItemList => _privateReviewFestivalGiftItemList;
        /// <summary>
        /// Display state only. OnTapFreeFestivalGift does not read this flag or
        /// FreeFestivalGiftCanBuy, and works out availability again from config and profile.
        /// </summary>
        private readonly BoolProperty _privateHasFreeFestivalGiftProperty = new();
        public bool HasFreeFestivalGift
        {
            get => _privateHasFreeFestivalGiftProperty.GetValue();
            set => _privateHasFreeFestivalGiftProperty.SetValue(value);
        }
        private readonly BoolProperty _privateFestivalGiftOpenProperty = new();
        public bool FestivalGiftOpen
        {
            get => _privateFestivalGiftOpenProperty.GetValue();
            set => _privateFestivalGiftOpenProperty.SetValue(value);
        }
        private readonly Property<string> _privateFestivalGiftTitleProperty = new();
        public string FestivalGiftTitle
        {
            get => _privateFestivalGiftTitleProperty.GetValue();
            set => _privateFestivalGiftTitleProperty.SetValue(value);
        }
        /// <summary>
        /// Diamond and gold amounts for the free festival gift are separate int properties, both
        /// defaulting to whatever IntProperty starts with.
        /// </summary>
        private readonly IntProperty _privateFreeFestivalGiftDiamondProperty = new();
        public int FreeFestivalGiftDiamond
        {
            get => _privateFreeFestivalGiftDiamondProperty.GetValue();
            set => _privateFreeFestivalGiftDiamondProperty.SetValue(value);
        }
        private readonly IntProperty _privateFreeFestivalGiftGoldProperty = new();
        public int FreeFestivalGiftGold
        {
            get => _privateFreeFestivalGiftGoldProperty.GetValue();
            set => _privateFreeFestivalGiftGoldProperty.SetValue(value);
        }
        private readonly BoolProperty _privateFreeFestivalGiftCanBuyProperty = new();
        public bool FreeFestivalGiftCanBuy
        {
            get => _privateFreeFestivalGiftCanBuyProperty.GetValue();
            set => _privateFreeFestivalGiftCanBuyProperty.SetValue(value);
        }
        private readonly Property<string> _privateActIconProperty = new();
        public string ActIcon
        {
            get => _privateActIconProperty.GetValue();
            set => _privateActIconProperty.SetValue(value);
        }
        /// <summary>
        /// A Vector3 scale for the activity icon, while SMScale above is a string.
        /// </summary>
        private readonly Vector3Property _privateActIconScaleProperty = new();
        public Vector3 ActIconScale
        {
            get => _privateActIconScaleProperty.GetValue();
            set => _privateActIconScaleProperty.SetValue(value);
        }
        /// <summary>
        /// Claims the free festival gift. It reads the festival gift config for the active gift and
        /// checks IsFestival on it. It then asks the IAP record profile whether the gift with that
        /// id can still be taken. The claim request goes out only when both checks pass. For
        /// example, inside a festival with the gift already taken, canBuy is false and the player
        /// just sees the tip.
        /// </summary>
        public void OnTapFreeFestivalGift()
        {
            var seasonFestivalGiftCfgData = CfgDataCollection.GetIAPFestivalGiftCfgData();
            var festivalGift = seasonFestivalGiftCfgData.GetActiveFestivalGift();
            var hasFestivalGift = seasonFestivalGiftCfgData.IsFestival();
            // The active gift's id is read here, before the festival check, and the same id goes
            // into the request below.
            var canBuy = ProfileMgr.IAPRecordProfile.CanBuyFreeHolidayGift(festivalGift.id);
            if (hasFestivalGift && canBuy)
            {
                // The request carries only the gift id. Nothing in this method updates the model's
                // properties afterwards.
                Client.BlockedRequest("StoreLogic:ReceiveFestivalGiftFree", festivalGift.id);
            }
            else
            {
                // One localized "Received" tip covers both failing cases: no festival running, and
                // the gift no longer available.
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("Received"), Color.white);
            }
        }
        /// <summary>
        /// The supply box list has no open flag or time property of its own in this model.
        /// </summary>
        private readonly Collection<SupplyBoxItem> _privateSupplyBoxItemList = new();
        public Collection<SupplyBoxItem> SupplyBoxItemList => _privateSupplyBoxItemList;
        private readonly Collection<TeamGiftItem> _privateTeamGiftItemList = new();
        public Collection<TeamGiftItem> TeamGiftItemList => _privateTeamGiftItemList;
        private readonly BoolProperty _privateTeamGiftOpenProperty = new();
        public bool TeamGiftOpen
        {
            get => _privateTeamGiftOpenProperty.GetValue();
            set => _privateTeamGiftOpenProperty.SetValue(value);
        }
        private readonly BoolProperty _privateBlueprintGiftOpenProperty = new();
        public bool BlueprintGiftOpen
        {
            get => _privateBlueprintGiftOpenProperty.GetValue();
            set => _privateBlueprintGiftOpenProperty.SetValue(value);
        }
        /// <summary>
        /// Blueprint gift items keep their own collection type, unlike the blueprint book offer
        /// further down, which reuses ExchangeGiftContext.
        /// </summary>
        private readonly Collection<BlueprintGiftItem> _privateBlueprintGiftItemList = new();
        public Collection<BlueprintGiftItem> BlueprintGiftItemList => _privateBlueprintGiftItemList;
        private readonly Property<string> _privateBlueprintGiftTimeProperty = new();
        public string BlueprintGiftTime
        {
            get => _privateBlueprintGiftTimeProperty.GetValue();
            set => _privateBlueprintGiftTimeProperty.SetValue(value);
        }
        /// <summary>
        /// Despite the name, this is a bool flag and not an icon path.
        /// </summary>
        private readonly BoolProperty _privateBlueprintIconProperty = new();
        public bool BlueprintIcon
        {
            get => _privateBlueprintIconProperty.GetValue();
            set => _privateBlueprintIconProperty.SetValue(value);
        }
        private readonly Property<string> _privateFestivalPushPlaneTitleProperty = new();
        public string FestivalPushPlaneTitle
        {
            get => _privateFestivalPushPlaneTitleProperty.GetValue();
            set => _privateFestivalPushPlaneTitleProperty.SetValue(value);
        }
        private readonly Property<string> _privateFestivalPushPlaneTimeProperty = new();
        public string FestivalPushPlaneTime
        {
            get => _privateFestivalPushPlaneTimeProperty.GetValue();
            set => _privateFestivalPushPlaneTimeProperty.SetValue(value);
        }
        private readonly Collection<FestivalPushPlaneItem> _privateFestivalPushPlaneItemList = new();
        public Collection<FestivalPushPlaneItem> FestivalPushPlaneItemList => _privateFestivalPushPlaneItemList;
        private readonly BoolProperty _privateFestivalPushPlaneOpenProperty = new();
        public bool FestivalPushPlaneOpen
        {
            get => _privateFestivalPushPlaneOpenProperty.GetValue();
            set => _privateFestivalPushPlaneOpenProperty.SetValue(value);
        }
        private readonly BoolProperty _privatePushPlaneOpenProperty = new();
        public bool PushPlaneOpen
        {
            get => _privatePushPlaneOpenProperty.GetValue();
            set => _privatePushPlaneOpenProperty.SetValue(value);
        }
        private readonly Property<string> _privatePushPlaneTimeProperty = new();
        public string PushPlaneTime
        {
            get => _privatePushPlaneTimeProperty.GetValue();
            set => _privatePushPlaneTimeProperty.SetValue(value);
        }
        /// <summary>
        /// The plain push-plane offer and the festival push-plane offer each have their own open
        /// flag, time string and item collection.
        /// </summary>
        private readonly Collection<PushPlaneItem> _privatePushPlaneItemList = new();
        public Collection<PushPlaneItem> PushPlaneItemList => _privatePushPlaneItemList;
        private readonly BoolProperty _privateNewPlayerGiftOpenProperty = new();
        public bool NewPlayerGiftOpen
        {
            get => _privateNewPlayerGiftOpenProperty.GetValue();
            set => _privateNewPlayerGiftOpenProperty.SetValue(value);
        }
        private readonly Property<string> _privateNewPlayerGiftTimeProperty = new();
        public string NewPlayerGiftTime
        {
            get => _privateNewPlayerGiftTimeProperty.GetValue();
            set => _privateNewPlayerGiftTimeProperty.SetValue(value);
        }
        private readonly Collection<NewPlayerGiftItem> _privateNewPlayerGiftList = new();
        public Collection<NewPlayerGiftItem> NewPlayerGiftList => _privateNewPlayerGiftList;
        /// <summary>
        /// The upgrade offer list comes with no open flag or time property here.
        /// </summary>
        private readonly Collection<UpgradeOfferItem> _privateUpgradeOfferList = new();
        public Collection<UpgradeOfferItem> UpgradeOfferList => _privateUpgradeOfferList;
        private readonly BoolProperty _privateExchangeGiftOpenProperty = new();
        public bool ExchangeGiftOpen
        {
            get => _privateExchangeGiftOpenProperty.GetValue();
            set => _privateExchangeGiftOpenProperty.SetValue(value);
        }
        private readonly Property<string> _privateExchangeGiftTimeProperty = new();
        public string ExchangeGiftTime
        {
            get => _privateExchangeGiftTimeProperty.GetValue();
            set => _privateExchangeGiftTimeProperty.SetValue(value);
        }
        /// <summary>
        /// ExchangeGiftContext is shared by the exchange, review exchange and blueprint book lists,
        /// so a change to that type affects all three.
        /// </summary>
        private readonly Collection<ExchangeGiftContext> _privateExchangeGiftItemList = new();
        public Collection<ExchangeGiftContext> ExchangeGiftItemList => _privateExchangeGiftItemList;
        private readonly Property<bool> _privateReviewExchangeOpenProperty = new();
        public bool ReviewExchangeOpen
        {
            get => _privateReviewExchangeOpenProperty.GetValue();
            set => _privateReviewExchangeOpenProperty.SetValue(value);
        }
        private readonly Collection<ExchangeGiftContext> _privateReviewExchangeGiftItemList = new();
        public Collection<ExchangeGiftContext> ReviewExchangeGiftItemList => _privateReviewExchangeGiftItemList;
        private readonly Property<bool> _privateBlueprintBookGiftOpenProperty = new();
        public bool BlueprintBookGiftOpen
        {
            get => _privateBlueprintBookGiftOpenProperty.GetValue();
            set => _privateBlueprintBookGiftOpenProperty.SetValue(value);
        }
        private readonly Property<string> _privateBlueprintBookGiftTimeProperty = new();
        public string BlueprintBookGiftTime
        {
            get => _privateBlueprintBookGiftTimeProperty.GetValue();
            set => _privateBlueprintBookGiftTimeProperty.SetValue(value);
        }
        private readonly Collection<ExchangeGiftContext> _privateBlueprintBookGiftItemList = new();
        public Collection<ExchangeGiftContext> BlueprintBookGiftItemList => _privateBlueprintBookGiftItemList;
        private readonly Property<bool> _privateNewbieEquipGiftOpenProperty = new();
        public bool NewbieEquipGiftOpen
        {
            get => _privateNewbieEquipGiftOpenProperty.GetValue();
            set => _privateNewbieEquipGiftOpenProperty.SetValue(value);
        }
        private readonly Property<string> _privateNewbieEquipGiftTimeProperty = new();
        public string NewbieEquipGiftTime
        {
            get => _privateNewbieEquipGiftTimeProperty.GetValue();
            set => _privateNewbieEquipGiftTimeProperty.SetValue(value);
        }
        /// <summary>
        /// This collection, not the string property above it, backs NewbieEquipGiftList. The field
        /// name ends in Time but holds the list.
        /// </summary>
        private readonly Collection<NewbieEquipGiftItem> _privateNewbieEquipGiftTime = new();
        public Collection<NewbieEquipGiftItem> NewbieEquipGiftList => _privateNewbieEquipGiftTime;
        private readonly Property<bool> _privateEquipGiftOpenProperty = new();
        public bool EquipGiftOpen
        {
            get => _privateEquipGiftOpenProperty.GetValue();
            set => _privateEquipGiftOpenProperty.SetValue(value);
        }
        private readonly Property<string> _privateEquipGiftTimeProperty = new();
        public string EquipGiftTime
        {
            get => _privateEquipGiftTimeProperty.GetValue();
            set => _privateEquipGiftTimeProperty.SetValue(value);
        }
        private readonly Collection<EquipGiftItem> _privateEquipGiftList = new();
        public Collection<EquipGiftItem> EquipGiftList => _privateEquipGiftList;
        private readonly Property<bool> _privateTriggerBlueprintGiftOpenProperty = new();
        public bool TriggerBlueprintGiftOpen
        {
            get => _privateTriggerBlueprintGiftOpenProperty.GetValue();
            set => _privateTriggerBlueprintGiftOpenProperty.SetValue(value);
        }
        private readonly Property<string> _privateTriggerBlueprintGiftTimeProperty = new();
        public string TriggerBlueprintGiftTime
        {
            get => _privateTriggerBlueprintGiftTimeProperty.GetValue();
            set => _privateTriggerBlueprintGiftTimeProperty.SetValue(value);
        }
        private readonly Collection<TriggerBlueprintGiftItem> _privateTriggerBlueprintGiftList = new();
        public Collection<TriggerBlueprintGiftItem> TriggerBlueprintGiftList => _privateTriggerBlueprintGiftList;
        private readonly Property<bool> _privateTriggerResearchGiftOpenProperty = new();
        public bool TriggerResearchGiftOpen
        {
            get => _privateTriggerResearchGiftOpenProperty.GetValue();
            set => _privateTriggerResearchGiftOpenProperty.SetValue(value);
        }
        private readonly Property<string> _privateTriggerResearchGiftTimeProperty = new();
        public string TriggerResearchGiftTime
        {
            get => _privateTriggerResearchGiftTimeProperty.GetValue();
            set => _privateTriggerResearchGiftTimeProperty.SetValue(value);
        }
        private readonly Collection<TriggerResearchGiftItem> _privateTriggerResearchGiftList = new();
        public Collection<TriggerResearchGiftItem> TriggerResearchGiftList => _privateTriggerResearchGiftList;
        private readonly Property<bool> _privateAnniversaryManualOpenProperty = new();
        public bool AnniversaryManualOpen
        {
            get => _privateAnniversaryManualOpenProperty.GetValue();
            set => _privateAnniversaryManualOpenProperty.SetValue(value);
        }
        private readonly Property<string> _privateAnniversaryManualTimeProperty = new();
        public string AnniversaryManualTime
        {
            get => _privateAnniversaryManualTimeProperty.GetValue();
            set => _privateAnniversaryManualTimeProperty.SetValue(value);
        }
        private readonly Property<string> _privateFrameAnimProperty = new();
        public string FrameAnim
        {
            get => _privateFrameAnimProperty.GetValue();
            set => _privateFrameAnimProperty.SetValue(value);
        }
        private readonly Property<string> _privateAMPriceProperty = new();
        public string AMPrice
        {
            get => _privateAMPriceProperty.GetValue();
            set => _privateAMPriceProperty.SetValue(value);
        }
        /// <summary>
        /// Buys the anniversary manual. If the plane named by the config's PlaneId is already
        /// owned, the player first sees the config's buy tip and buys through the dialog. Otherwise
        /// the purchase starts at once. Both paths end in the local Purchase function.
        /// </summary>
        private void PurchaseAnniversaryManual()
        {
            var seasonManualCfgData = CfgDataCollection.GetAnniversaryManualCfgData();
            var isPlaneOwned = ProfileMgr.PlaneProfile.IsPlaneOwned(seasonManualCfgData.PlaneId);
            if (isPlaneOwned)
            {
                // 提示
                string content = seasonManualCfgData.GetBuyManualTip();
                // The dialog's Buy button is wired to Purchase, so in this branch no purchase
                // starts until the player confirms. The meaning of the trailing null and true
                // arguments depends on DialogPage.
                DialogPage.Show(
                    "Tip",
                    content,
                    null,
                    "Buy",
                    Purchase,
                    true,
                    true
                );
            }
            else
            {
                // When the plane is not owned, no confirmation is shown.
                Purchase();
            }
            // A local function, so both branches share one purchase path. C# lets it be called
            // above its declaration.
            void Purchase()
            {
                // Looks up the IAP product config row with primary key 804 and passes its
                // ProductId to IAPManager. The result of the purchase is not handled in this
                // method.
                var product = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(804);
                IAPManager.PurchaseProduct(product.ProductId);
            }
        }
        /// <summary>
        /// Opens the named info tip page and touches no model state.
        /// </summary>
        private void OnTapAnniversaryManualInfo()
        {
            PageMgr.ShowTipPage("PopPage_AnniversaryManualInfo");
        }
        /// <summary>
        /// Opens the today's-pushed-plane popup, but only when the push-plane profile still lists
        /// pushed planes that were not bought.
        /// </summary>
        public void OnTapPushedPlane()
        {
            var list = ProfileMgr.PushPlaneProfile.GetPushedDontBuyedPlanes();
            // Count <= 0 is reached only by an empty list. The player then gets a tip and the
            // popup is skipped.
            if (list.Count <= 0)
            {
                // The key is handed straight to TipsMgr, without LanguageManager.GetValue as used
                // in OnTapFreeFestivalGift.
                MonoSingletonAC<TipsMgr>.Inst.Create("PlanesRefreshedToday", Color.white);
                return;
            }

            PageMgr.ShowPopPage("PopPage_TodayPushedPlane");
        }
        /// <summary>
        /// Buys the privilege for the season manual, checking in order: feature unlocked, a season
        /// running at server time, privilege not already held.
        /// </summary>
        private void PurchaseSMPrivilege()
        {
            var isUnlock = GameFuncMgr.IsSeasonManualUnlock();
            if (!isUnlock)
            {
                // Locked feature: the player gets a tip and the method returns before any config
                // is read.
                MonoSingletonAC<TipsMgr>.Inst.Create("SeasonGuideUnlockTip");
                return;
            }

            var cfgData = CfgDataCollection.GetSeasonManualCfgData();
            // The season is looked up at TimeManager's server timestamp, so the check follows
            // server time rather than the device clock. A null result means no season covers that
            // moment.
            var seasonData = cfgData.GetSeasonAtGivenTime(MonoSingleton<TimeManager>.Inst.ServerTimestamp);
            var owned = ProfileMgr.SeasonManualProfile.HasPrivilege();
            // The purchase starts only when a season is found and the profile holds no privilege.
            // If either fails, the method returns without any tip.
            if (seasonData != null && !owned)
            {
                // Product row keyed 800 in the IAP product config. Its ProductId goes to
                // IAPManager, the same way as the anniversary purchase above.
                var productId = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(800).ProductId;
                IAPManager.PurchaseProduct(productId);
            }
        }
        /// <summary>
        /// Opens the info tip page for the privilege. No unlock or ownership check is made here,
        /// unlike in PurchaseSMPrivilege.
        /// </summary>
        private void OnTapSMPrivilegeInfo()
        {
            PageMgr.ShowTipPage("PopPage_SMPrivilegeInfo");
        }
    }
}
