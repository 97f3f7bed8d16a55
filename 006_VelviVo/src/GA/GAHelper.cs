/*
 * Builds readable display names and descriptions for game identifiers, enum values, reward strings
 * and airbase facilities. Nearly every method forms a prefixed key and hands it to GetValue, which
 * reads the key's string from the game-analysis configuration and, when given a parameter, formats
 * that parameter into the string. Reward text flows from GetRewardsDes to GetRewardName, which
 * dispatches on the reward's k1 code to the specific name getters. The airbase methods decode
 * facility ids with AirbaseFacilityTypeUtils, and for some facility types they read the player's
 * current facility from ProfileMgr. The lookup tables are static dictionaries that are filled when
 * the class loads.
 */
using System.Collections.Generic;
using System.Linq;
using Dravinix;
using Dravinix.Base.EF5;
using Dravinix.GameFramework;

namespace GA
{
    public static class GAHelper
    {
        public static string AppId = "YOUR_APP_ID";

        public static int ChargeSuccessWaitingTime = 1;

        /// <summary>
        /// Feeds ChannelId2Name, which shows the raw id for any channel not listed here.
        /// </summary>
        private static Dictionary<string, string> ChannelIdNameDic = new Dictionary<string, string>
        {
            { "000023", "360" },
            { "000003", "当乐" },
            { "000020", "oppo" },
            { "000084", "金立" },
            { "000014", "魅族" },
            { "000066", "小米" },
            { "110000", "百度" },
            { "000016", "联想" },
            { "160136", "应用宝" },
        };

        public static string GetOATaskName(string targetType)
        {
            // The key is the OATN_ prefix plus the target type. For example, "Share" looks up
            // "OATN_Share".
            return GetValue("OATN_"+ targetType);
        }
        /// <summary>
        /// Lists the display suffixes that GetFestivalEventName appends to a festival name. Each
        /// key also matches directly when a tag equals the key.
        /// </summary>
        static readonly Dictionary<string, string> EventName = new Dictionary<string, string>
        {
            { "DailyFight","每日战斗"},
            { "DailyRecharge","每日充值"},
            { "DailyConsume","每日消耗"},
            { "SumFight","累积战斗"},
            { "SumRecharge","累积充值"},
            { "SumConsume","累积消耗"},
            {"Share","分享"},
            {"Exchange", "兑换"},
            {"GoldBigFight","金币大作战"},
            {"DiamondBigFight","钻石大作战"},
            {"NewVersionSumFight","新版本累积战斗"},
        };
        /// <summary>
        /// Resolves a tag in this order: an exact EventName key, then the festival config's name
        /// for the whole tag, then the longest EventName key that ends the tag, and finally the tag
        /// itself.
        /// </summary>
        public static string GetFestivalEventName(string tag)
        {
            if (EventName.TryGetValue(tag,out var name))
            {
                return name;
            }
            var festivalName = CfgDataCollection.GetOAFestivalNamesCfgData().GetOAFestivalName(tag);
            // The festival config returning the tag unchanged is treated as "not found", so the
            // suffix search runs next.
            if (festivalName != tag) return festivalName;
            // If no suffix matches, this fallback is returned unchanged.
            name = tag;
            // Tries longer suffixes first; a tag ending in "NewVersionSumFight" also ends in
            // "SumFight", so the longest matching suffix wins.
            foreach (var itor in EventName.OrderByDescending(e => e.Key.Length))
            {
                if (tag.EndsWith(itor.Key))
                {
                    string newTag = tag.Replace(itor.Key, string.Empty);
                    // For example, "XSumRecharge" becomes "X", and the result is the festival name
                    // for "X" followed by the SumRecharge display text.
                    name = CfgDataCollection.GetOAFestivalNamesCfgData().GetOAFestivalName(newTag) + itor.Value;
                    break;
                }
            }
            return name;
        }

        /// <summary>
        /// Returns the value of the first festival entry, in dictionary enumeration order, whose
        /// key is a prefix of eventName. If no key matches, the input is returned as is.
        /// </summary>
        public static string GetFestivalName(string eventName)
        {
            foreach (var itor in CfgDataCollection.GetOAFestivalNamesCfgData().FestivalNameDic)
            {
                if (eventName.StartsWith(itor.Key))
                {
                    return itor.Value;
                }
            }
            return eventName;
        }

