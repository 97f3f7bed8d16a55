/*
 * Attaches visual parts to plane models and sizes them: airflow and trail effects, engine flames,
 * navigation lights and box colliders. Every configured size, offset and colour comes from
 * AppearanceData, which the static constructor loads once. Engine flames go through EquipEngine
 * for each of eight mount-point names. The battlefield path uses those flames as they are; the
 * menu path also recolours them, adds a PlaneEngineInMenu component and scales their particles by
 * the parent's scale. Collider sizes are divided by the transform's lossy scale, so the display
 * scale must be set first, as the AI and robot setters do. Plane codes in the special list pick
 * their own flame prefab and skip the tint based on plane nature.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dravinix
{
    public static class AppearanceControl
    {
        /// <summary>
        /// Filled once by the static constructor before any member runs; every collider size,
        /// effect offset and engine colour below is read from it.
        /// </summary>
        private static readonly AppearanceData AppearanceData;

        static AppearanceControl()
        {
            AppearanceData = Loader.ScriptableConfigLoader<AppearanceData>("AppearanceData");
        }

        /// <summary>
        /// 挂载气流效果
        /// </summary>
        /// <param name="parentTrans"></param>
        public static void EquipAirFlow(Transform parentTrans)
        {
            GameObject airFlowPrefab = Loader.GameEctPrefabLoader("AirFlow");
            // Instantiated under the parent and then zeroed, so the effect sits exactly on the
            // parent's origin with the parent's orientation.
            GameObject airFlow = Object.Instantiate(airFlowPrefab, parentTrans);
            airFlow.transform.localPosition = Vector3.zero;
            airFlow.transform.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// 挂载尾气效果
        /// </summary>
        /// <param name="keeper">挂载信息</param>
        public static void EquipTrail(PlaneHierarchyKeeper keeper)
        {
            // One trail for each side; the keeper supplies both attach points and is also handed
            // to each trail's SetUp.
            EquipTrail(TrailType.TR, keeper);
            EquipTrail(TrailType.TL, keeper);
        }

        private static void EquipTrail(TrailType trailType, PlaneHierarchyKeeper keeper)
        {
            TrailRender prefab = Loader.TrailLoader();
            // TL goes to keeper.TL; any other value, TR included, goes to keeper.TR.
            TrailRender trail = Object.Instantiate(prefab, trailType == TrailType.TL ? keeper.TL : keeper.TR);
            trail.transform.localPosition = Vector3.zero;
            trail.transform.localRotation = Quaternion.identity;
            trail.SetUp(keeper);
        }
        

        /// <summary>
        /// 挂载冲天特效
        /// </summary>
        /// <param name="parentTrans"></param>
        public static GameObject EquipClimboutAirflow(Transform parentTrans)
        {
            GameObject climboutAirflowPrefab = Loader.GameEctPrefabLoader("ClimboutAirflow");
            // Created unparented and then parented; the configured local position and Euler angle
            // below then replace whatever placement the reparenting kept.
            GameObject climboutAirflow = Object.Instantiate(climboutAirflowPrefab);
            climboutAirflow.transform.parent = parentTrans;
            climboutAirflow.transform.localPosition = AppearanceData.ClimboutAirflowPosition;
            climboutAirflow.transform.localRotation = Quaternion.Euler(AppearanceData.ClimboutAirflowAngle);

            // Returned so the caller can keep a handle on this effect.
            return climboutAirflow;
        }

        /// <summary>
        /// 设置玩家飞机碰撞体尺寸
        /// </summary>
        /// <param name="colliderTransform"></param>
        /// <param name="eggPlaneCode"></param>
        public static void SetPlayerPlaneColliderSize(Transform colliderTransform, string eggPlaneCode)
        {
            // 设置碰撞体
            BoxCollider boxCollider = colliderTransform.GetComponent<BoxCollider>();
            if (boxCollider != null)
            {
                Vector3 parentScale = colliderTransform.lossyScale;
                // A null or empty egg code selects the normal player size; any other value selects
                // the egg-plane size.
                Vector3 originColliderSize = string.IsNullOrEmpty(eggPlaneCode) ? AppearanceData.PlayerPlaneColliderSize : AppearanceData.PlayerEggPlaneColliderSize;

                // Dividing by the lossy scale makes the collider's world size equal the configured
                // size: a configured size of (4, 2, 6) under a lossy scale of (2, 2, 2) gives a
                // local size of (2, 1, 3).
                Vector3 scaleColliderSize = new Vector3(
                    originColliderSize.x / parentScale.x,
                    originColliderSize.y / parentScale.y,
                    originColliderSize.z / parentScale.z);
                boxCollider.size = scaleColliderSize;
            }
        }

        /// <summary>
        /// 设置玩家飞机大小
        /// </summary>
        /// <param name="objRoot"></param>
        /// <param name="planeCode"></param>
        public static void SetPlayerPlaneSize(Transform objRoot, string planeCode)
        {
            // Uniform scale: every axis gets the display scale configured for this plane code.
            objRoot.localScale = (Vector3.one) * CfgDataCollection.GetPlaneCodeMgr().GetPlaneDisplayScale(planeCode);
        }

        /// <summary>
        /// 设置AI飞机模型参数
        /// </summary>
        /// <param name="objRoot"></param>
        /// <param name="planeCode"></param>
        public static void SetAiPlaneModelParam(Transform objRoot, string planeCode)
        {
            // The scale is set before lossyScale is read on the next line, so the collider
            // division below accounts for the new display scale.
            objRoot.localScale = (Vector3.one) * CfgDataCollection.GetPlaneCodeMgr().GetPlaneDisplayScale(planeCode);
            Vector3 parentScale = objRoot.lossyScale;
            BoxCollider boxCollider = objRoot.GetComponent<BoxCollider>();
            if (boxCollider != null)
            {
                // AI planes use a single configured collider size, while player planes choose
                // between two by egg code.
                Vector3 originColliderSize = AppearanceData.AIPlaneColliderSize;
                Vector3 scaleColliderSize = new Vector3(
                    originColliderSize.x / parentScale.x,
                    originColliderSize.y / parentScale.y,
                    originColliderSize.z / parentScale.z);
                boxCollider.size = scaleColliderSize;
            }
        }

        /// <summary>
        /// 设置机器人飞机模型参数
        /// </summary>
        /// <param name="objRoot"></param>
        /// <param name="planeCode"></param>
        /// <param name="eggPlaneCode"></param>
        public static void SetRobotPlaneModelParam(Transform objRoot, string planeCode, string eggPlaneCode)
        {
            objRoot.localScale = (Vector3.one) * CfgDataCollection.GetPlaneCodeMgr().GetPlaneDisplayScale(planeCode);
            // Must follow the scale change above, because SetPlayerPlaneColliderSize divides by
            // the lossy scale it reads at call time.
            SetPlayerPlaneColliderSize(objRoot, eggPlaneCode);
        }

        /// <summary>
        /// When true, EquipEngine attaches no distortion mesh for any plane.
        /// </summary>
        public static bool FlameDistortEffectDisable = false;

        /// <summary>
        /// Plane codes whose engines get no distortion mesh, even when the global switch allows it.
        /// </summary>
        private static List<string> planeNoDistortEffectList = new List<string> { "B103", "B105", "B06", "A202" };
        
        /// <summary>
        /// Plane codes mapped to their own flame prefab; such planes use it on every mount point
        /// and are not recoloured by plane nature in EquipEngine or EquipEngineInMenu.
        /// </summary>
        private static Dictionary<string, string> specialEngineDic = new Dictionary<string, string>
        {
            { "A03", "EngineFlameV5_Attack_F117" },
            {"A202","EngineFlameV5_Attack_F117"},
            { "S138", "EngineFlameV5_Attack_J36" },
            { "S139", "EngineFlameV5_Attack_F47" }
        };

        /// <summary>
        /// 挂载引擎火焰效果[铺满类型]  
        /// </summary>
        /// <param name="planeCode"></param>
        /// <param name="modelTrans">引擎挂载点所在模型</param>
        public static void EquipEngineInMenu(string planeCode, Transform modelTrans)
        {
            // Mount-point child names; any the model lacks are skipped, because EquipEngine
            // returns null for them.
            var engineFlagArray = new[] { "EL", "ER", "EM", "EM2", "ELS", "ERS", "ELX", "ERX" };
            // Particles are scaled by the parent's X scale, or by the model's own when it has no
            // parent, so the flames match a model shown at menu scale.
            var parentScaleX = modelTrans.parent != null ? modelTrans.parent.lossyScale.x : modelTrans.lossyScale.x;
            foreach (var engineFlag in engineFlagArray)
            {
                var engine = EquipEngine(planeCode, modelTrans, engineFlag);
                if (engine != null)
                {
                    engine.layer = LayerMgr.Layer_FightUnit;

                    var planeNature = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneNature(planeCode).ToString();
                    var engineFlame = engine.GetComponent<IEngineFlame>();
                    if (!specialEngineDic.ContainsKey(planeCode))
                    {
                        // Colour and alpha are looked up by the plane nature's string form, the
                        // same keys EquipEngine uses.
                        engineFlame.ResetColor(AppearanceData.EngineColor[planeNature], AppearanceData.EngineAlpha[planeNature]);
                    }

                    engineFlame.SetEmitterLocalVelocity(IEngineFlame.SpeedStatus.Normal);

                    // Added after instantiation, so its Awake runs before Init; Init supplies the
                    // plane code and flame that its later Start and message handlers use.
                    var planeEngineInMenu = engine.AddComponent<PlaneEngineInMenu>();
                    planeEngineInMenu.Init(planeCode, engineFlame);
                    // 缩放处理
                    var particles = engine.GetComponentsInChildren<ParticleSystem>();
                    foreach (var p in particles)
                    {
                        var mainModule = p.main;
                        var startSize = mainModule.startSize;
                        // Only the constant min and max are multiplied: with parentScaleX 0.5, a
                        // start size of 2 to 4 becomes 1 to 2, and the velocity on each axis is
                        // scaled the same way.
                        mainModule.startSize = new ParticleSystem.MinMaxCurve(startSize.constantMin * parentScaleX, startSize.constantMax * parentScaleX);
                        var velocity = p.velocityOverLifetime;
                        velocity.x = new ParticleSystem.MinMaxCurve(velocity.x.constantMin * parentScaleX, velocity.x.constantMax * parentScaleX);
                        velocity.y = new ParticleSystem.MinMaxCurve(velocity.y.constantMin * parentScaleX, velocity.y.constantMax * parentScaleX);
                        velocity.z = new ParticleSystem.MinMaxCurve(velocity.z.constantMin * parentScaleX, velocity.z.constantMax * parentScaleX);
                    }
                }
            }
        }

        private static void SetVelocity()
        {
        }

        /// <summary>
        /// Builds a five-stop colour-over-lifetime gradient on the engine's root particle system
        /// only; an engine without one is left untouched.
        /// </summary>
        private static void SetParticleAnimatorColorAnimation(GameObject engine, string suffix)
        {
            ParticleSystem particle = engine.GetComponent<ParticleSystem>();
            if (particle == null)
            {
                return;
            }

            ParticleSystem.ColorOverLifetimeModule col = particle.colorOverLifetime;
            col.enabled = true;
            // The suffix is the plane nature string; its entry needs at least five colours, which
            // are placed at 0, 0.25, 0.5, 0.75 and 1.
            var colorKey = AppearanceData.ColorAnim[suffix];
            // https://docs.unity3d.com/ScriptReference/Gradient-ctor.html
            Gradient gradient = new Gradient();
            gradient.colorKeys = new GradientColorKey[]
            {
                new GradientColorKey(colorKey[0], 0.0F),
                new GradientColorKey(colorKey[1], 0.25F),
                new GradientColorKey(colorKey[2], 0.5F),
                new GradientColorKey(colorKey[3], 0.75F),
                new GradientColorKey(colorKey[4], 1.0F)
            };
            // Alpha stops reuse each colour's own alpha at the same times, because a Gradient
            // keeps colour keys and alpha keys separately.
            gradient.alphaKeys = new GradientAlphaKey[]
            {
                new GradientAlphaKey(colorKey[0].a, 0.0F),
                new GradientAlphaKey(colorKey[1].a, 0.25F),
                new GradientAlphaKey(colorKey[2].a, 0.5F),
                new GradientAlphaKey(colorKey[3].a, 0.75F),
                new GradientAlphaKey(colorKey[4].a, 1.0F)
            };
            col.color = gradient;
        }
        /// <summary>
        /// Cached shader property id, used to set the tint on every renderer of a recoloured
        /// engine.
        /// </summary>
        private static readonly int TintColorId = Shader.PropertyToID("_TintColor");
        /// <summary>
        /// 挂载引擎火焰效果  <br/>
        /// flag :引擎标记（EL、ER、EM、EM2、ELS、ERS、ELX、ERX） <br/>
        /// </summary>
        /// <param name="planeCode"></param>
        /// <param name="modelTrans">引擎挂载点所在模型</param>
        public static void EquipEngineInBattlefield(string planeCode, Transform modelTrans)
        {
            // Unlike the menu path, engines here get no layer change, menu component or particle
            // scaling.
            var engineFlagArray = new[] { "EL", "ER", "EM", "EM2", "ELS", "ERS", "ELX", "ERX" };
            foreach (var engineFlag in engineFlagArray)
            {
                EquipEngine(planeCode, modelTrans, engineFlag);
            }
        }

        static GameObject EquipEngine(string planeCode, Transform modelTrans, string engineFlag)
        {
            // Transform.Find with a plain name searches only the model's direct children.
            var engineTrans = modelTrans.Find(engineFlag);
            if (engineTrans == null)
            {
                return null;
            }

            string enginePrefabName = null;
            bool isSpecialEngine = specialEngineDic.ContainsKey(planeCode);
            // Only non-special engines are tinted below; special prefabs keep their own colours.
            bool cameFromEditor = !isSpecialEngine;
            if (isSpecialEngine)
            {
                enginePrefabName = specialEngineDic[planeCode];
            }
            else
            {
                // The flags map in pairs to four prefabs: side flames, big centre flames, small
                // side flames and the X variants.
                switch (engineFlag)
                {
                    case "EL" or "ER":
                        enginePrefabName = "EngineFlame";
                        break;
                    case "EM" or "EM2":
                        enginePrefabName = "EngineFlameBig";
                        break;
                    case "ELS" or "ERS":
                        enginePrefabName = "EngineFlameSmall";
                        break;
                    case "ELX" or "ERX":
                        enginePrefabName = "EngineFlameBigX";
                        break;
                }
            }

            GameObject engine = Object.Instantiate(Loader.GameEctPrefabLoader(enginePrefabName), engineTrans);

            var planeNature = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneNature(planeCode).ToString();

            // Vector2.zero converts to a Vector3 with z of 0, so the flame sits on the mount
            // point's origin.
            engine.transform.localPosition = Vector2.zero;
            engine.transform.localRotation = Quaternion.identity;

            if (cameFromEditor)
            {
                Color color = AppearanceData.EngineColor[planeNature];
                Vector2 alpha = AppearanceData.EngineAlpha[planeNature];
                foreach (var renderer in engine.GetComponentsInChildren<Renderer>())
                {
                    // Renderer.material gives each renderer its own material instance, so the tint
                    // does not change the shared material.
                    renderer.material.SetColor(TintColorId, color);
                    IEngineFlame engineFlame = renderer.gameObject.GetComponent<IEngineFlame>();
                    if (engineFlame != null)
                    {
                        engineFlame.ResetColor(color, alpha);
                    }
                }
                SetParticleAnimatorColorAnimation(engine, planeNature);
            }

            // 加载扰动显示
            if (FlameDistortEffectDisable == false && !planeNoDistortEffectList.Contains(planeCode))
            {
                ChromakeyLoader chromakeyLoader = engine.gameObject.GetComponent<ChromakeyLoader>();
                if (chromakeyLoader == null)
                {
                    chromakeyLoader = engine.gameObject.AddComponent<ChromakeyLoader>();
                }

                chromakeyLoader.LoadChromakeyGameObject("EngineFlameDistortMesh", new Vector3(0f, 0f, -2.17f), Vector3.zero, Vector3.one);
            }

            return engine;
        }

        /// <summary>
        /// 飞机灯光
        /// </summary>
        /// <param name="modelTrans"></param>
        public static void SetFlyLight(Transform modelTrans)
        {
            // Occluder components are added only when Level2.Exist() is true; renderers that are
            // disabled or carry a FlashingController are left out.
            if (Level2.Exist())
            {
                //进入战斗之后才会做的静态遮挡剔除
                var pml = modelTrans.GetComponentInChildren<PlaneMaterialLoader>();
                if (pml)
                {
                    foreach (MeshRenderer tMeshRenderer in pml.renderers)
                    {
                        if (tMeshRenderer.enabled && !tMeshRenderer.GetComponent<FlashingController>())
                        {
                            tMeshRenderer.gameObject.GetOrAddComponent<StaticOccluderController>();
                        }
                    }
                }
            }

            //创建灯光 
            foreach (Transform trans in modelTrans)
            {
                //处理红灯
                if (trans.name.StartsWith("DL"))
                {
                    // Only the model's direct children are checked; the DL, DR or DB prefix picks
                    // the prefab, and CreateFlyLight reads the rest of the name as a count.
                    CreateFlyLight(trans, "红灯");
                }
                //处理绿灯
                else if (trans.name.StartsWith("DR"))
                {
                    CreateFlyLight(trans, "绿灯");
                }
                //处理白灯
                else if (trans.name.StartsWith("DB"))
                {
                    CreateFlyLight(trans, "白灯");
                }
            }
        }

        private static void CreateFlyLight(Transform parentTrans, string lightPrefabName)
        {
            // A point that already has children is skipped, so calling SetFlyLight again adds no
            // second set of lights.
            if (parentTrans && parentTrans.childCount == 0)
            {
                GameObject lightPrefab = Loader.LightLoader(lightPrefabName);
                if (lightPrefab)
                {
                    int lightCount = 1;
                    string goName = parentTrans.name;
                    if (goName.Length > 2)
                    {
                        // The text after the two-letter prefix is the light count, e.g. "DL3"
                        // creates three lights. Unparsable text leaves lightCount as 0, so no light is
                        // created; a name of exactly two letters keeps one.
                        int.TryParse(goName.Substring(2), out lightCount);
                    }

                    for (int i = 0; i < lightCount; i++)
                    {
                        // Each copy sits on the point's origin with identity rotation and unit
                        // local scale.
                        GameObject light = Object.Instantiate(lightPrefab, parentTrans);
                        light.transform.localPosition = Vector3.zero;
                        light.transform.localRotation = Quaternion.identity;
                        light.transform.localScale = Vector3.one;
                    }
                }
            }
        }
    }
}
