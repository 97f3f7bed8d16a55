/*
 * One row of a bubble's info list, with an icon, a label key, a value text and an Active flag that
 * controls whether it shows. Each setup method first sets Active from a positive amount or range
 * maximum. Only when the row is active does it fill Value and then call Set for the key and icon.
 * An inactive row keeps its earlier Value, Key and Icon, so those matter only while Active is
 * true.
 */
using UIBinding;
using UnityEngine;
using System;

namespace VelviVo
{
    public class Infobar : ItemContext
    {
        private readonly UIBinding.BoolProperty _privateActiveProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateKeyProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateValueProperty = new UIBinding.Property<string>();

        #region UIBindingProperty

        public bool Active
        {
            get => _privateActiveProperty.GetValue();
            set => _privateActiveProperty.SetValue(value);
        }

        public string Icon
        {
            get => _privateIconProperty.GetValue();
            set => _privateIconProperty.SetValue(value);
        }

        public string Key
        {
            get => _privateKeyProperty.GetValue();
            set => _privateKeyProperty.SetValue(value);
        }

        public string Value
        {
            get => _privateValueProperty.GetValue();
            set => _privateValueProperty.SetValue(value);
        }


        #endregion

        public void SetUp(Dravinix.IntValueRange range, string key = "",string icon = "",Func<string> valueFunc =null)
        {
            // Active only when the range max is above 0; the default text is "min-max", e.g. 100
            // and 300 give "100-300", unless valueFunc supplies the text.
            Active = range.max > 0;
            if (Active)
            {
                if(valueFunc==null){
                    Value = string.Format("{0}-{1}",range.min , range.max);
                }
                else{
                    Value = valueFunc();
                }
                Set(key, icon);
            }
        }

        public void SetUp(int amount, string key = "",string icon = "",Func<string> valueFunc =null)
        {
            // Active only for a positive amount; 5 gives "x5", while 0 or a negative amount hides
            // the row. valueFunc replaces the default text.
            Active = amount > 0;
            if (Active)
            {
                if(valueFunc==null){
                    Value = string.Format("x{0}",amount);
                }
                else{
                    Value = valueFunc();
                }
                Set(key, icon);
            }
        }

        /// <summary>
        /// Same as SetUp(int) but with no valueFunc, and key and icon are required.
        /// </summary>
        public void SetUpTerritoryChest(int amount, string key, string icon)
        {
            Active = amount > 0;
            if (Active)
            {
                Value = string.Format("x{0}", amount);
                Set(key, icon);
            }
        }
        
        /// <summary>
        /// Behaves like SetUp(int): a positive amount shows "x" plus the amount unless valueFunc
        /// supplies the text.
        /// </summary>
        public void SetPilotAcademyItemUp(int amount, string key = "",string icon = "",Func<string> valueFunc =null)
        {
            Active = amount > 0;
            if (Active)
            {
                if(valueFunc==null){
                    Value = string.Format("x{0}",amount);
                }
                else{
                    Value = valueFunc();
                }
                Set(key, icon);
            }
        }

        /// <summary>
        /// Applies the key and then the icon; setup calls this only for active rows.
        /// </summary>
        void Set(string key, string icon)
        {
            SetKey(key);
            SetIcon(icon);
        }

        void SetKey(string key)
        {
            Key = key;
        }

        void SetIcon(string icon)
        {
            Icon = icon;
        }
    }
}
