/*
 * Holds one category tab's bound state. Label, Selected, SubscriptIcon and SubscriptValue each
 * write through to their own bindable property. category and planeCount are plain public fields,
 * so assigning them updates no binding.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class PlaneCategoryModel : ItemContext
    {
        private readonly Property<string> _privateLabelProperty = new Property<string>();
        private readonly BoolProperty _privateSelectedProperty = new BoolProperty();
        private readonly Property<string> _privateSubscriptIconProperty = new Property<string>();
        private readonly IntProperty _privateSubscriptValueProperty = new IntProperty();
        /// <summary>
        /// These two fields sit outside the binding system and start at their type defaults. Code
        /// that reads them depends on them having been assigned first.
        /// </summary>
        public PlaneCategory category;
        public int planeCount;

        public string Label
        {
            get { return _privateLabelProperty.GetValue(); }
            set { _privateLabelProperty.SetValue(value, false); }
        }

        public bool Selected
        {
            get { return _privateSelectedProperty.GetValue(); }
            set { _privateSelectedProperty.SetValue(value, false); }
        }

        public string SubscriptIcon
        {
            get { return _privateSubscriptIconProperty.GetValue(); }
            set { _privateSubscriptIconProperty.SetValue(value, false); }
        }
        
        public int SubscriptValue
        {
            get { return _privateSubscriptValueProperty.GetValue(); }
            set { _privateSubscriptValueProperty.SetValue(value, false); }
        }
    }
}
