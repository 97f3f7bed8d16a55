/*
 * Vertical layout group that places children in reverse hierarchy order by reversing the gathered
 * list in the horizontal input pass, which runs before the other passes. DisableRebuildMarkOnce
 * lets the next disable skip asking for a layout rebuild.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGUIExtend
{
    [AddComponentMenu("Layout/Reverse Vertical Layout Group", 151)]
    public class ReverseVerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        private bool DisableRebuildMark = false;

        protected ReverseVerticalLayoutGroup() : base()
        {
        }

        /// <summary>
        /// The flag is cleared on every disable, so a skip requested through DisableRebuildMarkOnce
        /// covers one disable only.
        /// </summary>
        protected override void OnDisable()
        {
            m_Tracker.Clear();
            if (!DisableRebuildMark)
            {
                LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            }
            if (DisableRebuildMark)
            {
                DisableRebuildMark = false;
            }
        }

        public void ReBuild()
        {
            SetDirty();
        }

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            (rectChildren as System.Collections.Generic.List<RectTransform>).Reverse();
            CalcAlongAxis(0, true);
        }

        public override void CalculateLayoutInputVertical()
        {
            CalcAlongAxis(1, true);
        }

        public override void SetLayoutHorizontal()
        {
            SetChildrenAlongAxis(0, true);
        }

        public override void SetLayoutVertical()
        {
            SetChildrenAlongAxis(1, true);
        }

        public void DisableRebuildMarkOnce()
        {
            DisableRebuildMark = true;
        }
    }
}
