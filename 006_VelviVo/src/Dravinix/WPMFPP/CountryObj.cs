// The game's own territory-map region object: its mesh, an overlay colour (the owner's), a glow and a twinkle (own code written from its users).
using System.Collections;
using UnityEngine;

namespace Dravinix.WPMFPP
{
    public class CountryObj : MonoBehaviour
    {
        private static readonly int OverlayColorId = Shader.PropertyToID("_OverlayColor");
        private static readonly int GlowColorId = Shader.PropertyToID("_GlowColor");

        private MeshRenderer _meshRenderer;
        private MeshFilter _meshFilter;
        private Coroutine _twinkle;

        public Color OverlayColor = Color.clear;
        public Color GlowColor = Color.white;
        public bool OverlayEnabled { get; private set; }
        public bool GlowEnabled { get; private set; }

        /// <summary>
        /// The component is fetched or added on first use and cached. Unity's bool check fetches it
        /// again if it was destroyed.
        /// </summary>
        public MeshRenderer MeshRenderer => _meshRenderer ? _meshRenderer : (_meshRenderer = Get<MeshRenderer>());
        public MeshFilter MeshFilter => _meshFilter ? _meshFilter : (_meshFilter = Get<MeshFilter>());

        private T Get<T>() where T : Component
        {
            var c = GetComponent<T>();
            return c ? c : gameObject.AddComponent<T>();
        }

        public void EnableOverlay() { OverlayEnabled = true; Apply(); }
        public void DisableOverlay() { OverlayEnabled = false; Apply(); }
        public void EnableGlow() { GlowEnabled = true; Apply(); }
        public void DisableGlow() { GlowEnabled = false; Apply(); }

        // Blinks the overlay `times` times, each half-blink lasting `frames` frames, then restores it.
        public void PlayTwinkleAni(int times, int frames)
        {
            // Stopping a running twinkle skips its restore, so the new one restores whatever state
            // the overlay had when it started.
            if (_twinkle != null) StopCoroutine(_twinkle);
            _twinkle = StartCoroutine(Twinkle(times, frames));
        }

        private IEnumerator Twinkle(int times, int frames)
        {
            bool wasOn = OverlayEnabled;
            // Even steps show the overlay and odd steps hide it. Example: times 3, frames 5 gives
            // 6 steps of 5 frames, 30 frames in all. With times of 0 or less, the original state
            // is restored at once; with frames 0, everything happens within one frame.
            for (int i = 0; i < times * 2; i++)
            {
                OverlayEnabled = i % 2 == 0;
                Apply();
                for (int f = 0; f < frames; f++) yield return null;
            }
            OverlayEnabled = wasOn;
            Apply();
            _twinkle = null;
        }

        private void Apply()
        {
            // Reading .material gives this renderer its own material copy, so the colours do not
            // reach other regions sharing the material.
            var mat = MeshRenderer.material;
            if (mat == null) return;
            mat.SetColor(OverlayColorId, OverlayEnabled ? OverlayColor : Color.clear);
            mat.SetColor(GlowColorId, GlowEnabled ? GlowColor : Color.clear);
        }
    }
}
