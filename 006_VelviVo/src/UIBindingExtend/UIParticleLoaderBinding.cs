/*
 * Shows a particle prefab named by a bound string, loaded through the particle loader and
 * instantiated as a child. The clone is renamed to the path, and ApplyNewValue compares that name
 * to detect a change: a different name destroys the old instance before loading, while the same
 * name keeps it. Null or empty text removes the instance.
 */
using UIBinding;
using UnityEngine;
using UnityEngine.Events;
using Utilities;

namespace UIBindingExtend
{
    public class UIParticleLoaderBinding : TextBinding
    {
        public int SiblingIndex = 0;
        public bool ResetPos = false;
        public bool ResetScale = false;
        public bool AutoDestroyOnDisable = false;

        public Vector3 Pos = Vector3.zero;
        public Vector3 Scale = Vector3.one;
        [InspectorReadOnly]
        public GameObject Go;

        protected override void ApplyNewValue(string newValue)
        {
            if (string.IsNullOrEmpty(newValue))
            {
                DestroyPrefab();
                return;
            }

            if (Go != null && Go.name != newValue)
            {
                DestroyPrefab();
            }

            // When the name matches, LoadPrefab finds Go already set and does nothing.
            LoadPrefab(newValue);
        }

        public void LoadPrefab(string PrefabPath)
        {
            if (Go == null)
            {
                if (!string.IsNullOrEmpty(PrefabPath))
                {
                    GameObject prefab = Loader.UIParticlePrefabLoader(PrefabPath);
                    if (prefab != null)
                    {
                        Go = Instantiate(prefab, transform);
                        // Naming the clone after its path is what the name comparison in
                        // ApplyNewValue relies on.
                        Go.name = PrefabPath;
                    }
                }

                // Placement runs only for a newly created instance, because it sits inside the Go
                // == null check.
                if (Go != null)
                {
                    Go.transform.SetSiblingIndex(SiblingIndex);
                    if (ResetPos)
                    {
                        Go.transform.localPosition = Pos;
                    }

                    if (ResetScale)
                    {
                        Go.transform.localScale = Scale;
                    }
                }
            }
        }

        /// <summary>
        /// Without AutoDestroyOnDisable, the instance survives disabling and is reused when the
        /// same name is bound again.
        /// </summary>
        void OnDisable()
        {
            if (AutoDestroyOnDisable)
            {
                DestroyPrefab();
            }
        }

        public void DestroyPrefab()
        {
            if (Go != null)
            {
                UnityEngine.Object.DestroyImmediate(Go);
            }
        }
    }
}
