// Stand-in for UnityEngine.Gradient and its keys (plain .NET; Evaluate blends for real).
using System;

namespace UnityEngine
{

    [Serializable]
    public struct GradientColorKey
    {
        public Color color; public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha; public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        private GradientColorKey[] m_Color = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] m_Alpha = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys { get => (GradientColorKey[])m_Color.Clone(); set { m_Color = (GradientColorKey[])value.Clone(); Array.Sort(m_Color, (a, b) => a.time.CompareTo(b.time)); } }
        public GradientAlphaKey[] alphaKeys { get => (GradientAlphaKey[])m_Alpha.Clone(); set { m_Alpha = (GradientAlphaKey[])value.Clone(); Array.Sort(m_Alpha, (a, b) => a.time.CompareTo(b.time)); } }

        /// <summary>
        /// Always blends linearly between keys: this stub has no mode, unlike Unity's Gradient,
        /// which can also step between fixed keys.
        /// </summary>
        public Color Evaluate(float time)
        {
            Color c = Color.white;
            if (m_Color.Length > 0)
            {
                int i = 0; while (i < m_Color.Length - 1 && m_Color[i + 1].time <= time) i++;
                if (time <= m_Color[0].time || i == m_Color.Length - 1) c = m_Color[time <= m_Color[0].time ? 0 : i].color;
                else c = Color.Lerp(m_Color[i].color, m_Color[i + 1].color, Mathf.InverseLerp(m_Color[i].time, m_Color[i + 1].time, time));
            }
            float a = 1f;
            if (m_Alpha.Length > 0)
            {
                int i = 0; while (i < m_Alpha.Length - 1 && m_Alpha[i + 1].time <= time) i++;
                if (time <= m_Alpha[0].time || i == m_Alpha.Length - 1) a = m_Alpha[time <= m_Alpha[0].time ? 0 : i].alpha;
                else a = Mathf.Lerp(m_Alpha[i].alpha, m_Alpha[i + 1].alpha, Mathf.InverseLerp(m_Alpha[i].time, m_Alpha[i + 1].time, time));
            }
            c.a = a;
            return c;
        }
    }
}
