/*
 * Holds the chest popup's bindable state. Each public accessor reads and writes through a private
 * UIBinding property object, and the chest slots are kept in one binding collection. The page
 * logic in PopPage_Chest fills these values from the player profiles when the page opens and on
 * each refresh.
 */
namespace VelviVo {
    using UIBinding;
    using UnityEngine;
    using UnityEngine.UI;

    // TMP Or Text
    using DravinixText = UnityEngine.UI.Text;
    
    public partial class PopPage_Chest : AbstractPage {
        private readonly Property<string> _privateTitleProperty = new Property<string>();
        
        /// <summary>
        /// Holds one model per chest slot, filled and refreshed by index, so position ii stands for
        /// slot "s" + (ii + 1).
        /// </summary>
        private readonly Collection<BattleChestModel> _privateChestList = new Collection<BattleChestModel>();
        
        private readonly Property<string> _privateKeyStrProperty = new Property<string>();
        /// <summary>
        /// IsAccelerating is set when the open-time reduction is above zero, and AccRate holds that
        /// reduction's text, such as "-30%".
        /// </summary>
        private readonly BoolProperty _privateIsAcceleratingProperty = new BoolProperty();
        private readonly Property<string> _privateAccTipProperty = new Property<string>();
        private readonly Property<string> _privateAccRateProperty = new Property<string>();
        /// <summary>
        /// Becomes true once the owned key count reaches the configured tip threshold.
        /// </summary>
        private readonly BoolProperty _privateShowIconTipProperty = new BoolProperty();
        
        public string Title {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value, false); }
        }
        
        public Collection<BattleChestModel> ChestList {
            get { return _privateChestList; }
        }
        
        public string KeyStr {
            get { return _privateKeyStrProperty.GetValue(); }
            set { _privateKeyStrProperty.SetValue(value, false); }
        }
        
        public bool IsAccelerating {
            get { return _privateIsAcceleratingProperty.GetValue(); }
            set { _privateIsAcceleratingProperty.SetValue(value, false); }
        }
        
        public string AccTip {
            get { return _privateAccTipProperty.GetValue(); }
            set { _privateAccTipProperty.SetValue(value, false); }
        }
        
        public string AccRate {
            get { return _privateAccRateProperty.GetValue(); }
            set { _privateAccRateProperty.SetValue(value, false); }
        }
        
        public bool ShowIconTip {
            get { return _privateShowIconTipProperty.GetValue(); }
            set { _privateShowIconTipProperty.SetValue(value, false); }
        }
    }
}
