/*
 * Extends ContentSizeFitter so that, after fitting itself on an axis, it resizes its parent to
 * this object's size plus padding, clamped by optional minimum and maximum values. Each axis is
 * turned on separately, and nothing happens without a parent RectTransform.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UGUIExtend
{
	public class ParentSizeFitter : ContentSizeFitter
	{
		public bool m_FitParentHorizontal = false;
		public bool m_FitParentVertical = false;

		/// <summary>
		/// A limit applies only when it is above 0.1, so 0 turns it off; e.g. width 300 plus
		/// padding 20 with maximum 250 gives 250.
		/// </summary>
		public float m_MaxSizeX;
		public float m_MaxSizeY;

		public float m_MinSizeX;
		public float m_MinSizeY;

		public RectOffset m_PaddingToParent;

		private RectTransform m_ParentRect;
		RectTransform ParentRect
		{
			get
			{
				if (!m_ParentRect && transform.parent)
				{
					m_ParentRect = transform.parent.GetComponent<RectTransform>();
				}

				return m_ParentRect;
			}
		}

		private RectTransform m_Rect;
		RectTransform rectTransform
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


		public override void SetLayoutHorizontal()
		{
			base.SetLayoutHorizontal();
			if (m_FitParentHorizontal && ParentRect)
			{
				// The minimum is applied before the maximum, so if both are set and the minimum is
				// larger, the maximum wins.
				float width = rectTransform.rect.size.x + m_PaddingToParent.horizontal;
				if (m_MinSizeX > 0.1f)
				{
					width = Mathf.Max(m_MinSizeX, width);
				}

				if (m_MaxSizeX > 0.1f)
				{
					width = Mathf.Min(m_MaxSizeX, width);
				}

				this.ParentRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
			}
		}

		public override void SetLayoutVertical()
		{
			base.SetLayoutVertical();
			if (m_FitParentVertical && ParentRect)
			{
				float height = rectTransform.rect.size.y + m_PaddingToParent.vertical;
				if (m_MinSizeY > 0.1f)
				{
					height = Mathf.Max(m_MinSizeY, height);
				}

				if (m_MaxSizeY > 0.1f)
				{
					height = Mathf.Min(m_MaxSizeY, height);
				}

				this.ParentRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
			}
		}
	}
}
