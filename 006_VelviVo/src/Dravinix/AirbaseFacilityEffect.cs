/*
 * Shows per-model visual effects on a facility. Each EffectParams entry names, for one model
 * number, either a pooled particle unit or a plain prefab to attach at a point. Play loads the
 * entries matching a model number, and Pause and Resume stop and restart them without unloading.
 * StopAndRecycle or a model change clears everything. When the object also carries a
 * TurretIdleAnimator, each used attach point is made to follow the turret or barrel.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dravinix
{
    /// <summary>
    /// One effect entry; SuitModelNum selects the model number it belongs to.
    /// </summary>
    [System.Serializable]
    public class FacilityEffectParam
    {
        public int SuitModelNum;
        public string ParticleName;
        /// <summary>
        /// When true, ParticleName names a prefab that is instantiated and destroyed directly
        /// instead of going through the particle unit manager.
        /// </summary>
        public bool NotParticle;
        public Transform AttachPoint;
        public Vector3 Scale = Vector3.one;
        public bool FlipY;
    }
    
    public class AirbaseFacilityEffect : MonoBehaviour
    {
        public bool followTurret;
        public List<FacilityEffectParam> EffectParams;
        private readonly List<WorldParticleUnit> _activeEffects = new List<WorldParticleUnit>();
        private readonly List<GameObject> _activeNotParticles = new List<GameObject>();
        /// <summary>
        /// Model number whose effects are loaded; 0 means none. It also starts at 0, so Play(0) on
        /// a fresh component loads nothing.
        /// </summary>
        private int preModelNum;

        /// <summary>
        /// Reloads only when the model number changes. Calling Play(3) twice keeps the first set
        /// running, while Play(3) then Play(5) recycles the model-3 effects and loads model 5's.
        /// </summary>
        public void Play(int modelNum)
        {
            if (preModelNum != modelNum)
            {
                Clean();
                LoadEffects(modelNum);
                preModelNum = modelNum;
            }
        }

        /// <summary>
        /// Keeps both lists so Resume can restart the same effects: particles are stopped and
        /// prefab effects deactivated.
        /// </summary>
        public void Pause()
        {
            if (_activeEffects != null && _activeEffects.Count > 0)
            {
                foreach (var effect in _activeEffects)
                {
                    if(effect==null) continue;
                    effect.Stop();
                }
            }

            if (_activeNotParticles != null && _activeNotParticles.Count > 0)
            {
                foreach (var effect in _activeNotParticles)
                {
                    effect.SetActive(false);
                }
            }
        }

        public void Resume()
        {
            if (_activeEffects != null && _activeEffects.Count > 0)
            {
                foreach (var effect in _activeEffects)
                {
                    if(effect==null) continue;
                    effect.Play();
                }
            }

            if (_activeNotParticles != null && _activeNotParticles.Count > 0)
            {
                foreach (var effect in _activeNotParticles)
                {
                    effect.SetActive(true);
                }
            }
        }

        public void StopAndRecycle()
        {
            Clean();
            // Resetting to 0 lets a later Play with the same nonzero model load its effects again.
            preModelNum = 0;
        }

        private void LoadEffects(int modelNum)
        {
            if (EffectParams != null && EffectParams.Count > 0)
            {
                foreach (var param in EffectParams)
                {
                    if (param.SuitModelNum == modelNum && !string.IsNullOrEmpty(param.ParticleName))
                    {
                        if (param.NotParticle)
                        {
                            var prefab = Loader.WorldParticlePrefabLoader(param.ParticleName);
                            if (prefab != null)
                            {
                                var go = Instantiate(prefab, param.AttachPoint);
                                var tf = go.transform;
                                tf.localPosition = Vector3.zero;
                                // The 180-degree Y turn is applied on top of the prefab's own
                                // local rotation.
                                tf.localRotation = param.FlipY ? Quaternion.Euler(0, 180f, 0) * tf.localRotation : tf.localRotation;
                                tf.localScale = param.Scale;
                                _activeNotParticles.Add(go);
                            }
                        }
                        else
                        {
                            var particle = WorldParticleUnitMgr.Play(param.ParticleName, param.AttachPoint.position, param.AttachPoint.rotation, param.Scale);
                            if (particle == null) continue;
                            particle.transform.SetParent(param.AttachPoint);
                            // Unlike the prefab branch, this replaces the particle's rotation
                            // outright: identity, or a 180-degree Y turn when FlipY is set.
                            particle.transform.localRotation = param.FlipY ? Quaternion.Euler(0, 180f, 0) : Quaternion.identity;
                            // With auto-recycle off, the unit stays until Clean recycles it.
                            particle.autoRecycle = false;
                            _activeEffects.Add(particle);
                        }

                        var idleAnimator = GetComponent<TurretIdleAnimator>();
                        // followTurret makes the attach point track the turret; otherwise it
                        // tracks the barrel.
                        if (idleAnimator != null && param.AttachPoint)
                        {
                            param.AttachPoint.gameObject.GetOrAddComponent<FollowRotation>().FollowCompletely(followTurret ? idleAnimator.Turret : idleAnimator.Barrel);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recycles particle units, destroys prefab instances immediately so they are gone before
        /// new effects load, and empties both lists. Null entries are skipped.
        /// </summary>
        private void Clean()
        {
            foreach (var effect in _activeEffects)
            {
                if(effect == null) continue;
                effect.StopAndRecycle();
            }
            _activeEffects.Clear();
            foreach (var particleRoot in _activeNotParticles)
            {
                if(particleRoot == null) continue;
                DestroyImmediate(particleRoot);
            }
            _activeNotParticles.Clear();
        }
    }
}