        /// <summary>
        /// Every other getter in this class ends here. Without paras, the configured string is
        /// returned directly. With paras, that string is used as a string.Format template, and
        /// paras fills "{0}" as a single argument.
        /// </summary>
        public static string GetValue(string key, object paras = null)
        {
            if (paras != null)
                return string.Format(CfgDataCollection.GetGameAnalysisCfgData().GetKeyForValue(key), paras);
            return CfgDataCollection.GetGameAnalysisCfgData().GetKeyForValue(key);

        }

        public static string GetIAPName(int primaryKey)
        {
            // string.Concat yields keys such as "IAP_5" for primary key 5.
            return GetValue(string.Concat("IAP_" ,primaryKey));
        }


        public static string GetChestName(int chestId)
        {
            return GetValue(string.Concat("ChestName_" , chestId));
        }

        public static string GetPartsName(string resId)
        {
            return GetValue(string.Concat("CostName_" ,resId));
        }

        public static string GetEquipmentName(EquipmentType equipType, int equipLevel)
        {
            // The key is the enum name, an underscore and the level. For example, Engine at level
            // 3 gives "Engine_3".
            return GetValue(string.Concat(equipType , "_" ,equipLevel));
        }
        
        public static string GetPlaneName(string planeCode)
        {
            var rawName = GetValue("planeName_" + planeCode);
            // Puts the plane's category from the plane config in front of the localized name,
            // giving "<category>级-<name>".
            return $"{CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(planeCode)}级-{rawName}";
        }

        public static string GetPlaneNature(PlaneNature planeNature)
        {
            return GetValue("pNature_" + planeNature);
        }

        public static string GetTechName(string techName)
        {
            return GetValue("techName_" + techName);
        }

        public static string GetWeaponName(string weaponCode)
        {
            return GetValue("wpName_" + weaponCode);
        }

        public static string GetGameModeName(GameMode gameMode)
        {
            // Two modes use keys that differ from their enum names. Every other mode uses its enum
            // name as the key.
            switch (gameMode)
            {
                case GameMode.LegionSiege:
                    return GetValue("EmpireWar");
                case GameMode.FleetRaid:
                    return GetValue("PHOTON_INFINITE_BATTLE_FLEETRAID");
            }
            return GetValue(gameMode.ToString());
        }

        public static string GetActModeName(ActMode actMode)
        {
            return GetValue("BATitle_" + actMode);
        }

        public static string GetExchangeGoldName(string id)
        {
            return GetValue("Gold_" + id);
        }

        public static string GetPremiumName(PremiumType premiumType)
        {
            return GetValue("PremiumName_" + premiumType);
        }

        public static string GetAchievementName(string tag)
        {
            return GetValue("AchievementName_" + tag);
        }

        public static string GetBossName(int missionID)
        {
            // Mission ids below 100 share one generic key. For example, 42 gives "BossName_Gen",
            // while 120 gives "BossName_120".
            return GetValue(missionID < 100 ? "BossName_Gen" : "BossName_" + missionID);
        }

        public static string GetMilitaryRank(int league)
        {
            return GetValue("Rank_" + league);
        }
        
        public static string GetDailyCommonTaskName(string cfgName)
        {
            return GetValue("DTN_" + cfgName);
        }

        public static string ChannelId2Name(string channelId)
        {
            string cn = null;
            // An unlisted id is returned as the display name. A null id makes TryGetValue throw
            // ArgumentNullException.
            if (!ChannelIdNameDic.TryGetValue(channelId, out cn))
            {
                return channelId;
            }
            return cn;
        }

        public static string GetTerritoryName(int id, bool needZone = true)
        {
            // The config item is dereferenced with no null check, so id must exist in the
            // territory config.
            var territory = CfgDataCollection.GetTerritoryCfgData().GetTerritoryCfgItem(id);

            var territoryName = GetValue("Territory_" + id);
            var level = territory.level;
            // Produces "<id>-<zone>-<level>级领土-<name>", or leaves out the zone part when needZone
            // is false.
            if (needZone)
            {
                var zone = GetTerritoryZone(territory);
                return $"{id}-{zone}-{level}级领土-{territoryName}";
            }
            else
            {
                return $"{id}-{level}级领土-{territoryName}";
            }
        }

