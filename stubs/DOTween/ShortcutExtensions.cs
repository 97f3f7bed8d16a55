// Replacement for DOTween: the DO… shortcut methods on Unity components that the game calls, own code.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static TweenerCore<Vector3, Vector3, VectorOptions> V3(TweenerCore<Vector3, Vector3, VectorOptions> t, object target, bool snapping, AxisConstraint axis = AxisConstraint.None)
        {
            t.plugOptions.snapping = snapping;
            t.plugOptions.axisConstraint = axis;
            t.target = target;
            return t;
        }

        static TweenerCore<Vector2, Vector2, VectorOptions> V2(TweenerCore<Vector2, Vector2, VectorOptions> t, object target, bool snapping, AxisConstraint axis = AxisConstraint.None)
        {
            t.plugOptions.snapping = snapping;
            t.plugOptions.axisConstraint = axis;
            t.target = target;
            return t;
        }

        static T Targeted<T>(T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        // Transform
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => V3(DOTween.To(() => target.position, x => target.position = x, endValue, duration), target, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => V3(DOTween.To(() => target.localPosition, x => target.localPosition = x, endValue, duration), target, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => V3(DOTween.To(() => target.localPosition, x => target.localPosition = x, new Vector3(0, endValue, 0), duration), target, snapping, AxisConstraint.Y);

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var t = DOTween.ToEuler(() => target.localRotation, x => target.localRotation = x, endValue, duration);
            // The mode is stored but this stub's EulerPlugin ignores it. In DOTween the mode
            // changes the path, for example FastBeyond360 rotating beyond 360 degrees.
            t.plugOptions.rotateMode = mode;
            return Targeted(t, target);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
            => V3(DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration), target, false);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
            => DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleX(this Transform target, float endValue, float duration)
            => V3(DOTween.To(() => target.localScale, x => target.localScale = x, new Vector3(endValue, 0, 0), duration), target, false, AxisConstraint.X);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleY(this Transform target, float endValue, float duration)
            => V3(DOTween.To(() => target.localScale, x => target.localScale = x, new Vector3(0, endValue, 0), duration), target, false, AxisConstraint.Y);

        // RectTransform
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => V2(DOTween.To(() => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration), target, snapping);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
            => V2(DOTween.To(() => target.anchoredPosition, x => target.anchoredPosition = x, new Vector2(endValue, 0), duration), target, snapping, AxisConstraint.X);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => V2(DOTween.To(() => target.anchoredPosition, x => target.anchoredPosition = x, new Vector2(0, endValue), duration), target, snapping, AxisConstraint.Y);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => V2(DOTween.To(() => target.sizeDelta, x => target.sizeDelta = x, endValue, duration), target, snapping);

        // numJumps arcs of height jumpPower while moving to endValue; the start is read when the jump starts.
        public static Sequence DOJumpAnchorPos(this RectTransform target, Vector2 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            if (numJumps < 1) numJumps = 1;
            Vector2 start = default;
            bool started = false;
            Sequence s = DOTween.Sequence();
            s.Append(DOTween.To(() => 0f, p =>
            {
                if (!started) { start = target.anchoredPosition; started = true; }
                Vector2 v = start + (endValue - start) * p;
                float f = p * numJumps;
                f -= Mathf.Floor(f);
                if (p < 1) v.y += jumpPower * 4 * f * (1 - f);
                if (snapping) v = new Vector2(Mathf.Round(v.x), Mathf.Round(v.y));
                target.anchoredPosition = v;
            }, 1f, duration).SetEase(Ease.Linear));
            s.target = target;
            s.easeType = DOTween.defaultEaseType;
            return s;
        }

        // UI graphics and groups
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration)
        {
            var t = DOTween.To(() => target.color, x => target.color = x, new Color(0, 0, 0, endValue), duration);
            t.plugOptions.alphaOnly = true;
            return Targeted(t, target);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
            => Targeted(DOTween.To(() => target.color, x => target.color = x, endValue, duration), target);

        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
            => Targeted(DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration), target);

        // ScrollRect
        public static Tweener DONormalizedPos(this ScrollRect target, Vector2 endValue, float duration, bool snapping = false)
            => V2(DOTween.To(() => target.normalizedPosition, x => target.normalizedPosition = x, endValue, duration), target, snapping);

        public static Tweener DOHorizontalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false)
        {
            var t = DOTween.To(() => target.horizontalNormalizedPosition, x => target.horizontalNormalizedPosition = x, endValue, duration);
            t.plugOptions.snapping = snapping;
            return Targeted(t, target);
        }

        public static Tweener DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false)
        {
            var t = DOTween.To(() => target.verticalNormalizedPosition, x => target.verticalNormalizedPosition = x, endValue, duration);
            t.plugOptions.snapping = snapping;
            return Targeted(t, target);
        }

        // Any component: control the tweens whose target it is.
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static int DOPause(this Component target) => DOTween.Pause(target);
    }
}
