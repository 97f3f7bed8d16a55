/*
 * Lays out a recycling grid inside a scroll view. It creates up to InitialCount pooled children,
 * which are InitLine lines of ConstraintCount cells sized from Template, places them along the
 * scroll axis and hands them new data indices as the viewport moves. CalculatePos_Size_Offset
 * computes the cell size and caches it in the cellSize field that Extents, InitLine and the
 * constraint count read, so it has to run before them. At runtime Init and LayoutReset size
 * Content through CalcAlongAxis and place children through SetChildrenAlongAxis, and ScrollWrapper
 * then rebinds only the lines entering view. In the editor the layout-group callbacks do the
 * sizing and placing instead, and children that are not needed are moved out of view by ThrowAway
 * rather than deactivated.
 */
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine;
using UIBinding;
using System;

namespace VelviVo
    {
    /// <summary>
    /// 任意层级 任意父体
    /// </summary>
    [RequireComponent(typeof(UGUILoopExtendBinding))]
    public class GridLayoutContainer : LoopItemContainer
        {
        #region 属性 
        protected override RectTransform Content { get; set; }
        protected override RectTransform Viewport { get; set; }
        /// <summary>
        /// In the editor the existing children count as the items. At runtime the count comes from
        /// an ItemCollectionExtendBinding on this object, looked up while not yet cached, and it is
        /// 0 when none is present.
        /// </summary>
        protected override int ItemsCount
            {
            get
                {
                if (!Application.isPlaying)
                    {
                    return rectChildren.Count;
                    }
                {
                if (groupBinding == null)
                    groupBinding = GetComponent<ItemCollectionExtendBinding>();
                if (groupBinding != null)
                    return groupBinding.ItemsCount;
                }
                return 0;
                }
            }
        /// <summary>
        /// With no ScrollRect the grid is treated as horizontal.
        /// </summary>
        protected override bool IsHorizontal
            {
            get
                {
                return ScrollRect == null || ScrollRect.horizontal;
                }
            }
        /// <summary>
        /// Length along the scroll axis that the pool must cover: the view plus one cell, two
        /// spacings and a 10-unit margin. Example: view 600, cell 100 and spacing 10 give 600 + 100
        /// + 20 + 10 = 730.
        /// </summary>
        protected override float Extents
            {
            get
                {
                var idx = IsHorizontal ? 0 : 1;
                return ViewLength + cellSize[idx] + 2 * spacing[idx] + 10;
                }
            }
        /// <summary>
        /// Set only from InitLine × ConstraintCount in CalcBestFitInitCnt, and used by Init as the
        /// cap on pooled children.
        /// </summary>
        public override int InitialCount
            {
            get
                {
                return m_InitialCount;
                }
            protected set
                {
                m_InitialCount = value;
                }
            }
        /// <summary>
        /// Viewport position expressed in Content's local space, shifted by viewPortOffset.
        /// GetStartEndIndex and PullBack read its scroll-axis component.
        /// </summary>
        protected override Vector3 CenterofViewport
            {
            get
                {
                Vector3 center = Content.InverseTransformPoint(Viewport.position);
                return center - new Vector3(viewPortOffset.x, viewPortOffset.y);
                }
            }
        protected override Vector2 CellSize
            {
            get
                {
                return cellSize;
                }
            }
        #endregion


        #region 字段
        /// <summary>
        /// Cached cell size per axis, written only by CalculatePos_Size_Offset and zero until that
        /// runs. Extents, InitLine and Calcu_Constraint_Count all depend on it having run first.
        /// </summary>
        private Vector2 cellSize = Vector2.zero;
        [SerializeField]
        protected bool m_ChildControlHeight;
        [SerializeField]
        protected bool m_ChildControlWidth;
        [SerializeField]
        protected bool m_ChildForceExpandHeight = true;
        [SerializeField]
        protected bool m_ChildForceExpandWidth = true;
        [SerializeField]
        protected ContentSizeFitter.FitMode m_HorizontalFit;
        [SerializeField]
        protected ContentSizeFitter.FitMode m_VerticalFit;
        /// <summary>
        /// Source of the runtime item count, fetched lazily by ItemsCount.
        /// </summary>
        private ItemCollectionExtendBinding groupBinding;
        /// <summary>
        /// Content's LayoutElement, fetched by SetContentSize while still null.
        /// </summary>
        private LayoutElement _layoutElement;
        #endregion


        #region 方法
        #region 初始化
        /// <summary>
        /// Creates the pooled children once per Inited cycle, in play mode only. The count is the
        /// larger of idx and ItemsCount, capped by InitialCount. With idx 0, 50 items and
        /// InitialCount 28, 28 objects are made; with 5 items, 5 are made. Surplus children are
        /// then parked and the layout recomputed without moving the scroll position.
        /// </summary>
        protected override void Init(int idx = 0)
            {
            if (Inited)
                {
                return;
                }
            if (!Application.isPlaying)
                {
                return;
                }
            idx = Mathf.Max(idx, ItemsCount);
            idx = Mathf.Min(idx, InitialCount);
            for (int i = 0; i < idx; i++)
                {
                InitGo(i);
                }
            Inited = true;
            ResetItemActive();
            LayoutReset(false);
            }

        /// <summary>
        /// Clears the Inited flag and both index maps before calling Init, so the item-to-slot
        /// records from earlier data are not reused and Init does not return early.
        /// </summary>
        protected override void ReInit(int idx)
            {
            Inited = false;
            //重置
            itemRealIndex.Clear();
            ItemContextMaps.Clear();
            Init(idx);
            }
        /// <summary>
        /// Full runtime relayout that does nothing without a ScrollRect and a Template. It stops
        /// scroll inertia, gathers inputs through the base call, sizes Content on both axes and
        /// only then places children, because placement reads the totals the sizing pass publishes.
        /// With resetPos the view jumps to its start: left edge for horizontal, top for vertical.
        /// </summary>
        protected override void LayoutReset(bool resetPos = true)
            {
            if (ScrollRect != null && Template != null)
                {
                ScrollRect.StopMovement();
                base.CalculateLayoutInputHorizontal();
                CalcAlongAxis(0, !IsHorizontal);
                CalcAlongAxis(1, !IsHorizontal);

                SetChildrenAlongAxis(0, !IsHorizontal);
                SetChildrenAlongAxis(1, !IsHorizontal);
                if (resetPos)
                    {
                    ScrollRect.normalizedPosition = IsHorizontal ? new Vector2(0f,0.5f) : new Vector2(0.5f, 1);
                    }
                }
            }
        /// <summary>
        /// Computes InitLine, ConstraintCount and InitialCount from the Template before any Init
        /// can use them, then moves the scroll view to its start.
        /// </summary>
        protected override void Awake()
            {
            base.Awake();
            if (Template == null)
                {
                Debug.LogWarning("Teamplate is null");
                }
            else
                {
                CalcBestFitInitCnt();
                }
            if (ScrollRect != null)
                ScrollRect.normalizedPosition = IsHorizontal ? new Vector2(0f, 0.5f) : new Vector2(0.5f, 1);
            }
        public override void LayoutRefresh()
            {
            ResetItemActive();
            LayoutReset(false);
            }
        /// <summary>
        /// Parks every pooled child at or past ItemsCount. With 28 children and 25 items, children
        /// 25 to 27 are moved out of view.
        /// </summary>
        private void ResetItemActive()
            {
            if (ItemsCount < rectChildren.Count)
                {
                for (int i = ItemsCount; i < rectChildren.Count; i++)
                    {
                    ThrowAway(rectChildren[i]);
                    }
                }
            }
        #endregion

        #region 遍历刷新子元素
        /// <summary>
        /// Runs on scroll at runtime and rebinds only items that have just come into view. Visible
        /// lines from GetStartEndIndex become item indices, and initPos is moved to the first
        /// visible line. Each visible index is marked true in inRange when some pooled child
        /// already shows it, so only the false ones are drawn. Pool lines are reused as a ring:
        /// data line L uses pool line L % InitLine.
        /// </summary>
        protected override void ScrollWrapper()
            {
            if (Application.isEditor && !Application.isPlaying)
                {
                return;
                }
            if (Template == null)
                {
                return;
                }
            int axis = IsHorizontal ? 0 : 1;
            int startIndex, endIndex;
            float initPos;// 需要变化的值仍然保存为参数 才能从上次的初始值开始计算
            float cellSize;
            float offsetOnAxis;//Template的x,y 偏移量，根据Template头部或中部对齐 来偏移
            bool controlSize = axis == 0 ? childControlWidth : childControlHeight;
            CalculatePos_Size_Offset(axis, !IsHorizontal, out initPos, out cellSize, out offsetOnAxis);
            GetStartEndIndex(cellSize, initPos, out startIndex, out endIndex);
            if (startIndex >= endIndex)
                {
                return;
                }
            // The start position is advanced while startIndex still counts lines, before
            // DealStartAndEndIndex turns it into an item index.
            initPos += startIndex * (cellSize + spacing[axis]);
            DealStartAndEndIndex(ref startIndex, ref endIndex);
            //首先i 取出本身已经在范围内的下标
            Dictionary<int, bool> inRange = new Dictionary<int, bool>();
            for (int i = startIndex; i < endIndex; i++)
                {
                inRange[i] = false;
                }
            for (int i = 0, imax = itemRealIndex.Count; i < imax; i++)
                {
                int realIndex = itemRealIndex[i];
                if (realIndex >= startIndex && realIndex < endIndex)
                    {
                    inRange[realIndex] = true;//其余空要替补
                    }
                }
            // First visible item index. It is kept because startIndex is incremented in the loop,
            // and sibling order is set relative to it.
            int i2 = startIndex;
            //一列或一行循环 内部再对边界进行判断
            for (int i = 0, imax = rectChildren.Count; i < imax; i += ConstraintCount)
                {
                int LineCnt = startIndex / ConstraintCount % InitLine;//遍历第几行
                                                                      //遍历一行或列
                for (int j = 0, jmax = ConstraintCount; j < jmax; ++j)
                    {
                    int idx = startIndex++;//起始项的序号
                    int jj = LineCnt * ConstraintCount + j;//预设物序号
                    if (jj < rectChildren.Count)
                        {
                        var child = rectChildren[jj];
                        // Keeps sibling order equal to display order, counted from the first
                        // visible item.
                        child.SetSiblingIndex(idx - i2);
                        // Indices outside the visible range keep whatever they show, and visible
                        // ones already displayed are skipped.
                        if (inRange.ContainsKey(idx))
                            {
                            if (!inRange[idx])
                                {
                                if (jj >= rectChildren.Count)
                                    continue;

                                // An index past the data or a missing child is parked instead of
                                // being bound.
                                if (idx >= ItemsCount || child == null)
                                    {
                                    ThrowAway(child);
                                    continue;
                                    }
                                else
                                    {
                                    child.name = PrefixName + idx;
                                    }
                                // When the layout controls size, the child gets the computed cell
                                // size. Otherwise it keeps its own size and is shifted by
                                // offsetOnAxis to follow the alignment.
                                if (controlSize)
                                    {
                                    SetChildAlongAxis(child, axis, initPos, cellSize);
                                    }
                                else
                                    {
                                    SetChildAlongAxis(child, axis, initPos + offsetOnAxis);
                                    }
                                // Records which item this pool slot now shows, so later scrolls
                                // skip it while it stays in view.
                                itemRealIndex[jj] = idx;

                                UpdateItem(child, i, idx);
                                }
                            }
                        }

                    }
                // Moves one line along the scroll axis for each pass of the outer loop.
                initPos += cellSize + spacing[axis];
                }
            }
        /// <summary>
        /// Hides a child by moving it to -10000 on x for horizontal or +10000 on y for vertical,
        /// far outside any view. The child stays active and its other coordinates are untouched,
        /// and null is ignored.
        /// </summary>
        private void ThrowAway(RectTransform rcTf)
            {
            if (rcTf == null)
                {
                return;
                }
            var pos = rcTf.localPosition;
            var index = IsHorizontal ? 0 : 1;
            pos[index] = IsHorizontal ? -10000f : 10000f;
            rcTf.localPosition = pos;
            }
        #endregion

        #region Inspector面板上的功能按钮
        /// <summary>
        /// Editor helper that adds one more line of ConstraintCount children, first computing
        /// InitLine if it is still 0. The new objects get indices childCount+1 through
        /// childCount+ConstraintCount.
        /// </summary>
        [InspectorButton]
        public void AddItem()
            {
            if (InitLine == 0)
                {
                RefreshData();
                }
            int childCount = rectChildren.Count;
            //没有遍历第一个子物体
            for (int i = 1; i <= ConstraintCount; i++)
                {
                InitGo(childCount + i);
                }
            }


        /// <summary>
        /// Recomputes InitLine from Extents and the cached cell size, derives ConstraintCount when
        /// set to CalculateIn, and relayouts with the scroll position reset. Example: Extents 730
        /// with cell 100 and spacing 10 gives ceil(730/110) = 7 lines.
        /// </summary>
        [InspectorButton]
        public void RefreshData()
            {

            var idx = IsHorizontal ? 0 : 1;
            InitLine = Mathf.CeilToInt(Extents / (cellSize[idx] + spacing[idx]));
            Debug.LogError("InitialCnt" + InitLine);
            if (Constraints == Constraint.CalculateIn)
                {
                Calcu_Constraint_Count();
                }
            LayoutReset(true);
            }
        /// <summary>
        /// Edit mode only. It destroys every Content child by removing index 0 repeatedly, because
        /// each DestroyImmediate shifts the remaining children down.
        /// </summary>
        [InspectorButton]
        public void ClearAllItem()
            {
            if (!Application.isPlaying)
                {
                for (int i = 0, imax = Content.childCount; i < imax; i++)
                    {
                    DestroyImmediate(Content.GetChild(0).gameObject);
                    }
                }
            }
        #endregion

        #region 计算方法
        /// <summary>
        /// Number of cells that fit across the cross axis after padding: floor((view − padding) /
        /// (cell + spacing)). Example: width 500, horizontal padding 20, cell 100 and spacing 10
        /// give floor(480/110) = 4.
        /// </summary>
        private void Calcu_Constraint_Count()
            {
            var idx = IsHorizontal ? 1 : 0;
            var paddingl = IsHorizontal ? padding.vertical : padding.horizontal;
            var viewLen = IsHorizontal ? Viewport.Height() : Viewport.Width();
            viewLen -= paddingl;
            ConstraintCount = Mathf.FloorToInt(viewLen / (cellSize[idx] + spacing[idx]));
            }
        public Vector2 spacing
            {
            get { return m_Spacing; }
            set { SetProperty(ref m_Spacing, value); }
            }
        public bool childControlHeight
            {
            get { return m_ChildControlHeight; }
            set { SetProperty(ref m_ChildControlHeight, value); }
            }
        public bool childControlWidth
            {
            get { return m_ChildControlWidth; }
            set { SetProperty(ref m_ChildControlWidth, value); }
            }

        public bool childForceExpandHeight
            {
            get { return m_ChildForceExpandHeight; }
            set { SetProperty(ref m_ChildForceExpandHeight, value); }
            }
        public bool childForceExpandWidth
            {
            get { return m_ChildForceExpandWidth; }
            set { SetProperty(ref m_ChildForceExpandWidth, value); }
            }
        /// <summary>
        /// Mainten a certain amount of element in a row or column.
        /// This index must be greater than 0
        /// </summary>
        public int ConstraintCount
            {
            get
                {
                return m_constraintCount;
                }
            set
                {
                // Non-positive values are dropped silently, so a computed 0 keeps the previous
                // count.
                if (value > 0)
                    {
                    SetProperty(ref m_constraintCount, value);
                    }
                }
            }
        /// <summary>
        /// When set to CalculateIn, ConstraintCount is derived from the viewport by
        /// Calcu_Constraint_Count.
        /// </summary>
        public Constraint Constraints
            {
            get
                {
                return m_Constraint;
                }
            set
                {
                SetProperty(ref m_Constraint, value);
                }
            }
        public ContentSizeFitter.FitMode HorizontalFit { get { return m_HorizontalFit; } set { SetProperty(ref m_HorizontalFit, value); } }
        public ContentSizeFitter.FitMode VerticalFit { get { return m_VerticalFit; } set { SetProperty(ref m_VerticalFit, value); } }
        /// <summary>
        /// 某方向填充
        /// </summary>
        /// <param name="axis"></param>
        /// <param name="isVertical">最底层元素GameObject的竖向或横向是否超出视窗</param>
        protected void CalcAlongAxis(int axis, bool isVertical)
            {
            float combinedPadding = (float)((axis == 0) ? padding.horizontal : padding.vertical);

            float totalMin = combinedPadding;
            float totalPreferred = combinedPadding;
            float totalFlexible = 0;

            // True on the cross axis. Callers pass !IsHorizontal, so a vertical grid gets true for
            // axis 0 and a horizontal grid gets true for axis 1.
            bool alongOtherAxis = (isVertical ^ (axis == 1));
            float size = 0f;
           float preferred = 0;
            float flexible = 0;

            // Number of lines on the scroll axis. For example, 25 items with ConstraintCount 4
            // give 7.
            var count = Mathf.Ceil(ItemsCount * 1.0f / ConstraintCount); //一行或列的数量
            try
                {
                // Every cell is measured from Template alone. If that throws, a warning is logged
                // and the sizes stay 0.
                GetChildSizes(Template, axis, out size, out preferred, out flexible);
                }
            catch (Exception ex)
                {
                Debug.LogWarning(ex);
                }

            // Cross axis: ConstraintCount cells with spacing only between them. For example, 4 ×
            // 100 + 3 × 10 + 20 padding = 450.
            if (alongOtherAxis)
                {
                totalMin = Mathf.Max(size * ConstraintCount + spacing[axis] * ((ConstraintCount > 0 ? ConstraintCount - 1 : 0)) + combinedPadding, totalMin);
                totalPreferred = Mathf.Max(preferred * ConstraintCount + spacing[axis] * ((ConstraintCount > 0 ? ConstraintCount - 1 : 0)) + combinedPadding, totalPreferred);
                totalFlexible = Mathf.Max(flexible * ConstraintCount, totalFlexible);
                }
            else
                {
                totalMin += (size + spacing[axis]) * count;
                totalPreferred += (preferred + spacing[axis]) * count;
                totalFlexible += flexible * count;

                }
            // Drops the spacing after the last line. For example, 20 + 7 × 110 − 10 = 780 for
            // seven 100-unit lines.
            if (!alongOtherAxis && rectChildren.Count > 0)
                {
                totalMin -= spacing[axis];
                totalPreferred -= spacing[axis];
                }
            totalPreferred = Mathf.Max(totalMin, totalPreferred);
            // Publishes the totals as this element's layout input, which CalculatePos_Size_Offset
            // later reads, and then resizes Content.
            SetLayoutInputForAxis(totalMin, totalPreferred, totalFlexible, axis);
            SetContentSize(axis, totalMin, totalPreferred);
            }

        /// <summary>
        /// 通过SET操作 重新设置Content的大小
        /// </summary>
        /// <param name="axis"></param>
        /// <param name="totalMin"></param>
        /// <param name="totalPreferred"></param>
        protected void SetContentSize(int axis, float totalMin, float totalPreferred)
            {
            if (_layoutElement == null)
                {
                _layoutElement = Content.GetComponent<LayoutElement>();
                }
            // Content's LayoutElement, unless it is set to ignore layout, can only raise the
            // computed sizes.
            if (_layoutElement != null && !_layoutElement.ignoreLayout)
                {
                totalMin = Mathf.Max(totalMin, axis == 0 ? _layoutElement.minWidth : _layoutElement.minHeight);
                totalPreferred = Mathf.Max(totalPreferred, axis == 0 ? _layoutElement.preferredWidth : _layoutElement.preferredHeight);
                }
            ContentSizeFitter.FitMode fitting = (axis == 0 ? m_HorizontalFit : m_VerticalFit);
            var axi = axis == 0 ? RectTransform.Axis.Horizontal : RectTransform.Axis.Vertical;
            // Unconstrained leaves Content as it is. Because Unconstrained is 0, the second case
            // equals MinSize, and any other mode uses the preferred size. After resizing, PullBack
            // keeps the viewport inside the new length.
            switch (fitting)
                {
                case ContentSizeFitter.FitMode.Unconstrained:
                    return;
                case ContentSizeFitter.FitMode.Unconstrained | ContentSizeFitter.FitMode.MinSize:
                    Content.SetSizeWithCurrentAnchors(axi, totalMin);
                    PullBack(axis,totalMin);
                    return;
                default:
                    Content.SetSizeWithCurrentAnchors(axi, totalPreferred);
                    PullBack(axis, totalPreferred);
                    return;
                }

            }

        /// <summary>
        /// 刷新大小后，Content需要拉回
        /// </summary>
        /// <param name="axis"></param>
        /// <param name="length"></param>
        protected void PullBack(int axis, float length)
            {
            // Only the scroll axis is corrected. A cross-axis call does nothing, and the axis
            // parameter is then replaced by the scroll axis.
            var alongOtherAxis = IsHorizontal ^ (axis == 0);
            axis = IsHorizontal ? 0 : 1;
            var dir = IsHorizontal ? -1 : 1;
            if (!alongOtherAxis)
                {
                // When the viewport lies farther along than the new content length, Content is
                // moved so its end meets the viewport end. For example, length 780 and view 600
                // put a vertical Content at y = 180, and a horizontal one at x = -180.
                if (Mathf.Abs(CenterofViewport[axis]) > length)
                    {
                    Vector3 pos = Content.localPosition;
                    pos[axis] = dir * (length - ViewLength);
                    Content.localPosition = pos;
                    }
                }
            }
        /// <summary>
        /// 得到子体在某一方向的尺寸
        /// </summary>
        /// <param name="child">子体</param>
        /// <param name="axis">0是水平，1是竖直</param>
        /// <param name="min"></param>
        /// <param name="preferred"></param>
        /// <param name="flexible"></param>
        protected void GetChildSizes(RectTransform child, int axis, out float min, out float preferred, out float flexible)
            {
            bool controlSize = (axis == 0 ? childControlWidth : childControlHeight);
            bool childForceExpand = (axis == 0 ? childForceExpandWidth : childForceExpandHeight);

            // Without size control the Template's sizeDelta serves as both min and preferred and
            // nothing flexes. With size control, LayoutUtility supplies the three values, and
            // force expand then raises flexible to at least 1.
            if (!controlSize)
                {
                min = child.sizeDelta[axis];
                preferred = min;
                flexible = 0;
                }
            else
                {
                min = LayoutUtility.GetMinSize(child, axis);
                preferred = LayoutUtility.GetPreferredSize(child, axis);
                flexible = LayoutUtility.GetFlexibleSize(child, axis);
                }
            if (childForceExpand)
                {
                flexible = Mathf.Max(flexible, 1);
                }
            }
        #endregion
            #region 摆放前的初始化
            /// <summary>
            /// 通过计算后 把Content Child都摆到正确的位置（通过连续调用SetChildAlongAxis）

        /// </summary>
        /// <param name="axis"></param>
        /// <param name="isVertical"></param>
        protected void SetChildrenAlongAxis(int axis, bool isVertical)
            {
            // On the cross axis, endIndex 0 and start 0 make the loop walk every pool line from
            // item 0, placing each line's cells side by side. On the scroll axis only the visible
            // lines are placed and bound.
            bool alongOtherAxis = (isVertical ^ (axis == 1));
            bool controlSize = (axis == 0 ? childControlWidth : childControlHeight);
            int startIndex = 0;
            int endIndex;
            float initPos = 0;// 需要变化的值仍然保存为参数
            float cellSize = 0;
            float offset = 0f;
            CalculatePos_Size_Offset(axis, isVertical, out initPos, out cellSize, out offset);
            if (alongOtherAxis)//外面的循环遍历所有的元素实际是为了填充Template
                {
                endIndex = 0;
                }
            else
                {
                GetStartEndIndex(cellSize, initPos, out startIndex, out endIndex);
                }
            initPos = initPos + startIndex * (cellSize + spacing[axis]);
            float pos = initPos;
            DealStartAndEndIndex(ref startIndex, ref endIndex);
            for (int i = 0, imax = rectChildren.Count; i < imax; i += ConstraintCount)
                {
                // Same ring mapping from data line to pool line as in ScrollWrapper.
                int LineCnt = startIndex / ConstraintCount % InitLine;//第几行
                for (int j = 0, jmax = ConstraintCount; j < jmax; ++j)
                    {
                    int idx = startIndex;//起始项的序号
                    startIndex++;
                    int jj = LineCnt * ConstraintCount + j;//预设物序号
                    if (jj < rectChildren.Count)
                        {

                        var child = rectChildren[jj];

                        float childSize = cellSize;

                        // Item index parsed from the child's name as its second '_'-separated
                        // segment. If parsing fails it stays int.MaxValue at runtime and becomes 0
                        // in the editor.
                        int realIndex = int.MaxValue;
                        // 遍历到此处的元素不一定是跟index吻合的 错位四处乱摆
                        if (child != null)
                            {
                            string[] splites = child.name.Split('_');
                            try
                                {
                                realIndex = int.Parse(splites[1]);
                                }
                            catch (Exception)
                                {
                                if (!Application.isPlaying)
                                    {
                                    realIndex = 0;
                                    }
                                }
                            }
                        //realIndex 修改之前的名称 跟idx相同
                        if (idx >= ItemsCount || child == null)
                            {
                            // A surplus child is parked only when its name index is at or past
                            // idx.
                            if (realIndex >= idx)
                                {
                                ThrowAway(child);
                                }
                            }
                        else
                            {
                            if (controlSize)
                                {
                                SetChildAlongAxis(child, axis, pos, childSize);
                                }
                            else
                                {
                                SetChildAlongAxis(child, axis, pos + offset);
                                }
                            // The cross axis advances once per column. The scroll axis advances
                            // once per line, after the inner loop.
                            if (alongOtherAxis)
                                {
                                pos += cellSize + spacing[axis];
                                }
                            else
                                {
                                // Data binding happens only on the scroll-axis pass at runtime:
                                // the child is renamed to its item index, recorded in
                                // itemRealIndex and updated. Failures are logged with the indices
                                // rather than stopping the layout.
                                if (Application.isPlaying)
                                    {
                                    child.name = PrefixName + idx;
                                    try
                                        {
                                        itemRealIndex[jj] = idx;
                                        UpdateItem(child, i, idx);
                                        }
                                    catch (Exception)
                                        {
                                        Debug.LogError("realIndex:" + idx);
                                        Debug.LogError("i:" + i);
                                        Debug.LogError("j:" + j);
                                        Debug.LogError("itemRealIndex.Count:" + itemRealIndex.Count);
                                        }
                                    }
                                }
                            }
                        }
                    }

                // After each line the cross-axis position returns to the first column, while the
                // scroll-axis position moves on by one line.
                if (alongOtherAxis)
                    {
                    pos = initPos;
                    }
                else
                    {
                    pos += cellSize + spacing[axis];
                    }

                }
            }

        /// <summary>
        /// 根据Template头部或中部对齐 来偏移
        /// </summary>
        /// <param name="axis"></param>
        /// <param name="isVertical"></param>
        /// <param name="pos">子体开始排放的位置</param>
        /// <param name="childSize">子体长宽尺寸(子体可能被自动拉伸)</param>
        /// <param name="realOffset">子体实际长宽尺寸和计算长宽尺寸相差的偏移量</param>
        protected void CalculatePos_Size_Offset(int axis, bool isVertical, out float pos, out float childSize, out float realOffset)
            {

            float size = 0;//单个元素
            float preferred = 0;
            float flexible = 0;
            float alignmentOnAxis = 0;
            float size1 = 0;
            try
                {
                GetChildSizes(Template, axis, out size, out preferred, out flexible);
                }
            catch (Exception ex)
                {
                Debug.LogWarning(ex);
                }
            // Available length on this axis, taken from this object's own rect.
            size1 = rectTransform.rect.size[axis];//Content大小
            alignmentOnAxis = GetAlignmentOnAxis(axis);//根据Template 偏移一个值

            pos = axis == 0 ? padding.left : padding.top;//放置的起始位置
            // With nothing flexible and content shorter than the space available, the start
            // follows the child alignment through GetStartOffset instead of the leading padding.
            if (GetTotalFlexibleSize(axis) == 0 && GetTotalPreferredSize(axis) < size1)
                {
                pos = GetStartOffset(axis, GetTotalPreferredSize(axis) - (axis == 0 ? padding.horizontal : padding.vertical));
                }
            float t = 0;
            // t places the cell size between min and preferred according to how much of that range
            // the available space covers. For example, totals 500 and 600 in a space of 550 give t
            // = 0.5, so an 80/100 cell becomes 90.
            if (GetTotalMinSize(axis) != GetTotalPreferredSize(axis))
                {
                t = Mathf.Clamp01((size1 - GetTotalMinSize(axis)) / (GetTotalPreferredSize(axis) - GetTotalMinSize(axis)));
                }
            float t2 = 0;
            // Space beyond the preferred total is shared out per flexible unit and added to the
            // cell.
            if (size1 > GetTotalPreferredSize(axis) && GetTotalFlexibleSize(axis) > 0)
                {
                t2 = (size1 - GetTotalPreferredSize(axis)) / GetTotalFlexibleSize(axis);
                }
            childSize = Mathf.Lerp(size, preferred, t);
            childSize += flexible * t2;//子元素长宽尺寸
            // Offset used when a child keeps its own size: the gap between cell size and Template
            // size, times the alignment factor.
            realOffset = (childSize - Template.sizeDelta[axis]) * alignmentOnAxis;
            // Caches the computed size in the cellSize field, which Extents and the line counts
            // read.
            Vector2 rule = this.cellSize;
            rule[axis] = childSize;
            SetProperty(ref this.cellSize, rule);
            }
        /// <summary>
        /// 先计算出init Line 和 init cnt
        /// 在为initCnt赋值前先算出init Line 来计算出initCount 保证刷新能够完全把大小计算出来
        /// </summary>
        private void CalcBestFitInitCnt()
            {
            float pos = 0;
            float cellSize = 0;
            float offsetOnAxis = 0;
            var axis = IsHorizontal ? 0 : 1;

            // Both axes are measured so both cellSize components are filled before Extents reads
            // them. The out values themselves are discarded.
            CalculatePos_Size_Offset(0, !IsHorizontal, out pos, out cellSize, out offsetOnAxis);
            CalculatePos_Size_Offset(1, !IsHorizontal, out pos, out cellSize, out offsetOnAxis);
            InitLine = Mathf.CeilToInt(Extents / (this.cellSize[axis] + spacing[axis]));
            if (Constraints == Constraint.CalculateIn)
                {
                Calcu_Constraint_Count();
                }
            // Pool size, for example 7 lines × 4 = 28 children.
            InitialCount = InitLine * ConstraintCount;
            }
        #endregion
        #region ILayoutController in Content
        /// <summary>
        /// Converts the viewport position into visible line indices on the scroll axis. dir is -1
        /// for vertical, so the y coordinate is negated, and the leading padding is subtracted.
        /// Example: location 350, cell 100, spacing 10, view 600 and 7 lines give start
        /// floor(350/110) = 3 and end min(ceil(950/110), 7) = 7.
        /// </summary>
        protected override void GetStartEndIndex(float childSize, float startPadding, out int startIndex, out int endIndex)
            {
            int axis = IsHorizontal ? 0 : 1;
            int dir = IsHorizontal ? 1 : -1;
            float viewLength = ViewLength;
            float spacingMore = childSize + spacing[axis];
            float centerOfv = CenterofViewport[axis];
            // A zero or negative step gives an empty range, so nothing is drawn.
            if (childSize + spacing[axis] <= 0)
                {
                startIndex = 0;
                endIndex = 0;
                return;
                }
            float location = dir * centerOfv - startPadding;
            //count为行数或者列数，确保endindex不越界
            int count = Mathf.CeilToInt(1.0f * ItemsCount / ConstraintCount);
            startIndex = Mathf.FloorToInt(location / spacingMore);
            startIndex = startIndex <= 0 ? 0 : startIndex;
            endIndex = Mathf.CeilToInt((location + viewLength) / spacingMore);
            endIndex = Mathf.Min(endIndex, count);

            // startItemIdx is the first line whose cell still reaches past location. In the
            // example, 3 × 110 + 100 = 430 > 350, so it is 3. endItemIdx is the item index at the
            // start of the last line, never below startIndex.
            startItemIdx = startIndex * spacingMore + childSize > location ? startIndex : startIndex + 1;
            //出现这种情况是因为startindex 计算的动态的
            //不是刷新动态列表是/ConstraintCount 差值会过大 相当于不是紧贴
            //((itemidx)*ConstraintCount) 是考虑是否刚刚好看是否小于临界值
            endItemIdx = Mathf.Max((endIndex - 1) * ConstraintCount, startIndex);
            }

        #endregion
        #region ILayoutGroup in Content
        /// <summary>
        /// These layout-group callbacks size and place children only in the editor. At runtime they
        /// return at once, and layout goes through LayoutReset and ScrollWrapper.
        /// </summary>
        public override void CalculateLayoutInputHorizontal()
            {
            if (Template == null)
                {
                return;
                }
            if (Application.isPlaying)
                {
                return;
                }
            // Fills InitLine, ConstraintCount and InitialCount once, before the first sizing pass
            // needs them.
            if (InitialCount == 0)
                {
                CalcBestFitInitCnt();
                }
            base.CalculateLayoutInputHorizontal();
            CalcAlongAxis(0, !IsHorizontal);
            }
        public override void CalculateLayoutInputVertical()
            {
            if (Template == null)
                {
                return;
                }
            if (Application.isPlaying)
                {
                return;
                }
            CalcAlongAxis(1, !IsHorizontal);
            }
        public override void SetLayoutHorizontal()
            {
            if (Template == null)
                {
                return;
                }
            if (Application.isPlaying)
                {
                return;
                }

            SetChildrenAlongAxis(0, !IsHorizontal);
            }

        public override void SetLayoutVertical()
            {
            if (Template == null)
                {
                return;
                }
            if (Application.isPlaying)
                {
                return;
                }
            SetChildrenAlongAxis(1, !IsHorizontal);
            }

        #endregion

        #region ILayoutElement in Content
        /// <summary>
        /// 处理边界值 防止越界
        /// </summary>
        /// <param name="startIndex">每次传入的index 都是行或列的起始序号</param>
        /// <param name="endIndex">每次传入的index 都是行或列的起始序号</param>
        public void DealStartAndEndIndex(ref int startIndex, ref int endIndex)
            {
            startIndex = startIndex * ConstraintCount;
            endIndex = Mathf.Min(endIndex * ConstraintCount, ItemsCount);
            }

        //内部计算Content.bonds的大小
        /// <summary>
        /// 渲染某个方向上内容的尺寸
        /// </summary>
        /// <param name="axis"></param>
        /// <param name="itemsCnt"></param>
        /// <returns></returns>
        protected override float ContentSize(int axis, int itemsCnt)
            {
            //见CalcAlongAxis
            float totalMin = axis == 0 ? padding.horizontal : padding.vertical;
            var totalPreferred = totalMin;
            float totalFlexible = 0f;
            float size = 0;
            float preferred = 0;
            float flexible = 0;
            try
                {
                GetChildSizes(Template, axis, out size, out preferred, out flexible);
                }
            catch (Exception ex)
                {
                Debug.LogWarning(ex);
                }

            // Scroll-axis total for itemsCnt cells, as in CalcAlongAxis but without the
            // LayoutElement check: padding plus one cell and spacing per count, minus one trailing
            // spacing when any child exists.
            totalMin += (size + spacing[axis]) * itemsCnt;
            totalPreferred += (preferred + spacing[axis]) * itemsCnt;
            totalFlexible = flexible * itemsCnt;
            if (rectChildren.Count > 0)
                {
                totalMin -= spacing[axis];
                totalPreferred -= spacing[axis];
                }
            totalPreferred = Mathf.Max(totalMin, totalPreferred);
            // MinSize fitting returns the min total, and every other mode returns the preferred
            // total.
            return (axis == 0 ? HorizontalFit == ContentSizeFitter.FitMode.MinSize : VerticalFit == ContentSizeFitter.FitMode.MinSize) ? totalMin : totalPreferred;
            }
        #endregion

        #endregion
        }
    }