        /// <summary>
        /// 获取领土所属区域
        /// </summary>
        public static string GetTerritoryZone(TerritoryCfgItem config)
        {
            string zone;
            // Tags 1 and 2 select their own zone words. Every other tag, including 0, falls to the
            // default zone.
            switch (config.tag)
            {
                case 1:
                    zone = "西部";
                    break;
                case 2:
                    zone = "中部";
                    break;
                default:
                    zone = "东部";
                    break;
            }
            // The switch binds tighter than +, so the type suffix is appended to the zone. An
            // unlisted type adds nothing, which leaves the zone word alone.
            return zone + config.type switch
            {
                TerritoryType.Core     => "核心",
                TerritoryType.FrontierLine => "前线",
                TerritoryType.NewTerritory => "新区",
                _                      => "",
            };
        }
        
        public static string GetRegion()
        {
            // Any region other than China maps to the international label.
            if (GameConfig.Region != ServerRegion.China) return "国际服";
            return "国服";
        }
        
        public static string GetRewardsDes(string rwd)
        {
            // Parses the reward string with CfgDataUtils.ParseRewardList, then describes the
            // result the same way as the enumerable overload.
            return GetRewardsDes(CfgDataUtils.ParseRewardList(rwd));
        }

        public static string GetRewardDesc(RewardContentItem reward)
        {
            // For example, amount 5 gives "5个" followed by the reward name.
            return reward.amount + "个" + GetRewardName(reward);
        }
        
        public static string GetRewardsDes(IEnumerable<RewardContentItem> rewards)
        {
            // Each item appends "<amount>个<name>和", and TrimEnd removes the trailing joiner. An
            // empty sequence yields an empty string.
            string desc = rewards.Aggregate(string.Empty, (current, item) => current + (item.amount + "个" + GetRewardName(item) + "和"));
            return desc.TrimEnd('和');
        }

        public static string GetRewardName(string resId)
        {
            // Appends ":0" to form a reward string and reuses the item overload, so the name
            // depends only on how that string splits into k1 and k2.
            return GetRewardName(new RewardContentItem(resId + ":0"));
        }

        public static string GetRewardName(RewardContentItem item)
        {
            string s = string.Empty;
            // Picks the naming rule from the k1 category code and reads k2 according to that
            // category. Most cases set s and fall through to the shared return. The "_R" case and
            // unknown codes return directly, and unknown codes look up the whole resId.
            switch (item.k1)
            {
                case "R":
                    // A resource with a mapped localization key uses that key. The LTZHK_ and
                    // LTJZ_ forms take their level from the segment after the first underscore, so
                    // "LTZHK_3" gives "3级" plus the BlueprintCard text.
                    if (LocalizeUtils.ResourceKeyDic.ContainsKey(item.k2))
                    {
                        s = GetValue(LocalizeUtils.ResourceKeyDic[item.k2]);
                    }
                    else if (item.k2.StartsWith("LTZHK_"))
                    {
                        s = item.k2.Split('_')[1] + "级" + GetValue("BlueprintCard");
                    }
                    else if (item.k2.StartsWith("LTJZ_"))
                    {
                        s = item.k2.Split('_')[1] + "级" + GetValue("BlueprintScroll");
                    }
                    else
                    {
                        s = GetValue(item.k2);
                    }
                    break;
                case "FJ":
                    s = GetPlaneName(item.k2);
                    break;
                case "chest":
                case "BX":
                    // Both chest codes need a numeric k2, because int.Parse throws FormatException
                    // on anything else.
                    s = GetFightChestName(int.Parse(item.k2));
                    break;
                case "MK":
                    // An empty MK sub-id falls back to the generic MK label.
                    if (!string.IsNullOrEmpty(item.k2))
                    {
                        s =GetCostTypeName(item.k2);
                    }
                    else
                    {
                        s = GetValue("MK");
                    }
                    break;  
                case "LJ":
                    // The single-character ids "1" to "3" name random gear tiers. Longer ids are
                    // looked up as cost types.
                    if (item.k2.Length == 1)
                    {
                        string t = string.Empty;
                        switch (item.k2)
                        {
                            case "1":
                                t = "RandomCommonGear";
                                break;
                            case "2":
                                t = "RandomCompositeGear";
                                break;
                            case "3":
                                t = "RandomSuperGear";
                                break;
                        }
                        s = GetValue(t);
                    }
                    else
                    {
                        s =GetCostTypeName(item.k2);
                    }
                    break;
                case "LT":
                case "BP":
                    // A one-character k2 is a plane category and is formatted into the BpType
                    // template. A longer k2 is a plane code, and its full plane name is formatted
                    // into the PlaneBlueprint template.
                    if (item.k2.Length == 1)
                    {   
                        s = GetBpTypeName(item.k2);
                    }
                    else
                    {
                        var h = item.k2;
                        s = GetValue("PlaneBlueprint", GetPlaneName(h));
                    }
                    break;
                case "JP":
                case "DD":
                    s = GetWeaponName(item.k2);
                    break;
                case "VIP":
                    s = GetValue("Vip");
                    break;
                case "E":
                    // k2 must have the form "<letter>_<level>". For example, "A_4" gives the
                    // level-4 Armor name. A missing level segment throws, and an unlisted letter
                    // leaves s empty.
                    var ss = item.k2.Split('_');
                    var type = ss[0];
                    var equipLevel = int.Parse(ss[1]);
                    switch (type)
                    {
                        case "E":
                            s = GetEquipmentName(EquipmentType.Engine, equipLevel);
                            break;
                        case "A":
                            s = GetEquipmentName(EquipmentType.Armor, equipLevel);
                            break;
                        case "R":
                            s = GetEquipmentName(EquipmentType.Reconnaissance, equipLevel);
                            break;
                        case "C":
                            s = GetEquipmentName(EquipmentType.Cabin, equipLevel);
                            break;
                    }
                    break;
                case "AV":
                    s = GetValue("AV_" + item.k2);
                    break;
                case "CKey":
                    s = GetValue("key");
                    break;
                case "moneyT":
                    s = GetValue("LegionCash");
                    break;
                case "exp":
                    s = GetValue("Exp");
                    break;
                case "_R":
                    // The key joins k1 and k2 with a hyphen, so k2 "x" gives "_R-x".
                    return GetValue(item.k1+"-" + item.k2);
                default:
                    return GetValue(item.resId);
            }
            return s;
        }

