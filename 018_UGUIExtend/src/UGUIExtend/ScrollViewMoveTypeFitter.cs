/*
 * Sizes content as a ContentSizeFitter does and also sets the movement type of the nearest parent
 * ScrollRect: Elastic when this content reaches past the viewport, Clamped when it fits inside.
 * The check runs again on enable and whenever this rect's size changes. Only one axis is checked:
 * horizontal if the scroll allows it, otherwise vertical.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGUIExtend
{
    public class ScrollViewMoveTypeFitter : ContentSizeFitter
    {
        private ScrollRect m_Scroll;
        private ScrollRect Scroll
        {
            get
            {
                if (!m_Scroll)
                {
                    m_Scroll = GetComponentInParent<ScrollRect>();
                }

                return m_Scroll;
            }
        }

        private RectTransform m_Rect;
        private RectTransform rectTransform
        {
            get
            {
                if (m_Rect == null)
                {
                    m_Rect = GetComponent<RectTransform>();
                }

                return m_Rect;
            }
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            CheckInteractable();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            CheckInteractable();
        }

        /// <summary>
        /// Does nothing without a parent ScrollRect, or when the scroll allows neither axis.
        /// </summary>
        private void CheckInteractable()
        {
            if (Scroll)
            {
                if (Scroll.horizontal)
                {
                    Scroll.movementType = OverViewport(0) ? ScrollRect.MovementType.Elastic : ScrollRect.MovementType.Clamped;
                }
                else if (Scroll.vertical)
                {
                    Scroll.movementType = OverViewport(1) ? ScrollRect.MovementType.Elastic : ScrollRect.MovementType.Clamped;
                }
            }
        }

        /// <summary>
        /// Compares world corners (0 bottom-left, 1 top-left, 3 bottom-right); e.g. content
        /// spanning x 0 to 500 in a viewport spanning 0 to 400 overflows on the right. The
        /// ScrollRect's viewport must be set.
        /// </summary>
        private bool OverViewport(int axis)
        {
            Vector3[] corner = new Vector3[4];
            rectTransform.GetWorldCorners(corner);
            Vector3[] viewport = new Vector3[4];
            Scroll.viewport.GetWorldCorners(viewport);

            if (axis == 0)
            {
                return corner[0].x < viewport[0].x || corner[3].x > viewport[3].x;
            }
            else
            {
                return corner[0].y < viewport[0].y || corner[1].y > viewport[1].y;
            }
        }
    }
}
