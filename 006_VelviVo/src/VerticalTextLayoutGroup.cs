/*
 * Stacks children vertically like a vertical layout group, with extra rules. Children that have an
 * Image use their own sizeDelta as both minimum and preferred size. Children that have an Image or
 * AdvancedImage component keep their own size and are only positioned. Width totals can be capped,
 * and the group can size itself and a parent from its content. Unity calls the Calculate methods
 * first, horizontal before vertical, and then the Set methods, which read the totals they stored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.Pool;

public class VerticalTextLayoutGroup : LayoutGroup
{
    [SerializeField] protected float m_Spacing = 15f;

    /// <summary>
    /// When true, children are laid out against the content's preferred total instead of this rect,
    /// and parentRect is resized to fit.
    /// </summary>
    public bool modifyParentSize = false;
    public RectTransform parentRect;
    /// <summary>
    /// Values above 0.5 cap the group's minimum and preferred width.
    /// </summary>
    public float limitChildPreferWidth = 0;
    /// <summary>
    /// Added to the content size when parentRect is resized.
    /// </summary>
    public float extraSpace = 40;

    /// <summary>
    /// Exact types only, so subclasses are not matched.
    /// </summary>
    private readonly List<Type> types = new List<Type>
    {
        typeof(Image),
        typeof(UGUIExtend.AdvancedImage)
    };

    public float spacing
    {
        get { return m_Spacing; }
        set { SetProperty(ref m_Spacing, value); }
    }
    
    /// <summary>
    /// Sums child sizes along the stacking axis and takes the largest child size across it. With
    /// vertical padding 10, children of 30 and 40, and spacing 15, the height is 10 + 45 + 55 − 15
    /// = 95.
    /// </summary>
    protected void CalcAlongAxis(int axis, bool isVertical)
    {
        float combinedPadding = (axis == 0 ? padding.horizontal : padding.vertical);
        float totalMin = combinedPadding;
        float totalPreferred = combinedPadding;
        float totalFlexible = 0;

        // With isVertical true, axis 0 (width) is the cross axis and axis 1 (height) is the
        // stacking axis.
        bool alongOtherAxis = (isVertical ^ (axis == 1));
        for (int i = 0; i < rectChildren.Count; i++)
        {
            RectTransform child = rectChildren[i];
            float min, preferred, flexible;
            GetChildSizes(child, axis, out min, out preferred, out flexible);

            if (alongOtherAxis)
            {
                totalMin = Mathf.Max(min + combinedPadding, totalMin);
                totalPreferred = Mathf.Max(preferred + combinedPadding, totalPreferred);
                if (limitChildPreferWidth > 0.5f)
                {
                    totalMin = Mathf.Min(totalMin, limitChildPreferWidth);
                    totalPreferred = Mathf.Min(totalPreferred, limitChildPreferWidth);
                }
                totalFlexible = Mathf.Max(flexible, totalFlexible);
            }
            else
            {
                totalMin += min + spacing;
                totalPreferred += preferred + spacing;

                // Increment flexible size with element's flexible size.
                totalFlexible += flexible;
            }
        }

        // One spacing per child was added, so one is removed to leave gaps only between children.
        if (alongOtherAxis == false && rectChildren.Count > 0)
        {
            totalMin -= spacing;
            totalPreferred -= spacing;
        }

        // Preferred is never below minimum, even after the width cap.
        totalPreferred = Mathf.Max(totalMin, totalPreferred);
        SetLayoutInputForAxis(totalMin, totalPreferred, totalFlexible, axis);
    }
    
    public override void CalculateLayoutInputHorizontal()
    {
        // The base call builds rectChildren, so it must run before any sizes are read.
        base.CalculateLayoutInputHorizontal();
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

    /// <summary>
    /// Places children using either this rect's size or, with modifyParentSize, the preferred total
    /// from the calculate pass.
    /// </summary>
    protected void SetChildrenAlongAxis(int axis, bool isVertical)
    {
        float size;
        if (!modifyParentSize)
        {
            var rect = this.rectTransform.rect;
            var rectSize = rect.size;
            size = rectSize[axis];
        }
        else
        {
            size = GetTotalPreferredSize(axis);
        }

        float alignmentOnAxis = GetAlignmentOnAxis(axis);
        if (isVertical ^ (axis == 1))
        {
            var innerSize = size - (axis == 0 ? padding.horizontal : padding.vertical);
            for (int i = 0; i < rectChildren.Count; i++)
            {
                RectTransform child = rectChildren[i];
                float min, preferred, flexible;
                GetChildSizes(child, axis, out min, out preferred, out flexible);

                bool lockSize = IsNeedLockTransform(child);
                // On the cross axis a child fills the inner width, clamped to at least its
                // minimum. The upper bound is its preferred size, or the full size if it is
                // flexible.
                var childSize = Mathf.Clamp(innerSize, min, flexible > 0 ? size : preferred);
                var startOffset = GetStartOffset(axis, childSize);
                if (lockSize)
                    SetChildAlongAxis(child, axis, startOffset, childSize);
                else
                {
                    // A child with an image keeps its size and is offset within its slot. For
                    // example, a slot of 40, a child of 20 and alignment 0.5 give an offset of 10.
                    var offsetMul = (childSize - child.sizeDelta[axis]) * alignmentOnAxis;
                    SetChildAlongAxis(child, axis, startOffset + offsetMul);
                }
            }
        }
        else
        {
            float pos = (axis == 0 ? padding.left : padding.top);
            // When nothing is flexible and the content fits, the stack starts where the child
            // alignment puts it.
            if (GetTotalFlexibleSize(axis) == 0 && GetTotalPreferredSize(axis) < size)
                pos = GetStartOffset(axis, GetTotalPreferredSize(axis) - (axis == 0 ? padding.horizontal : padding.vertical));
            float t = 0;
            // When space falls short, t interpolates children between minimum and preferred size.
            // For example, minimum 60, preferred 100 and size 80 give t = 0.5.
            if (GetTotalMinSize(axis) != GetTotalPreferredSize(axis))
                t = Mathf.Clamp01((size - GetTotalMinSize(axis)) / (GetTotalPreferredSize(axis) - GetTotalMinSize(axis)));

            float itemFlexibleMultiplier = 0;
            // Leftover space beyond the preferred total is shared among flexible children in
            // proportion to their flexible sizes.
            if (size > GetTotalPreferredSize(axis))
            {
                if (GetTotalFlexibleSize(axis) > 0)
                    itemFlexibleMultiplier = (size - GetTotalPreferredSize(axis)) / GetTotalFlexibleSize(axis);
            }

            for (int i = 0; i < rectChildren.Count; i++)
            {
                RectTransform child = rectChildren[i];
                GetChildSizes(child, axis, out var min, out var preferred, out var flexible);
                bool lockSize = IsNeedLockTransform(child);
                float childSize = Mathf.Lerp(min, preferred, t);
                childSize += flexible * itemFlexibleMultiplier;

                if (lockSize)
                    SetChildAlongAxis(child, axis, pos, childSize);
                else
                {
                    var offset = (childSize - child.sizeDelta[axis]) * alignmentOnAxis;
                    SetChildAlongAxis(child, axis, pos + offset);
                }

                pos += childSize + spacing;
            }

            // Only the stacking axis reaches this point, so only the parent's height is changed.
            if (modifyParentSize && parentRect)
            {
                parentRect.SetSizeWithCurrentAnchors(axis == 0 ? RectTransform.Axis.Horizontal : RectTransform.Axis.Vertical, size + extraSpace);
            }
        }
    }
    
   private void GetChildSizes(RectTransform child, int axis, out float min,
        out float preferred, out float flexible)
    {
        // Any component that is an Image makes the child's sizeDelta its minimum and preferred
        // size, instead of the layout's reported values.
        var forceUseLocalHeight = child.GetComponent<Image>() != null;
        min = forceUseLocalHeight ? GetMinSize(child, axis) : LayoutUtility.GetMinSize(child, axis);
        preferred = forceUseLocalHeight ? min : LayoutUtility.GetPreferredSize(child, axis);
        flexible = LayoutUtility.GetFlexibleSize(child, axis);
    }

    protected float GetMinSize(RectTransform rect, int axis)
    {
        if (axis == 0)
        {
            return GetMinWidth(rect);
        }

        return GetMinHeight(rect);
    }

    protected float GetMinWidth(RectTransform rect)
    {
        var pp = rect.sizeDelta;
        return pp.x;
    }

    protected float GetMinHeight(RectTransform rect)
    {
        var pp = rect.sizeDelta;
        return pp.y;
    }

    /// <summary>
    /// Returns false as soon as any component's exact type is listed in types; such children are
    /// only positioned, and all others are also resized.
    /// </summary>
    protected bool IsNeedLockTransform(RectTransform rectTransform)
    {
        // Borrows a pooled list instead of allocating a new one on each call.
        var pool = CollectionPool<List<Component>, Component>.Get();
        rectTransform.GetComponents(typeof(Component), pool);
        foreach (var comp in pool)
        {
            foreach (var type in types)
            {
                if (comp.GetType() == type)
                {
                    return false;
                }
            }
        }

        CollectionPool<List<Component>, Component>.Release(pool);
        return true;
    }
}
