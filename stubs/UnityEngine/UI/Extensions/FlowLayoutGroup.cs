// Replacement for UI Extensions' FlowLayoutGroup: own code that wraps children into rows left to right, top to bottom.
using System.Collections.Generic;

namespace UnityEngine.UI.Extensions
{
    public class FlowLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_SpacingX;
        [SerializeField] protected float m_SpacingY;
        [SerializeField] protected bool m_ExpandHorizontalSpacing;

        public float SpacingX { get { return m_SpacingX; } set { SetProperty(ref m_SpacingX, value); } }
        public bool ExpandHorizontalSpacing { get { return m_ExpandHorizontalSpacing; } set { SetProperty(ref m_ExpandHorizontalSpacing, value); } }

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            float min = 0f, pref = 0f;
            for (int i = 0; i < rectChildren.Count; i++)
            {
                float w = LayoutUtility.GetPreferredSize(rectChildren[i], 0);
                min = Mathf.Max(min, LayoutUtility.GetMinSize(rectChildren[i], 0));
                pref += w + (i > 0 ? m_SpacingX : 0f);
            }
            SetLayoutInputForAxis(min + padding.horizontal, pref + padding.horizontal, -1, 0);
        }

        public override void CalculateLayoutInputVertical()
        {
            float h = Arrange(false) + padding.vertical;
            SetLayoutInputForAxis(h, h, -1, 1);
        }

        public override void SetLayoutHorizontal() { Arrange(true); }
        public override void SetLayoutVertical() { Arrange(true); }

        // Splits the children into rows that fit the width; places them when place is set. Returns the rows' total height.
        private float Arrange(bool place)
        {
            float width = rectTransform.rect.width - padding.horizontal;
            float y = padding.top, height = 0f;
            var row = new List<RectTransform>();
            float rowWidth = 0f;
            foreach (RectTransform child in rectChildren)
            {
                float w = LayoutUtility.GetPreferredSize(child, 0);
                if (row.Count > 0 && rowWidth + m_SpacingX + w > width)
                {
                    float rh = PlaceRow(row, rowWidth, width, y, place);
                    y += rh + m_SpacingY; height += rh + m_SpacingY;
                    row.Clear(); rowWidth = 0f;
                }
                rowWidth += (row.Count > 0 ? m_SpacingX : 0f) + w;
                row.Add(child);
            }
            if (row.Count > 0) height += PlaceRow(row, rowWidth, width, y, place);
            return height;
        }

        private float PlaceRow(List<RectTransform> row, float rowWidth, float width, float y, bool place)
        {
            float rowHeight = 0f;
            foreach (RectTransform c in row) rowHeight = Mathf.Max(rowHeight, LayoutUtility.GetPreferredSize(c, 1));
            if (!place) return rowHeight;
            float spacing = m_SpacingX, x = padding.left;
            if (m_ExpandHorizontalSpacing && row.Count > 1) spacing += (width - rowWidth) / (row.Count - 1);
            else x += (width - rowWidth) * GetAlignmentOnAxis(0);
            foreach (RectTransform c in row)
            {
                float w = LayoutUtility.GetPreferredSize(c, 0), h = LayoutUtility.GetPreferredSize(c, 1);
                SetChildAlongAxis(c, 0, x, w);
                SetChildAlongAxis(c, 1, y + (rowHeight - h) * GetAlignmentOnAxis(1), h);
                x += w + spacing;
            }
            return rowHeight;
        }
    }
}
