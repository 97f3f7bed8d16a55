/*
 * An abstract Unity layout group that shows a long scrolling list with a small, reused pool of
 * item RectTransforms inside a ScrollRect. Awake finds the ScrollRect, sets content and viewport
 * pivots to the top-left and anchors the content along the scroll axis. It then hooks the scroll
 * event so each value change calls the subclass's ScrollWrapper. GetModeView maps a data position
 * onto a pooled child, first growing the pool through Init or ReInit when it is too small; InitGo
 * creates or reuses each child and records it in ItemContextMaps and itemRealIndex. ScrollToItem
 * derives a normalized position from cell size, spacing and padding and tweens the ScrollRect
 * there with DOTween.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UIBinding;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Dravinix;
using static UnityEngine.Debug;

namespace VelviVo
{
	/// <summary>
	/// 无限循环滑动容器
	/// </summary>
	public abstract class LoopItemContainer : LayoutGroup
	{
		public enum Constraint
		{
			/// <summary>
			/// 弹性大小
			/// </summary>
			Flexible = 0,

			/// <summary>
			/// 固定条数
			/// </summary>
			FixedCount,
			// Named by the game's files; not listed above.
			CalculateIn,
		}

		/// <summary>
		/// 初始化回调
		/// </summary>
		/// <param name="modelView">Item上的数据扩展</param>
		/// <param name="wrapIndex">顺序位置</param>
		/// <param name="realIndex">实际数据位置</param>
		public delegate void OnInitializeItem(ItemModelView modelView, int wrapIndex, int realIndex);

		/// <summary>
		/// Decides in GetModeView whether a pool that is too small is built with Init or grown with
		/// ReInit.
		/// </summary>
		protected bool Inited = false;
		protected const int DefaultExtends = 10;  //默认额外实例化Item数

		/// <summary>
		/// Gap between cells on each axis; ScrollToItem adds the scroll-axis part to every cell's
		/// size when locating an item.
		/// </summary>
		[SerializeField] protected Vector2 m_Spacing = Vector2.zero;

		/*****--- 整体配置 ---*****/
		[Header("Item模版")] public RectTransform Template;

		/// <summary>
		/// 默认初始化Item数量
		/// </summary>
		[Header("默认初始化Item个数")] [InspectorReadOnly(InspectorDiplayMode.Disabled)] [SerializeField] protected int m_InitialCount = 8;

		/// <summary>
		/// 约束方式,可选Item行列数的约束方式
		/// </summary>
		[SerializeField] protected Constraint m_Constraint = Constraint.FixedCount;

		/// <summary>
		/// Items per line across the scroll axis; GetModeView divides and takes a remainder by it,
		/// so it must not be zero.
		/// </summary>
		[HeaderAttribute("非滚动方向的Item数")] [SerializeField] protected int m_constraintCount = 1;
		

		/// <summary>
		/// 当前Item实际数量
		/// </summary>
		public List<int> itemRealIndex = new List<int>();

		/// <summary>
		/// If left empty, Awake searches the parents for it; if none is found, Awake does no setup
		/// and no scroll events reach ScrollWrapper.
		/// </summary>
		public UnityEngine.UI.ScrollRect ScrollRect;

		/// <summary>
		/// Item初始化回调
		/// </summary>
		public OnInitializeItem onInitializeItem;

		/// <summary>
		/// Item和数据绑定映射表
		/// </summary>
		protected Dictionary<RectTransform, ItemModelView> ItemContextMaps = new Dictionary<RectTransform, ItemModelView>();

		/// <summary>
		/// 显示区域偏移
		/// </summary>
		public Vector2 viewPortOffset;

		/// <summary>
		/// 当前显示的起始与结束Item下标
		/// </summary>
		protected int startItemIdx;
		/// <summary>
		/// GetShowItemIndexRange returns these as stored; ItemVisible computes its own range
		/// instead of reading them.
		/// </summary>
		protected int endItemIdx;

		/// <summary>
		/// 初始化行数
		/// </summary>
		protected int InitLine { get; set; }

		/// <summary>
		/// Holds "Temp_" until PrefixName finds a Template and replaces it; after that the value is
		/// kept even if Template changes.
		/// </summary>
		protected string prefixName = "Temp_";

		/// <summary>
		/// 前置item名符
		/// </summary>
		protected string PrefixName
		{
			get
			{
				// A Template named Cell gives the prefix "Cell_", so InitGo names items Cell_0,
				// Cell_1 and so on.
				if (Template != null && prefixName.Equals("Temp_"))
				{
					prefixName = Template.name + "_";
				}
				return prefixName;
			}
		}


		/// <summary>
		/// Cached by ViewLength the first time it sizes from the screen.
		/// </summary>
		private RectTransform rootCanvasRect;

		/// <summary>
		/// 实际内容显示长度
		/// </summary>
		protected float ViewLength
		{
			get
			{
				float viewLength = 0;

				// Fixed mode ignores the real viewport and uses either the root canvas size along
				// the scroll axis or the inspector value _customViewportSize.
				if (_fixViewportSize)
				{
					if (_useScreenSize)
					{
						if (rootCanvasRect == null)
						{
							rootCanvasRect = ScreenHelper.Inst.RootCanvas.GetComponent<RectTransform>();
						}
						viewLength = IsHorizontal ? rootCanvasRect.rect.size.x : rootCanvasRect.rect.size.y;
					}
					else
					{
						viewLength = _customViewportSize;
					}
				}
				else
				{
					viewLength = IsHorizontal ? Viewport.Width() : Viewport.Height();
				}

				// Clamped so a negative custom size counts as zero; ScrollToItem subtracts this
				// length from the content size.
				return Mathf.Max(viewLength, 0);
			}
		}


		/// <summary>
		/// 是否自动修正viewport size
		/// </summary>
		[SerializeField]
		bool _fixViewportSize;

		public bool FixViewportSize { get { return _fixViewportSize; } set { _fixViewportSize = value; } }


		/// <summary>
		/// 是否自动以屏幕大小进行修正
		/// </summary>
		[SerializeField]
		bool _useScreenSize;

		public bool UseScreenSize { get { return _useScreenSize; } set { _useScreenSize = value; } }

		/// <summary>
		/// 自定义的viewport尺寸
		/// </summary>
		[SerializeField]
		float _customViewportSize;

		public float CustomViewportSize { get { return _customViewportSize; } set { _customViewportSize = value; } }



		/// <summary>
		/// GetModeView calls this with the needed pool size for the first build and ReInit for
		/// later growth.
		/// </summary>
		protected abstract void Init(int idx = 0);

		protected abstract void ReInit(int idx);

		public abstract void LayoutRefresh();

		protected abstract void ScrollWrapper();

		/// <summary>
		/// ItemVisible passes the cell size and leading padding along the scroll axis and gets back
		/// the first and last visible data indices.
		/// </summary>
		protected abstract void GetStartEndIndex(float childSize, float startPadding, out int startIndex, out int endIndex);

		/// <summary>
		/// ScrollToItem passes the scroll axis and the total item count to get the full content
		/// length.
		/// </summary>
		protected abstract float ContentSize(int axis, int itemsCnt);

		protected abstract int ItemsCount { get; }

		/// <summary>
		/// Caps the pool size that GetModeView asks Init or ReInit for.
		/// </summary>
		public abstract int InitialCount { get; protected set; }

		protected abstract bool IsHorizontal { get; }

		protected abstract float Extents { get; }

		protected abstract Vector3 CenterofViewport { get; }

		protected abstract RectTransform Content { get; set; }

		protected abstract RectTransform Viewport { get; set; }

		protected abstract Vector2 CellSize { get; }



		protected override void Awake()
		{
			if (ScrollRect == null)
			{
				ScrollRect = GetComponentInParent<UnityEngine.UI.ScrollRect>();
			}

			if (ScrollRect != null)
			{
				itemRealIndex.Clear();
				ItemContextMaps.Clear();

				Content = ScrollRect.content;
				Viewport = ScrollRect.viewport;

				// With top-left pivots the content's anchoredPosition along the scroll axis
				// measures how far the list has scrolled, which InViewPortArea relies on.
				Content.pivot = new Vector2(0, 1);
				Viewport.pivot = new Vector2(0, 1);

				ScrollRect.onValueChanged.AddListener(OnValueChanged);


				// Horizontal lists stretch the content over the parent's full height from the left
				// edge; vertical lists stretch it over the full width from the top; the zero
				// offsets make it fill the parent on the non-scrolling axis.
				if (ScrollRect.horizontal)
				{
					Content.anchorMin = Vector2.zero;
					Content.anchorMax = new Vector2(0, 1);
				}
				else
				{
					Content.anchorMin = new Vector2(0, 1);
					Content.anchorMax = Vector2.one;
				}

				Content.offsetMin = Vector2.zero;
				Content.offsetMax = Vector2.zero;
			}

		}

		private void OnValueChanged(Vector2 value)
		{
			ScrollWrapper();
		}

		protected override void OnDestroy()
		{
			if (ScrollRect != null)
			{
				ScrollRect.onValueChanged.RemoveListener(OnValueChanged);
			}
		}

		public virtual ItemModelView GetModeView(int position)
		{
			int idxOnRow = position / m_constraintCount;
			int idxOnCol = position % m_constraintCount;

			// The pool must reach the end of the position's line, capped at InitialCount; position
			// 7 needs min(InitialCount, 9) items.
			int transformedTargetItemIdx = Mathf.Min(InitialCount, (idxOnRow + 1) * m_constraintCount); //默认Item个数要大于当前刷新的item下标

			if (itemRealIndex.Count < transformedTargetItemIdx)
			{
				if (!Inited)
				{
					Init(transformedTargetItemIdx);
				}
				else
				{
					ReInit(transformedTargetItemIdx);
				}

				// The retry returns only once Init or ReInit have made itemRealIndex at least as
				// long as the target.
				return GetModeView(position);
			}

			int idx = (idxOnRow % InitLine) * m_constraintCount + idxOnCol;
			return ItemContextMaps[rectChildren[idx]];
		}


		protected virtual void LayoutReset(bool resetPos = true)
		{ }

		protected virtual void UpdateItem(RectTransform item, int index, int realIndex)
		{
			try
			{
				// An exception thrown by the callback is logged and not passed on to the caller,
				// so a failing item does not break the caller.
				if (onInitializeItem != null)
				{
					onInitializeItem.Invoke(ItemContextMaps[item], index, realIndex);
				}
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
			}
		}



		/// <summary>
		/// 预先初始化Item
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		protected virtual RectTransform InitGo(int index)
		{
			GameObject itemGo;

			int rectChildrenCnt = rectChildren.Count;

			// An index past the current children clones Template under this transform and appends
			// it to rectChildren; otherwise the existing child in that slot is reused and
			// reactivated.
			if (index >= rectChildrenCnt)
			{
				itemGo = Instantiate(Template.gameObject, transform);
				rectChildren.Add(itemGo.GetComponent<RectTransform>());
			}
			else
			{
				itemGo = rectChildren[index].gameObject;
			}

			itemGo.SetActive(true);

			//prepare
			itemGo.name = PrefixName + index;
			itemGo.transform.localScale = Vector3.one;

			ItemModelView modelView = itemGo.GetComponent<ItemModelView>();
			if (modelView == null)
				modelView = itemGo.AddComponent<ItemModelView>();

			// One entry is added per call, even for a reused child, so the count grows with each
			// InitGo call; GetModeView compares that count with the pool size it needs.
			itemRealIndex.Add(0);
			// Assigning through the indexer overwrites, so a reused child keeps a single map
			// entry.
			ItemContextMaps[itemGo.GetComponent<RectTransform>()] = modelView;

			return itemGo.GetComponent<RectTransform>();
		}


        /// <summary>
        /// 获取当前选项卡显示的index范围
        /// </summary>
        public int[] GetShowItemIndexRange()
        {
            return new int[] { startItemIdx, endItemIdx };
        }

        /// <summary>
        /// 判断待显示的index是否在当前有效显示范围内
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public bool ItemVisible(int idx)
        {
            int axis = IsHorizontal ? 0 : 1;
			// These locals hide the fields, so the range is computed from the current scroll state
			// and not from the stored indices.
			int startItemIdx, endItemIdx;
            GetStartEndIndex(CellSize[axis], IsHorizontal ? padding.left : padding.top, out startItemIdx, out endItemIdx);

            return startItemIdx <= idx && endItemIdx >= idx;
        }

        public void ScrollToItem(int idx, int maxCnt, bool moveIfInView = false, Action completeHandle = null)
        {
            int axis = IsHorizontal ? 0 : 1;
            float normalizeTarget = 0;
            // Cell height 100, spacing 10, top padding 20 and idx 5 give 5*110+20 = 570 from the
            // content's start edge.
            float disToStartEdge = idx * (CellSize[axis] + m_Spacing[axis]) + (IsHorizontal ? padding.left : padding.top); //距已展开区域内起始边界的距离
            // An item already in view ends the call at once with no tween, calling completeHandle
            // synchronously.
            if (!moveIfInView && InViewPortArea(disToStartEdge))
            {
                if (completeHandle != null) completeHandle();
                return;
            }
            if (disToStartEdge < ViewLength)
            {
                // Targets within the first viewport length snap to the start: 0 for horizontal,
                // and 1 for vertical, where a normalized position of 1 is the top.
                normalizeTarget = IsHorizontal ? 0 : 1;
            }
            else
            {
                // Otherwise the distance is divided by the scrollable range: with ViewLength 400
                // and a ContentSize of 2220, 570/1820 ≈ 0.313, which becomes ≈ 0.687 for vertical
                // lists.
                normalizeTarget = Mathf.Clamp01(disToStartEdge / (ContentSize(axis, maxCnt) - ViewLength));
                if (!IsHorizontal)
                {
                    normalizeTarget = 1 - normalizeTarget;
                }
            }

            // Both branches tween for 0.5 seconds and call completeHandle when the tween
            // completes.
            if (IsHorizontal)
                ScrollRect.DOHorizontalNormalizedPos(normalizeTarget, 0.5f).OnComplete(() =>
                {
                    if (completeHandle != null) completeHandle();
                });
            else
                ScrollRect.DOVerticalNormalizedPos(normalizeTarget, 0.5f).OnComplete(() =>
                {
                    if (completeHandle != null) completeHandle();
                });
        }

        private bool InViewPortArea(float disToStartEdge)
        {
            int axis = IsHorizontal ? 0 : 1;
            // Only the item's start edge is tested: it counts as in view when it lies between the
            // absolute content offset and that offset plus ViewLength.
            float scrollDis = Mathf.Abs(Content.anchoredPosition[axis]);
            float maxValidDis = scrollDis + ViewLength;
            return disToStartEdge >= scrollDis && disToStartEdge <= maxValidDis;
        }
    }
}
