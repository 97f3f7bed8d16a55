/*
 * Bindable view model for one stage reward entry, holding an icon name, an integer state, an
 * amount and a float position rate for the UI to read.
 */
using UIBinding;
using Dravinix;
using UnityEngine;

namespace VelviVo
{
    public class StageRwdModel : ItemContext
    {
        private readonly Property<string> _privateIconProperty = new Property<string>();
        public string Icon
        {
            get { return _privateIconProperty.GetValue(); }
            set { _privateIconProperty.SetValue(value); }
        }

        /// <summary>
        /// Stage is a plain field rather than a property object, so changing it notifies no
        /// binding.
        /// </summary>
        public int Stage;

        private readonly IntProperty _privateStateProperty = new IntProperty();
        public int State
        {
            get { return _privateStateProperty.GetValue(); }
            set { _privateStateProperty.SetValue(value); }
        }

        private readonly IntProperty _privateAmountProperty = new IntProperty();
        public int Amount
        {
            get { return _privateAmountProperty.GetValue(); }
            set { _privateAmountProperty.SetValue(value); }
        }

        /// <summary>
        /// Stored as given; nothing in this class limits its range.
        /// </summary>
        private readonly FloatProperty _privatePosRateProperty = new FloatProperty();
        public float PosRate
        {
            get { return _privatePosRateProperty.GetValue(); }
            set { _privatePosRateProperty.SetValue(value); }
        }
    }
}
