/*
 * Shows a confirmation popup for spending a blueprint card or scroll on one plane. OnBringIn reads
 * the plane code from the page parameters and the resource id from a static field on
 * Alteration_BlueprintPage, then fills the bound properties with icons, upgrade progress, the
 * amount to spend and a localized prompt chosen by the resource id. OnTapConfirm sends one of two
 * blocked requests using the same prefix test. On success, OnExchangeSuccess closes this page and
 * the selection popup, shows a success tip carrying the pre-exchange blueprint count, and asks an
 * open blueprint page to reselect. OnBringIn must run before a tap, since it sets the fields the
 * later steps read.
 */
using Dravinix;

namespace VelviVo
{
    public class PopPage_BPExchangeConfirm : AbstractPage
    {
        /// <summary>
        /// Plane the exchange targets, read from the page parameters in OnBringIn and sent with the
        /// confirm request.
        /// </summary>
        private string planeCode;
        /// <summary>
        /// Resource being spent; its "LTZHK_" prefix decides both the prompt built in OnBringIn and
        /// the request sent in OnTapConfirm.
        /// </summary>
        private string resId;
        /// <summary>
        /// Number of items the prompt says will be spent: for cards the smaller of the blueprint
        /// shortfall and the cards owned, for scrolls always 1.
        /// </summary>
        private int finalAmt;
        /// <summary>
        /// Blueprints the plane owned before the exchange, kept so the success tip can be given the
        /// starting count.
        /// </summary>
        private int oldAmt;

        /// <summary>
        /// Backing stores for the bound properties below; every setter passes
        /// notifyIfForceSetValue: false.
        /// </summary>
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateCardIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.IntProperty _privateCardAmtProperty = new UIBinding.IntProperty();
        private readonly UIBinding.Property<string> _privatePlaneSpriteProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privatePlaneNameProperty = new UIBinding.Property<string>();
        private readonly UIBinding.FloatProperty _privateProgressSliderProperty = new UIBinding.FloatProperty();
        private readonly UIBinding.ColorProperty _privateCategoryColorProperty = new UIBinding.ColorProperty();
        private readonly UIBinding.Property<string> _privateCategorySpriteProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateTipProperty = new UIBinding.Property<string>();
        private readonly UIBinding.BoolProperty _privateIsCardProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.Property<string> _privateUpgradeBlueprintProgressHintProperty = new UIBinding.Property<string>();


