/*
 * Short popup message. OnBringIn takes the text and colour from Param, sets the bound Hint and
 * HintColor, and plays a coroutine that pops the page in from a larger scale, holds it, fades it
 * out and hides the page. Timing uses Time.realtimeSinceStartup, so the animation does not depend
 * on Time.timeScale.
 */
using System.Collections;
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class PopPage_GameOverMsgPage : AbstractPage
    {
        private readonly Property<string> _privateHintProperty = new Property<string>();

        private readonly ColorProperty _privateHintColorProperty = new ColorProperty();

        public Property<string> HintProperty => _privateHintProperty;

        public string Hint
        {
            get => HintProperty.GetValue();
            set => HintProperty.SetValue(value);
        }

        public ColorProperty HintColorProperty => _privateHintColorProperty;

        public Color HintColor
        {
            get => _privateHintColorProperty.GetValue();
            set => _privateHintColorProperty.SetValue(value);
        }

        public float fadeInTime = 0.3f;
        public float fadeOutTime = 0.3f;
        public float showTime = 1f;
        /// <summary>
        /// Starting scale for the pop-in: 3 means the page begins at three times its size and eases
        /// down to 1.
        /// </summary>
        public float SCALE_FADEIN = 3;
        public CanvasGroup cg;

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            ShowText();

            // Param must hold a string under "text" and a Color under "color"; the Color unboxing
            // throws on null or on another type.
            var msgText = (string)Param["text"];
            var msgColor = (Color)Param["color"];

            Hint = msgText.ToTitleUpper();
            HintColor = msgColor;
        }

        [InspectorButton(InspectorDiplayMode.PlayMode, "测试动画")]
        public void ShowText()
        {
            // Stopping first makes a repeat call restart the animation rather than run two at
            // once. Without a CanvasGroup nothing animates, and this code never hides the page.
            StopAllCoroutines();
            if (cg != null)
                StartCoroutine(ShowText_IEnum());
        }

        IEnumerator ShowText_IEnum()
        {
            var passTime = 0f;
            cg.alpha = 0;
            var scale = SCALE_FADEIN;
            transform.localScale = Vector3.one * scale;
            var beginTime = Time.realtimeSinceStartup;

            while (passTime <= fadeInTime)
            {
                // f is the elapsed time over fadeInTime, clamped to 0..1; for example, 0.15 s of
                // 0.3 s gives 0.5. Alpha eases from 0 to 1 and scale from SCALE_FADEIN to 1.
                var f = Mathf.Clamp01(passTime / fadeInTime);
                cg.alpha = EasingCurvesUtil.Easing(0, 1, f, EasingCurvesUtil.EaseType.EaseOutBounce);
                scale = EasingCurvesUtil.Easing(SCALE_FADEIN, 1, f, EasingCurvesUtil.EaseType.EaseOutBounce);
                transform.localScale = Vector3.one * scale;
                passTime = Time.realtimeSinceStartup - beginTime;
                yield return null;
            }

            // The loop can end while the last f is below 1, so the final alpha and scale are set
            // exactly here.
            cg.alpha = 1;
            transform.localScale = Vector3.one;
            beginTime = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - beginTime < showTime)
            {
                yield return null;
            }

            passTime = 0;
            beginTime = Time.realtimeSinceStartup;
            while (passTime < fadeOutTime)
            {
                var f = passTime / fadeOutTime;
                cg.alpha = EasingCurvesUtil.Easing(1, 0, f, EasingCurvesUtil.EaseType.EaseInBack);
                passTime = Time.realtimeSinceStartup - beginTime;
                yield return null;
            }

            Hide(false);
        }
    }
}
