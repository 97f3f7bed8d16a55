/*
 * Grid layout that lists its children in reverse hierarchy order, so the last child takes the
 * first cell. Only the horizontal input pass is replaced: it gathers active children that do not
 * ignore layout, reverses them, and reports widths from the constraint; GridLayoutGroup's later
 * passes use the reversed list.
 */
using UnityEngine;
using UnityEngine.Pool;
using UnityEngine.UI;

namespace UGUIExtend
{
	public class ReverseGridLayoutGroup : GridLayoutGroup
	{
		protected ReverseGridLayoutGroup() : base()
		{
		}

		public override void CalculateLayoutInputHorizontal()
		{
			rectChildren.Clear();
			var toIgnoreList = ListPool<Component>.Get();
			for (int i = 0; i < rectTransform.childCount; i++)
			{
				var child = rectTransform.GetChild(i) as RectTransform;
				if (child == null || !child.gameObject.activeInHierarchy)
					continue;

				child.GetComponents(typeof(ILayoutIgnorer), toIgnoreList);

				// A child with no ILayoutIgnorer is counted; otherwise it counts if any of its
				// ignorers does not ignore layout.
				if (toIgnoreList.Count == 0)
				{
					rectChildren.Add(child);
					continue;
				}

				for (int j = 0; j < toIgnoreList.Count; j++)
				{
					var rt = (ILayoutIgnorer)toIgnoreList[j];
					if (!rt.ignoreLayout)
					{
						rectChildren.Add(child);
						break;
					}
				}
			}

			ListPool<Component>.Release(toIgnoreList);
			m_Tracker.Clear();
			rectChildren.Reverse();

			int columnCount = 0;
			int rowCount = 0;
			if (m_Constraint == Constraint.FixedColumnCount)
			{
				rowCount = columnCount = m_ConstraintCount;
			}
			else if (m_Constraint == Constraint.FixedRowCount)
			{
				// e.g. 10 children in 3 rows give ceil(3.333 - 0.001) = 4 columns; the subtraction
				// stops a float error just above a whole number from rounding up one column too
				// many.
				columnCount = rowCount = Mathf.CeilToInt(rectChildren.Count / (float)m_ConstraintCount - 0.001f);
			}
			else
			{
				columnCount = 1;
				rowCount = Mathf.CeilToInt(Mathf.Sqrt(rectChildren.Count));
			}

			float paddingH = padding.horizontal;
			float horCell = cellSize.x;
			var spacing = base.spacing;
			float min = paddingH + (horCell + spacing.x) * columnCount;
			spacing = base.spacing;
			float preferredWidth = min - spacing.x;
			// The minimum width uses rowCount, which for the flexible case is ceil(sqrt(count)),
			// e.g. 10 children give 4.
			float minWidth = padding.horizontal + (cellSize.x + base.spacing.x) * rowCount - base.spacing.x;

			SetLayoutInputForAxis(preferredWidth, minWidth, -1, 0);
		}
	}
}
