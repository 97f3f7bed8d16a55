/*
 * Writes a bound Vector2 into the sibling LayoutElement's preferred size: x goes to preferredWidth
 * and y to preferredHeight. The component is looked up once and cached.
 */
using UIBinding;
using UnityEngine;
using UnityEngine.UI;

namespace UIBindingExtend
{
    [RequireComponent(typeof(LayoutElement))]
    public class LayoutElementPreferredSizeBinding : Vector2Binding
    {
        private LayoutElement _element;
        private LayoutElement Element
        {
            get
            {
                if (_element == null)
                {
                    _element = GetComponent<LayoutElement>();
                }
                return _element;
            }
        }
        protected override void ApplyNewValue(Vector2 newValue)
        {
            Element.preferredWidth = newValue.x;
            Element.preferredHeight = newValue.y;
        }
    }
}
