/*
 * Gives an airbase facility its model, effects, shield and death sequence. LoadFacility splits a
 * packed facility id, loads the matching model, gathers its renderers, and then calls the
 * overridable OnModelLoaded hook. That hook starts a numbered effect taken from the model name's
 * last digit. Die schedules removal after 3 seconds, plays the explosion, swaps in a ruined model
 * at the same pose, and stops the effects and the shield. Subclasses extend OnModelLoaded and
 * OnFire.
 */
using UnityEngine;

namespace Dravinix
{
    public class AirBaseFacilityHierarchyKeeper : DelayDestroyUnitHierarchyKeeper
    {
        public Vector3 TargetRectOffset;
        public AirbaseFacilityModelLoader ModelLoader;
        public AirbaseFacilityType FacilityType { get; private set; }
        public int ModelNumber { get; private set; }
        public AirbaseFacilityEffect _effectMgr;
        private AirbaseColorSetter _airbaseColorSetter;

        public bool ShieldIng = false;
        WorldParticleUnit ShieldEffect;

        protected override void OnValidate()
        {
            base.OnValidate();
            // Editor-time lookups fill Collider and ModelLoader only when they are still empty.
            // The effect manager is always re-read.
            if(Collider == null)
            {
                Collider = GetComponentInChildren<BoxCollider>();
            }
            if (ModelLoader == null)
            {
                ModelLoader = GetComponent<AirbaseFacilityModelLoader>();
            }
            _effectMgr = GetComponent<AirbaseFacilityEffect>();
        }

        /// <summary>
        /// Does nothing without a ModelLoader. ParseFacilityId yields the config id and type, and
        /// its middle output is thrown away. LoadRenderers must run before OnModelLoaded, because
        /// subclasses rely on the loaded model.
        /// </summary>
        public void LoadFacility(int facilityId, int level)
        {
            if (ModelLoader)
            {
                AirbaseFacilityTypeUtils.ParseFacilityId(facilityId, out var cfgId, out _, out var type);
                FacilityType = type;
                ModelLoader.LoadModel(cfgId, type, level);
                LoadRenderers(ModelLoader.NormalModel);
                OnModelLoaded();
            }
        }

        protected virtual void OnModelLoaded()
        {
            // The last character of the model name picks the effect: "X3" plays effect 3. A
            // non-digit fails TryParse and leaves 0, so no effect plays. ModelNumber is updated
            // only when an effect manager exists.
            if(_effectMgr != null && ModelLoader.NormalModel)
            {
                var name = ModelLoader.NormalModel.name;
                var index = 0;
                int.TryParse(name.Substring(name.Length-1), out index);
                ModelNumber = index;
                if (index > 0)
                {
                    _effectMgr.Play(index);
                }
            }
            StopShield();
        }

        public virtual void OnFire(Transform muzzle)
        {
        }

        /// <summary>
        /// Replaces the renderer and material arrays collected at edit time with those of the
        /// loaded model. Reading rd.material gives each renderer its own material instance. Shadows
        /// are turned off and each renderer object is moved to the building layer.
        /// </summary>
        void LoadRenderers(Transform modelRoot)
        {
            if (!modelRoot) return;
            Renderers = modelRoot.GetComponentsInChildren<Renderer>();
            Materials = new Material[Renderers.Length];
            var layer = LayerMgr.Layer_Building;
            for (int i = 0; i < Renderers.Length; i++)
            {
                var rd = Renderers[i];
                rd.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                Materials[i] = rd.material;
                rd.gameObject.layer = layer;
            }
        }
        /// <summary>
        /// Does not call base.Die, so neither the ground-unit explosion nor the die-material swap
        /// of the base classes happens here.
        /// </summary>
        public override void Die()
        {
            Invoke(nameof(DestroyOrHideGameObject), 3);
            
            WorldParticleUnitMgr.Play("建筑爆炸", Model.position);
            UnitsAudioHelper.PlayClip("AirbaseExplode", Model.position);
            ShowRuinedModel();
            if(_effectMgr != null)
            {
                _effectMgr.StopAndRecycle();
            }
            StopShield();
        }

        /// <summary>
        /// Looks up the ruined model by the normal model's name. Only the root and its direct
        /// children are put on the building layer.
        /// </summary>
        void ShowRuinedModel()
        {
            var normalModel = ModelLoader.NormalModel;
            normalModel.gameObject.SetActive(false);
            var go = AirbaseFacilityUtils.CreateAirbaseRuinedFacility(
                normalModel.name,normalModel.position,normalModel.rotation);
            if (go != null)
            {
                go.gameObject.layer = LayerMgr.Layer_Building;
                foreach (Transform child in go.transform)
                {
                    child.gameObject.layer = LayerMgr.Layer_Building;
                }
                go.gameObject.SetActive(true);
                WorldParticleUnitMgr.Play("BuildBrokenFire",go.transform.position,
                    Quaternion.identity,Vector3.one * 50);
            }
        }


        /// <summary>
        /// Only true does anything: it spawns the upgrade effect at the facility's origin and stops
        /// the numbered effect. False leaves everything as it is.
        /// </summary>
        public void ShowUpgradeEffect(bool active)
        {
            if (active)
            {
                var prefab = Loader.EtcUnitPrefabLoader(
                    AirbaseFacilityUtils.GetFacilityUpgradeEffectName(FacilityType));
                if (prefab)
                {
                    var effect = Instantiate(prefab, transform);
                    effect.transform.localPosition = Vector3.zero;
                    var layer = LayerMgr.Layer_Building;
                    effect.layer = layer;
                    foreach (Transform child in effect.transform)
                    {
                        child.gameObject.layer = layer;
                    }
                    effect.SetActive(true);                
                }

                if(_effectMgr != null)
                {
                    _effectMgr.StopAndRecycle();
                }
                
            }
        }

        public void OnDamageByAttackSupporter(bool active)
        {
            // The color setter is added to the normal model and initialised only on first use.
            // Later calls reuse it.
            if(_airbaseColorSetter == null)
            {
                _airbaseColorSetter = ModelLoader.NormalModel.gameObject.GetOrAddComponent<AirbaseColorSetter>();
                _airbaseColorSetter.Init();
            }
            if(_airbaseColorSetter != null)
            {
                _airbaseColorSetter.PlayEffectOfAttackSupporter(active, false);
            }
        }


        public void OpenShield(bool open)
        {
            if (open)
            {
                ShowShield();
            }
            else
            {
                StopShield();
            }
        }

        [InspectorButton]
        private void StopShield()
        {
            ShieldEffect?.StopAndRecycle();
            ShieldEffect = null;
            ShieldIng = false;
        }

        [InspectorButton]
        private void ShowShield()
        {
            ShieldIng = true;
            // The centre facility gets a shield of scale 100. All other facilities get 40.
            float scale = this is AirbaseCenterHierarchyKeeper? 100: 40;
            ShieldEffect = WorldParticleUnitMgr.Play("Energyshield_1", Model.position, Model.rotation, Vector3.one * scale);
        }

    }
}
