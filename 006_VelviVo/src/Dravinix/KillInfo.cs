/*
 * Shows a kill message banner. Show sets the text and background colour and restarts the
 * animation; Hide stops the animation and makes the banner invisible.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dravinix
{
	public class KillInfo : MonoBehaviour
	{
		public CanvasGroup CanvasGroup;
		public Animation Animation;	
		public Image BgImg;
		public Text Info;
		public Color[] colors;
		Color _defaultColor;

		void Awake()
		{
			// Replaces any inspector-assigned BgImg with the Image on this object and stores its
			// colour as the default.
			BgImg = transform.GetComponent<Image>();
			_defaultColor = BgImg.color;
		}

		public void Show(string text, int colorIndex = -1)
		{
			Info.text = text;
			// Only indexes above 0 pick from colors, so both 0 and -1 give the default colour.
			BgImg.color = colorIndex > 0 ? colors[colorIndex] : _defaultColor;
			if (Animation.isPlaying)
			{
				Animation.Stop();
			}

			Animation.Play();
		}

		public void Hide()
		{
			Animation.Stop();
			CanvasGroup.alpha = 0;
		}
	}
}
