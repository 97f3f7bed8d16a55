/*
 * Shows a popup describing a premium item and buying it. Refresh reads a Premium from the "data"
 * page parameter and fills the title, icon, duration, description and one price row per entry of
 * its Price array. OnTapPurchase closes the page and starts the shared purchase workflow with the
 * whole price array; its callback sends the premium purchase through the profile and, on success,
 * refreshes achievements, logs analytics and runs Refresh again. OnDismiss clears the parameters.
 */
using Dravinix;

namespace VelviVo
{
    public class PopPage_BuyPremium : AbstractPage
    {
        public string Title { get => _privateTitleProperty.GetValue(); set => _privateTitleProperty.SetValue(value, notifyIfForceSetValue: false); }
        public string Icon { get => _privateIconProperty.GetValue(); set => _privateIconProperty.SetValue(value, notifyIfForceSetValue: false); }
        public string Attr { get =>  _privateAttrProperty.GetValue(); set => _privateAttrProperty.SetValue(value, notifyIfForceSetValue: false); }
        public string LeftTime {get =>  _privateLeftTimeProperty.GetValue(); set => _privateLeftTimeProperty.SetValue(value, notifyIfForceSetValue: false); }
        /// <summary>
        /// Price rows are reused by index on each Refresh.
        /// </summary>
        public UIBinding.Collection<CostResModel> PriceList =>  _privatePriceList;

        private Premium _data;
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateAttrProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateLeftTimeProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Collection<CostResModel> _privatePriceList = new UIBinding.Collection<CostResModel>();
        
        
        public override void OnCreate()
        {
            
        }

        public override void OnBringIn()
        {
            Refresh();
        }
        
        public override void OnDismiss(bool destroyed)
        {
            // Clearing the parameters keeps a later opening from showing the previous premium.
            Param.Clear();
            base.OnDismiss(destroyed);
        }
        
        private void Refresh()
        {
            // Without a "data" key _data is null and Refresh sets nothing.
            _data = Param.ContainsKey("data") ? (Premium)Param["data"] : null;
            if (_data != null)
            {
                Icon = UIDataUtils.GetPremiumSprite_Small(_data.Id);
                Title = LocalizeUtils.ToTitleUpper(LocalizeUtils.GetPremiumName(_data.Type));
                // The duration is formatted in hours after a "+" sign, following the localized
                // label.
                LeftTime = LanguageManager.GetValue("SustainTime") + ": +" + TimeFormatter.FormatTime(_data.Time, TimeFormatter.TimeUnitType.Hour);
                Attr = LocalizeUtils.GetPremiumDesc(_data.Type, _data.Affect);
                
                int num = _data.Price.Length;
                for (int i = 0; i < num; i++)
                {
                    // Gets the row for price entry i from PriceList and overwrites all four of its
                    // fields.
                    var data = UIBinding.UIBindingHelper.GetItem<CostResModel>(i, PriceList);
                    data.Icon = UIDataUtils.GetCostSprite(_data.Price[i].CostType);
                    data.Val = _data.Price[i].CostValue;
                    // Every price row is drawn at 0.8 scale.
                    data.Scale = new UnityEngine.Vector3(0.8f, 0.8f, 0.8f);
                    data.MoneyEnough = ResHelper.IsResEnough(_data.Price[i]);
                }
                // Passes the count just filled so the list can be trimmed to that many rows.
                PageHepler.RemoveMoreoutItem(num, PriceList);
            }
        }
        
        public void OnTapPurchase()
        {
            OnTapClose();
            // The callbacks read _data when they run, after the page has closed.
            Singleton<PurchaseWorkflow>.Inst.StartPurchase(_data.Price, () =>{
                ProfileMgr.PremiumsProfile.PurchasePremium(_data.Id).OnRequestSuccess(t =>
                {       
                    ProfileMgr.AchievementProfile.RefreshAchievement();
                    GA.GameAnalysis.GA_PurchasePremium(_data.Price, _data.Id);
                    Refresh();
                });
            });
        }
    }
}