        /// <summary>
        /// Some chest ids share names. 201 and 202 use ScoreChest_61, 301 and 3011 through 3015 use
        /// EmpireWarChest, and 306 reuses chest 16's name. Every other id uses its own ChestName_
        /// key.
        /// </summary>
        private static string GetFightChestName(int chestId)
        {
            if (chestId == 201 || chestId == 202)
            {
                return GetValue("ScoreChest_61");
            }
            if (chestId == 301 || (chestId >= 3011 && chestId <= 3015))
            {
                return GetValue("EmpireWarChest");
            }
            if (chestId == 306)
            {
                return GetValue("ChestName_" + 16);
            }

            return GetValue("ChestName_" + chestId);
        }

        public static string GetCostTypeName(string costType)
        {
            return GetValue("CostName_" + costType);
        }

        public static string GetBpTypeName(string planeCategory)
        {
            // The category reaches the BpType template through GetValue's paras argument rather
            // than through the key.
            return GetValue("BpType", planeCategory);
        }

        /// <summary>
        /// When the full type id is itself a configured key, it is used directly. Otherwise it is
        /// mapped to a type id through the plane-character config, and that id is looked up. The
        /// declared type is object, but the value returned is always a string.
        /// </summary>
        public static object GetPlaneCharName(string charFullTypeId)
        {
            if (CfgDataCollection.GetGameAnalysisCfgData().ContainsKey(charFullTypeId))
                return GetValue(charFullTypeId);
            return GetValue(CfgDataCollection.GetPlaneCharacterCfgData().GetTypeIdByFullTypeId(charFullTypeId));
        }

        /// <summary>
        /// Uses the same key form as the EquipmentType overload. When needNature is true and the
        /// nature is not None, the nature name is appended in parentheses.
        /// </summary>
        public static string GetEquipmentName(EquipmentRecordIndexDetail detail, bool needNature = true)
        {
            var ValueREq = GetValue(string.Concat(detail.equipType , "_" ,detail.level));
            if (needNature && detail.nature != EquipmentNature.None)
            {
                ValueREq += "(" + GetEquipmentNature(detail.nature) + ")";
            }

            return ValueREq;

        }

