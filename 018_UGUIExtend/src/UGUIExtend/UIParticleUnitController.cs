/*
 * Plays, stops and watches a group of UIParticleUnit components found under this object.
 * CollectParticleUnits, called from OnValidate, Reset and Awake, turns off each unit's AutoPlay
 * and registers this controller, so the units skip their own enable and disable handling. Enabling
 * or disabling this object then plays or stops all the units together. With AutoDestroyOnComplete
 * set, Update destroys the object once playback has finished, and OnDestroy calls onDestroyHandler
 * once.
 */
using UnityEngine;

namespace UGUIExtend
{
    [System.Obsolete("将删除，请使用ParticleToUIGroup")]
    public class UIParticleUnitController : MonoBehaviour
    {
        public UIParticleUnit[] ParticleUnits = new UIParticleUnit[0];
        public bool AutoPlay = true;

        /// <summary>
        /// 播放完成自动销毁
        /// </summary>
        public bool AutoDestroyOnComplete;
        public System.Action onDestroyHandler;

        /// <summary>
        /// Records whether Play or Stop was last applied; Update checks for completion only in the
        /// Play state.
        /// </summary>
        UIParticleUnit.ControlState controlState = UIParticleUnit.ControlState.Stop;

        private void OnValidate()
        {
            CollectParticleUnits();
        }

        private void CollectParticleUnits()
        {
            ParticleUnits = this.GetComponentsInChildren<UIParticleUnit>();
            foreach (var item in ParticleUnits)
            {
                item.AutoPlay = false;
                item.controller = this;
            }
        }

        private void Reset()
        {
            OnValidate();
        }

        void Awake()
        {
            OnValidate();
        }

        void OnEnable()
        {
            if (AutoPlay)
            {
                Play();
            }
            else
            {
                Stop();
            }
        }

        void OnDisable()
        {
            Stop();
        }
        void Update()
        {
            if (controlState == UIParticleUnit.ControlState.Play && AutoDestroyOnComplete && !IsPlaying())
            {
                // Destroys the object once playing was requested and no unit reports isPlaying.
                GameObject.DestroyImmediate(this.gameObject);
            }
        }
        void OnDestroy()
        {
            if (onDestroyHandler != null)
            {
                onDestroyHandler();
                // Cleared after the call, so the handler runs at most once.
                onDestroyHandler = null;
            }
        }

        public void Play()
        {
            // With no units, the call returns before changing controlState.
            if (ParticleUnits.Length == 0) return;
            controlState = UIParticleUnit.ControlState.Play;
            foreach (var particle in ParticleUnits)
            {
                particle.Play();
            }
        }

        public void Stop()
        {
            if (ParticleUnits.Length == 0) return;
            controlState = UIParticleUnit.ControlState.Stop;
            foreach (var particle in ParticleUnits)
            {
                particle.Stop();
            }
        }

        public bool IsPlaying()
        {
            // Returns true when any unit's system is playing, and false when there are no units.
            if (ParticleUnits.Length == 0) return false;
            foreach (var particle in ParticleUnits)
            {
                if (particle.isPlaying())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
