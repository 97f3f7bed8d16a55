// Replacement for DOTween: Tweener and TweenerCore (a value tweened through a getter/setter), own code.
using System;
using DG.Tweening.Plugins.Core;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tweener : Tween
    {
        internal bool hasManualStartValue;

        public abstract Tweener ChangeStartValue(object newStartValue, float newDuration = -1);
        public abstract Tweener ChangeEndValue(object newEndValue, float newDuration = -1, bool snapStartValue = false);
        internal abstract void SetFrom(bool relative);
    }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal T2 startValue, endValue, changeValue;
        internal TPlugOptions plugOptions;
        internal DOGetter<T1> getter;
        internal DOSetter<T1> setter;
        internal TweenPlugin<T1, T2, TPlugOptions> plugin;

        internal TweenerCore(TweenPlugin<T1, T2, TPlugOptions> plugin, DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration)
        {
            this.plugin = plugin;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            easeType = DOTween.defaultEaseType;
        }

        internal override bool Startup()
        {
            startupDone = creationLocked = true;
            try
            {
                if (!hasManualStartValue) startValue = plugin.FromT1(this, getter());
                if (isRelative && !isFrom) endValue = plugin.Add(startValue, endValue);
                plugin.SetChangeValue(this);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: a tween's target could not be read and the tween was killed: " + e.Message);
                return false;
            }
        }

        internal override bool ApplyTween(double from, double to, UpdateMode mode)
        {
            Split(to, out int loopIdx, out float pos);
            bool inverse = loopType == LoopType.Yoyo && loopIdx % 2 == 1;
            float eased = EaseValue(inverse ? D - pos : pos);
            try
            {
                plugin.Apply(this, loopType == LoopType.Incremental ? loopIdx : 0, eased);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: a tween's target could not be set and the tween was killed: " + e.Message);
                return false;
            }
        }

        internal override void SetFrom(bool relative)
        {
            isFrom = true;
            T2 previousEnd = endValue;
            endValue = plugin.FromT1(this, getter());
            startValue = relative ? plugin.Add(endValue, previousEnd) : previousEnd;
            hasManualStartValue = true;
            if (startupDone) plugin.SetChangeValue(this);
            plugin.Apply(this, 0, 0);
        }

        public override Tweener ChangeStartValue(object newStartValue, float newDuration = -1)
        {
            if (!active || sequenceParent != null) return this;
            if (!(newStartValue is T2 v)) { Debug.LogError("DOTween: ChangeStartValue was given a " + newStartValue?.GetType().Name + " instead of a " + typeof(T2).Name); return this; }
            startValue = v;
            hasManualStartValue = true;
            if (startupDone) plugin.SetChangeValue(this);
            if (newDuration > 0) duration = newDuration;
            Goto(0, UpdateMode.IgnoreOnUpdate);
            return this;
        }

        public override Tweener ChangeEndValue(object newEndValue, float newDuration = -1, bool snapStartValue = false)
        {
            if (!active || sequenceParent != null) return this;
            if (!(newEndValue is T2 v)) { Debug.LogError("DOTween: ChangeEndValue was given a " + newEndValue?.GetType().Name + " instead of a " + typeof(T2).Name); return this; }
            endValue = v;
            isRelative = false;
            if (startupDone)
            {
                if (snapStartValue) startValue = plugin.FromT1(this, getter());
                plugin.SetChangeValue(this);
            }
            if (newDuration > 0) duration = newDuration;
            Goto(0, UpdateMode.IgnoreOnUpdate);
            return this;
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct NoOptions { }
    public struct FloatOptions { internal bool snapping; }
    public struct VectorOptions { internal AxisConstraint axisConstraint; internal bool snapping; }
    public struct ColorOptions { internal bool alphaOnly; }
    public struct QuaternionOptions { internal RotateMode rotateMode; }
}