        public static string GetEquipmentNature(EquipmentNature nature)
        {
            return GetValue("EquipNature_" + nature);
        }

        public static string GetEquipmentEffect(EquipmentEffect effect)
        {
            return GetValue("EquipEff_" + effect);
        }

        public static string GetTeamAvatarName(int id)
        {
            return GetValue($"TAV_{id}");
        }
        
        public static string GetAirBaseLevelTitle(int levelId)
        {
            return GetValue($"AirBaseLevel_{levelId}");
        }
        
        public static string GetAirbaseFacilityName(AirbaseFacilityType facilityType)
        {
            // Facility types are first reduced to their common type, so all types that share a
            // common type share one name key.
            var facilityCommonType = AirbaseFacilityTypeUtils.GetFacilityCommonType(facilityType);
            return GetValue($"AirbaseFacilityName_{facilityCommonType}");
        }

        public static string GetAirbaseBuffName(int buffId)
        {
            return GetValue($"AirbaseBuff_{buffId}");
        }

        /// <summary>
        /// The config id and display index come from parsing facilityId, but the common type comes
        /// from the facilityType argument. Buff facilities are named after the buff of their
        /// level-1 config, and Optional facilities after the buff the player picked. Any other
        /// facility gets its facility name.
        /// </summary>
        public static string GetFacilityName(int facilityId, AirbaseFacilityType facilityType)
        {
            int configId = 0, index = 0;
            AirbaseFacilityCommonType facilityCommonType;
            AirbaseFacilityType type;
            AirbaseFacilityTypeUtils.ParseFacilityId(facilityId, out configId, out index, out type);
            facilityCommonType = AirbaseFacilityTypeUtils.GetFacilityCommonType(facilityType);

            if (facilityCommonType == AirbaseFacilityCommonType.Buff)
            {
                var config = CfgDataCollection.GetAirbaseFacilityCfgData().GetConfig(configId, 1);
                return GetAirbaseBuffName(config.BuffId);
            }
            else if (facilityCommonType == AirbaseFacilityCommonType.Optional)
            {
                var facilityData = ProfileMgr.AirbaseProfile.GetFacility(facilityId);
                var config = CfgDataCollection.GetAirbaseFacilityCfgData().GetConfig(configId, 1);
                // The profile must hold this facility, and its Option must be a valid index into
                // BuffOptions.
                var buffId = config.BuffOptions[facilityData.Option].Item1;

                return $"待选项目{facilityId}" + "_" + GetAirbaseBuffName(buffId);
            }

            var name = GetAirbaseFacilityName(facilityType);
            // Types without display numbers force index to 0. A numbered type with index 2 gives
            // "2号<name>", and a zero index gives the bare name.
            index = AirbaseFacilityTypeUtils.HasDisplayNumber(facilityType) ? index : 0;
            if (index > 0)
            {
                return $"{index}号{name}";
            }
            return name;
        }
        
        /// <summary>
        /// 获取基地研究任务描述
        /// </summary>
        /// <param name="color">为白色数字Color类型</param>
        public static string GetTaskDesc(int taskId, int amount, string color = null)
        {
            // amount is the format argument for the task template. When a color is given, amount
            // is first wrapped by ToColor.
            return GetValue($"TD_{taskId}", string.IsNullOrEmpty(color) ? (object)amount : amount.ToColor(color));
        }

        /// <summary>
        /// Holds ascending, inclusive upper bounds of the brackets used by GetRange. Each following
        /// bracket starts one above the previous bound.
        /// </summary>
        static readonly Dictionary<string, int[]> RangeDic = new Dictionary<string, int[]>
        {
            {"A1", new[] {9, 14, 19, 24, 29, 34, 39, 44}},
            {"B1", new[] {9, 14, 19, 24, 29, 34, 39, 44}},
            {"C1", new[] {9, 14, 19, 24, 29, 34, 39, 44}},
            {"D1", new[] {9, 14, 19, 24, 29, 34, 39, 44}},
            {"JS", new[] {5999, 29999, 119999, 299999, 799999, 2999999, 5999999, 9999999}},
            {"GC", new[] {1999, 9999, 39999, 99999, 299999, 999999, 1999999, 2999999}},
            {"SY", new[] {699, 2999, 9999, 29999, 99999, 299999, 599999, 999999}},
            {"P1", new[] {1, 2}},
            {"P2", new[] {1, 2}},
            {"P3", new[] {1, 2}},
            {"P4", new[] {1, 2}},
            {"P5", new[] {1, 2}},
            {"P6", new[] {1, 2}},
            {"gold", new[] {539,799,1099,1439,1819,2399,2799,3199,3799,4399}},
            {"T1", new[] {53,79,109,143,181,239,279,319,379,439}},
        };

