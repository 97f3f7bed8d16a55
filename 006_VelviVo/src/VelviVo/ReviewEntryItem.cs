/*
 * List entry that titles itself from a product key and, when clicked, looks up that key's IAP
 * product and starts a purchase of its product id.
 */
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class ReviewEntryItem : ItemContext
    {
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();

        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }
        
        private int _primaryKey;
        
        public void Setup(int primaryKey)
        {
            _primaryKey = primaryKey;
            // Key 338 uses a dedicated title text; any other key reads the text named IAP_
            // followed by the key.
            if (primaryKey == 338)
            {
                Title = LanguageManager.GetValue("SprintGiftTitle");
            }
            else
            {
                Title = LanguageManager.GetValue("IAP_" + primaryKey);
            }
        }

        public override void Click()
        {
            var productCfg = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(_primaryKey);
            IAPManager.PurchaseProduct(productCfg.ProductId);
        }
    }
}
