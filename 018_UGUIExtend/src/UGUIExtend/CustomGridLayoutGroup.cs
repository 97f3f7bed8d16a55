/*
 * Positions grid cells like GridLayoutGroup, but when expandLast is set, the final child is
 * widened to end at the right edge of the last column. The vertical layout pass works out row and
 * column counts from the constraint or from the container size, then places every child on both
 * axes at once. The horizontal pass is inherited from the base class.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGUIExtend
{
    /// <summary>
    /// 网格布局，可拓展最后一个格子至所在行的末尾
    /// </summary>
    public class CustomGridLayoutGroup : GridLayoutGroup
    {

        public bool expandLast = false;//是否拓展最后一个
        public override void SetLayoutVertical()
        {
            SetCellsAlongAxis(1);
        }
        private void SetCellsAlongAxis(int axis)
        {
            int cellCount = rectChildren.Count;
            // The axis 0 branch only anchors each child to the top-left corner and applies
            // cellSize.
            if (axis == 0)
            {
                for (int i = 0; i < cellCount; i++)
                {
                    RectTransform child = rectChildren[i];
                    m_Tracker.Add(this, child, DrivenTransformProperties.Anchors | DrivenTransformProperties.AnchoredPosition | DrivenTransformProperties.SizeDelta);
                    child.anchorMin = Vector2.up;
                    child.anchorMax = Vector2.up;
                    child.sizeDelta = cellSize;
                }
                return;
            }

            // Here height holds the container's x extent and width holds its y extent; they feed
            // the column count and row count respectively.
            float height = rectTransform.rect.size.x;
            float width = rectTransform.rect.size.y;
            int cellCountX = 1;
            int cellCountY = 1;
            if (m_Constraint == Constraint.FixedColumnCount)
            {
                cellCountX = m_ConstraintCount;

                if (cellCount > cellCountX)
                {
                    // The row count is the ceiling of cellCount divided by the column count; for
                    // example, 7 cells in 3 columns give 2 + 1 = 3 rows.
                    cellCountY = cellCount / cellCountX + (cellCount % cellCountX > 0 ? 1 : 0);
                }
            }
            else if (m_Constraint == Constraint.FixedRowCount)
            {
                cellCountY = m_ConstraintCount;

                if (cellCount > cellCountY)
                {
                    cellCountX = cellCount / cellCountY + (cellCount % cellCountY > 0 ? 1 : 0);
                }
            }
            else
            {
                // Flexible constraint: fits as many cells as the padded size allows. The added
                // spacing accounts for there being no gap after the last cell, and 0.001 guards
                // against rounding just below a whole count.
                if (cellSize.x + spacing.x <= 0)
                    cellCountX = int.MaxValue;
                else
                    cellCountX = Mathf.Max(1, Mathf.FloorToInt((height - padding.horizontal + spacing.x + 0.001f) / (cellSize.x + spacing.x)));

                if (cellSize.y + spacing.y <= 0)
                    cellCountY = int.MaxValue;
                else
                    cellCountY = Mathf.Max(1, Mathf.FloorToInt((width - padding.vertical + spacing.y + 0.001f) / (cellSize.y + spacing.y)));
            }


            // startCorner is split into a horizontal bit (right when 1) and a vertical bit (bottom
            // when 1).
            int cornerX = (int)startCorner % 2;
            int cornerY = (int)startCorner / 2;

            int cellsPerMainAxis, actualCellCountX, actualCellCountY;
            if (startAxis == Axis.Horizontal)
            {
                cellsPerMainAxis = cellCountX;
                // Actual counts never exceed what the cells need, so the required space and start
                // offset follow the occupied grid rather than the whole container.
                actualCellCountX = Mathf.Clamp(cellCountX, 1, cellCount);
                actualCellCountY = Mathf.Clamp(cellCountY, 1, Mathf.CeilToInt(cellCount / (float)cellsPerMainAxis));
            }
            else
            {
                cellsPerMainAxis = cellCountY;
                actualCellCountY = Mathf.Clamp(cellCountY, 1, cellCount);
                actualCellCountX = Mathf.Clamp(cellCountX, 1, Mathf.CeilToInt(cellCount / (float)cellsPerMainAxis));
            }

            Vector2 requiredSpace = new Vector2(
                    actualCellCountX * cellSize.x + (actualCellCountX - 1) * spacing.x,
                    actualCellCountY * cellSize.y + (actualCellCountY - 1) * spacing.y
                    );
            Vector2 startOffset = new Vector2(
                    GetStartOffset(0, requiredSpace.x),
                    GetStartOffset(1, requiredSpace.y)
                    );
 
            for (int i = 0; i < cellCount; i++)
            {
                int positionX;
                int positionY;
                if (startAxis == Axis.Horizontal)
                {
                    positionX = i % cellsPerMainAxis;
                    positionY = i / cellsPerMainAxis;
                }
                else
                {
                    positionX = i / cellsPerMainAxis;
                    positionY = i % cellsPerMainAxis;
                }

                if (cornerX == 1)
                    positionX = actualCellCountX - 1 - positionX;
                if (cornerY == 1)
                    positionY = actualCellCountY - 1 - positionY;
                float x = cellSize[0];
                // Here y holds the cell's x position and x holds its width.
                float y = startOffset.x + (cellSize[0] + spacing[0] ) * positionX;
                if (expandLast)
                {
                    if (i == cellCount - 1)
                    {
                        // The width runs from this cell's x position to the right edge of the last
                        // column. For example, startOffset.x 10, cell 100, spacing 10, 3 columns
                        // and the last cell in column 0 give 10 + 110 × 2 + 100 − 10 = 320.
                        x = startOffset.x + (cellSize[0] + spacing[0] ) * (actualCellCountX - 1) + x - y;
                    }
                }

                SetChildAlongAxis(rectChildren[i], 0, y , x);
                // The vertical position is set here as well, with the fixed cell height.
                SetChildAlongAxis(rectChildren[i], 1, startOffset.y + (cellSize[1] + spacing[1] ) * positionY, cellSize[1]);
            }
        }
    }
}
