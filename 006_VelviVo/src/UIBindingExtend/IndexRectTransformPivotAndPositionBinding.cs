/*
 * Drives a RectTransform's anchor point and anchoredPosition from a numeric value, used as an
 * index into two independent lists. Each list is clamped on its own, so their lengths may differ.
 * With three anchors and one position, value 2 uses the third anchor and the only position. An
 * empty list leaves its property untouched.
 */
using System.Collections.Generic;
using UIBinding;
using UnityEngine;

namespace UIBindingExtend
{
    [RequireComponent(typeof(RectTransform))]
    public class IndexRectTransformPivotAndPositionBinding : NumericBinding
    {
        public List<TextAnchor> AnchorTypeList = new List<TextAnchor>();
        public List<Vector2> AnchorPosList = new List<Vector2>();

        private RectTransform _rectTransform;
        private RectTransform rectTransform
        {
            get
            {
                if (_rectTransform == null)
                {
                    _rectTransform = GetComponent<RectTransform>();
                }

                return _rectTransform;
            }
        }

        protected override void ApplyNewValue(double val)
        {
            int real_val = (int) val;

            if (AnchorTypeList.Count > 0)
            {
                // Anchors are set before the position, so the entry from AnchorPosList is applied
                // against the new anchor point.
                this.SetAnchorMinAndMax(AnchorTypeList[Mathf.Clamp(real_val, 0, AnchorTypeList.Count - 1)]);
            }

            if (AnchorPosList.Count > 0)
            {
                rectTransform.anchoredPosition = AnchorPosList[Mathf.Clamp(real_val, 0, AnchorPosList.Count - 1)];
            }
        }

        /// <summary>
        /// Turns a TextAnchor into a single anchor point, with anchorMin equal to anchorMax. It
        /// starts from the centre (0.5, 0.5) and then overrides x (Left 0, Right 1) and y (Lower 0,
        /// Upper 1). For example, UpperLeft gives (0, 1). MiddleCenter matches no case and stays at
        /// the centre.
        /// </summary>
        private void SetAnchorMinAndMax(TextAnchor alignment)
        {
            Vector2 new_val = new Vector2(0.5f, 0.5f);
            switch (alignment)
            {
                case TextAnchor.LowerCenter:
                    new_val.y = 0f;
                    break;
                case TextAnchor.LowerLeft:
                    new_val.x = 0f;
                    new_val.y = 0f;
                    break;
                case TextAnchor.LowerRight:
                    new_val.x = 1f;
                    new_val.y = 0f;
                    break;
                case TextAnchor.MiddleLeft:
                    new_val.x = 0f;
                    break;
                case TextAnchor.MiddleRight:
                    new_val.x = 1f;
                    break;
                case TextAnchor.UpperCenter:
                    new_val.y = 1f;
                    break;
                case TextAnchor.UpperLeft:
                    new_val.x = 0f;
                    new_val.y = 1f;
                    break;
                case TextAnchor.UpperRight:
                    new_val.x = 1f;
                    new_val.y = 1f;
                    break;
            }

            rectTransform.anchorMin = new_val;
            rectTransform.anchorMax = new_val;
        }
    }
}
