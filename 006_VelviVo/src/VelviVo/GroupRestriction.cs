/*
 * Holds two small list-item contexts for group setup screens. GroupModelItem carries bindable text
 * and box visibility plus a friendly-battle flag, and GroupRestrictionItem pairs a label with a
 * restriction index and a selection flag.
 */
namespace VelviVo {
    using System;
    using UIBinding;
    using Dravinix;
    using Dravinix.Base.EF5;
    using Dravinix.Realtime;

    public class GroupModelItem : ItemContext
    {
        public String Text { get {return _privateTextProperty.GetValue(); } set { _privateTextProperty.SetValue(value); } }
        private readonly Property<string> _privateTextProperty = new Property<string>();
        
        public bool BoxVisible { get {return _privateBoxVisibleProperty.GetValue(); } set { _privateBoxVisibleProperty.SetValue(value); } }
        private readonly BoolProperty _privateBoxVisibleProperty = new BoolProperty();
        
        /// <summary>
        /// A plain field, not a bound property like Text and BoxVisible.
        /// </summary>
        public bool IsFriendBattle;
    }

    public class GroupRestrictionItem : ItemContext {
        
        public int RestrictionIndex;
        
        public bool IsSelected { get {return _privateIsSelectedProperty.GetValue(); } set { _privateIsSelectedProperty.SetValue(value); } }
        private readonly Property<bool> _privateIsSelectedProperty = new Property<bool>();
        
        public string Label { get {return _privateLabelProperty.GetValue(); } set { _privateLabelProperty.SetValue(value); } }
        private readonly Property<string> _privateLabelProperty = new Property<string>();
        
        /// <summary>
        /// Sets only the label and the index; IsSelected is left untouched.
        /// </summary>
        public void SetUp(string label, int restrictionIdx) {
            Label = label;
            RestrictionIndex = restrictionIdx;
        }
    }
}
