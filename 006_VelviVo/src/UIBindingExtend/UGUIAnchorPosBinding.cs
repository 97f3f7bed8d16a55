/*
 * Reads and writes a RectTransform's anchoredPosition through a polling base. myRect is fetched
 * only when a value is applied, so GetValue returns Vector2.zero until the first apply.
 */
using UIBinding;
using UnityEngine;

namespace UIBindingExtend
{
    public class UGUIAnchorPosBinding : PollingVector2Binding
    {
        private RectTransform myRect;

        protected override Vector2 GetValue()
        {
            if (myRect != null)
            {
                return myRect.anchoredPosition;
            }

            return Vector2.zero;
        }

        protected override void ApplyNewPollingValue(Vector2 newValue)
        {
            if (myRect == null)
            {
                myRect = GetComponent<RectTransform>();
            }

            if (myRect != null)
            {
                myRect.anchoredPosition = newValue;
            }
        }
    }
}
