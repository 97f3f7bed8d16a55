/*
 * Holds the bindable state of one assist-request hangar entry: a tip and an assist flag pushed
 * through UI binding properties, plus a plain player id and plane category.
 */
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class AssistRequestHangarItem : ItemContext
    {
        readonly Property<string> _privateTipProperty = new Property<string>();
        readonly BoolProperty _privateCanAssistProperty = new BoolProperty();

        public string Tip
        {
            get { return _privateTipProperty.GetValue(); }
            set { _privateTipProperty.SetValue(value); }
        }

        public bool CanAssist
        {
            get { return _privateCanAssistProperty.GetValue(); }
            set { _privateCanAssistProperty.SetValue(value); }
        }

        public int PlayerId { get; set; }
        public PlaneCategory PlaneCat { get; set; }

        /// <summary>
        /// Adds one to PositionIndex, so an item at PositionIndex 0 reports hangar 1.
        /// </summary>
        public int HangarIndex => PositionIndex + 1;

        public override void Click()
        {
        }
    }
}
