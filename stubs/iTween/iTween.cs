// Replacement for iTween: own code; each call adds an iTween component that moves, scales, shakes or punches its GameObject over time.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// Only linear exists and easetype is never read; iTween defaults to easeOutExpo, so motion
    /// here stays linear.
    /// </summary>
    public enum EaseType { linear }
    public enum LoopType { none, loop, pingPong }

    private enum Kind { MoveTo, ScaleTo, ShakePosition, PunchRotation }

    private Kind _kind;
    private Hashtable _args;
    private float _time = 1f, _delay, _elapsed;
    private bool _isLocal, _ignoreTimeScale, _started, _forward = true;
    private LoopType _loop;
    private Space _space = Space.Self;
    private Vector3 _from, _to, _applied;

    public static Hashtable Hash(params object[] args)
    {
        // An odd count drops the last argument here; iTween logs an error and returns null.
        var h = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i] is string s ? s.ToLowerInvariant() : args[i]] = args[i + 1];
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveTo); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.ScaleTo); }
    public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, Kind.ShakePosition); }
    public static void PunchRotation(GameObject target, Hashtable args) { Launch(target, args, Kind.PunchRotation); }

    // Stops every tween on the target where it stands.
    public static void Stop(GameObject target)
    {
        if (target == null) return;
        foreach (var t in target.GetComponents<iTween>()) { t.enabled = false; Destroy(t); }
    }

    // Point at `percent` (0..1) along a Catmull-Rom curve through the path's points.
    public static Vector3 PointOnPath(Vector3[] path, float percent)
    {
        if (path.Length == 1) return path[0];
        var pts = new Vector3[path.Length + 2];
        Array.Copy(path, 0, pts, 1, path.Length);
        pts[0] = path[0] + (path[0] - path[1]);
        pts[pts.Length - 1] = path[path.Length - 1] + (path[path.Length - 1] - path[path.Length - 2]);
        if (path[0] == path[path.Length - 1]) // closed path: wrap the ends round
        {
            pts[0] = path[path.Length - 2];
            pts[pts.Length - 1] = path[1];
        }
        int sections = pts.Length - 3;
        int cur = Mathf.Min(Mathf.FloorToInt(percent * sections), sections - 1);
        if (cur < 0) cur = 0;
        float u = percent * sections - cur;
        Vector3 a = pts[cur], b = pts[cur + 1], c = pts[cur + 2], d = pts[cur + 3];
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
    }

    private static void Launch(GameObject target, Hashtable args, Kind kind)
    {
        if (target == null) return;
        foreach (var old in target.GetComponents<iTween>())
            if (old._kind == kind) { old.enabled = false; Destroy(old); }
        var tw = target.AddComponent<iTween>();
        tw._kind = kind;
        tw._args = args ?? new Hashtable();
        tw._time = tw.Float("time", 1f);
        tw._delay = tw.Float("delay", 0f);
        tw._isLocal = tw.Get("islocal", false);
        tw._ignoreTimeScale = tw.Get("ignoretimescale", false);
        // A looptype given as a string falls back to none here; iTween parses the name.
        tw._loop = tw.Get("looptype", LoopType.none);
        tw._space = tw.Get("space", kind == Kind.PunchRotation ? Space.World : Space.Self);
        if (tw._delay <= 0f) tw.Begin();
    }

    private T Get<T>(string key, T fallback) { return _args[key] is T v ? v : fallback; }

    private float Float(string key, float fallback)
    {
        var v = _args[key];
        return v == null ? fallback : Convert.ToSingle(v);
    }

    private Vector3 Target(string key, Vector3 fallback)
    {
        var v = _args[key];
        if (v is Vector3 p) return p;
        if (v is Transform t) return _kind == Kind.ScaleTo ? t.localScale : _isLocal ? t.localPosition : t.position;
        return fallback;
    }

    private Vector3 Position
    {
        get { return _isLocal ? transform.localPosition : transform.position; }
        set { if (_isLocal) transform.localPosition = value; else transform.position = value; }
    }

    private void Begin()
    {
        _started = true;
        switch (_kind)
        {
            case Kind.MoveTo: _from = Position; _to = Target("position", _from); break;
            case Kind.ScaleTo: _from = transform.localScale; _to = Target("scale", _from); break;
            case Kind.ShakePosition: _from = Position; _to = Target("amount", Vector3.zero); break;
            case Kind.PunchRotation: _to = Target("amount", Vector3.zero); _applied = Vector3.zero; break;
        }
    }

    void Update()
    {
        float dt = _ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!_started)
        {
            _delay -= dt;
            if (_delay > 0f) return;
            Begin();
        }
        _elapsed += dt;
        float t = _time <= 0f ? 1f : Mathf.Clamp01(_elapsed / _time);
        Apply(t);
        if (t < 1f) return;
        if (_loop != LoopType.none)
        {
            _elapsed = 0f;
            if (_loop == LoopType.pingPong) _forward = !_forward;
            return;
        }
        Complete();
    }

    private void Apply(float t)
    {
        float p = _forward ? t : 1f - t; // linear easing
        switch (_kind)
        {
            case Kind.MoveTo: Position = Vector3.Lerp(_from, _to, p); break;
            case Kind.ScaleTo: transform.localScale = Vector3.Lerp(_from, _to, p); break;
            case Kind.ShakePosition:
                if (t >= 1f) { Position = _from; break; }
                float k = 1f - t;
                Position = _from + new Vector3(UnityEngine.Random.Range(-_to.x, _to.x) * k, UnityEngine.Random.Range(-_to.y, _to.y) * k, UnityEngine.Random.Range(-_to.z, _to.z) * k);
                break;
            case Kind.PunchRotation:
                var v = new Vector3(Punch(_to.x, t), Punch(_to.y, t), Punch(_to.z, t));
                transform.Rotate(v - _applied, _space);
                _applied = v;
                break;
        }
    }

    // Decaying spring: 0 at both ends, peaks near the start.
    private static float Punch(float amplitude, float t)
    {
        if (amplitude == 0f || t <= 0f || t >= 1f) return 0f;
        const float period = 0.3f;
        return amplitude * Mathf.Pow(2f, -10f * t) * Mathf.Sin(t * 2f * Mathf.PI / period);
    }

    private void Complete()
    {
        enabled = false;
        Destroy(this);
        // Only oncomplete is sent; onstart and onupdate are never read here, unlike iTween.
        var name = _args["oncomplete"] as string;
        if (string.IsNullOrEmpty(name)) return;
        var target = _args["oncompletetarget"] as GameObject ?? gameObject;
        target.SendMessage(name, _args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
    }
}
