/*
 * Lays out child RectTransforms one after another along the Direction axis, with spacing between
 * them, and places them on the other axis using padding and childAlignment. CalcInputAlongAxis
 * reports sizes to the layout system: along Direction it adds the children's sizes together, and
 * across it takes the largest child. Flexible size is always reported as zero. In each SetLayout
 * pass, the container may first be resized to the preferred total, and then the children are
 * placed. Along Direction, every child is resized except those in IgnoreControlAlongAxisChildren;
 * across it, only children in ControlOtherAxisChildren are resized, and all other children are
 * only moved.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UGUIExtend
{
    /// <summary>
    /// 控制尺寸自适应
    /// 控制尺寸自适应(方向上的布局受控制)，从左自上
    /// 内容自适应（控制方向上按默认情况适应大小，非控制方向上的根据配置的大小属性）
    /// </summary>
    public class AutoFitLayoutGroup : LayoutGroup
    {
        /// <summary>
        /// ContainerFixed keeps the container's own size. ContainerExpand lets AjustContainerSize
        /// set the container's size along Direction to the children's total preferred size.
        /// </summary>
        public enum AutoFitType
        {
            ContainerFixed,
            ContainerExpand
        }

        [SerializeField]
        protected float m_Spacing = 15f;
        [SerializeField]
        protected RectTransform.Axis m_Direction = RectTransform.Axis.Vertical;

        [SerializeField]
        protected AutoFitType m_ContainerStyle;

        /// <summary>
        /// 非控制方向上受控制
        /// </summary>
        [Header("非控制方向上受控制")]
        public List<RectTransform> ControlOtherAxisChildren;
        [Header("控制方向上不受控制")]
        public List<RectTransform> IgnoreControlAlongAxisChildren;
        /// <summary>
        /// Used only in ContainerFixed mode: the last controlled child along Direction is stretched
        /// to reach the container's far edge.
        /// </summary>
        [SerializeField]
        protected bool m_LastChildForceExpand;
        /// <summary>
        /// The spacing to use between layout elements in the layout group.
        /// 布局中子元素的间距.
        /// </summary>        
        public float spacing { get { return m_Spacing; } set { SetProperty(ref m_Spacing, value); } }

        /// <summary>
        /// 控制方向，默认垂直
        /// </summary>
        public RectTransform.Axis Direction { get { return m_Direction; } set { SetProperty(ref m_Direction, value); } }

        /// <summary>
        /// 容器样式，容器自适应，容器按内容排布
        /// </summary>
        public AutoFitType ContainerStyle { get { return m_ContainerStyle; } set { SetProperty(ref m_ContainerStyle, value); } }

        /// <summary>
        /// Whether to force the last child to expand
        /// </summary>
        public bool LastChildForceExpand { get { return m_LastChildForceExpand; } set { SetProperty(ref m_LastChildForceExpand, value); } }

        /// <summary>
        /// Called by the layout system. Also see ILayoutElement
        /// </summary>
        public override void CalculateLayoutInputHorizontal()
        {
            // The base call rebuilds rectChildren, so it must run before CalcInputAlongAxis; the
            // vertical pass then reuses that list.
            base.CalculateLayoutInputHorizontal();
            CalcInputAlongAxis(0);
        }

        /// <summary>
        /// Called by the layout system. Also see ILayoutElement
        /// </summary>
        public override void CalculateLayoutInputVertical()
        {
            CalcInputAlongAxis(1);
        }

        /// <summary>
        /// 排布时候的操作
        /// </summary>
        public override void SetLayoutHorizontal()
        {
            // The container is resized before the children are placed because SetChildrenAlongAxis
            // reads the container's sizeDelta as the available length.
            AjustContainerSize(0);
            SetChildrenAlongAxis(0);
        }

        /// <summary>
        /// Called by the layout system. Also see ILayoutElement
        /// </summary>
        public override void SetLayoutVertical()
        {
            AjustContainerSize(1);
            SetChildrenAlongAxis(1);
        }

        /// <summary>
        /// 矫正容器的尺寸（自适应模式下）
        /// </summary>
        /// <param name="axis"></param>
        private void AjustContainerSize(int axis)
        {
            if (ContainerStyle == AutoFitType.ContainerFixed)
            {
                return;
            }
            // Only the axis along Direction is resized; the cross axis keeps its current size.
            if (!IsAlongOtherAxis(axis))
            {
                rectTransform.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, GetTotalPreferredSize(axis));
                // Marks the layout for another rebuild after the container's size has changed.
                SetDirty();
            }
        }

        /// <summary>
        /// 是否为非控制方向的轴
        /// </summary>
        /// <param name="axis"></param>
        /// <returns></returns>
        private bool IsAlongOtherAxis(int axis)
        {
            // C# evaluates both comparisons before the XOR, so the result is true exactly when
            // axis is not the Direction axis. With Vertical, axis 0 gives true ^ false = true and
            // axis 1 gives true ^ true = false.
            return Direction == RectTransform.Axis.Vertical ^ axis == 1;
        }

        /// <summary>
        /// 沿轴向排布子对象，控制方向上依次排列，从左自上
        /// </summary>
        /// <param name="axis">0或1</param>
        protected void SetChildrenAlongAxis(int axis)
        {
            bool controlSize = false;
            float controlSize_f, alignmentOnAxis;

            Vector2 sizeDelta = rectTransform.sizeDelta;
            // The available length comes from sizeDelta rather than rect, so it equals the visible
            // size only when this axis's anchors coincide.
            controlSize_f = sizeDelta[axis];
            alignmentOnAxis = GetAlignmentOnAxis(axis);

            //非控制方向
            if (IsAlongOtherAxis(axis))
            {
                //预先扣除内边距
                float innerSize = controlSize_f - (axis == 0 ? padding.horizontal : padding.vertical);
                // Each child is placed on its own across the axis, aligned within the padded area
                // by childAlignment through GetStartOffset.
                for (int i = 0; i < rectChildren.Count; i++)
                {
                    var child = rectChildren[i];
                    float min, preferred, flex;
                    GetChildSizes(child, axis, out min, out preferred, out flex, out controlSize);
                    // GetChildSizes always returns flex 0 and a min equal to preferred, so the
                    // clamp yields the child's preferred size. For example, innerSize 300 and
                    // preferred 120 give 120.
                    float controlWidth = Mathf.Clamp(innerSize, min, flex > 0 ? controlSize_f : preferred);
                    float posStart = GetStartOffset(axis, controlWidth);
                    if (controlSize)
                    {
                        SetChildAlongAxis(child, axis, posStart, controlWidth);
                    }
                    else
                    {
                        // Uncontrolled children keep their size; offset shifts them by the
                        // alignment fraction of the gap between the slot and their sizeDelta. For
                        // example, slot 120, sizeDelta 80 and alignment 0.5 give an offset of 20.
                        float offset = (controlWidth - rectChildren[i].sizeDelta[axis]) * alignmentOnAxis;
                        SetChildAlongAxis(child, axis, posStart + offset);
                    }
                }
                return;
            }

            //控制方向
            float pos = (axis == 0 ? padding.left : padding.top);
            // When nothing is flexible and the content is shorter than the container, the whole
            // run is shifted by childAlignment instead of starting at the leading padding.
            // GetTotalPreferredSize includes padding, so padding is removed here because
            // GetStartOffset adds it back.
            if (GetTotalFlexibleSize(axis) == 0 && GetTotalPreferredSize(axis) < controlSize_f)
            {
                pos = GetStartOffset(axis, GetTotalPreferredSize(axis) - (axis == 0 ? padding.horizontal : padding.vertical));
            }
            for (int i = 0; i < rectChildren.Count; i++)
            {
                //所占用的大小
                var child = rectChildren[i];
                float min, preferred, flex;
                GetChildSizes(child, axis, out min, out preferred, out flex, out controlSize);
                // A child is cut to the space left up to the container's edge. For example,
                // container 200, pos 150 and preferred 80 give 50.
                float childsize = Mathf.Min(preferred, controlSize_f - pos);
                if (controlSize)
                {
                    //控制对象布局
                    //真正的修改子节点的尺寸（form Left To Right）
                    if (ContainerStyle == AutoFitType.ContainerFixed)
                    {
                        //扩充为最后一个节点
                        if (m_LastChildForceExpand && i == rectChildren.Count - 1)
                        {
                            // Grows the last child to fill the remaining length up to the
                            // container edge; Max means it is never shrunk.
                            childsize = Mathf.Max(childsize, controlSize_f - pos);
                        }
                    }

                    SetChildAlongAxis(child, axis, pos, childsize);
                }
                else
                {
                    //不控制对象布局，子对象自身决定
                    float offset = (childsize - rectChildren[i].sizeDelta[axis]) * alignmentOnAxis;
                    SetChildAlongAxis(child, axis, pos + offset);
                }
                // Advances by the slot size, not by the child's actual size, so uncontrolled
                // children still take up their measured length.
                pos += childsize + spacing;
            }
        }

        /// <summary>
        /// 计算输出内部的尺寸
        /// </summary>
        /// <param name="axis"></param>
        void CalcInputAlongAxis(int axis)
        {
            // Along Direction, sizes add up with spacing between them; across it, the largest
            // child plus padding wins. For example, along the axis with vertical padding 10,
            // spacing 15 and children of 30 and 40: 10 + 30 + 15 + 40 + 15 = 110, and removing the
            // trailing spacing gives 95.
            float combinedPadding =
                axis == 0 ? padding.horizontal : padding.vertical;
            float totalMin = combinedPadding;
            float totalPreferred = combinedPadding;
            float totalFlexible = 0;

            //是否为非控制方向
            bool alongOtherAxis = IsAlongOtherAxis(axis);
            for (int i = 0; i < rectChildren.Count; i++)
            {
                RectTransform child = rectChildren[i];
                float min, preferred, flexible;
                bool controlSize;
                GetChildSizes(child, axis, out min, out preferred, out flexible, out controlSize);

                if (alongOtherAxis)
                {
                    totalMin = Mathf.Max(min + combinedPadding, totalMin);
                    totalPreferred = Mathf.Max(preferred + combinedPadding, totalPreferred);
                }
                else
                {
                    totalMin += min + spacing;
                    totalPreferred += preferred + spacing;
                }
            }

            // Removes the spacing added after the last child. This is skipped when there are no
            // children, so the total stays at the padding.
            if (!alongOtherAxis && rectChildren.Count > 0)
            {
                totalMin -= spacing;
                totalPreferred -= spacing;
            }
            totalPreferred = Mathf.Max(totalMin, totalPreferred);
            //输出
            SetLayoutInputForAxis(totalMin, totalPreferred, totalFlexible, axis);
        }

        /// <summary>
        /// 获取子对象的尺寸
        /// </summary>
        /// <param name="child"></param>
        /// <param name="axis"></param>
        /// <param name="min"></param>
        /// <param name="preferred"></param>
        /// <param name="flexible"></param>
        /// <param name="controlSize">是否控制自己</param>
        private void GetChildSizes(RectTransform child, int axis, out float min, out float preferred, out float flexible, out bool controlSize)
        {
            controlSize = IsControlledChild(child, axis);
            // Controlled children report their layout preferred size; others report sizeDelta
            // times localScale. min and preferred are always equal, and flexible is zero.
            min = controlSize ? LayoutUtility.GetPreferredSize(child, axis) : GetMinSize(child, axis);
            preferred = min;
            flexible = 0f;
        }
        /// <summary>
        /// 是否是控制轴对象
        /// </summary>
        /// <param name="child"></param>
        /// <param name="axis"></param>
        /// <returns></returns>
        private bool IsControlledChild(RectTransform child, int axis)
        {
            if (IsAlongOtherAxis(axis))
            {
                // Across the axis, children are left alone unless they are listed; a null list
                // means no child is controlled.
                return ControlOtherAxisChildren != null && ControlOtherAxisChildren.Contains(child);
            }

            // Along the axis, every child is controlled unless it is listed; a null list means all
            // children are controlled.
            return IgnoreControlAlongAxisChildren == null || !IgnoreControlAlongAxisChildren.Contains(child);
        }
        /// <summary>
        /// 非控制轴时获取子对象的尺寸（约定）
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="axis"></param>
        /// <returns></returns>
        private float GetMinSize(RectTransform rect, int axis)
        {
            if (axis == 0)
            {
                return GetRealRectWidth(rect);
            }
            else
            {
                return GetRealRectHeight(rect);
            }
        }
        /// <summary>
        /// 获取真实尺寸
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        protected float GetRealRectWidth(RectTransform rect)
        {
            // Returns the scaled width, so a child with sizeDelta.x 100 and localScale.x 0.5
            // counts as 50.
            return rect.sizeDelta.x * rect.localScale.x;
        }
        /// <summary>
        /// 获取真实尺寸
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        protected float GetRealRectHeight(RectTransform rect)
        {
            return rect.sizeDelta.y * rect.localScale.y;
        }
    }
}
