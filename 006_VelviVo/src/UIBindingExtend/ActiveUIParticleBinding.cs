/*
 * Shows a particle effect under this object while a bound boolean is true. The first true
 * instantiates Template as a child, places and scales it as configured, and plays its
 * ParticleToUIGroup. A false value either stops playback and keeps the instance or, with OneOff,
 * destroys it so the next true builds a fresh one. DestroyOnDisable also destroys it when the
 * component is disabled.
 */
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using VelviVo;

namespace UIBindingExtend
{
    public class ActiveUIParticleBinding : BooleanBinding
    {
        /// <summary>
        /// <param name="AnchorPos">离目标靠近时的偏移量</param>
        /// </summary>
        public Vector2 AnchorPos = Vector2.zero;

        public GameObject Template;
        public int SiblingIndex = 0;
        public bool ResetPos = false;
        public Vector3 Scale = Vector3.one;
        public bool ResetScale = false;

        /// <summary>
        /// While Go is set, LoadPrefab does nothing, so a later true reuses the existing instance.
        /// </summary>
        [InspectorReadOnly] public GameObject Go;
        private ParticleToUIGroup PTUController;


        public bool DestroyOnDisable;

        private void OnDisable()
        {
            if (DestroyOnDisable)
            {
                DestroyGo();
            }
        }
        

        [Header("一次性特效,状态为false则销毁")]
        public bool OneOff;

        protected override void ApplyNewValue(bool newValue)
        {
            if (newValue)
            {
                LoadPrefab();
                Play();
                return;
            }

            // OneOff decides whether a false value destroys the instance or only stops it.
            if (OneOff)
            {
                DestroyGo();
            }
            else
            {
                Stop();
            }
        }

        [InspectorButton]
        public void LoadPrefab()
        {
            // Placement, scale and controller lookup run only right after instantiation. If
            // Template is empty, nothing is created and Play does nothing.
            if (Go == null)
            {
                if (Template != null)
                {
                    Go = GameObject.Instantiate(Template, transform);
                    // Copies the template's name, which drops Unity's "(Clone)" suffix.
                    Go.name = Template.name;
                }

                if (Go != null)
                {
                    Go.transform.SetSiblingIndex(SiblingIndex);
                    if (ResetPos)
                    {
                        var rt = Go.GetComponent<RectTransform>();
                        if (rt)
                        {
                            rt.anchoredPosition = AnchorPos;
                        }
                        else
                        {
                            Go.transform.localPosition = AnchorPos;                            
                        }
                    }

                    if (ResetScale)
                    {
                        Go.transform.localScale = Scale;
                    }
                    // Null when the prefab has no ParticleToUIGroup; Play and Stop then do
                    // nothing.
                    PTUController = Go.GetComponent<ParticleToUIGroup>();
                }
            }
        }

        void Play()
        {
            if (PTUController)
            {
                PTUController.Play();
            }
        }

        void Stop()
        {
            if (PTUController)
            {
                PTUController.Stop();
            }
        }

        void DestroyGo()
        {
            if (Go)
            {
                // Clears Go right away so the next LoadPrefab can instantiate a new one.
                GameObject.Destroy(Go);
                Go = null;
                PTUController = null;
            }
        }
    }
}
