/*
 * Shows a popup for viewing or buying an avatar. Refresh reads the avatar id from the page
 * parameters and looks up its config. 3D portraits and portrait frames are view-only and show how
 * to obtain them; every other type gets a price, cost icon and affordability flag. OnTapPurchase
 * passes the stored price to the shared purchase workflow and hides the page, and OnDismiss clears
 * the parameters so the next opening starts without an id.
 */
using Dravinix;

namespace VelviVo
{
    public class PopPage_BuyAvatar: AbstractPage
    {
        private string avatarId;
        /// <summary>
        /// Assigned only in the purchasable branch of Refresh; OnTapPurchase does nothing while it
        /// is null.
        /// </summary>
        private ResCost price;
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateCostIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.BoolProperty _privateMoneyEnoughProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.IntProperty _privateCostValProperty = new UIBinding.IntProperty();
        private readonly UIBinding.BoolProperty _privateForSaleProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.Property<string> _privateGainWayProperty = new UIBinding.Property<string>();
        public string Title { get => _privateTitleProperty.GetValue(); set => _privateTitleProperty.SetValue(value, notifyIfForceSetValue: false); }
        public string Icon { get => _privateIconProperty.GetValue(); set => _privateIconProperty.SetValue(value, notifyIfForceSetValue: false); }
        public string CostIcon { get => _privateCostIconProperty.GetValue(); set => _privateCostIconProperty.SetValue(value, notifyIfForceSetValue: false); }
        public bool MoneyEnough { get => _privateMoneyEnoughProperty.GetValue(); set => _privateMoneyEnoughProperty.SetValue(value, notifyIfForceSetValue: false); }
        public int CostVal { get => _privateCostValProperty.GetValue(); set => _privateCostValProperty.SetValue(value, notifyIfForceSetValue: false); }
        public bool ForSale { get => _privateForSaleProperty.GetValue(); set => _privateForSaleProperty.SetValue(value, notifyIfForceSetValue: false); }
        public string GainWay { get => _privateGainWayProperty.GetValue(); set => _privateGainWayProperty.SetValue(value, notifyIfForceSetValue: false); }
        public override void OnCreate()
        {
            
        }

        public override void OnBringIn()
        {
            Refresh();
        }
        
        
        
        public override void OnDismiss(bool destroyed)
        {
            // Clearing the parameters means a later opening without an "id" key gets an empty
            // avatar id.
            Param.Clear();
            base.OnDismiss(destroyed);
        }
        
        private void Refresh()
        {
            // A missing "id" key gives an empty string, which is still passed to the config
            // lookup.
            avatarId = Param.ContainsKey("id") ? Param["id"].ToString() : string.Empty;
            
            AvatarInfo info = CfgDataCollection.GetAvatarCfgData().GetAvatarInfo(avatarId);
            // Decides only the title; when info is null the title reads "ViewAvatar" and no other
            // property is set.
            bool allowPurchase = info != null && info.type != AvatarType.Portait3d && info.type != AvatarType.PortaitFrame;
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue(allowPurchase ? "BuyAvatar" : "ViewAvatar"));
            if (info != null) {
                Icon = UIDataUtils.GetAvatarSprite(avatarId);
                if (info.type == AvatarType.Portait3d) {
                    // Skips the first character of the tag before formatting it into the
                    // description, so the tag needs at least one character.
                    GainWay = LanguageManager.GetValue("GetAvatarDes", info.tag.Substring(1));
                    ForSale = false;
                }
                else if (info.type == AvatarType.PortaitFrame) {
                    // For frames the tag itself is used as the language key.
                    GainWay = LanguageManager.GetValue(info.tag);
                    ForSale = false;
                }
                else {
                    ForSale = true;
                    GainWay = string.Empty;
                    price = CfgDataCollection.GetAvatarCfgData().GetPrice(avatarId);
                    CostIcon = UIDataUtils.GetCostSprite(price.CostType);
                    CostVal = price.CostValue;
                    // Drives the display of whether the player can currently afford the price.
                    MoneyEnough = ResHelper.IsResEnough(price);
                }
                
            }
        } 
        
        public void OnTapPurchase()
        {
            // Needs both an avatar id and a price, so view-only avatars cannot start a purchase.
            if (!string.IsNullOrEmpty(avatarId) && price != null)
            {
                // The first callback records the avatar and logs analytics; the second hides the
                // profile popup; this page hides right after the workflow starts.
                Singleton<PurchaseWorkflow>.Inst.StartPurchase(price, () => {
                    ProfileMgr.AvatarProfile.PurchaseAvatar(avatarId);
                    GA.GameAnalysis.GA_PurchaseAvatar(price, avatarId);
                }, () => {
                    PageMgr.Hide("PopPage_Profile", true);
                });
                Hide(true);
            }
        }
    }
}
