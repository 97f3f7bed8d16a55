/*
 * A plane-type filter entry that pairs a PlaneNature with a bound icon, label and selection state.
 * Setting a property updates the bound view, while Nature is a plain field whose changes notify
 * nothing.
 */
using UIBinding;
using Dravinix;
using UnityEngine;
using VelviVo;

namespace VelviVo
{
    public class PlaneTypeCategory : ItemContext
    {
        /// <summary>
        /// A public field, not a binding property, so assigning it updates no view; it can only
        /// identify which nature this entry stands for.
        /// </summary>
        public PlaneNature Nature;
        private readonly UIBinding.Property<string> _privateTypeIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateLabelProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<bool> _privateSelectedProperty = new UIBinding.Property<bool>();
        #region UIBindingProperty
        public string TypeIcon
        {
            get => _privateTypeIconProperty.GetValue();
            set => _privateTypeIconProperty.SetValue(value);
        }

        public string Label
        {
            get => _privateLabelProperty.GetValue();
            set => _privateLabelProperty.SetValue(value);
        }

        /// <summary>
        /// Bound through Property&lt;bool&gt;, so setting it updates the view immediately.
        /// </summary>
        public bool Selected
        {
            get => _privateSelectedProperty.GetValue();
            set => _privateSelectedProperty.SetValue(value);
        }



        #endregion


    }
}
