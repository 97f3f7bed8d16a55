/*
 * When controlHorizontalExpand is set, copies a bound boolean into ExpandHorizontalSpacing of the
 * FlowLayoutGroup on this object; otherwise the value is ignored.
 */
using UIBinding;
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace UIBindingExtend
{
    [RequireComponent(typeof(FlowLayoutGroup))]
    public class FlowLayoutGroupPropertyToggleBinding : BooleanBinding
    {
        private FlowLayoutGroup _layout;

        public bool controlHorizontalExpand;

        private FlowLayoutGroup Layout
        {
            get
            {
                // Looked up once and cached; it is fetched again only if the cached reference is
                // null or destroyed.
                if (!_layout)
                {
                    _layout = GetComponent<FlowLayoutGroup>();
                }

                return _layout;
            }
        }

        protected override void ApplyNewValue(bool newValue)
        {
            if (controlHorizontalExpand)
            {
                Layout.ExpandHorizontalSpacing = newValue;
            }
        }
    }
}
