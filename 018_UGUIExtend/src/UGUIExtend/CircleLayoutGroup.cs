/*
 * Arranges children on a circle around the container's centre, each one step further in angle,
 * starting at startAngle. The calculate passes report the container's size as twice the radius,
 * plus padding, plus the largest child. The set passes pin each child's anchors to the centre and
 * drive only its anchored position, leaving child sizes untouched.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGUIExtend
{
    /// <summary>
    /// Layout Group controller that arranges children into a circle.
    /// </summary>
    public class CircleLayoutGroup : LayoutGroup
    {
        public float radius;
        public float angleSpacing;//角度间隔 
        public float startAngle;
        public bool childForceExpand;

        /// <summary>
        /// Called by the layout system. Also see ILayoutElement
        /// </summary>
        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            CalcAlongAxis(0);
        }

        /// <summary>
        /// Called by the layout system. Also see ILayoutElement
        /// </summary>
        public override void CalculateLayoutInputVertical()
        {
            CalcAlongAxis(1);
        }

        /// <summary>
        /// For example, padding 20, radius 100 and a largest child of 40 give min and preferred of
        /// 260. Flexible is 1 when childForceExpand is set and 0 otherwise.
        /// </summary>
        private void CalcAlongAxis(int axis)
        {
            int childrenCount = rectChildren.Count;
            float totalMin = 0;
            float totalPreferred = 0;
            float totalFlexible = 0;

            for (int i = 0; i < childrenCount; i++)
            {
                RectTransform child = rectChildren[i];
                float min, preferred, flexible;
                GetChildSizes(child, axis, out min, out preferred, out flexible);
                totalMin = Mathf.Max(totalMin, min);
                totalPreferred = Mathf.Max(totalPreferred, preferred);
                totalFlexible = Mathf.Max(totalFlexible, flexible);
            }

            float combinedPadding = (axis == 0 ? padding.horizontal : padding.vertical);
            float totalOnAxis = combinedPadding + radius * 2 + totalMin;
            float yTotal = combinedPadding + radius * 2 + totalPreferred;
            float flexOnAxis = totalFlexible;
            yTotal = Mathf.Max(totalOnAxis, yTotal);

            SetLayoutInputForAxis(totalOnAxis, yTotal, flexOnAxis, axis);
        }

        private void GetChildSizes(RectTransform child, int axis, out float min, out float preferred, out float flexible)
        {
            min = child.sizeDelta[axis];
            preferred = min;
            flexible = 0f;

            if (childForceExpand)
            {
                flexible = Mathf.Max(flexible, 1);
            }
        }

        /// <summary>
        /// Called by the layout system. Also see ILayoutElement
        /// </summary>
        public override void SetLayoutHorizontal()
        {
            SetChildrenAlongAxis(0);
        }

        /// <summary>
        /// Called by the layout system. Also see ILayoutElement
        /// </summary>
        public override void SetLayoutVertical()
        {
            SetChildrenAlongAxis(1);
        }

        private void SetChildrenAlongAxis(int axis)
        {
            float tmpAngle = startAngle;
            float tmpAngleSpacing = angleSpacing;
            //every part is equal
            if (rectChildren.Count > 0 && childForceExpand)
            {
                // With childForceExpand, the configured angleSpacing is ignored and the children
                // share the full circle; for example, 4 children are placed 90° apart.
                tmpAngleSpacing = 360f / rectChildren.Count;
            }

            for (int i = 0; i < rectChildren.Count; i++)
            {
                RectTransform child = rectChildren[i];

                float _angle = Mathf.Deg2Rad * tmpAngle; //角度转化成用于计算的弧度

                // Cos gives x and sin gives y on a circle of the given radius; padding does not
                // affect positions.
                float _pos = ((axis == 1) ? Mathf.Sin(_angle) : Mathf.Cos(_angle)) * radius;

                SetSize(child, axis, _pos);

                tmpAngle += tmpAngleSpacing;
            }
        }
        private void SetSize(RectTransform rect, int axis, float pos)
        {
            if (rect == null)
                return;

            // Registers the driven properties with the tracker so they are marked as driven by
            // this group and released when the tracker is cleared.
            m_Tracker.Add(this, rect, DrivenTransformProperties.Anchors | (axis == 0 ? DrivenTransformProperties.AnchoredPositionX : DrivenTransformProperties.AnchoredPositionY));
            rect.anchorMin = Vector2.one / 2;
            rect.anchorMax = Vector2.one / 2;

            Vector2 vector = rect.anchoredPosition;
            // y is negated, so angles increase clockwise on screen. startAngle 0 puts the first
            // child at (radius, 0), and 90° puts the next child directly below the centre.
            vector[axis] = (axis == 1) ? -pos : pos;
            rect.anchoredPosition = vector;
        }
    }
}
