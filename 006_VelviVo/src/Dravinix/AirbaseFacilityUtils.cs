/*
 * Resolves airbase facility ids and types into display names, prefab and model names, effect
 * names, icons, slot positions and UI coordinates, and spawns facility and ruined-facility
 * objects. Most lookups first reduce a facility type or id to its AirbaseFacilityCommonType and
 * then read one of the static dictionaries, so several variants of a facility share one prefab,
 * model base, size and smoke entry. Config-driven values come from CfgDataCollection: facility
 * configs by config id and level, and slot configs for group ids and positions. Lookups that find
 * no entry return an empty string or null instead of throwing. CreateNonPhotonFacilityInBattle
 * ties these together: data id to slot id, slot id to position, position to spawned facility bound
 * to its data.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dravinix
{
    //基地设施的工具
    public static class AirbaseFacilityUtils
    {
        //通用类型对应的预设体名称
        //不是所有设施都有预设体
        private static readonly Dictionary<AirbaseFacilityCommonType, string> prefabNames = new Dictionary<AirbaseFacilityCommonType, string>()
        {
            { AirbaseFacilityCommonType.指挥中心, "AB_指挥中心" },
            { AirbaseFacilityCommonType.仓库, "AB_仓库" },
            { AirbaseFacilityCommonType.发电站, "AB_发电站" },
            { AirbaseFacilityCommonType.雷达, "AB_雷达" },
            { AirbaseFacilityCommonType.防御机库, "AB_防御机库" },
            { AirbaseFacilityCommonType.防空炮, "AB_防空炮" },
            { AirbaseFacilityCommonType.近防炮, "AB_近防炮" },
            { AirbaseFacilityCommonType.防空导弹, "AB_防空导弹" },
            { AirbaseFacilityCommonType.远程导弹, "AB_远程导弹" },
            { AirbaseFacilityCommonType.钢材厂, "AB_钢材厂" },
            { AirbaseFacilityCommonType.油井, "AB_油井" },
            { AirbaseFacilityCommonType.金币工厂, "AB_金币工厂" },
            { AirbaseFacilityCommonType.芯片工厂, "AB_芯片工厂" },
            { AirbaseFacilityCommonType.零件工厂, "AB_零件工厂" },
            { AirbaseFacilityCommonType.原型工厂, "AB_原型工厂" },
            { AirbaseFacilityCommonType.晶石矿, "AB_晶石矿" },
            { AirbaseFacilityCommonType.护盾发生器, "AB_护盾发生器" },
            { AirbaseFacilityCommonType.伤害强化器, "AB_伤害强化器" },
            { AirbaseFacilityCommonType.激光, "AB_激光" },
            { AirbaseFacilityCommonType.加农炮, "AB_加农炮" },
            { AirbaseFacilityCommonType.航母, "AB_航母" },
            { AirbaseFacilityCommonType.奖杯, "AB_奖杯" },
            { AirbaseFacilityCommonType.自动维修站, "AB_自动维修站" },
            { AirbaseFacilityCommonType.电磁炮, "AB_电磁炮" },
            { AirbaseFacilityCommonType.云爆弹, "AB_云爆弹" },
            { AirbaseFacilityCommonType.加固装置, "AB_加固装置" },
            { AirbaseFacilityCommonType.无人机蜂巢, "AB_无人机蜂巢" },
        };


        //通过设施类型获得预设体名称
        private static string GetFacilityPrefabName(AirbaseFacilityType facilityType)
        {
            // Variants of one facility reduce to the same common type, so they share one prefab; a
            // common type absent from prefabNames yields an empty string, which
            // CreateAirbaseFacility treats as having nothing to spawn.
            AirbaseFacilityCommonType commonType = facilityType.GetFacilityCommonType();
            if (prefabNames.TryGetValue(commonType, out string prefabName))
            {
                return prefabName;
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds the title of a tech node from the facility it belongs to. Only the three common
        /// types in the switch produce text; any other type falls through to an empty string.
        /// </summary>
        public static string GetNodeName(AirbaseTechNodeConfig nodeConfig)
        {
            int facilityId = nodeConfig.FacilityConfigId.GetFacilityId();

            int cfgId;
            int number;
            AirbaseFacilityType facilityType;
            // Only cfgId from this parse is needed here, for the config lookup below.
            AirbaseFacilityTypeUtils.ParseFacilityId(facilityId, out cfgId, out number, out facilityType);

            AirbaseFacilityCommonType commonType = facilityId.GetFacilityCommonType();

            // The config is read at the node's MinFacilityLevel, so the buff title and buff
            // options come from that level's config.
            AirbaseFacilityConfig facilityCfg = CfgDataCollection.GetAirbaseFacilityCfgData().GetConfig(cfgId, nodeConfig.MinFacilityLevel);

            switch (commonType)
            {
                case AirbaseFacilityCommonType.研究中心:
                    // The numeral is one-based, so BuffIndex 0 shows the numeral for 1 and
                    // BuffIndex 2 the numeral for 3.
                    return LocalizeUtils.GetAirbaseBuffTitle(facilityCfg.BuffId) + LocalizeUtils.GetRomanNum(nodeConfig.BuffIndex + 1);

                case AirbaseFacilityCommonType.工程学院:
                    return LocalizeUtils.GetAirbaseFacilityName(facilityId.GetFacilityType(), 0) + LocalizeUtils.GetRomanNum(nodeConfig.FacilityTechIndex + 1);

                case AirbaseFacilityCommonType.设施建造:
                    // The player's own profile is read here, not the facility data of another
                    // viewed airbase.
                    AirbaseFacilityData facilityData = ProfileMgr.AirbaseProfile.GetFacility(facilityId);
                    // A facility that has not been built yet (level 0) has no chosen option, so a
                    // generic candidate label is shown instead.
                    if (facilityData.Level == 0)
                    {
                        return "CandidateProject".Localize();
                    }

                    // The stored Option is an index into the level config's BuffOptions; Item1 of
                    // that entry is passed on to get the title of the chosen buff.
                    return LocalizeUtils.GetAirbaseBuffChooseTitle(facilityCfg.BuffOptions[facilityData.Option].Item1);

            }

            return string.Empty;
        }

        /// <summary>
        /// The type comes from casting the config id (see GetFacilityType), which suits the normal
        /// case; callers needing a different type use the two-argument overload.
        /// </summary>
        public static string GetFacilityName(int facilityId)
        {
            var facilityType = GetFacilityType(facilityId);
            return GetFacilityName(facilityId, facilityType);
        }

        //通过设施Id和设施类型获取设施名称, 编辑模式需要动态设置
        public static string GetFacilityName(int facilityId, AirbaseFacilityType facilityType)
        {
            int cfgId;
            int number;
            AirbaseFacilityType unused;
            // Only cfgId is needed from the parse; the type that is displayed is the facilityType
            // argument.
            AirbaseFacilityTypeUtils.ParseFacilityId(facilityId, out cfgId, out number, out unused);

            string prefix = LocalizeUtils.GetAirbaseFacilityName(facilityType, 0);

            // Defense facilities always get the bare name; other facilities may get a number label
            // in front.
            if (!CfgDataCollection.GetAirbaseFacilityCfgData().IsDefenseFacility(cfgId))
            {
                // LimitCnt is always read from the level 1 config, whatever the facility's current
                // level.
                AirbaseFacilityConfig facilityCfg = CfgDataCollection.GetAirbaseFacilityCfgData().GetConfig(cfgId, 1);
                int facilityNumber = AirbaseFacilityTypeUtils.GetFacilityNumber(facilityId, facilityCfg.LimitCnt);
                if (facilityNumber > 0)
                {
                    string label = "FacilityNumber".Localize(facilityNumber);
                    // Chinese text joins the label and the name with no space, while other
                    // languages put a single space between them.
                    return LanguageManager.IsChinese() ? label + prefix : label + " " + prefix;
                }
            }

            return prefix;
        }

        /// <summary>
        /// With a product, the last two decimal digits of the config id are returned, e.g. 1203
        /// gives 3; without one the result is 0.
        /// </summary>
        public static int GetFacilityCfgNumber(int cfgId, bool hasProduct)
        {
            if (hasProduct)
            {
                return cfgId % 100;
            }

            return 0;
        }

        //模型名称 {基础名称}{模型编号}
        public static string GetFacilityModelName(int facilityCfgId, AirbaseFacilityType facilityType, int facilityLevel)
        {
            // Looks up the model base name by common type; types absent from prefabModelBaseNames
            // return an empty string.
            var facilityCommonType = facilityType.GetFacilityCommonType();
            if (prefabModelBaseNames.TryGetValue(facilityCommonType, out var modelName))
            {
                // These two types have a single model, so the base name is returned with no
                // number.
                if (facilityType == AirbaseFacilityType.防御机库 || facilityType == AirbaseFacilityType.航母)
                {
                    return modelName;
                }
                else if (facilityCommonType == AirbaseFacilityCommonType.奖杯) //奖杯单独处理
                {
                    // The trophy number is the config id's last decimal digit, e.g. config id 2013
                    // gives "奖杯3".
                    int modelNumber = facilityCfgId % 10;
                    return $"{modelName}{modelNumber}";
                }
                else
                {
                    // Max(1, level) makes an unbuilt level-0 facility use its level-1 config. The
                    // model number is then clamped to 1..3, so a configured 5 gives e.g. "仓库3". A
                    // missing config falls through to an empty string.
                    var facilityCfg = CfgDataCollection.GetAirbaseFacilityCfgData().GetConfig(facilityCfgId, Mathf.Max(1, facilityLevel));
                    if (facilityCfg != null)
                    {
                        return $"{modelName}{Mathf.Clamp(facilityCfg.FacilityModelNumber, 1, 3)}";
                    }
                }
            }

            return string.Empty;
        }

        //根据类型获取对应预设体
        public static GameObject CreateAirbaseFacility(AirbaseFacilityType facilityType, Vector3 position, Quaternion rotation)
        {
            // Returns null when the type has no prefab name or the loader returns nothing;
            // otherwise the new instance is placed at the given pose.
            var modelName = GetFacilityPrefabName(facilityType);
            if (!string.IsNullOrEmpty(modelName))
            {
                var facilityPrefab = Loader.EtcUnitPrefabLoader(modelName);
                if (facilityPrefab)
                {
                    return Object.Instantiate(facilityPrefab, position, rotation);
                }
            }

            return null;
        }

        public static GameObject CreateAirbaseRuinedFacility(AirbaseFacilityData facility, Vector3 position, Quaternion rotation)
        {
            // Goes through the model name, not the prefab name, so the ruin matches the numbered
            // model for the facility's config and level.
            return CreateAirbaseRuinedFacility(GetFacilityModelName(facility.CfgId, facility.FacilityType, facility.Level), position, rotation);
        }

        public static GameObject CreateAirbaseRuinedFacility(string normalModelName, Vector3 position, Quaternion rotation)
        {
            // Stripping "(Clone)" and trailing whitespace lets an instance's GameObject name be
            // passed in: "仓库2(Clone)" becomes "仓库2", and "_损毁" is then appended to give "仓库2_损毁".
            var ruinedModelName = normalModelName.Replace("(Clone)", string.Empty).TrimEnd();
            // An empty model name (for example from a type with no model base) spawns nothing and
            // returns null.
            if (!string.IsNullOrEmpty(ruinedModelName))
            {
                ruinedModelName += "_损毁";
                var facilityPrefab = Loader.EtcUnitPrefabLoader(ruinedModelName);
                if (facilityPrefab)
                {
                    return Object.Instantiate(facilityPrefab, position, rotation);
                }
            }

            return null;
        }

        // 使用单位的卡点序列，UI的卡点序列随便都行
        public static AirbaseFacilitySiteGroupType GetFacilitySiteGroupType(int facilityId)
        {
            // The enum value is the raw group id that the slot config holds for the facility's
            // config id.
            var facilityCfgId = facilityId.GetFacilityCfgId();
            var groupTypeId = CfgDataCollection.GetAirbaseFacilitySlotCfgData().GetGroupId(facilityCfgId);
            return (AirbaseFacilitySiteGroupType)groupTypeId;
        }

        public static AirbaseFacilitySiteGroupType ParseFacilitySiteGroupType(int slotId)
        {
            // The hundreds part of the slot id is the group, e.g. 305 gives group 3. Any result up
            // to 5 is cast directly, and anything above, e.g. 650 giving 6, maps to UseCfgId.
            int slotGroupId = slotId / 100;
            if (slotGroupId <= 5)
            {
                return (AirbaseFacilitySiteGroupType)slotGroupId;
            }

            return AirbaseFacilitySiteGroupType.UseCfgId;
        }

        // 根据Id和卡槽获取具体位置
        public static int GetRealFacilitySlotIdByDataId(int facilityId, int slot)
        {
            var groupId = GetFacilitySiteGroupType(facilityId);
            var facilityCfgId = facilityId.GetFacilityCfgId();

            // In these two groups the key is the facility itself (its config id or common-type
            // id), so the slot argument is ignored.
            if (groupId == AirbaseFacilitySiteGroupType.UseCfgId)
            {
                return facilityCfgId;
            }
            else if (groupId == AirbaseFacilitySiteGroupType.UseCommonTypeId)
            {
                return facilityCfgId.GetCommonTypeId();
            }

            // For numbered groups the slot id is group * 100 + slot, e.g. group 3 and slot 5 give
            // 305; ParseFacilitySiteGroupType reverses this by dividing by 100.
            return CfgDataCollection.GetAirbaseFacilitySlotCfgData().GetGroupId(facilityCfgId) * 100 + slot;
        }

        //计算某个位置转换成UI的地址
        public static bool GetAnchoredPosition(Camera mainCamera, Camera uiCam, RectTransform parentRect, Vector3 worldPos, ref Vector2 anchorPos)
        {
            // The world point is projected to the screen with the scene camera, then mapped into
            // parentRect's local space through the UI camera.
            var screenPos = RectTransformUtility.WorldToScreenPoint(mainCamera, worldPos);
            Vector2 uiPoint;
            bool bRet = RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRect, screenPos, uiCam, out uiPoint);
            // When the screen point cannot be mapped onto the rectangle's plane, false is returned
            // and anchorPos keeps its previous value.
            if (bRet)
            {
                anchorPos = uiPoint;

                return true;
            }

            return false;
        }

        public static bool GetUIWorldPosition(Camera mainCamera, Camera uiCam, RectTransform parentRect, Vector3 worldPos, out Vector3 worldPoint)
        {
            // Same projection as GetAnchoredPosition, but the result is a world-space point on the
            // UI rectangle's plane rather than a local anchored position.
            var screenPos = RectTransformUtility.WorldToScreenPoint(mainCamera, worldPos);

            return RectTransformUtility.ScreenPointToWorldPointInRectangle(parentRect, screenPos, uiCam, out worldPoint);
        }

        public static AirbaseFacilityType GetFacilityType(int facilityId)
        {
            var cfgId = facilityId.GetFacilityCfgId();
            // Relies on facility type enum values being equal to the facility config ids.
            return (AirbaseFacilityType)cfgId;
        }

        /// <summary>
        /// Base names for numbered models; GetFacilityModelName appends a number to them, and
        /// ruined prefabs add "_损毁" to the result. The keys do not match prefabNames exactly, and
        /// the names differ from the prefab names.
        /// </summary>
        private static readonly Dictionary<AirbaseFacilityCommonType, string> prefabModelBaseNames = new Dictionary<AirbaseFacilityCommonType, string>()
        {
            { AirbaseFacilityCommonType.指挥中心, "指挥部" },
            { AirbaseFacilityCommonType.仓库, "仓库" },
            { AirbaseFacilityCommonType.发电站, "发电厂" },
            { AirbaseFacilityCommonType.雷达, "雷达" },
            { AirbaseFacilityCommonType.防御机库, "机库" },
            { AirbaseFacilityCommonType.防空炮, "防空炮" },
            { AirbaseFacilityCommonType.近防炮, "近防炮" },
            { AirbaseFacilityCommonType.防空导弹, "防空导弹" },
            { AirbaseFacilityCommonType.远程导弹, "反导系统" },
            { AirbaseFacilityCommonType.钢材厂, "钢铁厂" },
            { AirbaseFacilityCommonType.油井, "油井" },
            { AirbaseFacilityCommonType.金币工厂, "金币基地" },
            { AirbaseFacilityCommonType.芯片工厂, "芯片基地" },
            { AirbaseFacilityCommonType.零件工厂, "零件基地" },
            { AirbaseFacilityCommonType.原型工厂, "原型研究所" },
            { AirbaseFacilityCommonType.晶石矿, "晶石矿井" },
            { AirbaseFacilityCommonType.护盾发生器, "护盾发生器" },
            { AirbaseFacilityCommonType.伤害强化器, "伤害加成器" },
            { AirbaseFacilityCommonType.激光, "激光" },
            { AirbaseFacilityCommonType.加农炮, "加农炮" },
            { AirbaseFacilityCommonType.奖杯, "奖杯" },
            { AirbaseFacilityCommonType.航母, "航母" },
            { AirbaseFacilityCommonType.自动维修站, "自动维修站" },
            { AirbaseFacilityCommonType.加固装置, "加固装置" },
            { AirbaseFacilityCommonType.云爆弹, "云爆弹" },
            { AirbaseFacilityCommonType.电磁炮, "电磁炮" },
            { AirbaseFacilityCommonType.无人机蜂巢, "无人机蜂巢" },
        };

        /// <summary>
        /// 根据设施类型 获取对应升级动画的名称
        /// </summary>
        /// <param name="facilityType">设施类型</param>
        public static string GetFacilityUpgradeEffectName(AirbaseFacilityType facilityType)
        {
            // The effect size is chosen by footprint width alone.
            var planeSize = GetFacilityPlaneSize(facilityType);
            // Worked values from the size table: 300 (default) gives 1, 400 gives 2, 500 gives 3,
            // 700 gives 4, 1000 gives 5 and 1200 gives 6.
            if (planeSize.x < 399)
                return "升级建造1";
            else if (planeSize.x < 499)
                return "升级建造2";
            else if (planeSize.x < 599)
                return "升级建造3";
            else if (planeSize.x < 799)
                return "升级建造4";
            else if (planeSize.x < 1099)
                return "升级建造5";
            else
                return "升级建造6";
        }

        /// 设施的大小
        private static readonly Dictionary<AirbaseFacilityCommonType, Vector2> _facilityPlaneSize = new Dictionary<AirbaseFacilityCommonType, Vector2>()
        {
            {AirbaseFacilityCommonType.指挥中心,new Vector2(1000,1000) },
            {AirbaseFacilityCommonType.防御机库, new Vector2(1200,600) },
            {AirbaseFacilityCommonType.仓库, new Vector2(700,700) },
            {AirbaseFacilityCommonType.发电站, new Vector2(700,700) },
            {AirbaseFacilityCommonType.雷达, new Vector2(700,700) },
            {AirbaseFacilityCommonType.晶石矿, new Vector2(400,400) },
            {AirbaseFacilityCommonType.钢材厂, new Vector2(400,400) },
            {AirbaseFacilityCommonType.油井, new Vector2(400,400) },
            {AirbaseFacilityCommonType.金币工厂, new Vector2(500,500) },
            {AirbaseFacilityCommonType.芯片工厂, new Vector2(500,500) },
            {AirbaseFacilityCommonType.零件工厂, new Vector2(500,500) },
            {AirbaseFacilityCommonType.原型工厂, new Vector2(500,500) },
        };

        /// <summary>
        /// Common types missing from the table, such as the weapons, get a 300 x 300 footprint.
        /// </summary>
        public static Vector2 GetFacilityPlaneSize(AirbaseFacilityType facilityType)
        {
            var commonType = facilityType.GetFacilityCommonType();
            return _facilityPlaneSize.GetValueOrDefault(commonType, Vector2.one * 300);//默认300
        }

        /// <summary>
        /// 升级设施时需要用到的字典
        /// key - 设施通用类型
        /// value - 生成的烟雾名称
        /// </summary>
        private static readonly Dictionary<AirbaseFacilityCommonType, string> _upgradeSmokeDict = new Dictionary<AirbaseFacilityCommonType, string>()
        {
            {AirbaseFacilityCommonType.指挥中心,"buildingsmoke_指挥部"},
            {AirbaseFacilityCommonType.防御机库,"buildingsmoke_机库"},
            {AirbaseFacilityCommonType.发电站,"buildingsmoke_发电厂"},
            {AirbaseFacilityCommonType.仓库,"buildingsmoke_发电厂"},
            {AirbaseFacilityCommonType.雷达,"buildingsmoke_雷达"},

            {AirbaseFacilityCommonType.晶石矿,"buildingsmoke_晶石"},
            {AirbaseFacilityCommonType.钢材厂,"buildingsmoke_晶石"},
            {AirbaseFacilityCommonType.油井,"buildingsmoke_晶石"},
            {AirbaseFacilityCommonType.金币工厂,"buildingsmoke_晶石"},
            {AirbaseFacilityCommonType.芯片工厂,"buildingsmoke_晶石"},
            {AirbaseFacilityCommonType.零件工厂,"buildingsmoke_晶石"},
            {AirbaseFacilityCommonType.原型工厂,"buildingsmoke_晶石"},

            {AirbaseFacilityCommonType.防空炮,"buildingsmoke_炮塔"},
            {AirbaseFacilityCommonType.防空导弹,"buildingsmoke_炮塔"},
            {AirbaseFacilityCommonType.近防炮,"buildingsmoke_炮塔"},
            {AirbaseFacilityCommonType.远程导弹,"buildingsmoke_炮塔"},
            {AirbaseFacilityCommonType.激光,"buildingsmoke_炮塔"},
            {AirbaseFacilityCommonType.加农炮,"buildingsmoke_炮塔"},
            {AirbaseFacilityCommonType.伤害强化器,"buildingsmoke_炮塔"},
            {AirbaseFacilityCommonType.护盾发生器,"buildingsmoke_炮塔"},

        };
        /// <summary>
        /// Several common types share one smoke name, e.g. every listed weapon uses the turret
        /// smoke. Types with no entry return an empty string.
        /// </summary>
        public static string GetFacilityUpgradeSmokeEffectName(AirbaseFacilityType facilityType)
        {
            var commonType = facilityType.GetFacilityCommonType();
            return _upgradeSmokeDict.GetValueOrDefault(commonType, string.Empty);
        }

        /// <summary>
        /// Each Sqr field holds the square of its range (3000² = 9,000,000), presumably for
        /// comparing against squared distances; change both together.
        /// </summary>
        public static float AttackSupporterImpactRange = 3000;//全局参数， 伤害加倍影响范围
        public static float SqrAttackSupporterImpactRange = 9000000;//全局参数， 伤害加倍影响范围

        public static float RepairStationImpactRange = 3000;
        public static float SqrRepairStationImpactRange = 9000000;

        /// <summary>
        /// 500² = 250,000; the cloud bomb deals its damage once per interval for the sustain time,
        /// so 10 ticks with these values.
        /// </summary>
        public static float CloudBombImpactRange = 500;
        public static float SqrCloudBombImpactRange = 250000;
        public static float CloudBombDamageSustain = 10; // 持续10秒
        public static float CloudBombDamageInterval = 1; // 每秒1次
        /// <summary>
        /// 2000² = 4,000,000.
        /// </summary>
        public static float ShieldImpactRange = 2000;
        public static float SqrShieldImpactRange = 4000000f;

        public static float FacilityRecoverTime = 5f;
        /// <summary>
        /// 非联机状态下创建设施
        /// </summary>
        public static void CreateNonPhotonFacilityInBattle(AirbaseFacilityData facilityData)
        {
            // Resolves the slot from the data id and slot, reads its position from the slot
            // config, spawns the prefab with no rotation, binds the data, and adds the upgrade
            // effect when an upgrade is in progress.
            int facilityId = facilityData.Id;
            int slot = facilityData.Slot;
            var slotId = GetRealFacilitySlotIdByDataId(facilityId, slot);
            Vector3 pos = CfgDataCollection.GetAirbaseFacilitySlotCfgData().GetPos(slotId);
            var facilityObj = CreateAirbaseFacility(facilityData.FacilityType, pos, Quaternion.identity);
            var facilityComponent = facilityObj.GetComponent<AirbaseFacility>();
            facilityComponent.BindFacilityWaitingBuild(facilityData);
            if (facilityData.IsUpgrading)
            {
                facilityComponent.LoadUpgradingEffect();
            }
        }

        /// <summary>
        /// Most types have a fixed icon name; the default builds it from the enum name, e.g.
        /// "Airbase_Attribute_仓库". The two missile types share one icon.
        /// </summary>
        public static string GetFacilityAttrIcon(AirbaseFacilityCommonType commonType)
        {
            string iconName;
            switch (commonType)
            {
                case AirbaseFacilityCommonType.金币工厂:
                    iconName = "Airbase_Attribute_JBJD";
                    break;
                case AirbaseFacilityCommonType.零件工厂:
                    iconName = "Airbase_Attribute_LJJD";
                    break;
                case AirbaseFacilityCommonType.芯片工厂:
                    iconName = "Airbase_Attribute_XPJD";
                    break;
                case AirbaseFacilityCommonType.原型工厂:
                    iconName = "Airbase_Attribute_YXYJS";
                    break;
                case AirbaseFacilityCommonType.防空导弹:
                    iconName = "Airbase_Attribute_fdxt";
                    break;
                case AirbaseFacilityCommonType.远程导弹:
                    iconName = "Airbase_Attribute_fdxt";
                    break;
                case AirbaseFacilityCommonType.护盾发生器:
                    iconName = "Airbase_Attribute_hdfsq";
                    break;
                case AirbaseFacilityCommonType.近防炮:
                    iconName = "Airbase_Attribute_jfp";
                    break;
                case AirbaseFacilityCommonType.激光:
                    iconName = "Airbase_Attribute_jg";
                    break;
                case AirbaseFacilityCommonType.伤害强化器:
                    iconName = "Airbase_Attribute_shjcq";
                    break;
                case AirbaseFacilityCommonType.加农炮:
                    iconName = "Airbase_Attribute_jnp";
                    break;
                case AirbaseFacilityCommonType.电磁炮:
                    iconName = "Airbase_Attribute_dcp";
                    break;
                case AirbaseFacilityCommonType.云爆弹:
                    iconName = "Airbase_Attribute_ybd";
                    break;
                case AirbaseFacilityCommonType.加固装置:
                    iconName = "Airbase_Attribute_jgzz";
                    break;
                case AirbaseFacilityCommonType.自动维修站:
                    iconName = "Airbase_Attribute_zdwxz";
                    break;
                default:
                    iconName = $"Airbase_Attribute_{commonType}";
                    break;
            }

            return iconName;
        }
    }
}
