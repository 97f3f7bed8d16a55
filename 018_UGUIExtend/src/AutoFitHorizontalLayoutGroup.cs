/*
 * Centres a row of equally wide children. From the row's width, the first child's width and the
 * child count, it sets spacing (clamped to spacingRange) and equal side padding. It also stops the
 * layout from resizing children, and only then lets the base class lay them out.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoFitHorizontalLayoutGroup : HorizontalLayoutGroup
{
    public bool autoPadding = true;
    public bool autoSpacing = true;
    public Vector2 spacingRange = new Vector2(15, 30);
    
    public override void CalculateLayoutInputHorizontal()
    {
        RectTransform rect = (RectTransform)transform;
        float rectW = rect.rect.width;
        int childCnt = rect.childCount;
        if (childCnt > 1)
        {
            // Only the first child's width is read, and every calculation below uses it for all
            // children.
            float childW = ((RectTransform)rect.GetChild(0)).rect.width;
            if (autoSpacing)
            {
                // Example: a row 500 wide with three children 100 wide gives an edge gap of 200/4
                // = 50 and an inner spacing of (500 - 100 - 300)/2 = 50; the clamp to the default
                // 15..30 then gives 30.
                float spacing = (rectW - childCnt * childW) / (childCnt + 1);
                spacing = (rectW - spacing * 2 - childCnt * childW) / (childCnt - 1);
                this.spacing = Mathf.Clamp(spacing, spacingRange.x, spacingRange.y);
                
                childForceExpandWidth = false;
                childControlWidth = false;
                childForceExpandHeight = false;
                childControlHeight = false;
            }
            if (autoPadding)
            {
                // Here spacing is the base property set above. With the same numbers, padding is
                // (500 - 300 - 60)/2 = 70 on each side, and it turns negative when the children
                // overflow the row.
                int padding = (int) ((rectW - childCnt * childW - (childCnt - 1) *spacing) / 2f);
                this.padding.left = this.padding.right = padding;
                
                childForceExpandWidth = false;
                childControlWidth = false;
                childForceExpandHeight = false;
                childControlHeight = false;
            }
            
        }
        base.CalculateLayoutInputHorizontal();
    }
}
