// Replacement for DOTween: the static DOTween entry points the game calls, own code.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>
        /// A constant here. In DOTween this is a settable static field with the same default.
        /// </summary>
        internal const Ease defaultEaseType = Ease.OutQuad;

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => TweenManager.Add(new TweenerCore<float, float, FloatOptions>(FloatPlugin.Instance, getter, setter, endValue, duration));

        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
            => TweenManager.Add(new TweenerCore<int, int, NoOptions>(IntPlugin.Instance, getter, setter, endValue, duration));

        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
            => TweenManager.Add(new TweenerCore<Vector2, Vector2, VectorOptions>(Vector2Plugin.Instance, getter, setter, endValue, duration));

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => TweenManager.Add(new TweenerCore<Vector3, Vector3, VectorOptions>(Vector3Plugin.Instance, getter, setter, endValue, duration));

        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
            => TweenManager.Add(new TweenerCore<Color, Color, ColorOptions>(ColorPlugin.Instance, getter, setter, endValue, duration));

        internal static TweenerCore<Quaternion, Vector3, QuaternionOptions> ToEuler(DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 endValue, float duration)
            => TweenManager.Add(new TweenerCore<Quaternion, Vector3, QuaternionOptions>(EulerPlugin.Instance, getter, setter, endValue, duration));

        public static Sequence Sequence() => TweenManager.Add(new Sequence());

        public static int Kill(object targetOrId, bool complete = false)
            => TweenManager.ForEach(targetOrId, t => { if (complete) t.DoComplete(false); t.DoKill(); });

        public static int Restart(object targetOrId, bool includeDelay = true, float changeDelayTo = -1)
            => TweenManager.ForEach(targetOrId, t => t.DoRestart(includeDelay, changeDelayTo));

        /// <summary>
        /// The destroy flag is ignored here. In DOTween, true also destroys its own object and
        /// resets its settings.
        /// </summary>
        public static void Clear(bool destroy = false) => TweenManager.Clear();

        internal static int Play(object targetOrId) => TweenManager.ForEach(targetOrId, t => t.DoPlay());
        internal static int Pause(object targetOrId) => TweenManager.ForEach(targetOrId, t => t.isPlaying = false);
        internal static int Rewind(object targetOrId) => TweenManager.ForEach(targetOrId, t => t.DoRewind(true));
        internal static int PlayForward(object targetOrId) => TweenManager.ForEach(targetOrId, t => { t.isBackwards = false; t.DoPlay(); });
        internal static int PlayBackwards(object targetOrId) => TweenManager.ForEach(targetOrId, t => { t.isBackwards = true; t.DoPlay(); });
    }
}
