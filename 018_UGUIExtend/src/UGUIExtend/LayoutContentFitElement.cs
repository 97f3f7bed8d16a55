/*
 * Supplies a preferred width and height to Unity's layout system, each worked out per axis by a
 * chosen rule: the object's own sizeDelta, the preferred size other layout components on the
 * object report, a fixed number, the sum, largest or smallest size of active children that do not
 * ignore layout, or one assigned child. The layout system calls CalculateLayoutInputHorizontal and
 * then CalculateLayoutInputVertical, which store the results in preferredWidth and preferredHeight
 * and set layoutPriority for the rule used. Minimum and flexible sizes are reported as zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGUIExtend
{
	public class LayoutContentFitElement : LayoutElement
	{
		/// <summary>
		/// The rule for one axis; each axis picks its own rule independently.
		/// </summary>
		public enum CalcSizeType
		{
			SelfRect,
			SelfPreferred,
			Fixed, // 仅用字段中的数值来计算
			SumChildren, // 取所有子元素尺寸的和
			MaxChild, // 取所有子元素中最大
			MinChild, // 取所有子元素中最小
			AssignedChild, // 取指定子元素的尺寸
		}

		/// <summary>
		/// Used only by the Fixed rule, for width and height respectively.
		/// </summary>
		[SerializeField] private float m_FixedWidth;
		[SerializeField] private float m_FixedHeight;

		[SerializeField] private CalcSizeType m_HorizontalCalcType;
		[SerializeField] private CalcSizeType m_VerticalCalcType;
		/// <summary>
		/// Read by the AssignedChild rule on either axis; when null or destroyed that rule yields
		/// 0.
		/// </summary>
		[SerializeField] private RectTransform m_AssignedChild;

		/// <summary>
		/// Each setter compares first, so assigning the current value does not trigger a layout
		/// rebuild through SetDirty.
		/// </summary>
		public float FixedWidth
		{
			get => this.m_FixedWidth;
			set
			{
				if (this.m_FixedWidth != value)
				{
					this.m_FixedWidth = value;
					SetDirty();
				}
			}
		}

		public float FixedHeight
		{
			get => this.m_FixedHeight;
			set
			{
				if (this.m_FixedHeight != value)
				{
					this.m_FixedHeight = value;
					SetDirty();
				}
			}
		}

		public CalcSizeType HorizontalCalcType
		{
			get => this.m_HorizontalCalcType;
			set
			{
				if (this.m_HorizontalCalcType != value)
				{
					this.m_HorizontalCalcType = value;
					SetDirty();
				}
			}
		}

		public CalcSizeType VerticalCalcType
		{
			get => this.m_VerticalCalcType;
			set
			{
				if (this.m_VerticalCalcType != value)
				{
					this.m_VerticalCalcType = value;
					SetDirty();
				}
			}
		}

		public RectTransform AssignedChild
		{
			get => this.m_AssignedChild;
			set
			{
				if (this.m_AssignedChild != value)
				{
					this.m_AssignedChild = value;
					SetDirty();
				}
			}
		}

		private RectTransform m_Rect;

		/// <summary>
		/// Cached on first access; the implicit bool check fetches it again if the cached component
		/// was destroyed.
		/// </summary>
		private RectTransform rectTransform
		{
			get
			{
				if (!m_Rect)
				{
					m_Rect = GetComponent<RectTransform>();
				}

				return m_Rect;
			}
		}

		/// <summary>
		/// Overwrites the serialized preferredWidth on every pass, so any preferred width entered
		/// in the Inspector is replaced.
		/// </summary>
		public override void CalculateLayoutInputHorizontal()
		{
			this.preferredWidth = CalcPreferredWidth();
		}

		public override void CalculateLayoutInputVertical()
		{
			this.preferredHeight = CalcPreferredHeight();
		}

		/// <summary>
		/// layoutPriority is one value shared by both axes, so the vertical pass, which runs after
		/// this one, overwrites the priority set here.
		/// </summary>
		private float CalcPreferredWidth()
		{
			float result = 0f;
			switch (this.m_HorizontalCalcType)
			{
				case CalcSizeType.SelfRect:
					this.layoutPriority = 1;
					result = this.rectTransform.sizeDelta.x;
					break;
				// Priority -1 lets any other layout component on this object with priority 0 or
				// more win in LayoutUtility, so this reads their preferred width; with none, it
				// reads this element's previously stored value.
				case CalcSizeType.SelfPreferred:
					this.layoutPriority = -1;
					result = LayoutUtility.GetPreferredWidth(this.rectTransform);
					break;
				case CalcSizeType.Fixed:
					this.layoutPriority = 1;
					result = FixedWidth;
					break;
				case CalcSizeType.SumChildren:
					this.layoutPriority = 1;
					result = SumaryChildrenWidth();
					break;
				case CalcSizeType.MaxChild:
					this.layoutPriority = 1;
					result = GetMaxWidthInChildren();
					break;
				case CalcSizeType.MinChild:
					this.layoutPriority = 1;
					result = GetMinWidthInChildren();
					break;
				case CalcSizeType.AssignedChild:
					this.layoutPriority = 1;
					result = GetAssignedChildWidth();
					break;
			}

			return result;
		}

		/// <summary>
		/// Adds the preferred width of each active child that does not ignore layout, e.g. children
		/// of 100 and 50 give 150; spacing and padding are not included. A child with no
		/// ILayoutElement adds its current rect width.
		/// </summary>
		private float SumaryChildrenWidth()
		{
			float rectX = 0;
			foreach (RectTransform child in rectTransform)
			{
				if (!child.gameObject.activeInHierarchy || (child.TryGetComponent(out ILayoutIgnorer ignorer) && ignorer.ignoreLayout))
				{
					continue;
				}

				var element = child.GetComponent<ILayoutElement>();
				if (element is not null)
				{
					// A nested fit element is recalculated first so its preferred width is current
					// when read; other layout elements are read as they stand.
					if (element is LayoutContentFitElement)
					{
						element.CalculateLayoutInputHorizontal();
					}

					rectX += LayoutUtility.GetPreferredWidth(child);
				}
				else
				{
					rectX += child.rect.size.x;
				}
			}

			return rectX;
		}

		/// <summary>
		/// Largest counted child width; the running value starts at 0, so no counted children give
		/// 0.
		/// </summary>
		private float GetMaxWidthInChildren()
		{
			float rectX = 0;
			foreach (RectTransform child in rectTransform)
			{
				if (!child.gameObject.activeInHierarchy || (child.TryGetComponent(out ILayoutIgnorer ignorer) && ignorer.ignoreLayout))
				{
					continue;
				}

				var element = child.GetComponent<ILayoutElement>();
				if (element is not null)
				{
					if (element is LayoutContentFitElement)
					{
						element.CalculateLayoutInputHorizontal();
					}

					rectX = Mathf.Max(LayoutUtility.GetPreferredWidth(child), rectX);
				}
				else
				{
					rectX = Mathf.Max(child.rect.size.x, rectX);
				}
			}

			return rectX;
		}

		/// <summary>
		/// Smallest counted child width, e.g. 80 and 120 give 80; float.MaxValue marks that no
		/// child was counted and is turned into 0.
		/// </summary>
		private float GetMinWidthInChildren()
		{
			float rectX = float.MaxValue;
			foreach (RectTransform child in rectTransform)
			{
				if (!child.gameObject.activeInHierarchy || (child.TryGetComponent(out ILayoutIgnorer ignorer) && ignorer.ignoreLayout))
				{
					continue;
				}

				var element = child.GetComponent<ILayoutElement>();
				if (element is not null)
				{
					if (element is LayoutContentFitElement)
					{
						element.CalculateLayoutInputHorizontal();
					}

					rectX = Mathf.Min(LayoutUtility.GetPreferredWidth(child), rectX);
				}
				else
				{
					rectX = Mathf.Min(child.rect.size.x, rectX);
				}
			}

			return rectX == float.MaxValue ? 0f : rectX;
		}

		/// <summary>
		/// Reads the assigned child's preferred width without recalculating it first, so a nested
		/// fit element there reports its last computed value.
		/// </summary>
		private float GetAssignedChildWidth()
		{
			if (!this.AssignedChild)
			{
				return 0f;
			}

			return LayoutUtility.GetPreferredWidth(this.AssignedChild);
		}

		/// <summary>
		/// Mirrors CalcPreferredWidth for the vertical axis, using sizeDelta.y, FixedHeight and the
		/// height helpers.
		/// </summary>
		private float CalcPreferredHeight()
		{
			float result = 0f;
			switch (this.m_VerticalCalcType)
			{
				case CalcSizeType.SelfRect:
					this.layoutPriority = 1;
					result = this.rectTransform.sizeDelta.y;
					break;
				case CalcSizeType.SelfPreferred:
					this.layoutPriority = -1;
					result = LayoutUtility.GetPreferredHeight(this.rectTransform);
					break;
				case CalcSizeType.Fixed:
					this.layoutPriority = 1;
					result = FixedHeight;
					break;
				case CalcSizeType.SumChildren:
					this.layoutPriority = 1;
					result = SumaryChildrenHeight();
					break;
				case CalcSizeType.MaxChild:
					this.layoutPriority = 1;
					result = GetMaxHeightInChildren();
					break;
				case CalcSizeType.MinChild:
					this.layoutPriority = 1;
					result = GetMinHeightInChildren();
					break;
				case CalcSizeType.AssignedChild:
					this.layoutPriority = 1;
					result = GetAssignedChildHeight();
					break;
			}

			return result;
		}

		/// <summary>
		/// Vertical counterparts of the width helpers: sum, largest and smallest counted child
		/// height, with the same skip rules and 0 when no child is counted.
		/// </summary>
		private float SumaryChildrenHeight()
		{
			float recY = 0;
			foreach (RectTransform child in rectTransform)
			{
				if (!child.gameObject.activeInHierarchy || (child.TryGetComponent(out ILayoutIgnorer ignorer) && ignorer.ignoreLayout))
				{
					continue;
				}

				var element = child.GetComponent<ILayoutElement>();
				if (element is not null)
				{
					if (element is LayoutContentFitElement)
					{
						element.CalculateLayoutInputVertical();
					}

					recY += LayoutUtility.GetPreferredHeight(child);
				}
				else
				{
					recY += child.rect.size.y;
				}
			}

			return recY;
		}

		private float GetMaxHeightInChildren()
		{
			float recY = 0;
			foreach (RectTransform child in rectTransform)
			{
				if (!child.gameObject.activeInHierarchy || (child.TryGetComponent(out ILayoutIgnorer ignorer) && ignorer.ignoreLayout))
				{
					continue;
				}

				var element = child.GetComponent<ILayoutElement>();
				if (element is not null)
				{
					if (element is LayoutContentFitElement)
					{
						element.CalculateLayoutInputVertical();
					}

					recY = Mathf.Max(LayoutUtility.GetPreferredHeight(child), recY);
				}
				else
				{
					recY = Mathf.Max(child.rect.size.y, recY);
				}
			}

			return recY;
		}

		private float GetMinHeightInChildren()
		{
			float recY = float.MaxValue;
			foreach (RectTransform child in rectTransform)
			{
				if (!child.gameObject.activeInHierarchy || (child.TryGetComponent(out ILayoutIgnorer ignorer) && ignorer.ignoreLayout))
				{
					continue;
				}

				var element = child.GetComponent<ILayoutElement>();
				if (element is not null)
				{
					if (element is LayoutContentFitElement)
					{
						element.CalculateLayoutInputVertical();
					}

					recY = Mathf.Min(LayoutUtility.GetPreferredHeight(child), recY);
				}
				else
				{
					recY = Mathf.Min(child.rect.size.y, recY);
				}
			}

			return recY == float.MaxValue ? 0f : recY;
		}

		private float GetAssignedChildHeight()
		{
			if (!this.AssignedChild)
			{
				return 0f;
			}

			return LayoutUtility.GetPreferredHeight(this.AssignedChild);
		}


		/// <summary>
		/// With zero minimum and flexible sizes, this element only adds a preferred size to the
		/// parent's layout.
		/// </summary>
		public override float minWidth => 0;
		public override float minHeight => 0;
		public override float flexibleHeight => 0;
		public override float flexibleWidth => 0;
	}
}
