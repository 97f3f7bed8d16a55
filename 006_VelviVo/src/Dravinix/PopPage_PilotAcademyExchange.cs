/*
 * Shows the exchange pop-up for one pilot academy entry: the rewards it grants, its original and
 * current diamond price, and whether the player holds enough diamonds. OnBringIn reads the entry
 * index from the page parameters and fills everything from config. OnTapExchange passes the price
 * to the purchase workflow, whose callback claims the entry, logs it and closes the page.
 */
using UIBinding;
using VelviVo;

namespace Dravinix
{
    public class PopPage_PilotAcademyExchange : AbstractPage
    {
        private readonly IntProperty _privatePriceCostProperty = new IntProperty();
        
        private readonly IntProperty _privateOriginPriceCostProperty = new IntProperty();
        
        private readonly BoolProperty _privateIsEnoughProperty = new BoolProperty();
        
        private readonly Property<string> _privateTitleProperty = new Property<string>();
        
        private readonly Collection<VelviVo.ActivityRewardModel> _privateExchangeRwdList = new Collection<VelviVo.ActivityRewardModel>();
        
        /// <summary>
        /// Entry index read from the idx parameter, defaulting to 0. OnTapExchange uses it again
        /// after the purchase.
        /// </summary>
        private int _idx;
        
        public int PriceCost
        {
            get
            {
                return _privatePriceCostProperty.GetValue();
            }
            set
            {
                _privatePriceCostProperty.SetValue(value);
            }
        }
        
        public int OriginPriceCost
        {
            get
            {
                return _privateOriginPriceCostProperty.GetValue();
            }
            set
            {
                _privateOriginPriceCostProperty.SetValue(value);
            }
        }
        
        public bool IsEnough
        {
            get
            {
                return _privateIsEnoughProperty.GetValue();
            }
            set
            {
                _privateIsEnoughProperty.SetValue(value);
            }
        }
        
        public string Title
        {
            get
            {
                return _privateTitleProperty.GetValue();
            }
            set
            {
                _privateTitleProperty.SetValue(value);
            }
        }
        
        public Collection<VelviVo.ActivityRewardModel> ExchangeRwdList
        {
            get
            {
                return _privateExchangeRwdList;
            }
        }
        
        public override void OnCreate()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("BonusExchange"));
        }

        public override void OnBringIn()
        {
            _idx = Param.Get("idx", 0);
            var info = CfgDataCollection.GetPilotAcademyCfgData().GetConsumptionInfo(_idx);
            var rewards = CfgDataUtils.ParseRewardList(info.reward);
            // Each parsed reward fills the model at the same index, and models past the reward
            // count are removed afterwards.
            for (int i = 0; i < rewards.Count; i++)
            {
                var model = UIBindingHelper.GetItem<ActivityRewardModel>(i, ExchangeRwdList);
                MonoSingletonAC<ActivityManager>.Inst.GetSingleActivityRewardModel(rewards[i], model);
            }

            OriginPriceCost = info.originDiamond;
            PriceCost = info.needDiamond;
            
            // This must follow the PriceCost assignment because it compares held diamonds with
            // that value. An equal amount counts as enough.
            IsEnough = ResHelper.GetResAmount("diamond") >= PriceCost;
            
            PageHepler.RemoveMoreoutItem(rewards.Count, ExchangeRwdList);
        }

        public void OnTapExchange()
        {
            // The exchange is claimed only inside this callback, so nothing is granted unless the
            // workflow invokes it.
            Singleton<PurchaseWorkflow>.Inst.StartPurchase(new ResCost("diamond", PriceCost),
                () =>
                {
                    ProfileMgr.PilotAcademyProfile.ExchangeReward(_idx);
                    GA.GameAnalysis.GA_PilotAcademy_Exchange(_idx);
                    Hide();
                });
        }
    }
}
