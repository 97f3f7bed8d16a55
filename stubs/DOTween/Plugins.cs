// Replacement for DOTween: how each value type is read, interpolated and written back, own code.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Plugins.Core
{
    internal abstract class TweenPlugin<T1, T2, TOpt> where TOpt : struct
    {
        internal abstract T2 FromT1(TweenerCore<T1, T2, TOpt> t, T1 value);
        internal abstract T2 Add(T2 a, T2 b);
        internal virtual void SetChangeValue(TweenerCore<T1, T2, TOpt> t) => t.changeValue = Sub(t.endValue, t.startValue);
        internal abstract T2 Sub(T2 a, T2 b);
        // Writes start + change * (eased + incrementalLoops) through the setter.
        internal abstract void Apply(TweenerCore<T1, T2, TOpt> t, int incrementalLoops, float eased);

        internal static float Snap(float v, bool snapping) => snapping ? (float)Math.Round(v) : v;
    }

    internal sealed class FloatPlugin : TweenPlugin<float, float, FloatOptions>
    {
        internal static readonly FloatPlugin Instance = new FloatPlugin();
        internal override float FromT1(TweenerCore<float, float, FloatOptions> t, float value) => value;
        internal override float Add(float a, float b) => a + b;
        internal override float Sub(float a, float b) => a - b;
        internal override void Apply(TweenerCore<float, float, FloatOptions> t, int inc, float e)
            => t.setter(Snap(t.startValue + t.changeValue * (e + inc), t.plugOptions.snapping));
    }

    internal sealed class IntPlugin : TweenPlugin<int, int, NoOptions>
    {
        internal static readonly IntPlugin Instance = new IntPlugin();
        internal override int FromT1(TweenerCore<int, int, NoOptions> t, int value) => value;
        internal override int Add(int a, int b) => a + b;
        internal override int Sub(int a, int b) => a - b;
        internal override void Apply(TweenerCore<int, int, NoOptions> t, int inc, float e)
            => t.setter((int)Math.Round(t.startValue + t.changeValue * (double)(e + inc)));
    }

    internal sealed class Vector2Plugin : TweenPlugin<Vector2, Vector2, VectorOptions>
    {
        internal static readonly Vector2Plugin Instance = new Vector2Plugin();
        internal override Vector2 FromT1(TweenerCore<Vector2, Vector2, VectorOptions> t, Vector2 value) => value;
        internal override Vector2 Add(Vector2 a, Vector2 b) => a + b;
        internal override Vector2 Sub(Vector2 a, Vector2 b) => a - b;
        internal override void Apply(TweenerCore<Vector2, Vector2, VectorOptions> t, int inc, float e)
        {
            VectorOptions o = t.plugOptions;
            Vector2 v = t.startValue + t.changeValue * (e + inc);
            v = new Vector2(Snap(v.x, o.snapping), Snap(v.y, o.snapping));
            if (o.axisConstraint != AxisConstraint.None)
            {
                Vector2 cur = t.getter();
                if (o.axisConstraint == AxisConstraint.X) cur.x = v.x; else cur.y = v.y;
                v = cur;
            }
            t.setter(v);
        }
    }

    internal sealed class Vector3Plugin : TweenPlugin<Vector3, Vector3, VectorOptions>
    {
        internal static readonly Vector3Plugin Instance = new Vector3Plugin();
        internal override Vector3 FromT1(TweenerCore<Vector3, Vector3, VectorOptions> t, Vector3 value) => value;
        internal override Vector3 Add(Vector3 a, Vector3 b) => a + b;
        internal override Vector3 Sub(Vector3 a, Vector3 b) => a - b;
        internal override void Apply(TweenerCore<Vector3, Vector3, VectorOptions> t, int inc, float e)
        {
            VectorOptions o = t.plugOptions;
            Vector3 v = t.startValue + t.changeValue * (e + inc);
            v = new Vector3(Snap(v.x, o.snapping), Snap(v.y, o.snapping), Snap(v.z, o.snapping));
            if (o.axisConstraint != AxisConstraint.None)
            {
                Vector3 cur = t.getter();
                switch (o.axisConstraint)
                {
                    case AxisConstraint.X: cur.x = v.x; break;
                    case AxisConstraint.Y: cur.y = v.y; break;
                    default: cur.z = v.z; break;
                }
                v = cur;
            }
            t.setter(v);
        }
    }

    internal sealed class ColorPlugin : TweenPlugin<Color, Color, ColorOptions>
    {
        internal static readonly ColorPlugin Instance = new ColorPlugin();
        internal override Color FromT1(TweenerCore<Color, Color, ColorOptions> t, Color value) => value;
        internal override Color Add(Color a, Color b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
        internal override Color Sub(Color a, Color b) => new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a);
        internal override void Apply(TweenerCore<Color, Color, ColorOptions> t, int inc, float e)
        {
            Color s = t.startValue, c = t.changeValue;
            float k = e + inc;
            if (t.plugOptions.alphaOnly)
            {
                Color cur = t.getter();
                cur.a = s.a + c.a * k;
                t.setter(cur);
            }
            else t.setter(new Color(s.r + c.r * k, s.g + c.g * k, s.b + c.b * k, s.a + c.a * k));
        }
    }

    // Rotations are tweened as Euler angles (T2) and written as quaternions (T1).
    internal sealed class EulerPlugin : TweenPlugin<Quaternion, Vector3, QuaternionOptions>
    {
        internal static readonly EulerPlugin Instance = new EulerPlugin();
        internal override Vector3 FromT1(TweenerCore<Quaternion, Vector3, QuaternionOptions> t, Quaternion value) => value.eulerAngles;
        internal override Vector3 Add(Vector3 a, Vector3 b) => a + b;
        internal override Vector3 Sub(Vector3 a, Vector3 b) => a - b;
        /// <summary>
        /// rotateMode is never read in this stub, so every non-relative rotation takes the shortest
        /// way on each axis. DOTween honours the mode, and FastBeyond360 keeps the full difference,
        /// so a turn past 360 degrees still spins.
        /// </summary>
        internal override void SetChangeValue(TweenerCore<Quaternion, Vector3, QuaternionOptions> t)
        {
            Vector3 c = t.endValue - t.startValue;
            if (!t.isRelative) c = new Vector3(Shortest(c.x), Shortest(c.y), Shortest(c.z));
            t.changeValue = c;
        }
        internal override void Apply(TweenerCore<Quaternion, Vector3, QuaternionOptions> t, int inc, float e)
            => t.setter(Quaternion.Euler(t.startValue + t.changeValue * (e + inc)));

        static float Shortest(float a)
        {
            a %= 360f;
            if (a > 180f) a -= 360f;
            else if (a < -180f) a += 360f;
            return a;
        }
    }
}
