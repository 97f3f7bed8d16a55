/*
 * Horizontal layout group that reverses the gathered child list, so children are placed from last
 * to first; the horizontal input pass runs first and every later pass uses the reversed list.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGUIExtend
{
	public class ReverseHorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		protected ReverseHorizontalLayoutGroup() : base()
		{
		}

		/// <summary>
		/// Only marks the layout dirty; the rebuild happens when the layout system next runs.
		/// </summary>
		public void ReBuild()
		{
			SetDirty();
		}

		public override void CalculateLayoutInputHorizontal()
		{
			base.CalculateLayoutInputHorizontal();
			(rectChildren as System.Collections.Generic.List<RectTransform>).Reverse();
			CalcAlongAxis(0, false);
		}

		public override void CalculateLayoutInputVertical()
		{
			CalcAlongAxis(1, false);
		}

		public override void SetLayoutHorizontal()
		{
			SetChildrenAlongAxis(0, false);
		}

		public override void SetLayoutVertical()
		{
			SetChildrenAlongAxis(1, false);
		}
	}
}
