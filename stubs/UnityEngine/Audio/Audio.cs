// Stand-in for UnityEngine's AudioSource, AudioClip and AudioListener (plain .NET; tracks playback in game time, makes no sound).
using System;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    public sealed class AudioClip : Object
    {
        public AudioClip() { }
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // Samples are clamped to 0 and channels to 1 here; Unity throws when length, channels
            // or frequency is not above zero.
            return new AudioClip { name = name, samples = Math.Max(0, lengthSamples), channels = Math.Max(1, channels), frequency = frequency };
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    // Playback position advances with Time.unscaledTime (audio ignores timeScale), scaled by |pitch|.
    public sealed class AudioSource : Behaviour
    {
        private AudioClip m_Clip;
        [NonSerialized] private bool m_Playing, m_Paused;
        [NonSerialized] private float m_Position, m_Delay;
        [NonSerialized] private float m_Stamp;
        [NonSerialized] private float m_OneShotRemaining;

        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }

        public AudioClip clip
        {
            get => m_Clip;
            set { Advance(); m_Clip = value; m_Position = 0f; }
        }
        public float time
        {
            get { Advance(); return m_Position; }
            set { Advance(); m_Position = Math.Max(0f, value); }
        }
        public bool isPlaying { get { Advance(); return (m_Playing && !m_Paused) || m_OneShotRemaining > 0f; } }

        private void Advance()
        {
            float now = Time.unscaledTime;
            float dt = now - m_Stamp;
            m_Stamp = now;
            if (dt <= 0f || AudioListener.pause) return;
            float rate = Math.Abs(pitch);
            if (m_OneShotRemaining > 0f) m_OneShotRemaining = Math.Max(0f, m_OneShotRemaining - dt * rate);
            if (!m_Playing || m_Paused) return;
            if (m_Delay > 0f)
            {
                float used = Math.Min(m_Delay, dt);
                m_Delay -= used; dt -= used;
                if (dt <= 0f) return;
            }
            float len = m_Clip != null ? m_Clip.length : 0f;
            if (len <= 0f) { m_Playing = false; m_Position = 0f; return; }
            m_Position += dt * rate;
            if (m_Position >= len)
            {
                if (loop) m_Position %= len;
                else { m_Playing = false; m_Position = 0f; }
            }
        }

        public void Play() => PlayDelayed(0f);
        public void PlayDelayed(float delay)
        {
            Advance();
            m_Paused = false;
            if (m_Clip == null || m_Clip.length <= 0f) { m_Playing = false; return; }
            m_Playing = true; m_Position = 0f; m_Delay = Math.Max(0f, delay);
        }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        /// <summary>
        /// volumeScale is ignored and a one-shot only runs a countdown; Unity mixes each one-shot
        /// at that scale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            Advance();
            if (clip == null || clip.length <= 0f) return;
            m_OneShotRemaining = Math.Max(m_OneShotRemaining, clip.length);
        }
        public void Stop() { Advance(); m_Playing = false; m_Paused = false; m_Position = 0f; m_Delay = 0f; m_OneShotRemaining = 0f; }
        public void Pause() { Advance(); if (m_Playing) m_Paused = true; }

        internal override void OnEnabledChanged()
        {
            base.OnEnabledChanged();
            if (enabled && playOnAwake && m_Clip != null && !isPlaying) Play();
            else if (!enabled) Stop();
        }
    }
}
