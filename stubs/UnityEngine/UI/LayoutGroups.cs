// Stand-in for the UnityEngine.UI layout system: layout elements and groups that size and place child RectTransforms for real.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }
    public interface ILayoutController { void SetLayoutHorizontal(); void SetLayoutVertical(); }
    public interface ILayoutGroup : ILayoutController { }
    public interface ILayoutSelfController : ILayoutController { }
    public interface ILayoutIgnorer { bool ignoreLayout { get; } }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
    {
        [SerializeField] private bool m_IgnoreLayout;
        [SerializeField] private float m_MinWidth = -1, m_MinHeight = -1, m_PreferredWidth = -1, m_PreferredHeight = -1, m_FlexibleWidth = -1, m_FlexibleHeight = -1;
        [SerializeField] private int m_LayoutPriority = 1;

        protected LayoutElement() { }

        public virtual bool ignoreLayout { get { return m_IgnoreLayout; } set { Set(ref m_IgnoreLayout, value); } }
        public virtual float minWidth { get { return m_MinWidth; } set { Set(ref m_MinWidth, value); } }
        public virtual float minHeight { get { return m_MinHeight; } set { Set(ref m_MinHeight, value); } }
        public virtual float preferredWidth { get { return m_PreferredWidth; } set { Set(ref m_PreferredWidth, value); } }
        public virtual float preferredHeight { get { return m_PreferredHeight; } set { Set(ref m_PreferredHeight, value); } }
        public virtual float flexibleWidth { get { return m_FlexibleWidth; } set { Set(ref m_FlexibleWidth, value); } }
        public virtual float flexibleHeight { get { return m_FlexibleHeight; } set { Set(ref m_FlexibleHeight, value); } }
        public virtual int layoutPriority { get { return m_LayoutPriority; } set { Set(ref m_LayoutPriority, value); } }

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }

        private void Set<T>(ref T field, T value) { if (Equals(field, value)) return; field = value; SetDirty(); }
        protected void SetDirty() { if (IsActive()) LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform); }

        /// <summary>
        /// Only enable, disable and property changes mark the layout dirty here; Unity also does so
        /// on parent changes and applied animation.
        /// </summary>
        protected override void OnEnable() { base.OnEnable(); SetDirty(); }
        protected override void OnDisable() { SetDirty(); base.OnDisable(); }
    }

    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
        [NonSerialized] private RectTransform m_Rect;
        protected DrivenRectTransformTracker m_Tracker;
        [NonSerialized] private readonly List<RectTransform> m_RectChildren = new List<RectTransform>();
        // Totals per axis: [0] horizontal, [1] vertical.
        private Vector2 m_TotalMin, m_TotalPreferred, m_TotalFlexible;

        protected LayoutGroup() { if (m_Padding == null) m_Padding = new RectOffset(); }

        public RectOffset padding { get { return m_Padding; } set { SetProperty(ref m_Padding, value); } }
        protected RectTransform rectTransform { get { return m_Rect != null ? m_Rect : (m_Rect = transform as RectTransform); } }
        protected List<RectTransform> rectChildren { get { return m_RectChildren; } }

        // Collects the active children that take part in layout.
        public virtual void CalculateLayoutInputHorizontal()
        {
            m_RectChildren.Clear();
            RectTransform rt = rectTransform;
            for (int i = 0; i < rt.childCount; i++)
            {
                RectTransform child = rt.GetChild(i) as RectTransform;
                if (child == null || !child.gameObject.activeInHierarchy) continue;
                ILayoutIgnorer[] ignorers = child.GetComponents<ILayoutIgnorer>();
                bool take = ignorers.Length == 0;
                foreach (ILayoutIgnorer ig in ignorers)
                    if (!(ig is Behaviour b && !b.isActiveAndEnabled) && !ig.ignoreLayout) { take = true; break; }
                if (take) m_RectChildren.Add(child);
            }
            m_Tracker.Clear();
        }
        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        public virtual float minWidth { get { return m_TotalMin.x; } }
        public virtual float preferredWidth { get { return m_TotalPreferred.x; } }
        public virtual float flexibleWidth { get { return m_TotalFlexible.x; } }
        public virtual float minHeight { get { return m_TotalMin.y; } }
        public virtual float preferredHeight { get { return m_TotalPreferred.y; } }
        public virtual float flexibleHeight { get { return m_TotalFlexible.y; } }
        public virtual int layoutPriority { get { return 0; } }

        protected float GetTotalMinSize(int axis) { return m_TotalMin[axis]; }
        protected float GetTotalPreferredSize(int axis) { return m_TotalPreferred[axis]; }
        protected float GetTotalFlexibleSize(int axis) { return m_TotalFlexible[axis]; }

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            m_TotalMin[axis] = totalMin;
            m_TotalPreferred[axis] = totalPreferred;
            m_TotalFlexible[axis] = totalFlexible;
        }

        // 0 for left/top, 0.5 for center/middle, 1 for right/bottom.
        protected float GetAlignmentOnAxis(int axis)
        {
            int a = (int)m_ChildAlignment;
            return (axis == 0 ? a % 3 : a / 3) * 0.5f;
        }

        // Where a block of the given size starts (from the left or top edge) so the alignment holds.
        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float lead = axis == 0 ? m_Padding.left : m_Padding.top;
            float needed = requiredSpaceWithoutPadding + (axis == 0 ? m_Padding.horizontal : m_Padding.vertical);
            float free = rectTransform.rect.size[axis] - needed;
            return lead + free * GetAlignmentOnAxis(axis);
        }

        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos) { SetChildAlongAxisWithScale(rect, axis, pos, 1f); }
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size) { SetChildAlongAxisWithScale(rect, axis, pos, size, 1f); }

        // Anchors the child to the top-left corner and puts its leading edge pos units in from it.
        protected void SetChildAlongAxisWithScale(RectTransform rect, int axis, float pos, float scaleFactor)
        {
            if (rect == null) return;
            m_Tracker.Add(this, rect, DrivenTransformProperties.Anchors | (axis == 0 ? DrivenTransformProperties.AnchoredPositionX : DrivenTransformProperties.AnchoredPositionY));
            Place(rect, axis, pos, rect.sizeDelta[axis], scaleFactor);
        }
        protected void SetChildAlongAxisWithScale(RectTransform rect, int axis, float pos, float size, float scaleFactor)
        {
            if (rect == null) return;
            m_Tracker.Add(this, rect, DrivenTransformProperties.Anchors | (axis == 0
                ? DrivenTransformProperties.AnchoredPositionX | DrivenTransformProperties.SizeDeltaX
                : DrivenTransformProperties.AnchoredPositionY | DrivenTransformProperties.SizeDeltaY));
            Vector2 sd = rect.sizeDelta;
            sd[axis] = size;
            rect.sizeDelta = sd;
            Place(rect, axis, pos, size, scaleFactor);
        }
        private static void Place(RectTransform rect, int axis, float pos, float size, float scale)
        {
            rect.anchorMin = Vector2.up;
            rect.anchorMax = Vector2.up;
            Vector2 ap = rect.anchoredPosition;
            float pivot = rect.pivot[axis];
            ap[axis] = axis == 0 ? pos + size * pivot * scale : -(pos + size * (1f - pivot) * scale);
            rect.anchoredPosition = ap;
        }

        protected void SetProperty<T>(ref T currentValue, T newValue)
        {
            if (currentValue == null ? newValue == null : currentValue.Equals(newValue)) return;
            currentValue = newValue;
            SetDirty();
        }
        /// <summary>
        /// Marks at once even during a layout rebuild; Unity then defers the mark to the next
        /// frame.
        /// </summary>
        protected void SetDirty() { if (IsActive()) LayoutRebuilder.MarkLayoutForRebuild(rectTransform); }

        /// <summary>
        /// Applied animation does not mark the layout dirty here as it does in Unity.
        /// </summary>
        protected override void OnEnable() { base.OnEnable(); SetDirty(); }
        protected override void OnDisable()
        {
            m_Tracker.Clear();
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            base.OnDisable();
        }
        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            Transform p = transform.parent;
            if (p == null || p.GetComponent<ILayoutGroup>() == null) SetDirty();
        }
        protected virtual void OnTransformChildrenChanged() { SetDirty(); }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildForceExpandWidth = true;
        [SerializeField] protected bool m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;

        public float spacing { get { return m_Spacing; } set { SetProperty(ref m_Spacing, value); } }
        public bool childForceExpandWidth { get { return m_ChildForceExpandWidth; } set { SetProperty(ref m_ChildForceExpandWidth, value); } }
        public bool childForceExpandHeight { get { return m_ChildForceExpandHeight; } set { SetProperty(ref m_ChildForceExpandHeight, value); } }
        public bool childControlWidth { get { return m_ChildControlWidth; } set { SetProperty(ref m_ChildControlWidth, value); } }
        public bool childControlHeight { get { return m_ChildControlHeight; } set { SetProperty(ref m_ChildControlHeight, value); } }

        /// <summary>
        /// Child scale is never applied (factor 1), as in Unity with childScaleWidth and
        /// childScaleHeight off; this stub has no such options.
        /// </summary>
        private void ChildSizes(RectTransform child, int axis, out float min, out float preferred, out float flexible)
        {
            bool control = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            if (control)
            {
                min = LayoutUtility.GetMinSize(child, axis);
                preferred = LayoutUtility.GetPreferredSize(child, axis);
                flexible = LayoutUtility.GetFlexibleSize(child, axis);
            }
            else
            {
                min = preferred = child.sizeDelta[axis];
                flexible = 0f;
            }
            if (axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight) flexible = Mathf.Max(flexible, 1f);
        }

        // Along the flow the children's sizes add up with spacing between; across it the largest one counts.
        protected void CalcAlongAxis(int axis, bool isVertical)
        {
            float pad = axis == 0 ? padding.horizontal : padding.vertical;
            bool across = isVertical != (axis == 1);
            float min = 0f, pref = 0f, flex = 0f;
            List<RectTransform> children = rectChildren;
            for (int i = 0; i < children.Count; i++)
            {
                ChildSizes(children[i], axis, out float cMin, out float cPref, out float cFlex);
                if (across) { min = Mathf.Max(min, cMin); pref = Mathf.Max(pref, cPref); flex = Mathf.Max(flex, cFlex); }
                else
                {
                    float gap = i > 0 ? m_Spacing : 0f;
                    min += cMin + gap; pref += cPref + gap; flex += cFlex;
                }
            }
            SetLayoutInputForAxis(min + pad, Mathf.Max(min, pref) + pad, flex, axis);
        }

        protected void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            float size = rectTransform.rect.size[axis];
            bool control = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            float align = GetAlignmentOnAxis(axis);
            float pad = axis == 0 ? padding.horizontal : padding.vertical;
            List<RectTransform> children = rectChildren;
            if (isVertical != (axis == 1))
            {
                float inner = size - pad;
                foreach (RectTransform child in children)
                {
                    ChildSizes(child, axis, out float cMin, out float cPref, out float cFlex);
                    float space = Mathf.Clamp(inner, cMin, cFlex > 0f ? size : cPref);
                    float start = GetStartOffset(axis, space);
                    if (control) SetChildAlongAxis(child, axis, start, space);
                    else SetChildAlongAxis(child, axis, start + (space - child.sizeDelta[axis]) * align);
                }
                return;
            }
            float totalMin = GetTotalMinSize(axis), totalPref = GetTotalPreferredSize(axis), totalFlex = GetTotalFlexibleSize(axis);
            float pos = axis == 0 ? padding.left : padding.top;
            float perFlexible = 0f;
            if (size > totalPref)
            {
                if (totalFlex == 0f) pos = GetStartOffset(axis, totalPref - pad);
                else perFlexible = (size - totalPref) / totalFlex;
            }
            float t = totalMin != totalPref ? Mathf.Clamp01((size - totalMin) / (totalPref - totalMin)) : 0f;
            foreach (RectTransform child in children)
            {
                ChildSizes(child, axis, out float cMin, out float cPref, out float cFlex);
                float childSize = Mathf.Lerp(cMin, cPref, t) + cFlex * perFlexible;
                if (control) SetChildAlongAxis(child, axis, pos, childSize);
                else SetChildAlongAxis(child, axis, pos + (childSize - child.sizeDelta[axis]) * align);
                pos += childSize + m_Spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected HorizontalLayoutGroup() { }
        public override void CalculateLayoutInputHorizontal() { base.CalculateLayoutInputHorizontal(); CalcAlongAxis(0, false); }
        public override void CalculateLayoutInputVertical() { CalcAlongAxis(1, false); }
        public override void SetLayoutHorizontal() { SetChildrenAlongAxis(0, false); }
        public override void SetLayoutVertical() { SetChildrenAlongAxis(1, false); }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected VerticalLayoutGroup() { }
        public override void CalculateLayoutInputHorizontal() { base.CalculateLayoutInputHorizontal(); CalcAlongAxis(0, true); }
        public override void CalculateLayoutInputVertical() { CalcAlongAxis(1, true); }
        public override void SetLayoutHorizontal() { SetChildrenAlongAxis(0, true); }
        public override void SetLayoutVertical() { SetChildrenAlongAxis(1, true); }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft = 0, UpperRight = 1, LowerLeft = 2, LowerRight = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        [SerializeField] protected Corner m_StartCorner = Corner.UpperLeft;
        [SerializeField] protected Axis m_StartAxis = Axis.Horizontal;
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;
        /// <summary>
        /// No public constraint property here, unlike Unity, so only serialized data picks fixed
        /// columns or rows.
        /// </summary>
        [SerializeField] protected Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] protected int m_ConstraintCount = 2;

        protected GridLayoutGroup() { }

        public Corner startCorner { get { return m_StartCorner; } set { SetProperty(ref m_StartCorner, value); } }
        public Axis startAxis { get { return m_StartAxis; } set { SetProperty(ref m_StartAxis, value); } }
        public Vector2 cellSize { get { return m_CellSize; } set { SetProperty(ref m_CellSize, value); } }
        public Vector2 spacing { get { return m_Spacing; } set { SetProperty(ref m_Spacing, value); } }
        public int constraintCount { get { return m_ConstraintCount; } set { SetProperty(ref m_ConstraintCount, Mathf.Max(1, value)); } }

        private float Pad(int axis) { return axis == 0 ? padding.horizontal : padding.vertical; }
        private float Span(int axis, int cells) { return Pad(axis) + cells * (m_CellSize[axis] + m_Spacing[axis]) - m_Spacing[axis]; }
        // How many cells of the axis fit in the given outer size (at least one).
        private int Fit(int axis, float outer)
        {
            float step = m_CellSize[axis] + m_Spacing[axis];
            if (step <= 0f) return int.MaxValue;
            return Mathf.Max(1, Mathf.FloorToInt((outer - Pad(axis) + m_Spacing[axis] + 0.001f) / step));
        }

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            int n = rectChildren.Count;
            int minCols, prefCols;
            if (m_Constraint == Constraint.FixedColumnCount) minCols = prefCols = m_ConstraintCount;
            else if (m_Constraint == Constraint.FixedRowCount) minCols = prefCols = Mathf.CeilToInt(n / (float)m_ConstraintCount - 0.001f);
            else { minCols = 1; prefCols = Mathf.CeilToInt(Mathf.Sqrt(n)); }
            SetLayoutInputForAxis(Span(0, minCols), Span(0, prefCols), -1, 0);
        }

        public override void CalculateLayoutInputVertical()
        {
            int n = rectChildren.Count, rows;
            if (m_Constraint == Constraint.FixedColumnCount) rows = Mathf.CeilToInt(n / (float)m_ConstraintCount - 0.001f);
            else if (m_Constraint == Constraint.FixedRowCount) rows = m_ConstraintCount;
            else rows = Mathf.CeilToInt(n / (float)Fit(0, rectTransform.rect.width) - 0.001f);
            float h = Span(1, rows);
            SetLayoutInputForAxis(h, h, -1, 1);
        }

        public override void SetLayoutHorizontal() { SetCellsAlongAxis(0); }
        public override void SetLayoutVertical() { SetCellsAlongAxis(1); }

        // The horizontal pass sizes the cells; the vertical pass places them once both sizes are known.
        private void SetCellsAlongAxis(int axis)
        {
            List<RectTransform> children = rectChildren;
            int n = children.Count;
            if (axis == 0)
            {
                foreach (RectTransform child in children)
                {
                    m_Tracker.Add(this, child, DrivenTransformProperties.Anchors | DrivenTransformProperties.AnchoredPosition | DrivenTransformProperties.SizeDelta);
                    child.anchorMin = Vector2.up;
                    child.anchorMax = Vector2.up;
                    child.sizeDelta = m_CellSize;
                }
                return;
            }
            Vector2 size = rectTransform.rect.size;
            int cols, rows;
            if (m_Constraint == Constraint.FixedColumnCount) { cols = m_ConstraintCount; rows = n > cols ? (n + cols - 1) / cols : 1; }
            else if (m_Constraint == Constraint.FixedRowCount) { rows = m_ConstraintCount; cols = n > rows ? (n + rows - 1) / rows : 1; }
            else { cols = Fit(0, size.x); rows = Fit(1, size.y); }

            int perLine = m_StartAxis == Axis.Horizontal ? cols : rows;
            int lines = Mathf.CeilToInt(n / (float)Mathf.Max(1, perLine));
            int usedCols = m_StartAxis == Axis.Horizontal ? Mathf.Clamp(cols, 1, n) : Mathf.Clamp(cols, 1, lines);
            int usedRows = m_StartAxis == Axis.Horizontal ? Mathf.Clamp(rows, 1, lines) : Mathf.Clamp(rows, 1, n);
            float startX = GetStartOffset(0, usedCols * m_CellSize.x + (usedCols - 1) * m_Spacing.x);
            float startY = GetStartOffset(1, usedRows * m_CellSize.y + (usedRows - 1) * m_Spacing.y);
            bool fromRight = ((int)m_StartCorner & 1) == 1, fromBottom = ((int)m_StartCorner & 2) == 2;
            for (int i = 0; i < n; i++)
            {
                int x = m_StartAxis == Axis.Horizontal ? i % perLine : i / perLine;
                int y = m_StartAxis == Axis.Horizontal ? i / perLine : i % perLine;
                if (fromRight) x = usedCols - 1 - x;
                if (fromBottom) y = usedRows - 1 - y;
                SetChildAlongAxis(children[i], 0, startX + (m_CellSize.x + m_Spacing.x) * x, m_CellSize.x);
                SetChildAlongAxis(children[i], 1, startY + (m_CellSize.y + m_Spacing.y) * y, m_CellSize.y);
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour, ILayoutSelfController
    {
        public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }

        /// <summary>
        /// No public horizontalFit or verticalFit here, unlike Unity, so the modes come only from
        /// serialized data.
        /// </summary>
        [SerializeField] protected FitMode m_HorizontalFit = FitMode.Unconstrained;
        [SerializeField] protected FitMode m_VerticalFit = FitMode.Unconstrained;
        [NonSerialized] private RectTransform m_Rect;
        private DrivenRectTransformTracker m_Tracker;

        protected ContentSizeFitter() { }

        private RectTransform rect { get { return m_Rect != null ? m_Rect : (m_Rect = transform as RectTransform); } }

        private void Fit(int axis)
        {
            FitMode mode = axis == 0 ? m_HorizontalFit : m_VerticalFit;
            if (mode == FitMode.Unconstrained) return;
            m_Tracker.Add(this, rect, axis == 0 ? DrivenTransformProperties.SizeDeltaX : DrivenTransformProperties.SizeDeltaY);
            float size = mode == FitMode.MinSize ? LayoutUtility.GetMinSize(rect, axis) : LayoutUtility.GetPreferredSize(rect, axis);
            rect.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
        }

        public virtual void SetLayoutHorizontal() { m_Tracker.Clear(); Fit(0); }
        public virtual void SetLayoutVertical() { Fit(1); }

        protected void SetDirty() { if (IsActive()) LayoutRebuilder.MarkLayoutForRebuild(rect); }

        protected override void OnEnable() { base.OnEnable(); SetDirty(); }
        protected override void OnDisable() { m_Tracker.Clear(); LayoutRebuilder.MarkLayoutForRebuild(rect); base.OnDisable(); }
        protected override void OnRectTransformDimensionsChange() { SetDirty(); }
    }
}
