// Replacement for DOTween: the Tween base (timing, delay, loops, ease, callbacks), own code.
using System;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace DG.Tweening
{
    internal enum UpdateMode { Update, Goto, IgnoreOnUpdate }

    public abstract class Tween
    {
        // Zero-length tweens and sequences run over this tiny span so "at start" and "at end" differ.
        internal const float Epsilon = 0.0001f;

        public float timeScale = 1;
        internal bool isBackwards;
        internal object id;
        internal object target;
        internal GameObject link;

        public TweenCallback onComplete;
        public bool active { get; internal set; } = true;
        public bool playedOnce { get; internal set; }

        internal TweenCallback onStart, onPlay, onUpdate, onStepComplete, onKill;
        internal bool isPlaying = true, isComplete, autoKill = true, isIndependentUpdate, isRelative, isFrom;
        internal bool startupDone, creationLocked, delayComplete = true, callbacksOnGoto;
        internal float delay, elapsedDelay, duration;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal Ease easeType = Ease.Linear;
        internal AnimationCurve easeCurve;
        internal float easeOvershootOrAmplitude = 1.70158f, easePeriod;
        internal double elapsed;
        internal Sequence sequenceParent;

        internal float D => duration > 0 ? duration : Epsilon;
        internal double FullDuration => loops < 0 ? double.PositiveInfinity : (double)D * loops;

        internal abstract bool Startup();
        // Applies the state at 'to' (coming from 'from'); false = the target failed (tween gets killed).
        internal abstract bool ApplyTween(double from, double to, UpdateMode mode);

        internal float EaseValue(float time)
        {
            return easeType == Ease.INTERNAL_Custom
                ? EaseManager.EvaluateCurve(easeCurve, time, D)
                : EaseManager.Evaluate(easeType, time, D, easeOvershootOrAmplitude, easePeriod);
        }

        // Splits a total time into the loop it lies in and the time inside that loop (a loop's end belongs to it).
        internal void Split(double total, out int loopIdx, out float pos)
        {
            double d = D;
            if (total <= 0) { loopIdx = 0; pos = 0; return; }
            loopIdx = Math.Max(0, (int)Math.Ceiling(total / d) - 1);
            if (loops > 0 && loopIdx >= loops) loopIdx = loops - 1;
            pos = (float)Math.Min(d, total - loopIdx * d);
        }

        internal void Goto(double to, UpdateMode mode)
        {
            if (!active) return;
            if (!startupDone && !Startup()) { DoKill(); return; }
            double full = FullDuration;
            if (to < 0) to = 0;
            if (to > full) to = full;
            bool wasComplete = isComplete;
            int prevLoops = completedLoops;
            double prev = elapsed;
            if (!playedOnce && mode == UpdateMode.Update)
            {
                playedOnce = true;
                Fire(onStart);
                if (!active) return;
                Fire(onPlay);
                if (!active) return;
            }
            elapsed = to;
            completedLoops = loops >= 0 && to >= full ? loops : (int)Math.Floor(to / D);
            isComplete = loops >= 0 && (isBackwards ? to <= 0 : to >= full);
            if (!ApplyTween(prev, to, mode)) { DoKill(); return; }
            if (!active) return;
            if (mode != UpdateMode.IgnoreOnUpdate) Fire(onUpdate);
            if (mode == UpdateMode.Update)
                for (int i = completedLoops - prevLoops; i > 0 && active; i--) Fire(onStepComplete);
            if (active && isComplete && !wasComplete)
            {
                isPlaying = false;
                Fire(onComplete);
            }
        }

        // One frame of play (called by the manager for playing, top-level tweens).
        internal void Update(float dt)
        {
            if (!delayComplete)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return;
                dt = elapsedDelay - delay;
                elapsedDelay = delay;
                delayComplete = true;
            }
            double to = isBackwards ? elapsed - dt : duration <= 0 && loops >= 0 ? FullDuration : elapsed + dt;
            Goto(to, UpdateMode.Update);
            if (!active) return;
            if (isBackwards && elapsed <= 0) isPlaying = false;
            if (isComplete && autoKill) DoKill();
        }

        internal void DoKill()
        {
            if (!active) return;
            active = false;
            isPlaying = false;
            KillChildren();
            Fire(onKill);
            // A killed tween reads as reset, like a despawned DOTween tween.
            playedOnce = false;
            timeScale = 1;
            target = id = null;
            onStart = onPlay = onUpdate = onStepComplete = onComplete = onKill = null;
        }

        internal virtual void KillChildren() { }

        internal void DoComplete(bool withCallbacks)
        {
            if (!active || sequenceParent != null || loops < 0) return;
            isBackwards = false;
            delayComplete = true;
            callbacksOnGoto = withCallbacks;
            try { if (!isComplete || elapsed < FullDuration) Goto(FullDuration, UpdateMode.Goto); }
            finally { callbacksOnGoto = false; }
            if (active && autoKill) DoKill();
        }

        internal void DoPlay()
        {
            if (!active || sequenceParent != null || isPlaying) return;
            if (isBackwards ? elapsed > 0 : elapsed < FullDuration)
            {
                isPlaying = true;
                if (playedOnce && delayComplete) Fire(onPlay);
            }
        }

        internal void DoRewind(bool includeDelay)
        {
            if (!active || sequenceParent != null) return;
            isPlaying = false;
            if (includeDelay && delay > 0) { elapsedDelay = 0; delayComplete = false; }
            if (elapsed > 0 || completedLoops > 0 || !startupDone || isComplete)
            {
                bool back = isBackwards;
                isBackwards = false;
                Goto(0, UpdateMode.Goto);
                isBackwards = back;
                isComplete = false;
            }
        }

        internal void DoRestart(bool includeDelay, float changeDelayTo)
        {
            if (!active || sequenceParent != null) return;
            bool wasPaused = !isPlaying;
            isBackwards = false;
            if (changeDelayTo >= 0 && this is Tweener) delay = changeDelayTo;
            DoRewind(includeDelay);
            if (!active) return;
            isPlaying = true;
            if (wasPaused && playedOnce && delayComplete) Fire(onPlay);
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogWarning("DOTween: an error inside a tween callback was caught: " + e); }
        }
    }
}
