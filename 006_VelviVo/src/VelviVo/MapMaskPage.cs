/*
 * Shows a dimming overlay through the Image on the "Mask" child. Its alpha and an optional
 * auto-hide delay, in seconds, come from Param on each bring-in. Any pending auto-hide is
 * cancelled on dismiss or when a new bring-in has no delay.
 */
using UIBinding;
using Dravinix;

using UnityEngine;
using UnityEngine.UI;

namespace VelviVo
{
	public class MapMaskPage : AbstractPage
	{
		private Image maskImage;

		public override void OnCreate()
		{
		}

		public override void OnBringIn()
		{
			// Both values must be passed as boxed floats. Without them the alpha is 0.65 and the
			// delay is 0, meaning no auto-hide.
			float alpha = Param.ContainsKey("alpha") ? (float)Param["alpha"] : 0.65f;
			float autoHide = Param.ContainsKey("autoHide") ? (float)Param["autoHide"] : 0f;

			// 获取或缓存蒙版Image组件
			if (maskImage == null)
			{
				Transform maskTransform = transform.Find("Mask");
				if (maskTransform != null)
				{
					maskImage = maskTransform.GetComponent<Image>();
				}
			}

			// 设置alpha
			if (maskImage != null)
			{
				Color color = maskImage.color;
				color.a = alpha;
				maskImage.color = color;
			}

			// 处理自动隐藏
			if (autoHide > 0)
			{
				// Schedules AutoHide by name after the given number of seconds.
				Invoke("AutoHide", autoHide);
			}
			else
			{
				// Clears an auto-hide left over from an earlier bring-in that did have a delay.
				CancelInvoke("AutoHide");
			}
		}

		public override void OnDismiss(bool destroyed)
		{
			base.OnDismiss(destroyed);
			// Stops a pending auto-hide from calling Hide on a page that is already dismissed.
			CancelInvoke("AutoHide");
		}

		private void AutoHide()
		{
			Hide();
		}
	}
}
