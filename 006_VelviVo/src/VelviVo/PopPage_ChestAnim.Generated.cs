/*
 * Bindable state of the chest fly-in page: the icon to show and its alpha, each read and written
 * through a private UIBinding property. IconAlpha is the value the page's tweens animate.
 */
namespace VelviVo {
    using UIBinding;
    using UnityEngine;
    using UnityEngine.UI;

    // TMP Or Text
    using DravinixText = UnityEngine.UI.Text;
    
    public partial class PopPage_ChestAnim : AbstractPage {
        private readonly Property<string> _privateChestIconProperty = new Property<string>();
        private readonly FloatProperty _privateIconAlphaProperty = new FloatProperty();
        
        public string ChestIcon {
            get { return _privateChestIconProperty.GetValue(); }
            set { _privateChestIconProperty.SetValue(value, false); }
        }
        
        public float IconAlpha {
            get { return _privateIconAlphaProperty.GetValue(); }
            set { _privateIconAlphaProperty.SetValue(value, false); }
        }
    }
}
