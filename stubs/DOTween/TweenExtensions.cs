// Replacement for DOTween: settings and control methods on tweens (null and killed tweens are ignored, as in DOTween's safe mode).
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        static bool Ok(Tween t) => t != null && t.active;

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (Ok(t)) { t.easeType = ease; t.easeCurve = null; }
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (Ok(t))
            {
                t.easeType = animCurve == null ? Ease.Linear : Ease.INTERNAL_Custom;
                t.easeCurve = animCurve;
            }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (Ok(t) && !t.creationLocked)
            {
                t.delay = delay;
                t.elapsedDelay = 0;
                t.delayComplete = delay <= 0;
            }
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween => SetLoops(t, loops, Ok(t) ? t.loopType : LoopType.Restart);

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (Ok(t) && !t.creationLocked)
            {
                t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
                t.loopType = loopType;
            }
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (Ok(t)) t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T SetAutoKill<T>(this T t) where T : Tween => SetAutoKill(t, true);

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            if (Ok(t) && !t.creationLocked) t.autoKill = autoKillOnCompletion;
            return t;
        }

        // The tween is killed once the linked GameObject is destroyed.
        public static T SetLink<T>(this T t, GameObject gameObject) where T : Tween
        {
            if (Ok(t)) t.link = gameObject;
            return t;
        }

        /// <summary>
        /// SetId and SetTarget, and SetRelative below, are internal in this stub. DOTween offers
        /// them as public extension methods.
        /// </summary>
        internal static T SetId<T>(this T t, object id) where T : Tween
        {
            if (Ok(t)) t.id = id;
            return t;
        }

        internal static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (Ok(t)) t.target = target;
            return t;
        }

        internal static T SetRelative<T>(this T t, bool isRelative) where T : Tween
        {
            if (Ok(t) && !t.creationLocked && !t.isFrom) t.isRelative = isRelative;
            return t;
        }

        public static T From<T>(this T t) where T : Tweener => From(t, false);

        public static T From<T>(this T t, bool isRelative) where T : Tweener
        {
            if (Ok(t) && !t.creationLocked && !t.isFrom)
            {
                t.isRelative = isRelative;
                t.SetFrom(isRelative);
            }
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (Ok(t)) t.onStart = action; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { if (Ok(t)) t.onPlay = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (Ok(t)) t.onUpdate = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { if (Ok(t)) t.onStepComplete = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (Ok(t)) t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (Ok(t)) t.onKill = action; return t; }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null && s.CanAdd(t)) s.DoInsert(s.duration, t);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            if (s != null && s.CanAdd(t)) s.DoInsert(s.lastTweenInsertTime, t);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (s != null && s.CanAdd(t)) s.DoInsert(atPosition, t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (Ok(s) && !s.creationLocked)
            {
                s.lastTweenInsertTime = s.duration;
                s.duration += interval;
            }
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (Ok(s) && !s.creationLocked) InsertCallback(s, s.duration, callback);
            return s;
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            if (Ok(s) && !s.creationLocked && callback != null)
            {
                s.AddItem(new Sequence.Item { callback = callback, position = atPosition });
                if (atPosition > s.duration) s.duration = atPosition;
            }
            return s;
        }
    }

    public static class TweenExtensions
    {
        static bool Ok(Tween t) => t != null && t.active;

        public static bool IsActive(this Tween t) => Ok(t);
        public static bool IsPlaying(this Tween t) => Ok(t) && t.isPlaying;
        public static bool IsComplete(this Tween t) => Ok(t) && t.isComplete;

        public static float Duration(this Tween t, bool includeLoops = true)
        {
            if (!Ok(t)) return -1;
            if (!includeLoops) return t.duration;
            return t.loops < 0 ? float.PositiveInfinity : t.duration * t.loops;
        }

        public static float Elapsed(this Tween t, bool includeLoops = true)
        {
            if (!Ok(t)) return 0;
            if (includeLoops) return (float)t.elapsed;
            t.Split(t.elapsed, out _, out float pos);
            return pos;
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (!Ok(t)) return;
            if (complete) t.DoComplete(false);
            t.DoKill();
        }

        public static void Complete(this Tween t) => Complete(t, false);

        public static void Complete(this Tween t, bool withCallbacks)
        {
            if (Ok(t)) t.DoComplete(withCallbacks);
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (Ok(t)) t.DoPlay();
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (Ok(t) && t.sequenceParent == null) t.isPlaying = false;
            return t;
        }

        public static void PlayForward(this Tween t)
        {
            if (!Ok(t) || t.sequenceParent != null) return;
            t.isBackwards = false;
            t.DoPlay();
        }

        public static void PlayBackwards(this Tween t)
        {
            if (!Ok(t) || t.sequenceParent != null) return;
            t.isBackwards = true;
            t.DoPlay();
        }

        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1)
        {
            if (Ok(t)) t.DoRestart(includeDelay, changeDelayTo);
        }

        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (Ok(t)) t.DoRewind(includeDelay);
        }

        public static YieldInstruction WaitForCompletion(this Tween t)
        {
            if (!Ok(t)) return null;
            return TweenManager.Runner.StartCoroutine(TweenManager.WaitForCompletion(t));
        }
    }
}
