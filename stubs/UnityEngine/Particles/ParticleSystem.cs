// Stand-in for UnityEngine.ParticleSystem and its modules (plain .NET; modules hold values, play state follows game time, nothing is emitted).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemScalingMode { Hierarchy = 0, Local = 1, Shape = 2 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }
    public enum ParticleSystemAnimationType { WholeSheet = 0, SingleRow = 1 }

    public sealed class ParticleSystem : Component
    {
        // All module values live here; the module structs are views onto it, as in Unity.
        internal sealed class Data
        {
            public float duration = 5f;
            public bool loop = true;
            public MinMaxCurve startDelay = 0f, startLifetime = 5f, startSpeed = 5f, startSize = 1f;
            public MinMaxGradient startColor = Color.white;
            public float simulationSpeed = 1f;
            public bool useUnscaledTime;
            public bool playOnAwake = true;
            public int maxParticles = 1000;
            public ParticleSystemSimulationSpace simulationSpace;
            public ParticleSystemScalingMode scalingMode = ParticleSystemScalingMode.Local;
            public bool emissionEnabled = true;
            public MinMaxCurve rateOverTime = 10f;
            public bool velEnabled;
            public MinMaxCurve velX = 0f, velY = 0f, velZ = 0f;
            public ParticleSystemSimulationSpace velSpace;
            public bool colEnabled;
            public MinMaxGradient colColor = Color.white;
            public bool tsaEnabled;
            public int numTilesX = 1, numTilesY = 1, rowIndex, cycleCount = 1;
            public ParticleSystemAnimationType animation;
            public MinMaxCurve frameOverTime = new MinMaxCurve(1f, AnimationCurve.Linear(0f, 0f, 1f, 1f));
        }

        internal Data m_Data = new Data();
        [NonSerialized] private bool m_Playing, m_Paused, m_Emitting;
        [NonSerialized] private float m_Time, m_Stamp;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);
        public TextureSheetAnimationModule textureSheetAnimation => new TextureSheetAnimationModule(this);

        private float Now => m_Data.useUnscaledTime ? Time.unscaledTime : Time.time;
        private void Advance()
        {
            float now = Now, dt = now - m_Stamp;
            m_Stamp = now;
            if (!m_Playing || m_Paused || dt <= 0f) return;
            m_Time += dt * m_Data.simulationSpeed;
            float delay = m_Data.startDelay.constantMax;
            if (!m_Data.loop && m_Time >= delay + m_Data.duration)
            {
                m_Emitting = false;
                if (m_Time >= delay + m_Data.duration + m_Data.startLifetime.constantMax) { m_Playing = false; m_Time = 0f; }
            }
        }

        public float time { get { Advance(); return m_Playing ? Mathf.Repeat(m_Time, Math.Max(m_Data.duration, 1e-6f)) : m_Time; } set { Advance(); m_Time = Math.Max(0f, value); } }
        public bool isPlaying { get { Advance(); return m_Playing && !m_Paused; } }
        public bool isStopped { get { Advance(); return !m_Playing; } }
        public bool isPaused { get { Advance(); return m_Playing && m_Paused; } }
        /// <summary>
        /// Always 0 because nothing is emitted. Unity reports the number of live particles.
        /// </summary>
        public int particleCount => 0;
        public float startSize { get => m_Data.startSize.constantMax; set => m_Data.startSize = value; }
        public Color startColor { get => m_Data.startColor.color; set => m_Data.startColor = value; }

        private IEnumerable<ParticleSystem> Targets(bool withChildren)
        {
            if (!withChildren || gameObject == null) return new[] { this };
            return GetComponentsInChildren<ParticleSystem>(true);
        }
        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.Advance();
                if (!ps.m_Playing) ps.m_Time = 0f;
                ps.m_Playing = true; ps.m_Paused = false; ps.m_Emitting = true;
            }
        }
        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.Advance();
                ps.m_Emitting = false; ps.m_Paused = false;
                // No particles are alive, so stopping emission ends playback at once.
                ps.m_Playing = false; ps.m_Time = 0f;
            }
        }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { foreach (ParticleSystem ps in Targets(withChildren)) { ps.Advance(); if (ps.m_Playing) ps.m_Paused = true; } }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { }
        public void Simulate(float t) => Simulate(t, true, true, true);
        public void Simulate(float t, bool withChildren) => Simulate(t, withChildren, true, true);
        public void Simulate(float t, bool withChildren, bool restart) => Simulate(t, withChildren, restart, true);
        public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.Advance();
                if (restart) ps.m_Time = 0f;
                ps.m_Time += Math.Max(0f, t);
                ps.m_Playing = true; ps.m_Paused = true; ps.m_Emitting = true;
            }
        }
        public bool IsAlive() => IsAlive(true);
        /// <summary>
        /// A paused system never counts as alive here. In Unity it stays alive while it holds
        /// particles or has more to emit.
        /// </summary>
        public bool IsAlive(bool withChildren) { foreach (ParticleSystem ps in Targets(withChildren)) if (ps.isPlaying) return true; return false; }
        /// <summary>
        /// Returns 0 and leaves the array as it was. Unity copies the live particles into it.
        /// </summary>
        public int GetParticles(Particle[] particles) => 0;
        public int GetParticles(Particle[] particles, int size) => 0;
        public int GetParticles(Particle[] particles, int size, int offset) => 0;

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startLifetime { get; set; }
            public float remainingLifetime { get; set; }
            public float rotation { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
            /// <summary>
            /// These return the start values. Unity also applies the size and color over lifetime
            /// modules.
            /// </summary>
            public float GetCurrentSize(ParticleSystem system) => startSize;
            public Color32 GetCurrentColor(ParticleSystem system) => startColor;
        }

        [Serializable]
        public struct MinMaxCurve
        {
            private ParticleSystemCurveMode m_Mode;
            private float m_CurveMultiplier, m_ConstantMin, m_ConstantMax;
            private AnimationCurve m_CurveMin, m_CurveMax;

            public MinMaxCurve(float constant) : this() { m_Mode = ParticleSystemCurveMode.Constant; m_ConstantMax = constant; m_CurveMultiplier = 1f; }
            public MinMaxCurve(float min, float max) : this() { m_Mode = ParticleSystemCurveMode.TwoConstants; m_ConstantMin = min; m_ConstantMax = max; m_CurveMultiplier = 1f; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { m_Mode = ParticleSystemCurveMode.Curve; m_CurveMultiplier = multiplier; m_CurveMax = curve; }
            public MinMaxCurve(float multiplier, AnimationCurve min, AnimationCurve max) : this() { m_Mode = ParticleSystemCurveMode.TwoCurves; m_CurveMultiplier = multiplier; m_CurveMin = min; m_CurveMax = max; }

            public ParticleSystemCurveMode mode { get => m_Mode; set => m_Mode = value; }
            public float constant { get => m_ConstantMax; set => m_ConstantMax = value; }
            public float constantMin { get => m_ConstantMin; set => m_ConstantMin = value; }
            public float constantMax { get => m_ConstantMax; set => m_ConstantMax = value; }
            public AnimationCurve curve { get => m_CurveMax; set => m_CurveMax = value; }
            public AnimationCurve curveMin { get => m_CurveMin; set => m_CurveMin = value; }

            public float Evaluate(float time) => Evaluate(time, 1f);
            public float Evaluate(float time, float lerpFactor)
            {
                switch (m_Mode)
                {
                    case ParticleSystemCurveMode.Constant: return m_ConstantMax;
                    case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(m_ConstantMin, m_ConstantMax, lerpFactor);
                    case ParticleSystemCurveMode.Curve: return (m_CurveMax != null ? m_CurveMax.Evaluate(time) : 0f) * m_CurveMultiplier;
                    default:
                        float a = m_CurveMin != null ? m_CurveMin.Evaluate(time) : 0f, b = m_CurveMax != null ? m_CurveMax.Evaluate(time) : 0f;
                        return Mathf.Lerp(a, b, lerpFactor) * m_CurveMultiplier;
                }
            }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        [Serializable]
        public struct MinMaxGradient
        {
            private ParticleSystemGradientMode m_Mode;
            private Color m_ColorMin, m_ColorMax;
            private Gradient m_GradientMin, m_GradientMax;

            public MinMaxGradient(Color color) : this() { m_Mode = ParticleSystemGradientMode.Color; m_ColorMax = color; }
            public MinMaxGradient(Gradient gradient) : this() { m_Mode = ParticleSystemGradientMode.Gradient; m_GradientMax = gradient; }
            public MinMaxGradient(Color min, Color max) : this() { m_Mode = ParticleSystemGradientMode.TwoColors; m_ColorMin = min; m_ColorMax = max; }
            public MinMaxGradient(Gradient min, Gradient max) : this() { m_Mode = ParticleSystemGradientMode.TwoGradients; m_GradientMin = min; m_GradientMax = max; }

            public ParticleSystemGradientMode mode { get => m_Mode; set => m_Mode = value; }
            public Color color { get => m_ColorMax; set => m_ColorMax = value; }
            public Gradient gradient { get => m_GradientMax; set => m_GradientMax = value; }

            public Color Evaluate(float time) => Evaluate(time, 1f);
            public Color Evaluate(float time, float lerpFactor)
            {
                switch (m_Mode)
                {
                    case ParticleSystemGradientMode.Color: return m_ColorMax;
                    case ParticleSystemGradientMode.TwoColors: return Color.Lerp(m_ColorMin, m_ColorMax, lerpFactor);
                    // RandomColor reads the gradient at the given time. Unity picks a random point
                    // on the gradient for each particle.
                    case ParticleSystemGradientMode.Gradient: case ParticleSystemGradientMode.RandomColor: return m_GradientMax != null ? m_GradientMax.Evaluate(time) : Color.white;
                    default:
                        Color a = m_GradientMin != null ? m_GradientMin.Evaluate(time) : Color.white, b = m_GradientMax != null ? m_GradientMax.Evaluate(time) : Color.white;
                        return Color.Lerp(a, b, lerpFactor);
                }
            }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }

        public struct MainModule
        {
            private readonly ParticleSystem m_PS;
            internal MainModule(ParticleSystem ps) { m_PS = ps; }
            private Data D => m_PS.m_Data;
            public float duration { get => D.duration; set => D.duration = value; }
            public bool loop { get => D.loop; set => D.loop = value; }
            public MinMaxCurve startDelay { get => D.startDelay; set => D.startDelay = value; }
            /// <summary>
            /// The whole curve is replaced by a constant, so any curve mode is lost. Unity keeps
            /// the mode and only sets the multiplier.
            /// </summary>
            public float startDelayMultiplier { get => D.startDelay.constantMax; set => D.startDelay = value; }
            public MinMaxCurve startLifetime { get => D.startLifetime; set => D.startLifetime = value; }
            public MinMaxCurve startSpeed { get => D.startSpeed; set => D.startSpeed = value; }
            public MinMaxCurve startSize { get => D.startSize; set => D.startSize = value; }
            public MinMaxGradient startColor { get => D.startColor; set => D.startColor = value; }
            public float simulationSpeed { get => D.simulationSpeed; set => D.simulationSpeed = value; }
            public bool playOnAwake { get => D.playOnAwake; set => D.playOnAwake = value; }
            public int maxParticles { get => D.maxParticles; set => D.maxParticles = Math.Max(0, value); }
            public ParticleSystemSimulationSpace simulationSpace { get => D.simulationSpace; set => D.simulationSpace = value; }
            public ParticleSystemScalingMode scalingMode { get => D.scalingMode; set => D.scalingMode = value; }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem m_PS;
            internal EmissionModule(ParticleSystem ps) { m_PS = ps; }
            public bool enabled { get => m_PS.m_Data.emissionEnabled; set => m_PS.m_Data.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => m_PS.m_Data.rateOverTime; set => m_PS.m_Data.rateOverTime = value; }
            /// <summary>
            /// Only constantMax changes, and a Curve or TwoCurves rate never reads it. In Unity
            /// this multiplier also scales curves.
            /// </summary>
            public float rateOverTimeMultiplier { get => m_PS.m_Data.rateOverTime.constantMax; set { var c = m_PS.m_Data.rateOverTime; c.constantMax = value; m_PS.m_Data.rateOverTime = c; } }
        }

        public struct VelocityOverLifetimeModule
        {
            private readonly ParticleSystem m_PS;
            internal VelocityOverLifetimeModule(ParticleSystem ps) { m_PS = ps; }
            public bool enabled { get => m_PS.m_Data.velEnabled; set => m_PS.m_Data.velEnabled = value; }
            public MinMaxCurve x { get => m_PS.m_Data.velX; set => m_PS.m_Data.velX = value; }
            public MinMaxCurve y { get => m_PS.m_Data.velY; set => m_PS.m_Data.velY = value; }
            public MinMaxCurve z { get => m_PS.m_Data.velZ; set => m_PS.m_Data.velZ = value; }
            public ParticleSystemSimulationSpace space { get => m_PS.m_Data.velSpace; set => m_PS.m_Data.velSpace = value; }
        }

        public struct ColorOverLifetimeModule
        {
            private readonly ParticleSystem m_PS;
            internal ColorOverLifetimeModule(ParticleSystem ps) { m_PS = ps; }
            public bool enabled { get => m_PS.m_Data.colEnabled; set => m_PS.m_Data.colEnabled = value; }
            public MinMaxGradient color { get => m_PS.m_Data.colColor; set => m_PS.m_Data.colColor = value; }
        }

        public struct TextureSheetAnimationModule
        {
            private readonly ParticleSystem m_PS;
            internal TextureSheetAnimationModule(ParticleSystem ps) { m_PS = ps; }
            public bool enabled { get => m_PS.m_Data.tsaEnabled; set => m_PS.m_Data.tsaEnabled = value; }
            public int numTilesX { get => m_PS.m_Data.numTilesX; set => m_PS.m_Data.numTilesX = Math.Max(1, value); }
            public int numTilesY { get => m_PS.m_Data.numTilesY; set => m_PS.m_Data.numTilesY = Math.Max(1, value); }
            public ParticleSystemAnimationType animation { get => m_PS.m_Data.animation; set => m_PS.m_Data.animation = value; }
            public MinMaxCurve frameOverTime { get => m_PS.m_Data.frameOverTime; set => m_PS.m_Data.frameOverTime = value; }
            public int cycleCount { get => m_PS.m_Data.cycleCount; set => m_PS.m_Data.cycleCount = value; }
            public int rowIndex { get => m_PS.m_Data.rowIndex; set => m_PS.m_Data.rowIndex = value; }
        }
    }
}
