/*
 * Lays out its children in one row, or in one column when m_IsVertical is set, through the
 * LayoutGroup overrides that Unity's layout system calls. Unity first calls the
 * CalculateLayoutInput methods, which total the child sizes, and then the SetLayout methods, which
 * place the children using those totals. A child carrying an Image is measured by its own
 * sizeDelta times localScale rather than by its layout sizes. A child whose components include one
 * of the listed image types keeps its own size and is only moved; any other child is resized as
 * well. OutLimit records, for each axis, whether the preferred total exceeds the group's
 * sizeDelta.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Pool;
using UnityEngine.UI;

/// <summary>
/// 特殊的横向按钮布局组件
/// </summary>
public class ButtonLayoutGroup : LayoutGroup
{
    [SerializeField] protected float m_Spacing = 15f;
    [SerializeField] protected bool m_IsVertical = false;

    public float spacing { get { return m_Spacing; } set { SetProperty(ref m_Spacing, value); } }

    /// <summary>
    /// These are exact runtime types checked by IsNeedLockTransform, so a subclass that is not in
    /// this list does not match.
    /// </summary>
    private readonly List<Type> types = new List<Type>() { typeof(Image), typeof(UGUIExtend.AdvancedImage), typeof(CustomUI.CustomImage) };
    private bool[] outLimit = new bool[2];
    public bool[] OutLimit => outLimit;

    protected void CalcAlongAxis(int axis, bool isVertical)
    {
        float combinedPadding = (axis == 0 ? padding.horizontal : padding.vertical);

        float totalMin = combinedPadding;
        float totalPreferred = combinedPadding;
        float totalFlexible = 0;

        // This is true on the cross axis, where the largest child sets the size, and false on the
        // stacking axis, where sizes and spacing add up; axis 0 is horizontal.
        bool alongOtherAxis = (isVertical ^ (axis == 1));
        for (int i = 0; i < rectChildren.Count; i++)
        {
            RectTransform child = rectChildren[i];
            GetChildSizes(child, axis, out var min, out var preferred, out var flexible);
            if (alongOtherAxis)
            {
                totalMin = Mathf.Max(min + combinedPadding, totalMin);
                totalPreferred = Mathf.Max(preferred  + combinedPadding, totalPreferred);
                totalFlexible = Mathf.Max(flexible, totalFlexible);
            }
            else
            {
                totalMin += min + spacing;
                totalPreferred += preferred + spacing;
                totalFlexible += flexible;
            }
        }

        // Removes the spacing added after the last child. For example, padding 20, preferred
        // widths 100 and 50 and spacing 15 give 20+115+65=200, which becomes 185.
        if (!alongOtherAxis && rectChildren.Count > 0)
        {
            totalMin -= spacing;
            totalPreferred -= spacing;
        }

        totalPreferred = Mathf.Max(totalMin, totalPreferred);
        SetLayoutInputForAxis(totalMin, totalPreferred, totalFlexible, axis);

        // Uses sizeDelta, which equals the rect size only when the anchors on that axis coincide.
        OutLimit[axis] = rectTransform.sizeDelta[axis] < totalPreferred;
    }

    public override void CalculateLayoutInputHorizontal()
    {
        base.CalculateLayoutInputHorizontal();
        CalcAlongAxis(0, m_IsVertical);
    }

    public override void CalculateLayoutInputVertical()
    {
        // Skips the base call; rectChildren is the list filled by the horizontal pass, which Unity
        // runs first.
        CalcAlongAxis(1, m_IsVertical);
    }

    public override void SetLayoutHorizontal()
    {
        SetChildrenAlongAxis(0, m_IsVertical);
    }

    public override void SetLayoutVertical()
    {
        SetChildrenAlongAxis(1, m_IsVertical);
    }

    protected void SetChildrenAlongAxis(int axis, bool isVertical)
    {
        float size = rectTransform.rect.size[axis];
        float alignmentOnAxis = GetAlignmentOnAxis(axis);

        bool alongOtherAxis = (isVertical ^ (axis == 1));
        if (alongOtherAxis)
        {
            float innerSize = size - (axis == 0 ? padding.horizontal : padding.vertical);
            for (int i = 0; i < rectChildren.Count; i++)
            {
                RectTransform child = rectChildren[i];
                GetChildSizes(child, axis, out var min, out var preferred, out var flexible);

                bool lockSizeDeltaTransform = IsNeedLockTransform(child);

                // The cross-axis size is the inner size clamped between min and preferred, or
                // allowed up to the full size when the child is flexible.
                float requiredSpace = Mathf.Clamp(innerSize, min, flexible > 0 ? size : preferred);
                float startOffset = GetStartOffset(axis, requiredSpace);
                if (lockSizeDeltaTransform)
                {
                    SetChildAlongAxis(child, axis, startOffset, requiredSpace);
                }
                else
                {
                    // An unlocked child keeps its own size, so it is shifted by its alignment
                    // share of the unused cell space.
                    float offsetInCell = (requiredSpace - child.sizeDelta[axis]) * alignmentOnAxis;
                    SetChildAlongAxis(child, axis, startOffset + offsetInCell);
                }

            }
        }
        else
        {
            float pos = (axis == 0 ? padding.left : padding.top);
            if (GetTotalFlexibleSize(axis) == 0 && GetTotalPreferredSize(axis) < size)
            {
                pos = GetStartOffset(axis, GetTotalPreferredSize(axis) - (axis == 0 ? padding.horizontal : padding.vertical));
            }

            float minMaxLerp = 0;
            if (GetTotalMinSize(axis) != GetTotalPreferredSize(axis))
            {
                // This is the fraction of the way from the min total to the preferred total that
                // the space allows. For example, size 300, min 200 and preferred 400 give 0.5, so
                // a child with min 80 and preferred 160 gets 120.
                minMaxLerp = Mathf.Clamp01((size - GetTotalMinSize(axis)) / (GetTotalPreferredSize(axis) - GetTotalMinSize(axis)));
            }

            float scaleFactor = 0;
            if (size > GetTotalPreferredSize(axis) && GetTotalFlexibleSize(axis) > 0)
            {
                // Space beyond the preferred total is shared out in proportion to each child's
                // flexible size.
                scaleFactor = (size - GetTotalPreferredSize(axis)) / GetTotalFlexibleSize(axis);
            }

            for (int i = 0; i < rectChildren.Count; i++)
            {
                RectTransform child = rectChildren[i];
                GetChildSizes(child, axis, out var min, out var preferred, out var flexible);

                bool lockSizeDeltaTransform = IsNeedLockTransform(child);


                float childSize = Mathf.Lerp(min, preferred, minMaxLerp);
                childSize += flexible * scaleFactor;

                //过长时 需要用缩小后的长度
                if (min >= size - pos)
                {
                    childSize = min;
                }

                if (lockSizeDeltaTransform)
                {
                    SetChildAlongAxis(child, axis, pos, childSize);
                }
                else
                {
                    float offsetInCell = (childSize - child.sizeDelta[axis]) * alignmentOnAxis;
                    SetChildAlongAxis(child, axis, pos + offsetInCell);
                }

                pos += childSize + spacing;
            }
        }
    }


    private void GetChildSizes(RectTransform child, int axis, out float min, out float preferred, out float flexible)
    {
        // A child with an Image uses sizeDelta times scale as both its min and preferred size and
        // ignores its layout elements; flexible still comes from LayoutUtility.
        bool isMain = child.GetComponent<Image>() != null;
        min = isMain ? GetMinSize(child, axis) : LayoutUtility.GetMinSize(child, axis);
        preferred = isMain ? min : LayoutUtility.GetPreferredSize(child, axis);
        flexible = LayoutUtility.GetFlexibleSize(child, axis);
    }

    protected float GetMinSize(RectTransform rect, int axis)
    {
        return axis == 0 ? GetMinWidth(rect) : GetMinHeight(rect);
    }

    protected float GetMinWidth(RectTransform rect) => rect.sizeDelta.x * rect.localScale.x;

    protected float GetMinHeight(RectTransform rect) => rect.sizeDelta.y * rect.localScale.y;


    //SizeDelta]锁定Child Transform 不能被外部调整的类型
    protected bool IsNeedLockTransform(RectTransform rectTransform)
    {
        // The list comes from Unity's collection pool and is released on both return paths.
        List<Component> components = CollectionPool<List<Component>, Component>.Get();
        rectTransform.GetComponents(typeof(Component),components);
        foreach (var component in components)
        {
            foreach (var type in types)
            {
                if (component.GetType() == type)
                {
                    CollectionPool<List<Component>, Component>.Release(components);
                    return false;
                }
            }
        }
        CollectionPool<List<Component>, Component>.Release(components);

        return true;
    }
}
