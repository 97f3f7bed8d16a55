/*
 * Bindable data for one reward row. Each public property reads and writes a private Property
 * holder, and IAPGiftRewardsPage.ShowRewards sets all four for every reward it lists.
 */
using UnityEngine;
using Dravinix;
using UIBinding;

namespace VelviVo
{
    public class RewardDetailItem : ItemContext
    {
        
        private readonly Property<string> _privateItemIconProperty = new Property<string>();
        public string ItemIcon {
            get => _privateItemIconProperty.GetValue();
            set => _privateItemIconProperty.SetValue(value, false);
        }


        private readonly Property<string> _privateItemNameProperty = new Property<string>();
        public string ItemName {
            get => _privateItemNameProperty.GetValue();
            set => _privateItemNameProperty.SetValue(value, false);
        }


        /// <summary>
        /// ShowRewards sets this to white for every row.
        /// </summary>
        private readonly Property<Color> _privateNameColorProperty = new Property<Color>();
        public Color NameColor {
            get => _privateNameColorProperty.GetValue();
            set => _privateNameColorProperty.SetValue(value, false);
        }


        private readonly Property<int> _privateItemAmountProperty = new Property<int>();
        public int ItemAmount {
            get => _privateItemAmountProperty.GetValue();
            set => _privateItemAmountProperty.SetValue(value, false);
        }


    }
}
