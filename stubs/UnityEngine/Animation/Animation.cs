// Stand-in for UnityEngine's legacy Animation, AnimationState, AnimationClip and the Animator (plain .NET; tracks play time, poses nothing).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

    public sealed class AnimationClip : Object
    {
        public AnimationClip() { }
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
        /// <summary>
        /// Empty here; Unity's SampleAnimation poses the GameObject at the given time.
        /// </summary>
        public void SampleAnimation(GameObject go, float time) { }
    }

    public sealed class AnimationState
    {
        internal float m_Start;
        internal bool m_Playing;
        private float m_Time;
        internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; }
        public AnimationClip clip { get; }
        public string name { get; set; }
        public bool enabled { get => m_Playing; set => m_Playing = value; }
        public float speed { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public float length => clip != null ? clip.length : 0f;
        internal WrapMode EffectiveWrap => wrapMode != WrapMode.Default ? wrapMode : (clip != null ? clip.wrapMode : WrapMode.Default);
        public float time
        {
            get { Advance(); return m_Time; }
            set { Advance(); m_Time = value; }
        }
        public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }
        internal void Advance()
        {
            float now = Time.time, dt = now - m_Start;
            m_Start = now;
            if (!m_Playing || dt <= 0f) return;
            m_Time += dt * speed;
            WrapMode w = EffectiveWrap;
            if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) return;
            if ((speed >= 0f && m_Time >= length) || (speed < 0f && m_Time <= 0f)) { m_Playing = false; m_Time = 0f; }
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        [SerializeField] private AnimationClip m_Animation;
        [SerializeField] private List<AnimationClip> m_Animations = new List<AnimationClip>();
        [NonSerialized] private Dictionary<string, AnimationState> m_States;

        public AnimationClip clip { get => m_Animation; set => m_Animation = value; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public AnimationCullingType cullingType { get; set; }

        private Dictionary<string, AnimationState> States
        {
            get
            {
                if (m_States == null)
                {
                    m_States = new Dictionary<string, AnimationState>();
                    foreach (AnimationClip c in m_Animations) if (c != null && !m_States.ContainsKey(c.name)) m_States[c.name] = new AnimationState(c, c.name);
                }
                if (m_Animation != null && !m_States.ContainsKey(m_Animation.name)) m_States[m_Animation.name] = new AnimationState(m_Animation, m_Animation.name);
                return m_States;
            }
        }
        public AnimationState this[string name] => name != null && States.TryGetValue(name, out AnimationState s) ? s : null;
        public int GetClipCount() => States.Count;
        public AnimationClip GetClip(string name) => this[name]?.clip;
        public bool isPlaying { get { foreach (AnimationState s in States.Values) { s.Advance(); if (s.m_Playing) return true; } return false; } }
        public bool IsPlaying(string name) { AnimationState s = this[name]; if (s == null) return false; s.Advance(); return s.m_Playing; }

        public bool Play() => m_Animation != null && Play(m_Animation.name);
        public bool Play(string animation)
        {
            AnimationState target = this[animation];
            if (target == null) return false;
            foreach (AnimationState s in States.Values) if (s != target) { s.Advance(); s.m_Playing = false; }
            target.Advance();
            if (!target.m_Playing) target.time = target.speed < 0f ? target.length : 0f;
            if (target.EffectiveWrap == WrapMode.Default && wrapMode != WrapMode.Default) target.wrapMode = wrapMode;
            target.m_Playing = true;
            return true;
        }
        public void Stop() { foreach (AnimationState s in States.Values) { s.Advance(); s.m_Playing = false; s.time = 0f; } }
        public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.Advance(); s.m_Playing = false; s.time = 0f; } }
        /// <summary>
        /// Empty here; Unity's Sample applies the current state of playing clips to the object.
        /// </summary>
        public void Sample() { }
        public IEnumerator GetEnumerator() => new List<AnimationState>(States.Values).GetEnumerator();
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
    }

    public struct AnimatorStateInfo
    {
        internal int m_Name, m_Path;
        internal float m_Normalized, m_Length, m_Speed;
        internal bool m_Loop;
        public float normalizedTime => m_Normalized;
        public float length => m_Length;
        public float speed => m_Speed;
        public bool loop => m_Loop;
    }

    // Parameters are stored and readable; a played state runs for a nominal one second (no controller data).
    public sealed class Animator : Behaviour
    {
        [NonSerialized] private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        [NonSerialized] private readonly Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        [NonSerialized] private readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        [NonSerialized] private int m_State;
        [NonSerialized] private float m_StateTime, m_Stamp;

        public float speed { get; set; } = 1f;

        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261u;
                foreach (char c in name ?? string.Empty) { h ^= c; h *= 16777619u; }
                return (int)h;
            }
        }

        public void SetFloat(string name, float value) => m_Floats[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => m_Floats[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => m_Floats.TryGetValue(id, out float v) ? v : 0f;
        public void SetInteger(string name, int value) => m_Ints[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => m_Ints[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => m_Ints.TryGetValue(id, out int v) ? v : 0;
        public void SetBool(string name, bool value) => m_Bools[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => m_Bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => m_Bools.TryGetValue(id, out bool v) && v;
        /// <summary>
        /// Triggers stay set until ResetTrigger, since no transition consumes them as in Unity.
        /// </summary>
        public void SetTrigger(string name) => m_Bools[StringToHash(name)] = true;
        public void SetTrigger(int id) => m_Bools[id] = true;
        public void ResetTrigger(string name) => m_Bools[StringToHash(name)] = false;
        public void ResetTrigger(int id) => m_Bools[id] = false;

        private void Advance()
        {
            float now = Time.time, dt = now - m_Stamp;
            m_Stamp = now;
            if (enabled && dt > 0f) m_StateTime += dt * speed;
        }
        public void Play(string stateName) => Play(StringToHash(stateName), -1, 0f);
        public void Play(string stateName, int layer) => Play(StringToHash(stateName), layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
        /// <summary>
        /// The layer argument is ignored; Unity plays the state on that layer.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f)
        {
            Advance();
            m_State = stateNameHash;
            m_StateTime = float.IsInfinity(normalizedTime) ? 0f : normalizedTime;
        }
        /// <summary>
        /// Jumps straight to the state; Unity blends over the transition duration.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) => Play(stateName, layer);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) => Play(stateName, layer, normalizedTimeOffset);
        public void Update(float deltaTime)
        {
            Advance();
            if (enabled) m_StateTime += deltaTime * speed;
        }
        /// <summary>
        /// Always empty here; Unity returns the clips of the layer's current state.
        /// </summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];
    }
}