        /// <summary>
        /// 顶部标题
        /// </summary>
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value, notifyIfForceSetValue: false);
        }
        
        /// <summary>
        /// 消耗品贴图
        /// </summary>
        public string CardIcon
        {
            get => _privateCardIconProperty.GetValue();
            set => _privateCardIconProperty.SetValue(value, notifyIfForceSetValue: false);
        }
        
        /// <summary>
        /// 消耗道具数量 
        /// </summary>
        public int CardAmt
        {
            get => _privateCardAmtProperty.GetValue();
            set => _privateCardAmtProperty.SetValue(value, notifyIfForceSetValue: false);
        }

        /// <summary>
        /// 飞机贴图
        /// </summary>
        public string PlaneSprite
        {
            get => _privatePlaneSpriteProperty.GetValue();
            set => _privatePlaneSpriteProperty.SetValue(value, notifyIfForceSetValue: false);
        }
        
        /// <summary>
        /// 飞机名称
        /// </summary>
        public string PlaneName
        {
            get => _privatePlaneNameProperty.GetValue();
            set => _privatePlaneNameProperty.SetValue(value, notifyIfForceSetValue: false);
        }
        
        /// <summary>
        /// 进度条
        /// </summary>
        public float ProgressSlider
        {
            get => _privateProgressSliderProperty.GetValue();
            set => _privateProgressSliderProperty.SetValue(value, notifyIfForceSetValue: false);
        }
        
        /// <summary>
        /// 蓝图类型颜色
        /// </summary>
        public UnityEngine.Color CategoryColor
        {
            get => _privateCategoryColorProperty.GetValue();
            set => _privateCategoryColorProperty.SetValue(value, notifyIfForceSetValue: false);
        }
        
        /// <summary>
        /// 蓝图类型贴图
        /// </summary>
        public string CategorySprite
        {
            get => _privateCategorySpriteProperty.GetValue();
            set => _privateCategorySpriteProperty.SetValue(value, notifyIfForceSetValue: false);
        }
        
        /// <summary>
        /// 飞机解锁提示
        /// </summary>
        public string Tip
        {
            get => _privateTipProperty.GetValue();
            set => _privateTipProperty.SetValue(value, notifyIfForceSetValue: false);
        }

        /// <summary>
        /// True only when the resource id starts with "LTZHK_", as set in OnBringIn.
        /// </summary>
        public bool IsCard
        {
            get => _privateIsCardProperty.GetValue();
            set => _privateIsCardProperty.SetValue(value, notifyIfForceSetValue: false);
        }
        
        /// <summary>
        /// 蓝图进度提示
        /// </summary>
        public string UpgradeBlueprintProgressHint
        {
            get => _privateUpgradeBlueprintProgressHintProperty.GetValue();
            set => _privateUpgradeBlueprintProgressHintProperty.SetValue(value, notifyIfForceSetValue: false);
        }

        public override void OnCreate()
        {
            
        }

        public override void OnBringIn()
        {
            // An absent key gives an empty plane code rather than null.
            planeCode = Param.TryPopGet("planeCode", string.Empty);
            var curLevel = ProfileMgr.PlaneLevelProfile.GetPlaneLevel(planeCode);

            var etcCfg = CfgDataCollection.GetPlaneEtcInfoCfgData();
            var category = etcCfg.GetPlaneCategory(planeCode);
                var upgradeCfg = CfgDataCollection.GetPlaneUpgradeCfgData();

            // Taken from a static field rather than the page parameters, so
            // Alteration_BlueprintPage must have set ExchangeResId before this page opens.
            resId = Alteration_BlueprintPage.ExchangeResId;

            CardIcon = UIDataUtils.GetCostSprite(resId);
            PlaneName = LocalizeUtils.GetPlaneShortName(planeCode);
            CategorySprite = UIDataUtils.GetBlueprintCategoryIcon(category);
            PlaneSprite = UIDataUtils.GetBlueprintPlaneTexturePath(planeCode);
            CategoryColor = UIDataUtils.GetBlueprintCategoryIconColor(category);

            // The requirement depends on the plane's current level, so it is looked up after
            // curLevel.
            var needAmt = upgradeCfg.GetUpgradeBlueprint(planeCode, curLevel); // 升级所需蓝图数量
            ProgressSlider = ProfileMgr.PlaneLevelProfile.GetUpgradeBlueprintProgress(planeCode); // 进度条

            oldAmt = ProfileMgr.BlueprintProfile.GetOwnBlueprint(planeCode); // 该飞机已有的蓝图数量
            var amt = ProfileMgr.MiscResProfile.GetResAmount(resId); //剩余后的蓝图场景加速卡数量
            // Shows owned over required, e.g. 12 owned and 30 needed gives "12/30".
            UpgradeBlueprintProgressHint = $"{("" + oldAmt + "/" + needAmt)}"; // 进度条"{已有蓝图}/{目标蓝图}"
            
            // "LTZHK_"蓝图加速卡， "LTJZ_RY"随机蓝图卷轴， 其他为蓝图卷轴
            if (resId.StartsWith("LTZHK_")) // 蓝图加速卡
            {
                IsCard = true;
                // Spends no more cards than the plane still needs, capped by what is owned:
                // needing 30 with 12 owned and 25 cards gives min(18, 25) = 18; with only 10 cards
                // it gives 10.
                finalAmt = UnityEngine.Mathf.Min(needAmt - oldAmt, amt); // 计算最终兑换的数量
                Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("UseBlueprintCardTitle")); // 使用蓝图卡
                // The prompt gets the card count, the category name in its theme color and the
                // plane name.
                Tip = LanguageManager.GetValue("UseBlueprintCardConfirmMsg", finalAmt, LocalizeUtils.FormatPlaneCategoryColor(category, true), PlaneName);
                                // 确定使用{蓝图加速卡数量}张{蓝图可选类型}类型的蓝图加速卡给{飞机名称}？
            }
            else
            {
                IsCard = false;
                // Scrolls are spent one at a time, whatever the shortfall.
                finalAmt = 1;
                Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("UseBlueprintScroll")); // 使用蓝图卷轴
                var type = LocalizeUtils.FormatPlaneCategoryColor(category, true); // 蓝图类型（主题色）
                
                // 兑换随机一种蓝图卷轴LTJZ_RY：确定使用蓝图卷轴来兑换随机蓝图？
                if (resId == "LTJZ_RY")
                {
                    // The random scroll prompt takes no arguments; the other scroll prompt below
                    // receives the colored category name.
                    Tip = LanguageManager.GetValue("UseRandomBlueprintScrollConfirmMsg");
                }
                else
                {
                    Tip = LanguageManager.GetValue("UseBlueprintScrollConfirmMsg", type); 
                }
            }
            
            // Both branches show finalAmt as the item count.
            CardAmt = finalAmt; // 道具数量（飞机加速卡数量: 与蓝图卡不同每次都是默认一张）
        }
        /// <summary>
        /// 点击兑换
        /// </summary>
        private void OnTapConfirm()
        {
            // Must use the same prefix test as OnBringIn so the request matches the prompt the
            // player confirmed.
            if (resId.StartsWith("LTZHK_")) // 如果兑换的是蓝图加速卡
            {
                // Sends the resource id and plane code; only the success callback is handled here.
                Client.BlockedRequest("PlaneLogic:UseBpRedeemCard", resId, planeCode)
                    .OnRequestSuccess(t =>
                    {
                        OnExchangeSuccess();
                    });
                    
            }
            else // 如果兑换的是其他卷轴
            {
                Client.BlockedRequest("PlaneLogic:UseBpRedeemScroll", resId, planeCode)
                    .OnRequestSuccess(t =>
                    {
                        OnExchangeSuccess();
                    });
            }
        }
        /// <summary>
        /// 成功后执行的动作：关闭界面、显示成功界面
        /// </summary>
        private void OnExchangeSuccess()
        { 
            // Closes this page and the selection popup before showing the success tip.
            Hide(true);
            PageMgr.Hide("PopPage_SelectBPExchange", false, true);
            // The tip receives the plane and its blueprint count from before the exchange.
            PageMgr.ShowTipPage("TipPage_ExchangeBpSuccess", PageParam.Hash("planeCode", planeCode, "oldAmt", oldAmt));

            // 兑换蓝图界面需要刷新状态
            var bpPopPage = PageMgr.GetExistedPage("Alteration_BlueprintPage") as Alteration_BlueprintPage;
            if (bpPopPage != null)
            {
                // The static flag is cleared before SelectIt2Use runs on the open blueprint page.
                Alteration_BlueprintPage.IsForExchanging = false;
                bpPopPage.SelectIt2Use();
            }
        }
    }
}