        public static string GetRange(string resId, int amount)
        {
            // An unknown resource id falls back to the brackets of the dictionary's first entry.
            if (!RangeDic.TryGetValue(resId, out var range))
            {
                range = RangeDic.First().Value;
            }
            return GetRange(amount, range);
        }

        /// <summary>
        /// Walks the bounds in order and returns the first bracket that contains amount. With
        /// {9,14,...}, amount 12 gives "10-14", amount 0 gives "0-9", and amount 50 gives "44+".
        /// With {1,2}, amount 2 gives "2" because min equals max. An empty array gives "0+".
        /// </summary>
        public static string GetRange(int amount, params int[] arr)
        {
            int min = 0; int max = 0;
            foreach (var step in arr)
            {
                max = step;
                if (amount <= max)
                {
                    if (min != max)
                        return $"{min}-{max}";
                    return $"{max}";
                }
                min = step + 1;
            }
            return $"{max}+";
        }
        
        /// <summary>
        /// Finds the node's facility from its config id and reads that facility's config at the
        /// node's minimum level. Unlike GetFacilityName, the common type here comes from the
        /// facility id itself. Buff and ordinary facilities end in a Roman numeral built from a
        /// zero-based index plus one.
        /// </summary>
        public static string GetNodeName(AirbaseTechNodeConfig nodeConfig)
        {
            var facilityId = AirbaseFacilityTypeUtils.GetFacilityId(nodeConfig.FacilityConfigId);
            int configId = 0, index = 0;
            AirbaseFacilityCommonType facilityCommonType;
            AirbaseFacilityConfig config;
            AirbaseFacilityType type;
            AirbaseFacilityTypeUtils.ParseFacilityId(facilityId, out configId, out index, out type);
            facilityCommonType = AirbaseFacilityTypeUtils.GetFacilityCommonType(facilityId);
            config = CfgDataCollection.GetAirbaseFacilityCfgData().GetConfig(configId, nodeConfig.MinFacilityLevel);
            
            if (facilityCommonType == AirbaseFacilityCommonType.Buff)
            {
                return GetAirbaseBuffTitle(config.BuffId) + GetRomanNum(nodeConfig.BuffIndex + 1);

            }else if (facilityCommonType == AirbaseFacilityCommonType.Optional)
            {
                var facilityData = ProfileMgr.AirbaseProfile.GetFacility(facilityId);
                // At level 0, Option is not read and only the placeholder with the config id is
                // returned.
                if (facilityData.Level == 0)
                {
                    return $"待选项目{nodeConfig.FacilityConfigId}";
                }
                else
                {
                    var buffId = config.BuffOptions[facilityData.Option].Item1;
                    return $"待选项目{nodeConfig.FacilityConfigId} - {GetAirbaseBuffName(buffId)}";
                }
            }

            return GetAirbaseFacilityName(AirbaseFacilityUtils.GetFacilityType(facilityId)) +
                   GetRomanNum(nodeConfig.FacilityTechIndex + 1);
        }
        
        
        public static string GetAirbaseBuffTitle(int buffId)
        {
            return GetValue($"AirbaseBuffTitle_{buffId}");
        }
        
        /// <summary>
        /// Covers only 1 through 12. Any other number returns an empty string, so a zero-based
        /// index of 12 or more adds no numeral.
        /// </summary>
        public static string GetRomanNum(int num)
        {
            switch (num)
            {
                case 1:
                    return "I";
                case 2:
                    return "II";
                case 3:
                    return "III";
                case 4:
                    return "IV";
                case 5:
                    return "V";
                case 6:
                    return "VI";
                case 7:
                    return "VII";
                case 8:
                    return "VIII";
                case 9:
                    return "IX";
                case 10:
                    return "X";
                case 11:
                    return "XI";
                case 12:
                    return "XII";
            }

            return "";
        }
    }
}
