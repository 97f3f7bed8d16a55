/*
 * Instantiates loadGo under this object while a bound boolean is true and destroys the instance
 * when it turns false. With AutoDestroy, Update destroys the instance after AutoDestroyDuration
 * real seconds and then passes false to ApplyInputValue. With AutoDestroyOnDisable, disabling the
 * component destroys the instance.
 */
using UIBinding;
using UnityEngine;
using UnityEngine.Events;
using Utilities;

namespace UIBindingExtend
{
    public class UIParticleActiveLoaderBinding : BooleanBinding
    {
        public int SiblingIndex = 0;
        public bool ResetPos = false;
        public bool ResetScale = false;
        public bool AutoDestroy = false;
        public bool AutoDestroyOnDisable = false;
        public GameObject loadGo;

        public Vector3 Pos = Vector3.zero;
        public Vector3 Scale = Vector3.one;
        public float AutoDestroyDuration = 5f;

        [InspectorReadOnly]
        public GameObject Go;

        private float activeTime;

        protected override void ApplyNewValue(bool newValue)
        {
            if (newValue)
            {
                LoadPrefab();
                // Set on every true, even when an instance already exists, which restarts the
                // AutoDestroy countdown.
                activeTime = Time.realtimeSinceStartup;
            }
            else
            {
                DestroyPrefab();
            }
        }

        public void LoadPrefab()
        {
            // Only one instance exists at a time; a later true while Go is set creates nothing.
            if (Go == null)
            {
                Go = Instantiate(loadGo, transform);
                // Copies the prefab's name onto the clone, so Unity's "(Clone)" suffix does not
                // appear.
                Go.name = loadGo.name;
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
        void Update()
        {
            if (Go == null)
            {
                return;
            }
            // The check is skipped while Go is inactive in the hierarchy, but elapsed time still
            // counts from activeTime.
            if (AutoDestroy && Go.activeInHierarchy)
            {
                if (Time.realtimeSinceStartup - activeTime > AutoDestroyDuration)
                {
                    DestroyPrefab();
                    ApplyInputValue(false);
                }
            }
        }
    }
}
