/*
 * Declares the bindable fields of the Ace plane task popup. The page's other half sets the title
 * in OnCreate, the plane name and the plane and category icons in OnBringIn, and the TaskList rows
 * and the three star flags in RefreshData.
 */
namespace VelviVo
{
    using UnityEngine;
    using UnityEngine.UI;
    using UIBinding;

    [EnumGenerator]
    [BindClass("PopPage_AcePlaneTask")]
    public partial class PopPage_AcePlaneTask : AbstractPage
    {
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }
        public string PlaneName
        {
            get => _privatePlaneNameProperty.GetValue();
            set => _privatePlaneNameProperty.SetValue(value);
        }
        public string IconPlane
        {
            get => _privateIconPlaneProperty.GetValue();
            set => _privateIconPlaneProperty.SetValue(value);
        }
        public string IconCategory
        {
            get => _privateIconCategoryProperty.GetValue();
            set => _privateIconCategoryProperty.SetValue(value);
        }

        /// <summary>
        /// RefreshData fetches rows by index 0 to 2 through UIBindingHelper.GetItem. The
        /// OnItemSelect event is subscribed in OnCreate and unsubscribed in OnDestroy.
        /// </summary>
        public Collection<AcePlaneTaskItem> TaskList { get; } = new Collection<AcePlaneTaskItem>();
        /// <summary>
        /// Each star flag is true when the matching task (0, 1 or 2) has at least one phase bit set
        /// in its received mask.
        /// </summary>
        public bool ShowStar1
        {
            get => _privateShowStar1Property.GetValue();
            set => _privateShowStar1Property.SetValue(value);
        }
        public bool ShowStar2
        {
            get => _privateShowStar2Property.GetValue();
            set => _privateShowStar2Property.SetValue(value);
        }
        public bool ShowStar3
        {
            get => _privateShowStar3Property.GetValue();
            set => _privateShowStar3Property.SetValue(value);
        }


        /// <summary>
        /// Each backing Property stores one bound value; the public properties above only forward
        /// to its GetValue and SetValue.
        /// </summary>
        private readonly Property<string> _privateTitleProperty = new Property<string>();
        private readonly Property<string> _privatePlaneNameProperty = new Property<string>();
        private readonly Property<string> _privateIconPlaneProperty = new Property<string>();
        private readonly Property<string> _privateIconCategoryProperty = new Property<string>();
        private readonly BoolProperty _privateShowStar1Property = new BoolProperty();
        private readonly BoolProperty _privateShowStar2Property = new BoolProperty();
        private readonly BoolProperty _privateShowStar3Property = new BoolProperty();

    }
}
