/*
 * Turns game data such as plane codes, enum values, resource ids, ranks and raw numbers into
 * display text for the current language. Most methods build a lookup key by adding a fixed prefix
 * or suffix to the input and pass it to LanguageManager.GetValue, sometimes with format arguments.
 * Others first choose a key through a switch or if-chain with a fallback, or build rich-text color
 * markup or literal text without the language table. GetRewardResName is the widest entry point:
 * it routes a reward item to the narrower lookups here by its k1 and k2 values. The only shared
 * state is a few public static fields, plus the current-language checks that language-dependent
 * methods make on every call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix.Base;
using Dravinix.Base.EF5;

namespace Dravinix {
/// <summary>
/// 负责将数据转化为本地化字符串的类
/// </summary>
public static class LocalizeUtils {
    /// <summary>
    /// 获取飞机名称
    /// </summary>
    /// <param name="planeCode">飞机代号</param>
    /// <param name="eggPlaneCode">蛋机代号</param>
    public static string GetPlaneName(string planeCode, string eggPlaneCode = "") {
        // An empty or null plane code returns empty even when an egg code is given. Otherwise the
        // egg code, if present, replaces the plane code in the key: ("X1", "") reads
        // "planeName_X1", and ("X1", "Y1") reads "planeName_Y1".
        if(!string.IsNullOrEmpty(planeCode)) {
            return LanguageManager.GetValue("planeName_" + (string.IsNullOrEmpty(eggPlaneCode) ? planeCode : eggPlaneCode));
        }
        return string.Empty;
    }

    public static string GetPlaneShortName(string planeCode) {
        if(!string.IsNullOrEmpty(planeCode)) {
            // Short names use their own key family, so a plane needs both a "planeNameShort_" and
            // a "planeName_" entry for the full-name methods below to show both parts.
            return LanguageManager.GetValue("planeNameShort_" + planeCode);
        }
        return string.Empty;
    }

    public static string GetPlaneFullName(string planeCode) {
        // Joins the short name and the long name with one space. Neither lookup uses an egg code,
        // so this always names the base plane.
        return GetPlaneShortName(planeCode) + " " + GetPlaneName(planeCode);
    }

    public static string GetPlaneFullNameWithColor(string planeCode, string color = "#FFFFFF", string secColor = "#FFFFFF") {
        // Wraps each half in its own rich-text color tag so the short and long names can be tinted
        // separately. Both default to the same color string.
        return string.Format("<color={0}>{1}</color>", color, GetPlaneShortName(planeCode)) + " " + string.Format("<color={0}>{1}</color>", secColor, GetPlaneName(planeCode));
    }

    /// <summary>
    /// 获取飞机简介
    /// </summary>
    /// <param name="planeCode">飞机代号</param>
    public static string GetPlaneIntro(string planeCode) {
        // No empty check here, unlike GetPlaneName, so an empty code still produces a lookup of
        // the bare prefix.
        return LanguageManager.GetValue("planeIntro_" + planeCode);
    }

    /// <summary>
    /// 获取飞机性能名称
    /// </summary>
    public static string GetPlaneAttrName(PlaneAttrType attrType) {
        // The enum member name becomes part of the key, so renaming a PlaneAttrType member also
        // changes the language key it reads.
        return LanguageManager.GetValue("attr_" + attrType.ToString());
    }

    /// <summary>
    /// 获取飞机性能对应敌机性能描述
    /// </summary>
    public static string GetPlaneAttrDes(PlaneAttrType attrType) {
        // Uses the same key as GetPlaneAttrName with "_Des" appended, so every attribute needs a
        // pair of entries.
        return LanguageManager.GetValue("attr_" + attrType.ToString() + "_Des");
    }

    /// <summary>
    /// 获取飞机性格名称
    /// </summary>
    public static string GetPlaneNature(PlaneNature pNature) {
        // Like the other enum-based lookups, the key depends on the PlaneNature member name.
        return LanguageManager.GetValue("pNature_" + pNature.ToString());
    }

    /// <summary>
    /// 获取科技名称
    /// </summary>
    public static string GetTechName(string cfgName) {
        // The config name goes straight into the key with no check.
        return LanguageManager.GetValue("techName_" + cfgName);
    }

    /// <summary>
    /// 获取武器名称
    /// </summary>
    public static string GetWeaponName(string weaponCode) {
        // Weapon codes are also resolved this way for the JP, DD and ZD reward types in
        // GetRewardResName.
        return LanguageManager.GetValue("wpName_" + weaponCode);
    }

    /// <summary>
    /// 获取武器属性名
    /// </summary>
    public static string GetWeaponPropertyName(WeaponPropertyType pType) {
        // Keyed by the WeaponPropertyType member name.
        return LanguageManager.GetValue("wpPro_" + pType.ToString());
    }

    public static string GetTutorialHint(TutorialHint tHint) {
        // Keyed by the TutorialHint member name.
        return LanguageManager.GetValue("tHint_" + tHint.ToString());
    }

    public static string GetIAPName(int primaryKey) {
        // Shares the "IAP_" key family with GetFestivalPushPlaneTitle, so an id used by both reads
        // the same entry.
        return LanguageManager.GetValue("IAP_" + primaryKey);
    }

    public static string GetPushPackTip(string packName) {
        // Pack name is used as is in the key.
        return LanguageManager.GetValue("PushPackTip_" + packName);
    }

    public static string GetAchievementName(string tag) {
        // Tag goes straight into the key; pairs with GetAchievementDesc, which uses the same tag.
        return LanguageManager.GetValue("AchievementName_" + tag);
    }

    public static string GetAchievementDesc(string tag, params object[] values) {
        // The values array is forwarded as format arguments for placeholders in the description
        // text.
        return LanguageManager.GetValue("AchievementDesc_" + tag, values);
    }

    public static string GetPremiumName(PremiumType type) {
        // Concatenating the enum gives its member name, for example "PremiumName_Exp".
        return LanguageManager.GetValue("PremiumName_" + type);
    }

    public static string GetPremiumDesc(PremiumType type) {
        // Plain description; the overload taking an effect value appends a formatted amount to
        // this text.
        return LanguageManager.GetValue("PremiumDesc_" + type);
    }

    public static string GetMilitaryRank(string rank) {
        // String overload: any text, including "0", is used as a rank key; only the int overload
        // treats zero specially.
        return LanguageManager.GetValue("Rank_" + rank);
    }

    public static string GetMilitaryRank(int rank) {
        // Zero means no rank and has its own key; every other value, including negatives, becomes
        // "Rank_" plus the number, so 5 reads "Rank_5".
        if(rank == 0) {
            return LanguageManager.GetValue("Unranked");
        }
        return LanguageManager.GetValue("Rank_" + rank);
    }

    /// <summary>
    /// 联赛区间  多少星(排名)号段
    /// </summary>
    public static string GetLeagueTitle(int rank) {
        // The rank is a format argument to one shared "RankLevel" template rather than part of the
        // key.
        return LanguageManager.GetValue("RankLevel", rank);
    }

    /// <summary>
    /// 获取敌机名称（带色阶）
    /// </summary>
    public static string GetEnemyPlaneName(string planeCode) {
        // Enemy names live in a separate "ENEMY_" family from player plane names, so the same code
        // can show different text in each.
        return LanguageManager.GetValue("ENEMY_" + planeCode);
    }

    public static string GetExchangeGoldName(string id) {
        // The id is used as is in the key.
        return LanguageManager.GetValue("Gold_" + id);
    }

    public static string GetSpecialPackCategory(string packName) {
        // Only the four pack names "5" to "8" have a category; "5" and "8" share the same key, and
        // any other name returns empty without a lookup.
        if(packName == "5") {
            return LanguageManager.GetValue("AirClass");
        } else if(packName == "6") {
            return LanguageManager.GetValue("ArmyClass");
        } else if(packName == "7") {
            return LanguageManager.GetValue("NavyClass");
        } else if(packName == "8") {
            return LanguageManager.GetValue("AirClass");
        } else {
            return string.Empty;
        }
    }

    public static string GetSpecialPackShortName(string packName) {
        // Returns literal short labels, not language-table text, so these stay the same in every
        // language; unknown pack names give empty.
        if(packName == "5") {
            return "PLAAF-A";
        } else if(packName == "6") {
            return "PLAAF-B";
        } else if(packName == "7") {
            return "PLANAF";
        } else if(packName == "8") {
            return "USAF-A";
        } else {
            return string.Empty;
        }
    }

    /// <summary>
    /// 获取装备性格
    /// </summary>
    public static string GetEquipmentNature(EquipmentNature nature) {
        // Concatenating the enum yields its member name, for example "EquipNature_" plus the
        // member.
        return LanguageManager.GetValue("EquipNature_" + nature);
    }

    public static string GetEquipmentName(EquipmentRecordIndexDetail detail, bool needNature = true, bool needBreak = false) {
        // Key is the EquipmentType member name, an underscore and the level, such as "engine_3";
        // GetLJCreate builds the same key shape from a two-character id.
        string equipName = LanguageManager.GetValue(detail.equipType + "_" + detail.level);
        // The nature suffix is added only when asked for and when the record has a nature. With
        // needBreak it moves to a new line, so engine level 3 with a nature reads as the engine
        // text, a line break, then the nature in parentheses.
        if(needNature && detail.nature != EquipmentNature.None) {
            equipName += (needBreak ? "\n" : "") + "(" + GetEquipmentNature(detail.nature) + ")";
        }
        return equipName;
    }

    public static string GetEquipmentName(EquipmentType equipType, int level) {
        // Same key shape as the record-based overload but never adds a nature suffix.
        return LanguageManager.GetValue(equipType + "_" + level);
    }

    public static string GetEquipmentEffect(EquipmentEffect effect) {
        // Keyed by the EquipmentEffect member name.
        return LanguageManager.GetValue("EquipEff_" + effect);
    }

    public static string GetTechPropertyType(TechPropertyType tpType) {
        // Keyed by the TechPropertyType member name.
        return LanguageManager.GetValue("techPara_" + tpType);
    }

    /// <summary>
    /// 游戏模式名称
    /// 模式
    /// </summary>
    public static string GetGameModeName(GameMode gameMode) {
        // Two modes read keys that differ from their own names: Territory uses "EmpireWar", and
        // the fleet-strike infinite battle uses the fleet-raid key. Every other mode uses its enum
        // member name as the key.
        if(gameMode == GameMode.Territory) {
            return LanguageManager.GetValue("EmpireWar");
        }
        if(gameMode == GameMode.PHOTON_INFINITE_BATTLE_FLEETSTRIKE) {
            return LanguageManager.GetValue("PHOTON_INFINITE_BATTLE_FLEETRAID");
        }
        return LanguageManager.GetValue(gameMode.ToString());
    }
    /// <summary>
    /// 战役地图标题
    /// </summary>
    public static string GetActModeName(ActMode actMode) {
        // Keyed by the ActMode member name with a "BATitle_" prefix.
        return LanguageManager.GetValue("BATitle_" + actMode);
    }

    public static string GetGroupGameModeName(GameMode gameMode, bool isFriendlyBattle = false) {
        // Starts empty; only the four matched modes assign a key.
        string strKey = string.Empty;
        switch(gameMode) {
            // 1V1 has one key whatever the friendly flag; the flag only switches the 2V2 and 4V4
            // keys between training and group wording.
            case GameMode.PHOTON_VER_1V1:
                strKey = "1V1Training";
                break;
            case GameMode.PHOTON_VER_2V2:
                strKey = isFriendlyBattle ? "2V2Training" : "PVP2Group";
                break;
            case GameMode.PHOTON_VER_4V4:
                strKey = isFriendlyBattle ? "4V4Training" : "PVP4Group";
                break;
            default:
                // Territory is tested inside the default branch, so it still reads "EmpireWar"
                // like in GetGameModeName.
                if(gameMode == GameMode.Territory) {
                    strKey = "EmpireWar";
                }
                break;
        }
        return LanguageManager.GetValue(strKey);
    }

    public static string GetGameModeInfo(GameMode gameMode, params object[] values) {
        // Territory reuses the 4V4 info text, and the fleet-strike mode reuses the fleet-raid
        // info; both remapped branches drop the values argument.
        if(gameMode == GameMode.Territory) {
            return LanguageManager.GetValue("PHOTON_VER_4V4_Info");
        }

        if(gameMode == GameMode.PHOTON_INFINITE_BATTLE_FLEETSTRIKE) {
            return LanguageManager.GetValue("PHOTON_INFINITE_BATTLE_FLEETRAID_Info");
        }
        // Only this fallback forwards values, as format arguments for the mode's "_Info" entry.
        return LanguageManager.GetValue(gameMode + "_Info", values);
    }

    public static string GetBossName(int bossLev) {
        // Every boss level under 100, including zero and negatives, shares one generic name; from
        // 100 up each level has its own key, so 120 reads "BossName_120".
        if(bossLev < 100)
            return LanguageManager.GetValue("BossName_Gen");

        return LanguageManager.GetValue("BossName_" + bossLev);
    }

    public static string GetOpenBossTxt(int bossMissionLevel) {
        // The mission level goes straight into the key.
        return LanguageManager.GetValue("OpenBoss_" + bossMissionLevel);
    }

    public static string GetResourceBaseName(string posId) {
        // The initial value is always overwritten by one of the four branches below.
        string categoryTxt = posId;
        if(posId == "bx1") // Aircraft Components
        {
            categoryTxt = LanguageManager.GetValue("ResourceBase_Com");
        } else if(posId == "bx2") //  Mysterious  Material
        {
            categoryTxt = LanguageManager.GetValue("ResourceBase_Mat");
        } else if(posId == "bx3") //  Special materials
        {
            categoryTxt = LanguageManager.GetValue("ResourceBase_Rare");
        } else
        {
            // Any position id other than bx1 to bx3, null included, falls back to the gold name.
            categoryTxt = LanguageManager.GetValue("ResourceBase_Gold");
        }
        return categoryTxt;
    }

    public static string GetResourceBaseHint(string posId) {
        // Same branching as GetResourceBaseName but reads the "ResourceBaseHint_" family; the two
        // must stay in step when ids are added.
        string categoryTxt = posId;
        if(posId == "bx1") // Aircraft Components
        {
            categoryTxt = LanguageManager.GetValue("ResourceBaseHint_Com");
        } else if(posId == "bx2") //  Mysterious  Material
        {
            categoryTxt = LanguageManager.GetValue("ResourceBaseHint_Mat");
        } else if(posId == "bx3") //  Special materials
        {
            categoryTxt = LanguageManager.GetValue("ResourceBaseHint_Rare");
        } else
        {
            // Fallback for every other id, null included.
            categoryTxt = LanguageManager.GetValue("ResourceBaseHint_Gold");
        }
        return categoryTxt;
    }

    /// <summary>
    /// 获取原型舱模（型机配件）
    /// </summary>
    public static string GetPrototypeModuleName(string pmType) {
        // Prototype modules share the cost-type key family, so they read the same "CostName_"
        // entries as costs.
        return GetCostTypeName(pmType);
    }

    public static string GetPrototypeModuleDesc(string pmType) {
        // Shares "CostDesc_" entries with the cost lookups.
        return GetCostTypeDesc(pmType);
    }

    public static string GetPartsName(string pmType) {
        // Same lookup as GetPrototypeModuleName; both are thin aliases over the cost-type keys.
        return GetCostTypeName(pmType);
    }

    public static string GetPartsDesc(string pmType) {
        // Same lookup as GetPrototypeModuleDesc.
        return GetCostTypeDesc(pmType);
    }

    public static string GetCostTypeName(string costType) {
        // Central name lookup for cost ids; several reward and activity paths here end in this
        // call.
        return LanguageManager.GetValue("CostName_" + costType);
    }

    public static string GetCostTypeDesc(string costType) {
        // Description counterpart of GetCostTypeName.
        return LanguageManager.GetValue("CostDesc_" + costType);
    }
    public static string GetUpgradeRewardMsg(string version) {
        // The version string is a prefix here rather than a suffix.
        return LanguageManager.GetValue(version + "_UpgradeRewardMsg");
    }

    /// <summary>
    /// 获取无穷符号
    /// </summary>
    public static string GetInfinity() {
        // A literal symbol, identical in every language.
        return "∞";
    }

    public static string DisplayWeaponAmount(string weaponCode, int weaponAmount) {
        // These three weapon codes always show infinity, whatever amount is passed.
        if(weaponCode == "C1" || weaponCode == "M1" || weaponCode == "B1") {
            return GetInfinity();
        }
        // Values above 999999 are capped in text: 1000000 shows "999999+", while exactly 999999
        // shows the number itself.
        if(weaponAmount > 999999) {
            return 999999.ToString() + "+";
        }
        // Any other amount, including zero or a negative, prints as a plain integer.
        return weaponAmount.ToString();
    }

    public static string GetActivityTitle(string tag) {
        // Null or empty tags return empty without a lookup; the other activity text methods below
        // keep the same rule.
        if(string.IsNullOrEmpty(tag)) {
            return string.Empty;
        }
        return LanguageManager.GetValue("ActTitle_" + tag);
    }

    public static string GetActivityTheme(string tag, string etc = null) {
        if(string.IsNullOrEmpty(tag)) {
            return string.Empty;
        }
        // Only a null etc selects the plain lookup; an empty string still goes through the
        // overload that passes it as a format argument.
        if(etc == null) {
            return LanguageManager.GetValue("ActTheme_" + tag);
        } else {
            return LanguageManager.GetValue("ActTheme_" + tag, etc);
        }
    }

    public static string GetActivityHead(string tag) {
        // Same empty-tag rule, "ActHead_" family.
        if(string.IsNullOrEmpty(tag)) {
            return string.Empty;
        }
        return LanguageManager.GetValue("ActHead_" + tag);
    }

    public static string GetActivitySubHead(string tag) {
        // Same empty-tag rule, "ActSubHead_" family.
        if(string.IsNullOrEmpty(tag)) {
            return string.Empty;
        }
        return LanguageManager.GetValue("ActSubHead_" + tag);
    }

    public static string GetActivityDes(string tag) {
        // Same empty-tag rule, "ActDes_" family.
        if(string.IsNullOrEmpty(tag)) {
            return string.Empty;
        }
        return LanguageManager.GetValue("ActDes_" + tag);
    }

    public static string GetActivityConsumeCostName(string targetType) {
        if(!string.IsNullOrEmpty(targetType)) {
            // Drops the first character and matches on the rest, so "RLT" becomes "LT" and reads
            // the blueprint name.
            string costCode = targetType.Substring(1);
            switch(costCode) {
                case "LT":
                    return LanguageManager.GetValue("Blueprint");
                case "MK":
                    return LanguageManager.GetValue("MK");
                case "LJ":
                    return LanguageManager.GetValue("CostName_Parts");
                default:
                    // Any other code goes through ResHelper.UnifyResId first and then reads the
                    // cost-type name of the result.
                    return GetCostTypeName(ResHelper.UnifyResId(costCode));
            }
        } else
            return string.Empty;
    }

    public static string GetBpTypeName(PlaneCategory planeCategory) {
        // The category is a format argument to one shared "BpType" template, not part of the key.
        return LanguageManager.GetValue("BpType", planeCategory);
    }

    public static string GetBpTypeName(string planeCategory) {
        // String overload used by GetRewardResName when the blueprint code is one character long.
        return LanguageManager.GetValue("BpType", planeCategory);
    }

    public static string GetPremiumDesc(PremiumType type, float affect) {
        // Starts from the plain description, then appends an amount whose form depends on the
        // type.
        string tipStr = GetPremiumDesc(type);
        string addStr = "";
        switch(type) {
            case PremiumType.Exp:
                // Multipliers are truncated to whole numbers, so 2.7 shows "x2".
                addStr = "x" + (int)affect;
                break;
            case PremiumType.Gold:
                addStr = "x" + (int)affect;
                break;
            case PremiumType.Attack:
                // Percent types scale by 100 and truncate toward zero, so 0.155 shows "+15%".
                addStr = "+" + (int)(affect * 100) + "%";
                break;
            case PremiumType.Armor:
                // Armor keeps the float's own text, so 2.5 shows "+2.5".
                addStr = "+" + affect.ToString();
                break;
            case PremiumType.MissileReload:
                addStr = "+" + (int)(affect * 100) + "%";
                break;
            case PremiumType.EnergyRecover:
                addStr = "+" + (int)(affect * 100) + "%";
                break;
            case PremiumType.DamageReduce:
                addStr = "+" + (int)(affect * 100) + "%";
                break;
            default:
                break;
        }
        // Types not listed leave addStr empty, so the result is the description followed by a
        // single trailing space.
        return tipStr + " " + addStr;
    }

    public static string GetChestName(int chestId) {
        // Ids pass through GetRealChestId first, so several chest ids can share one name entry.
        int actId = GetRealChestId(chestId);
        return LanguageManager.GetValue("ChestName_" + actId);
    }

    public static int GetRealChestId(int chestId) {
        // The five ids 3011 to 3015 all map to 301, so 3013 reads "ChestName_301"; 3016 and every
        // other id map to themselves.
        if(chestId >= 3011 && chestId <= 3015) {
            return 301;
        }
        return chestId;
    }

    public static string GetTeamTitle(TeamTitleEnum teamTitle) {
        // The enum overload casts to int and reuses the int lookup.
        return GetTeamTitle((int)teamTitle);
    }

    public static string GetTeamTitle(int teamTitle) {
        // No separator between prefix and number: 2 reads "TeamTitle2".
        return LanguageManager.GetValue("TeamTitle" + teamTitle);
    }

    public static string GetTeamMail(string operation, params object[] value) {
        // The value array is forwarded as format arguments.
        return LanguageManager.GetValue("TeamMail_" + operation, value);
    }

    public static string GetOARewardBubbleContent(string rewardKey, params object[] value) {
        // TrimStart removes every leading underscore, so "__X" and "X" both read "ActRwd_X". A
        // null key throws here.
        rewardKey = rewardKey.TrimStart('_');
        return LanguageManager.GetValue("ActRwd_" + rewardKey, value);
    }

    public static string GetTeamType(int teamType) {
        // Same key style as GetTeamTitle, with no separator.
        return LanguageManager.GetValue("TeamType" + teamType);
    }

    /// <summary>
    /// Maps reward resource ids to language keys and is consulted only by the "R" branch of
    /// GetRewardResName. Most keys are "CostName_" plus the id, but several are not: "T1" reads
    /// "CostName_XP", and each "-OL" id shares the key of its id without the suffix. Ids missing
    /// here fall through to the prefix checks in that branch.
    /// </summary>
    public static readonly Dictionary<string, string> ResourceKeyDic = new Dictionary<string, string>() {
        { "gold", "CostName_gold" },
        { "diamond", "CostName_diamond" },
        { "moneyT", "LegionCash" },
        { "A1", "CostName_A1" },
        { "A2", "CostName_A2" },
        { "A3", "CostName_A3" },
        { "B1", "CostName_B1" },
        { "B2", "CostName_B2" },
        { "B3", "CostName_B3" },
        { "C1", "CostName_C1" },
        { "C2", "CostName_C2" },
        { "C3", "CostName_C3" },
        { "D1", "CostName_D1" },
        { "D2", "CostName_D2" },
        { "D3", "CostName_D3" },
        { "AX", "CostName_AX" },
        { "T1", "CostName_XP" },
        { "P1", "CostName_P1" },
        { "P2", "CostName_P2" },
        { "P3", "CostName_P3" },
        { "P4", "CostName_P4" },
        { "P5", "CostName_P5" },
        { "P6", "CostName_P6" },
        { "CJJB", "SuperGold" },
        { "JS", "ResName_Crystal" },
        { "GC", "ResName_Steel" },
        { "SY", "ResName_Oil" },
        { "JS-OL", "ResName_Crystal" },
        { "GC-OL", "ResName_Steel" },
        { "SY-OL", "ResName_Oil" },
        { "infiniteScore", "AirSupremacySeasonScore" },
        { "AirBaseTechPoint", "ResName_TechnologyPoints" },
        { "ChallengeCoin", "CostName_ChallengeCoin" },
        { "KJJD_001", "ResName_KJJD_001" },
        { "KJJD_002", "ResName_KJJD_002" },
        { "KJJD_003", "ResName_KJJD_003" },
        { "KJJD_004", "ResName_KJJD_004" },
        { "CKey", "key" },
        { "F_Medal", "F_Medal" },
        { "exp", "Exp" },
    };

    /// <summary>
    /// 获取资源的名称
    /// </summary>
    /// <param name="resId">资源ID</param>
    public static string GetRewardResName(string resId) {
        // Builds an item from the id with ":1" appended and runs the full item-based dispatch, so
        // this overload always names the item that string produces.
        return GetRewardResName(new RewardContentItem(resId + ":1"));
    }
    /// <summary>
    /// 获取资源的名称
    /// </summary>
    public static string GetRewardResName(RewardContentItem item) {
        string resName = string.Empty;
        // Every branch below chooses its lookup from this value; k2 supplies the id or code inside
        // that lookup.
        string cardType = item.k1;
        switch(cardType) {
            case "R":
                // The dictionary is checked before the prefix rules, so any id listed there never
                // reaches them.
                if(ResourceKeyDic.ContainsKey(item.k2)) {
                    resName = LanguageManager.GetValue(ResourceKeyDic[item.k2]);
                } else if(item.k2.StartsWith("LTZHK_")) {
                    // Only the segment after the first underscore is used, so "LTZHK_AB_C" passes
                    // "AB" as the argument.
                    string blueprintId = item.k2.Split('_')[1];
                    resName = LanguageManager.GetValue("BlueprintCardTitle", blueprintId);
                } else if(item.k2.StartsWith("LTJZ_")) {
                    string blueprintId = item.k2.Split('_')[1];
                    // "LTJZ_RY" has its own key; any other scroll id passes its second segment to
                    // the scroll title template.
                    if(blueprintId == "RY") {
                        resName = LanguageManager.GetValue("RandomBlueprintScroll");
                    } else {
                        resName = LanguageManager.GetValue("BlueprintScrollTitle", blueprintId);
                    }
                } else if(item.k2.Equals("championsLeagueScore")) {
                    resName = LanguageManager.GetValue("KnockOutScore");
                } else if(string.Equals(item.resId, "AirbaseSeasonScore") || string.Equals(item.resId, "KeyBonusStar")) {
                    resName = GetCostTypeName(item.resId);
                } else {
                    // Any other id is itself treated as a language key.
                    resName = LanguageManager.GetValue(item.k2);
                }
                break;
            case "FJ":
            case "BZ":
                // Both types name a plane without an egg code.
                resName = GetPlaneName(item.k2);
                break;
            case "chest":
            case "BX":
                // k2 must be a decimal integer; int.Parse throws on anything else. The parsed id
                // then goes through the chest id mapping.
                resName = GetChestName(int.Parse(item.k2));
                break;
            case "MK":
                // An empty k2 reads a generic "MK" name instead of a cost-type name.
                if(!string.IsNullOrEmpty(item.k2))
                    resName = GetCostTypeName(item.k2);
                else
                    resName = LanguageManager.GetValue("MK");
                break;
            case "LJ":
                // One-character codes select a random gear name: "1", "2" and "3" map to common,
                // composite and super gear keys. Longer codes are cost ids.
                if(item.k2.Length == 1) {
                    string gearKey = string.Empty;
                    switch(item.k2) {
                        case "1":
                            gearKey = "RandomCommonGear";
                            break;
                        case "2":
                            gearKey = "RandomCompositeGear";
                            break;
                        case "3":
                            gearKey = "RandomSuperGear";
                            break;
                    }
                    resName = LanguageManager.GetValue(gearKey);
                } else
                    resName = GetCostTypeName(item.k2);
                break;
            case "LT":
            case "BP":
                // A one-character code is a blueprint category letter; a longer one is a plane
                // code whose name fills the "PlaneBlueprint" template.
                if(item.k2.Length == 1) {
                    resName = GetBpTypeName(item.k2);
                } else {
                    resName = LanguageManager.GetValue("PlaneBlueprint", GetPlaneName(item.k2));
                }
                break;
            case "JP":
            case "DD":
            case "ZD":
                // The three weapon reward types share the weapon name lookup.
                resName = GetWeaponName(item.k2);
                break;
            case "VIP":
                resName = LanguageManager.GetValue("Vip");
                break;
            case "E":
                // Expects a letter, an underscore and a level, such as "A_2", which reads
                // GetEquipmentName(armor, 2). Without an underscore the second index throws, and a
                // non-numeric level makes int.Parse throw.
                string[] equipParts = item.k2.Split('_');
                string equipTypeCode = equipParts[0];
                int equipLevel = int.Parse(equipParts[1]);
                // Letters other than E, A, R and C leave resName empty.
                switch(equipTypeCode) {
                    case "E":
                        resName = GetEquipmentName(EquipmentType.engine, equipLevel);
                        break;
                    case "A":
                        resName = GetEquipmentName(EquipmentType.armor, equipLevel);
                        break;
                    case "R":
                        resName = GetEquipmentName(EquipmentType.radar, equipLevel);
                        break;
                    case "C":
                        resName = GetEquipmentName(EquipmentType.crane, equipLevel);
                        break;
                    default:
                        break;
                }
                break;
            case "CKey":
                // The next four types are matched on k1 directly; the same ids also appear in
                // ResourceKeyDic for the "R" type.
                resName = LanguageManager.GetValue("key");
                break;
            case "moneyT":
                resName = LanguageManager.GetValue("LegionCash");
                break;
            case "exp":
                resName = LanguageManager.GetValue("Exp");
                break;
            case "infiniteScore":
                resName = LanguageManager.GetValue("AirSupremacySeasonScore");
                break;
            case "_R":
                // These two cases return straight away instead of breaking to the shared return.
                return LanguageManager.GetValue(item.k1 + "-" + item.k2);
            case "AV":
                return GetAvatarName(item.k2);
            default:
                // Unmatched types read a key joining k1 and k2 with a hyphen.
                resName = LanguageManager.GetValue(item.k1 + "-" + item.k2);
                break;
        }
        return resName;
    }

    /// <summary>
    /// 获取资源描述
    /// </summary>
    /// <param name="resId">资源ID</param>
    public static string GetResDesc(string resId) {
        // Only the three base resource ids have special keys; every other id, including the "-OL"
        // variants, reads "Desc_" plus the id.
        switch(resId) {
            case "JS":
                return LanguageManager.GetValue("Desc_Crystal");
            case "GC":
                return LanguageManager.GetValue("Desc_Steel");
            case "SY":
                return LanguageManager.GetValue("Desc_Oil");
        }
        return LanguageManager.GetValue("Desc_" + resId);
    }


    /// <summary>
    /// 获取节日礼包的标题
    /// </summary>
    /// <param name="tag">标记</param>
    public static string GetFestivalGiftTitle(string tag) {
        // The tag is a prefix: tag "X" reads "XOffer".
        return LanguageManager.GetValue(tag + "Offer");
    }

    /// <summary>
    /// 获取节日礼包中推荐飞机的标题(飞机名称 + 节日标记)
    /// </summary>
    /// <param name="id">飞机ID</param>
    public static string GetFestivalPushPlaneTitle(int id) {
        // Reads the same "IAP_" family as GetIAPName.
        return LanguageManager.GetValue("IAP_" + id);
    }

    /// <summary>
    /// 获取货币类型
    /// </summary>
    public static CostCategory GetCostCategory(string iapEffect) {
        // Only three effect codes map to a category; everything else is None.
        switch(iapEffect) {
            case "N1":
                return CostCategory.Gold;
            case "N2":
                return CostCategory.Chip;
            case "N4":
                return CostCategory.Parts;
            default:
                return CostCategory.None;
        }
    }

    public static string GetResourceBaseName(CostCategory cost) {
        // Same four keys as the position-id overload. Chip, MysteriousMat and Parts select their
        // own entries, and every other category, None included, reads the gold name.
        switch(cost) {
            case CostCategory.Chip:
                return LanguageManager.GetValue("ResourceBase_Com");
            case CostCategory.MysteriousMat:
                return LanguageManager.GetValue("ResourceBase_Mat");
            case CostCategory.Parts:
                return LanguageManager.GetValue("ResourceBase_Rare");
            default:
                return LanguageManager.GetValue("ResourceBase_Gold");
        }
    }

    public static string FormatFloat(float _val) {
        // At most one decimal place with no trailing zero: 3.14 shows "3.1" and 3.0 shows "3". The
        // separator follows the current culture.
        return string.Format("{0:0.#}", _val);
    }

    public static string FormatFloat2(float _val) {
        // Up to two decimal places: 3.14159 shows "3.14" and 2.5 shows "2.5".
        return string.Format("{0:0.##}", _val);
    }

    public static string GetTerritoryRegionName(int regionId) {
        // The region id goes straight into the key.
        return LanguageManager.GetValue("Territory_" + regionId);
    }

    public static string GetTerritoryLevAndName(int regionId, int lev) {
        // The level text comes first, then one space, then the region name.
        return GetTerritoryRegionLev(lev) + " " + LanguageManager.GetValue("Territory_" + regionId);
    }

    public static string GetRomanNum(int num) {
        // Covers 1 to 12 only; any other number, zero included, returns empty.
        switch(num) {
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
            default:
                return "";
        }
    }

    /// <summary>
    /// 战区
    /// </summary>
    public static string GetBattleZone(int zoneTag) {
        // Zones 1 to 3 have their own names; every other tag falls back to the west zone name.
        switch(zoneTag) {
            case 1:
                return LanguageManager.GetValue("WestZone");
            case 2:
                return LanguageManager.GetValue("MiddleZone");
            case 3:
                return LanguageManager.GetValue("EastZone");
        }
        return LanguageManager.GetValue("WestZone");
    }

    public static string FormatStringHighlight(int val, string hexColor = null) {
        // Formats the integer with ToString and hands it to the string overload.
        return FormatStringHighlight(val.ToString(), hexColor);
    }

    /// <summary>
    /// A public mutable static, so assigning it changes the default highlight for every later call
    /// without a color.
    /// </summary>
    [SerializeField]
    public static string HighlightYellowFormat = "<color=#FFD887>{0}</color>";

    public static string FormatStringHighlight(string val, string hexColor = null) {
        // A null or empty color uses the shared yellow template; otherwise the given color is
        // written straight into a rich-text tag.
        if(string.IsNullOrEmpty(hexColor)) {
            return string.Format(HighlightYellowFormat, val);
        }
        return "<color=" + hexColor + ">" + val + "</color>";
    }

    /// <summary>
    /// Blueprint grade colors for light backgrounds, as eight-digit hex strings with alpha.
    /// </summary>
    public static readonly string Blueprint_HexColor_C = "#6e6e73ff";
    public static readonly string Blueprint_HexColor_B = "#3755cdff";
    public static readonly string Blueprint_HexColor_A = "#d27d00ff";
    public static readonly string Blueprint_HexColor_S = "#a000d7ff";

    /// <summary>
    /// Variants with the "_1" suffix are used instead when the background is dark.
    /// </summary>
    public static readonly string Blueprint_HexColor_C_1 = "#dddddeff";
    public static readonly string Blueprint_HexColor_B_1 = "#82a5ffff";
    public static readonly string Blueprint_HexColor_A_1 = "#ffce60ff";
    public static readonly string Blueprint_HexColor_S_1 = "#eb87ffff";

    public static string FormatPlaneCategoryColor(PlaneCategory category, bool darkBg) {
        // The enum member name is the text shown, so grade C shows "C".
        var categoryName = category.ToString();
        switch(category) {
            // Each grade picks its dark- or light-background color from the pairs above.
            case PlaneCategory.C:
                return FormatStringHighlight(categoryName, darkBg ? Blueprint_HexColor_C_1 : Blueprint_HexColor_C);
            case PlaneCategory.B:
                return FormatStringHighlight(categoryName, darkBg ? Blueprint_HexColor_B_1 : Blueprint_HexColor_B);
            case PlaneCategory.A:
                return FormatStringHighlight(categoryName, darkBg ? Blueprint_HexColor_A_1 : Blueprint_HexColor_A);
            case PlaneCategory.S:
                return FormatStringHighlight(categoryName, darkBg ? Blueprint_HexColor_S_1 : Blueprint_HexColor_S);
            case PlaneCategory.None:
                // None shows the localized random-class text in white instead of a letter.
                return FormatStringHighlight(LanguageManager.GetValue("RandomClass"), "#ffffff");
            default:
                // Any other enum value returns its bare name with no color.
                return categoryName;
        }
    }

    public static string GetTerritoryZoneName(int zoneId, bool useNewName) {
        // Callers pass a zero-based id; after the increment, 0 is zone 1.
        zoneId++;
        // Chooses between two suffixes only: Simplified Chinese gets "CN" and every other language
        // "EN".
        var langSuffix = LanguageManager.IsChineseSimplified() ? "CN" : "EN";
        // Returns the name string itself, not language-table text. For example, id 0 without the
        // new names gives the western zone name with the language suffix.
        if(!useNewName) {
            switch(zoneId) {
                case 1:
                    return "BigMap_Western_Zone_" + langSuffix;
                case 2:
                    return "BigMap_Middle_Zone_" + langSuffix;
                case 3:
                    return "BigMap_Eastern_Zone_" + langSuffix;
                case 4:
                    return "BigMap_WesternOuter_" + langSuffix;
                case 5:
                    return "BigMap_MiddleOuter_" + langSuffix;
                case 6:
                    return "BigMap_EasternOuter_" + langSuffix;
            }
            // Ids outside 1 to 6 fall back to the western zone.
            return "BigMap_Western_Zone_" + langSuffix;
        }
        // The new naming has nine entries, core, front and new for each of the three regions, and
        // falls back to the western core.
        switch(zoneId) {
            case 1:
                return "BigMap_Western_Core_" + langSuffix;
            case 2:
                return "BigMap_Middle_Core_" + langSuffix;
            case 3:
                return "BigMap_Eastern_Core_" + langSuffix;
            case 4:
                return "BigMap_Western_Front_" + langSuffix;
            case 5:
                return "BigMap_Middle_Front_" + langSuffix;
            case 6:
                return "BigMap_Eastern_Front_" + langSuffix;
            case 7:
                return "BigMap_Western_New_" + langSuffix;
            case 8:
                return "BigMap_Middle_New_" + langSuffix;
            case 9:
                return "BigMap_Eastern_New_" + langSuffix;
        }
        return "BigMap_Western_Core_" + langSuffix;
    }

    /// <summary>
    /// 地域图标注的等级是中文，地域等级是阿拉伯数字
    /// </summary>
    public static string GetTerritoryRegionLev(int territoryLev) {
        // Levels 1 to 4 read Roman-numbered keys, 5 reads a city key, and anything else falls back
        // to level I.
        switch(territoryLev) {
            case 1:
                return LanguageManager.GetValue("TerritoryLevel_I");
            case 2:
                return LanguageManager.GetValue("TerritoryLevel_II");
            case 3:
                return LanguageManager.GetValue("TerritoryLevel_III");
            case 4:
                return LanguageManager.GetValue("TerritoryLevel_IV");
            case 5:
                return LanguageManager.GetValue("MiddleCity");
        }
        return LanguageManager.GetValue("TerritoryLevel_I");
    }

    public static string GetServerName(string serverId) {
        // The server id itself is the language key.
        return LanguageManager.GetValue(serverId);
    }

    public static string GetTerritory2PlaneLev(int territoryLev) {
        // Maps levels 1 to 3 to C, B and A; every other value, including 0 and negatives, gives S.
        switch(territoryLev) {
            case 1:
                return "C";
            case 2:
                return "B";
            case 3:
                return "A";
        }
        return "S";
    }

    public static string GetTerritoryPlaneLevLimit(int territoryLev) {
        // The grade letter from GetTerritory2PlaneLev fills the requirement template.
        return LanguageManager.GetValue("JoinWarRequirement_1", GetTerritory2PlaneLev(territoryLev));
    }

    public static string GetRequestResult(int code, string errorMsg) {
        // The code picks the key and the error message is passed as its format argument.
        return LanguageManager.GetValue("RequestResult_" + code, errorMsg);
    }
    /// <summary>
    /// 获取通话记录显示的时间
    /// 单位：秒
    /// </summary>
    public static string GetCorrespondenceTime(long time) {
        // Elapsed seconds between server time and the given time, passed to TimeFormatter in
        // seconds and wrapped in the "Ago" template.
        double offset = MonoSingleton<TimeManager>.Inst.ServerTime - time;
        return LanguageManager.GetValue("Ago", TimeFormatter.FormatTime(offset, TimeFormatter.TimeUnitType.Second));
    }

    public static string GetTerritoryWarResult(GameResult result, TerritoryWarRole warRole) {
        // Any result other than Victory counts as a failure, and roles other than Defender and
        // Attacker return empty.
        if(warRole == TerritoryWarRole.Defender) {
            if(result == GameResult.Victory)
                return LanguageManager.GetValue("Status_DefendSuccess");
            else
                return LanguageManager.GetValue("Status_DefendFailed");
        } else if(warRole == TerritoryWarRole.Attacker) {
            if(result == GameResult.Victory)
                return LanguageManager.GetValue("Status_OccupySuccess");
            else
                return LanguageManager.GetValue("Status_OccupyFailed");
        }
        return string.Empty;
    }

    public static string GetTerritoryRegionResult(int regionId, int regionLevel, GameResult result, TerritoryWarRole warRole) {
        // Both texts are looked up before the role check and become the two format arguments of
        // whichever result key is chosen.
        string regionName = GetTerritoryRegionName(regionId);
        string levelStr = GetTerritoryRegionLev(regionLevel);
        if(warRole == TerritoryWarRole.Defender) {
            if(result == GameResult.Victory)
                return LanguageManager.GetValue("Result_DefendSuccess", regionName, levelStr);
            else
                return LanguageManager.GetValue("Result_DefendFailed", regionName, levelStr);
        } else if(warRole == TerritoryWarRole.Attacker) {
            if(result == GameResult.Victory)
                return LanguageManager.GetValue("Result_OccupySuccess", regionName, levelStr);
            else
                return LanguageManager.GetValue("Result_OccupyFailed", regionName, levelStr);
        }
        return string.Empty;
    }

    /// <summary>
    /// A public mutable array of five entries, read by GetRecruitsMailKeyName through a zero-based
    /// index.
    /// </summary>
    public static string[] recruitsKeys = new[] {
        "LevelSprint","BestPlane","BattleKing","DrChallenge","AceHanger"
    };

    public static string GetLJCreate(string id) {
        string key = null;
        // The first character picks the equipment family and the second becomes the level, so "A3"
        // reads "engine_3", the same key GetEquipmentName builds. Only one level character is
        // read, so "A12" reads "engine_1".
        if(id.StartsWith("A")) {
            key = "engine_" + id[1];
        } else if(id.StartsWith("B")) {
            key = "armor_" + id[1];
        } else if(id.StartsWith("C")) {
            key = "radar_" + id[1];
        } else if(id.StartsWith("D")) {
            key = "crane_" + id[1];
        }
        // Ids that start with none of A to D return null, not empty. An id starting with one of
        // them but shorter than two characters throws on the index.
        if(key != null)
            return LanguageManager.GetValue(key);

        return null;
    }

    public static string GetBlueprintResTitle(string resId) {
        // The exact random-scroll id is tested before the "LTJZ_" prefix, so it never reaches the
        // generic scroll branch.
        if(resId == "LTJZ_RY")
            return LanguageManager.GetValue("RandomBlueprintScroll");
        else if(resId == "CJJB")
            return LanguageManager.GetValue("SuperGold");
        else if(resId.StartsWith("LTZHK_"))
            return LanguageManager.GetValue("BlueprintCard");
        else if(resId.StartsWith("LTJZ_"))
            return LanguageManager.GetValue("BlueprintScroll");
        // Ids matching no rule are used as language keys themselves.
        return LanguageManager.GetValue(resId);
    }

    public static string GetBlueprintResDesc(string resId) {
        // Same order of checks as GetBlueprintResTitle, reading the tap-tip descriptions.
        if(resId == "LTJZ_RY")
            return LanguageManager.GetValue("TapTipRandomBlueprintScroll");
        else if(resId == "CJJB")
            return LanguageManager.GetValue("TapTipSuperGold");
        else if(resId.StartsWith("LTZHK_"))
            return LanguageManager.GetValue("BlueprintCardDes");
        else if(resId.StartsWith("LTJZ_"))
            return LanguageManager.GetValue("TapTipBlueprintScroll", resId.Substring(5));
        return LanguageManager.GetValue(resId);
    }

    public static string GetUseBlueprint(string resId) {
        // Same order of checks again, reading the use-action text.
        if(resId == "LTJZ_RY")
            return LanguageManager.GetValue("UseRandomBlueprintScroll");
        else if(resId == "CJJB")
            return LanguageManager.GetValue("UseSuperGold");
        else if(resId.StartsWith("LTZHK_"))
            return LanguageManager.GetValue("UseBlueprintCardTitle");
        else if(resId.StartsWith("LTJZ_"))
            return LanguageManager.GetValue("UseBlueprintScroll");
        return LanguageManager.GetValue(resId);
    }

    public static string GetBlueprintPropName(string resId) {
        // Unlike the three methods above, unmatched ids return empty instead of being used as
        // keys.
        if(resId == "LTJZ_RY") {
            return LanguageManager.GetValue("RandomBlueprintScroll");
        } else if(resId.StartsWith("LTZHK_")) {
            // Substring(6) strips the six-character "LTZHK_" prefix before formatting the card
            // title.
            return LanguageManager.GetValue("BlueprintCardTitle", resId.Substring(6));
        } else if(resId.StartsWith("LTJZ_")) {
            return LanguageManager.GetValue("BlueprintScrollTitle", resId.Substring(5));
        } else if(resId == "CJJB") {
            return LanguageManager.GetValue("SuperGold");
        }
        return string.Empty;
    }

    public static string FormatTimeScope(DateTime start, DateTime end) {
        // Both dates use a fixed year-month-day pattern, whatever the language.
        string timeStart = string.Format("{0:yyyy-MM-dd}", start);
        string timeEnd = string.Format("{0:yyyy-MM-dd}", end);
        // Start and end are joined with a tilde between spaces.
        return string.Format("{0} ~ {1}", timeStart, timeEnd);
    }

    public static void GetDistributionShareText(out string title, out string text) {
        // Both outputs are fixed Simplified Chinese literals, not language-table text, so they do
        // not follow the current language.
        title = "我在星翼全民飞行竞技手游《空战争锋》等你！";
        text = "点击链接，和我一起争霸空天！我的战友邀请码：";
    }

    public static string GetAvatarName(string avatarId) {
        // Also reached from GetRewardResName for the "AV" reward type.
        return LanguageManager.GetValue("AV_" + avatarId);
    }

    public static string GetEmojiName(string emojiId) {
        // Emoji ids use the "BQ_" prefix.
        return LanguageManager.GetValue("BQ_" + emojiId);
    }

    public static string GetChampionsRewardName(string costType, int seasonId) {
        // Avatar rewards use hyphenated ids but read underscored keys, so "AV-202" reads "AV_202".
        // The trophy and medal ids pass the season as a format argument; unknown types return
        // empty.
        if(costType == "diamond") {
            return LanguageManager.GetValue("diamond");
        } else if(costType == "AV-202") {
            return LanguageManager.GetValue("AV_202");
        } else if(costType == "AV-203") {
            return LanguageManager.GetValue("AV_203");
        } else if(costType == "AV-204") {
            return LanguageManager.GetValue("AV_204");
        } else if(costType == "JB-1") {
            return LanguageManager.GetValue("1stPlaceTrophy", seasonId);
        } else if(costType == "JB-2") {
            return LanguageManager.GetValue("2ndPlaceTrophy", seasonId);
        } else if(costType == "JB-3") {
            return LanguageManager.GetValue("3rdPlaceTrophy", seasonId);
        } else if(costType == "JB-4") {
            return LanguageManager.GetValue("4thPlaceMedal", seasonId);
        } else if(costType == "JB-5") {
            return LanguageManager.GetValue("5To8PlaceMedal", seasonId);
        } else if(costType == "JB-6") {
            return LanguageManager.GetValue("9to32PlaceMedal", seasonId);
        } else if(costType == "HonorCoin") {
            return LanguageManager.GetValue("HonorCoin");
        }
        return "";
    }

    public static string GetChampionsRewardDes(string costType) {
        if(costType == "diamond") {
            return LanguageManager.GetValue("TapTipDiamond");
        } else if(costType == "AV-202") {
            return "冠军头像描述K";
        } else if(costType == "AV-203") {
            return "亚军头像描述K";
        } else if(costType == "AV-204") {
            return "季军头像描述K";
        } else if(costType == "JB-1") {
            return "冠军奖杯描述K";
        } else if(costType == "JB-2") {
            return "亚军奖杯描述K";
        } else if(costType == "JB-3") {
            return "季军奖杯描述K";
        } else if(costType == "JB-4") {
            return "前四奖章描述K";
        } else if(costType == "JB-5") {
            return "前八奖章描述K";
        } else if(costType == "JB-6") {
            return "前三十二奖章描述K";
        }
        return "";
    }
    public static void GetChampionsRewardNameAndDesc(string costType, int seasonId, out string name, out string desc) {
        // Both outputs start empty, so any path that finds no usable text leaves them empty.
        name = "";
        desc = "";
        string nameDesc = "";
        // Diamond is the only type with separate name and description keys, so it returns early.
        if(costType == "diamond") {
            name = LanguageManager.GetValue("diamond");
            desc = LanguageManager.GetValue("TapTipDiamond");
            return;
        } else if(costType == "AV-202") {
            // Every other known type reads one combined entry holding the name and the
            // description.
            nameDesc = LanguageManager.GetValue("ActRwd_Avatar202");
        } else if(costType == "AV-203") {
            nameDesc = LanguageManager.GetValue("ActRwd_Avatar203");
        } else if(costType == "AV-204") {
            nameDesc = LanguageManager.GetValue("ActRwd_Avatar204");
        } else if(costType == "JB-1") {
            nameDesc = LanguageManager.GetValue("1stPlaceTrophy_Des", seasonId);
        } else if(costType == "JB-2") {
            nameDesc = LanguageManager.GetValue("2ndPlaceTrophy_Des", seasonId);
        } else if(costType == "JB-3") {
            nameDesc = LanguageManager.GetValue("3rdPlaceTrophy_Des", seasonId);
        } else if(costType == "JB-4") {
            nameDesc = LanguageManager.GetValue("4thPlaceMedal_Des", seasonId);
        } else if(costType == "JB-5") {
            nameDesc = LanguageManager.GetValue("5To8PlaceMedal_Des", seasonId);
        } else if(costType == "JB-6") {
            nameDesc = LanguageManager.GetValue("9to32PlaceMedal_Des", seasonId);
        }
        // The first line becomes the name and the second the description; any further lines are
        // dropped, so "A\nB\nC" gives "A" and "B". Text without a line break, including the empty
        // string from an unknown type, leaves both outputs empty.
        string[] splits = nameDesc.Split('\n');
        if(splits.Length > 1) {
            name = splits[0];
            desc = splits[1];
        }
    }

    /// <summary>
    /// 自由对战排位赛
    /// </summary>
    public static string GetInfiniteBattleRankStr(int rank) {
        // The rank is a format argument to one shared template.
        return LanguageManager.GetValue("RankNumber", rank);
    }

    /// <summary>
    /// 自由对战排位赛
    /// </summary>
    public static string GetInfiniteBattleRankResultTips(int rank, GameResult gameResult) {
        // A Planish result is checked first, so it gets the last cheer-up text whatever the rank.
        if(gameResult == GameResult.Planish) {
            return LanguageManager.GetValue("AceSupCheerUp_5");
        } else if(rank == 1) {
            return LanguageManager.GetValue("AceSupCheerUp_1");
        } else if(rank == 2) {
            return LanguageManager.GetValue("AceSupCheerUp_2");
        } else if(rank == 3) {
            return LanguageManager.GetValue("AceSupCheerUp_3");
        } else if(rank >= 4 && rank <= 6) {
            return LanguageManager.GetValue("AceSupCheerUp_4");
        } else if(rank >= 7) {
            return LanguageManager.GetValue("AceSupCheerUp_5");
        } else {
            return LanguageManager.GetValue("AceSupCheerUp_5");
        }
    }

    /// <summary>
    /// 自由对战排位赛排行榜-标签
    /// </summary>
    public static string GetInfiniteBattleTag(GameMode gameMode) {
        switch(gameMode) {
            // Only the three infinite-battle modes have tags; other modes return empty.
            case GameMode.PHOTON_INFINITE_BATTLE_CAMPFLAG:
                return LanguageManager.GetValue("CaptureFlagShort");
            case GameMode.PHOTON_INFINITE_BATTLE_SINGLESCUFFLE:
                return LanguageManager.GetValue("ScuffleShort");
            case GameMode.PHOTON_INFINITE_BATTLE_FLEETSTRIKE:
                return LanguageManager.GetValue("FleetRaidShort");
            default:
                return "";
        }
    }

    /// <summary>
    /// 自由对战排位赛排行榜-标签
    /// </summary>
    public static string GetInfiniteBattleTag(InfiniteBattleTypeEnum yTypeEnum) {
        switch(yTypeEnum) {
            // Enum-based counterpart of the GameMode overload above.
            case InfiniteBattleTypeEnum.CampFlag:
                return LanguageManager.GetValue("CaptureFlagShort");
            case InfiniteBattleTypeEnum.SingleScuffle:
                return LanguageManager.GetValue("ScuffleShort");
            case InfiniteBattleTypeEnum.FleetStrike:
                return LanguageManager.GetValue("FleetStrikeShort");
            default:
                return "";
        }
    }

    /// <summary>
    /// 自由对战排位赛模式
    /// </summary>
    public static string GetInfiniteBattleNameLong(GameMode gameMode) {
        // Long names for the three infinite-battle modes; other modes return empty.
        switch(gameMode) {
            case GameMode.PHOTON_INFINITE_BATTLE_CAMPFLAG:
                return LanguageManager.GetValue("AirSupremacy_CaptureFlag");
            case GameMode.PHOTON_INFINITE_BATTLE_SINGLESCUFFLE:
                return LanguageManager.GetValue("AirSupremacy_Scuffle");
            case GameMode.PHOTON_INFINITE_BATTLE_FLEETSTRIKE:
                return LanguageManager.GetValue("AirSupremacy_FleetRaid");
            default:
                return "";
        }
    }

    public static string GetInfiniteBattleNameLong(InfiniteBattleTypeEnum yTypeEnum) {
        // Same three keys as the GameMode overload, selected by the battle type enum.
        switch(yTypeEnum) {
            case InfiniteBattleTypeEnum.CampFlag:
                return LanguageManager.GetValue("AirSupremacy_CaptureFlag");
            case InfiniteBattleTypeEnum.SingleScuffle:
                return LanguageManager.GetValue("AirSupremacy_Scuffle");
            case InfiniteBattleTypeEnum.FleetStrike:
                return LanguageManager.GetValue("AirSupremacy_FleetRaid");
            default:
                return "";
        }
    }

    /// <summary>
    /// 自由对战排位赛模式说明
    /// </summary>
    public static string GetInfiniteBattleDes(InfiniteBattleTypeEnum yTypeEnum, PlaneCategory planeCategory) {
        // The plane category is a format argument to each mode's intro template.
        switch(yTypeEnum) {
            case InfiniteBattleTypeEnum.CampFlag:
                return LanguageManager.GetValue("AirSupremacy_CaptureFlagIntroMsg", planeCategory);
            case InfiniteBattleTypeEnum.SingleScuffle:
                return LanguageManager.GetValue("AirSupremacy_ScuffleIntroMsg", planeCategory);
            case InfiniteBattleTypeEnum.FleetStrike:
                return LanguageManager.GetValue("AirSupremacy_FleetRaidIntroMsg", planeCategory);
            default:
                return "";
        }
    }

    public static string GetFieldPlayerStateInfo(string alias, string key, bool playerIsMate) {
        // The key comes from the caller and the alias fills its placeholder.
        return LanguageManager.GetValue(key, alias);
    }

    public static string GetRecruitsMailKeyName(int idx) {
        // Indexes recruitsKeys, so idx must be 0 to 4; 2 reads "RRMisson_BattleKing", and anything
        // outside that range throws.
        return LanguageManager.GetValue("RRMisson_" + recruitsKeys[idx]);
    }

    public static string GetTaskDesc(int taskId, int amount, string color = null) {
        // With no color the raw amount is the argument; with one, the amount is wrapped by ToColor
        // first. TD_12 with amount 5 and color "#FFFFFF" passes "<color=#FFFFFF>5</color>".
        return LanguageManager.GetValue(string.Format("TD_{0}", taskId), string.IsNullOrEmpty(color) ? (object)amount : amount.ToColor(color));
    }

    public static string ToColor(this object val, string color) {
        // An extension on object, so any value can be wrapped; it is formatted through
        // string.Format's default conversion.
        return string.Format("<color={0}>{1}</color>", color, val);
    }

    //==================================================================
    //                       Airbase
    //===================================================================
    public static string GetAirbaseFacilityName(AirbaseFacilityType facilityType, int num = 0) {
        // The name key is built from the common type that AirbaseFacilityTypeUtils returns, not
        // from the facility type itself.
        AirbaseFacilityCommonType commonType = AirbaseFacilityTypeUtils.GetFacilityCommonType(facilityType);
        string cfgName = LanguageManager.GetValue(string.Format("AirbaseFacilityName_{0}", commonType));
        // Only a positive number adds the numbered label. Chinese joins label and name with no
        // space, every other language with one.
        if(num > 0) {
            string numTip = LanguageManager.GetValue("FacilityNumber", num);
            if(LanguageManager.IsChinese())
                return string.Format("{0}{1}", numTip, cfgName);
            else
                return string.Format("{0} {1}", numTip, cfgName);
        }

        return cfgName;
    }

    public static string GetAirbaseFacilityName(int facilityCfgId, int num = 0) {
        // The config id is cast straight to the enum, with no range check.
        return GetAirbaseFacilityName((AirbaseFacilityType)facilityCfgId, num);
    }


    public static string GetAirbaseBuffName(int buffId) {
        // Buff ids select entries in four separate families: name, title, choose title and
        // description.
        return LanguageManager.GetValue(string.Format("AirbaseBuff_{0}", buffId));
    }

    public static string GetAirbaseBuffTitle(int buffId) {
        return LanguageManager.GetValue(string.Format("AirbaseBuffTitle_{0}", buffId));
    }

    public static string GetAirbaseBuffChooseTitle(int buffId) {
        return LanguageManager.GetValue(string.Format("AirbaseBuffChooseTitle_{0}", buffId));

    }

    public static string GetAirbaseBuffDesc(int buffId) {
        return LanguageManager.GetValue(string.Format("AirbaseBuffDesc_{0}", buffId));
    }

    /// <summary>
    /// 获取基地设施展示属性名称
    /// </summary>
    public static string GetFacilityDisplayAttrName(FacilityDisplayAttr attr) {
        // Unlisted attributes return null rather than empty, so callers must handle null.
        switch(attr) {
            case FacilityDisplayAttr.Armor:
                return LanguageManager.GetValue("bdPro_ArmorValue");
            case FacilityDisplayAttr.Shield:
                return LanguageManager.GetValue("护盾");
            case FacilityDisplayAttr.AttackPower:
                return LanguageManager.GetValue("bdPro_Lethality");
            case FacilityDisplayAttr.ShieldPower:
                return LanguageManager.GetValue("swpPro_ShieldStrength");
            case FacilityDisplayAttr.DamageEnhance:
                return LanguageManager.GetValue("swpPro_Damage Enhancement");
            default:
                return null;
        }
    }

    /// <summary>
    /// 获取基地设施描述
    /// NOTE:Value已经格式化过  FormatValueText()
    /// </summary>
    public static string GetAirbaseFacilityDesc(AirbaseFacilityType facilityType) {
        AirbaseFacilityCommonType commonType = AirbaseFacilityTypeUtils.GetFacilityCommonType(facilityType);
        // Like the name lookup, the description key comes from the common type.
        return LanguageManager.GetValue(string.Format("AirbaseFacilityDesc_{0}", commonType));
    }

    /// <summary>
    /// 获取相对[秒]时间
    /// </summary>
    public static string GetTimeAgo(double sec) {
        // Negative inputs are clamped to zero and read as just now.
        if(sec < 0)
            sec = 0;
        //用户最后看到空军基地升级面板的时间与当前时间差大于30天
        if(sec >= 2592000) {
            // 2592000 is 30 times 86400 seconds; everything from there up shows a fixed one month,
            // however much older.
            return LanguageManager.GetValue("MonthsAgo", 1);

        }
        //大于1天，显示为(2天前)
        if(sec >= TimeManager.DAY_SECONDS) {
            // The seconds are truncated to an int before the division, so the count shown is
            // rounded down.
            return LanguageManager.GetValue("DaysAgo", (int)sec / TimeManager.DAY_SECONDS);
        }
        //大于1个小时，显示为（3小时前）
        if(sec >= TimeManager.HOUR_SECONDS) {
            return LanguageManager.GetValue("HoursAgo", (int)sec / TimeManager.HOUR_SECONDS);
        }
        //大于1分钟，显示为(5分钟前)
        if(sec > 60) {
            // Strictly greater than 60, so exactly 60 seconds still reads as just now.
            return LanguageManager.GetValue("MinutesAgo", (int)sec / TimeManager.MIN_SECONDS);
        }
        //小于1分钟，显示为（刚刚）
        return LanguageManager.GetValue("JustNow");
    }

    public static string GetAirBaseLevelTitle(int levelId) {
        // The level id goes into the key with an underscore.
        return LanguageManager.GetValue(string.Format("AirBaseLevel_{0}", levelId));
    }

    public static string GetAirBaseBigLevelTitle(int bigLevelId) {
        return LanguageManager.GetValue(string.Format("AirBaseBigLevel_{0}", bigLevelId));
    }
    /// <summary>
    /// 获取空军基地赛季
    /// </summary>
    public static string GetAirBaseSeasonName(int seasonId) {
        // No separator: season 3 reads "AirBaseSeasonName3".
        return LanguageManager.GetValue(string.Format("AirBaseSeasonName{0}", seasonId));
    }

    public static string GetAirBaseSeasonNumber(int seasonId) {
        // The season number is a format argument to one shared template.
        return LanguageManager.GetValue("AirBaseSeasonNumber", seasonId);
    }

    public static string GetPlaneCategoryRequireLabel(PlaneCategory maxCategory) {
        // Lists every grade from C up to the maximum, so A gives "C/B/A"; C and any other value
        // give "C".
        switch(maxCategory) {
            case PlaneCategory.S:
                return "C/B/A/S";
            case PlaneCategory.A:
                return "C/B/A";
            case PlaneCategory.B:
                return "C/B";
            default:
                return "C";
        }
    }

    public static string GetTeamAvatarName(int id) {
        // Team avatar ids use the "TAV_" prefix, separate from player avatars.
        return LanguageManager.GetValue(string.Format("TAV_{0}", id));
    }

    public static string GetAirBaseCupEffectDesc(string resId) {
        // The resource id goes straight into the key.
        return LanguageManager.GetValue("Function_" + resId);
    }

    public static string GetRecommendTaskRtsDesc(string taskId, int targetAmt) {
        // Google and RuStore channels read a variant key with a "_GrandWarfare" suffix; other
        // channels read the base key. Both get the target amount as an argument.
        if(GameConfigExtensions.IsGoogleOrRustoreChannel()) {
            return LanguageManager.GetValue("RecommendTaskRts_" + taskId + "_GrandWarfare", targetAmt);
        } else {
            return LanguageManager.GetValue("RecommendTaskRts_" + taskId, targetAmt);
        }
    }

    public static string GetNumberAbbr(float amount, int digit = 4) {
        string numberAbbr = string.Empty;
        // Chinese abbreviates by ten-thousand and hundred-million units. Other languages use K
        // from 10000 and M from 1000000, so values from 1000 to 9999 are not abbreviated.
        if(LanguageManager.IsChinese()) {
            if(amount >= 100000000) {
                // Values are floored to one decimal, never rounded up. Simplified and traditional
                // Chinese each get their own unit character.
                numberAbbr = string.Format("{0:0.0}{1}", System.Math.Floor(amount / 100000000f * 10) / 10, LanguageManager.IsChineseSimplified() ? '亿' : '億');// 亿
            } else if(amount >= 10000) {
                // For example, 123456 divided by 10000 is 12.3456; times 10, floored and divided
                // by 10 gives 12.3 and the ten-thousand unit.
                numberAbbr = string.Format("{0:0.0}{1}", System.Math.Floor(amount / 10000f * 10) / 10, LanguageManager.IsChineseSimplified() ? '万' : '萬');// 万
            } else {
                // Below the thresholds digit sets the most decimal places shown: with the default
                // 4, 9999.5 shows "9999.5".
                numberAbbr = amount.ToString("0." + new string('#', digit));
            }
        } else {
            if(amount >= 1000000) {
                // 1234567 gives 1.234567, floored to 1.2, shown as "1.2M".
                numberAbbr = string.Format("{0:0.0}M", System.Math.Floor(amount / 1000000f * 10) / 10);
            } else if(amount >= 10000) {
                // Divides by 1000 although K starts only at 10000: 56789 gives 56.789, floored to
                // "56.7K".
                numberAbbr = string.Format("{0:0.0}K", System.Math.Floor(amount / 1000f * 10) / 10);
            } else {
                // Same plain form as the Chinese branch for small values.
                numberAbbr = amount.ToString("0." + new string('#', digit));
            }
        }
        return numberAbbr;
    }

    public static string GetPurchaseTitle(RewardContentItem reward) {
        string cardType = reward.k1;
        switch(cardType) {
            // The three weapon reward types share one purchase title.
            case "JP":
            case "DD":
            case "ZD":
                return LanguageManager.GetValue("MarketBuyWeapon");
            case "R":
                string actId;
                // Matched on item.resId rather than k2; "XP" and "T1" share the chip title.
                switch(reward.resId) {
                    case "gold":
                        actId = "BuyGold";
                        break;
                    case "CKey":
                        actId = "BuyKey";
                        break;
                    case "XP":
                        actId = "MarketBuyChip";
                        break;
                    case "T1":
                        actId = "MarketBuyChip";
                        break;
                    default:
                        actId = LanguageManager.GetValue("Buy") + GetRewardResName(reward);
                        break;
                }
                return LanguageManager.GetValue(actId);
            case "MK": // 功勋
                return LanguageManager.GetValue("MarketBuyParts");
            case "LT": // 蓝图
                return LanguageManager.GetValue("MarketBuyCAD");
            case "LJ": // 配件
                return LanguageManager.GetValue("BuyPart");
            case "chest": // 宝箱
                return LanguageManager.GetValue("PurchaseScore");
            case "AV": // 头像
                return LanguageManager.GetValue("BuyAvatar");
            default:
                // Other types read "MarketBuy" followed by the k1 value.
                return LanguageManager.GetValue("MarketBuy" + reward.k1);
        }
    }

    /// <summary>
    /// 地域争霸 单区排行榜 名称
    /// </summary>
    public static string GetTerritoryBoardName(int boardIdx) {
        string acrossKey;
        // Only boards 1 to 3 are valid; any other index throws ArgumentOutOfRangeException instead
        // of falling back like most lookups here.
        switch(boardIdx) {
            case 1:
                // 金排条
                acrossKey = "GoldList";
                break;
            case 2:
                // 银排条
                acrossKey = "SilverList";
                break;
            case 3:
                // 铜排条
                acrossKey = "BronzeList";
                break;
            default:
                throw new System.ArgumentOutOfRangeException();
        }
        return LanguageManager.GetValue(acrossKey);
    }

    #region 首字母大写

    /// <summary>
    /// 使用的特殊文字(游戏内字体包中使用的字母仅为大写)
    /// </summary>
    private static bool NeedUppercaseTitleLanguage() {
        // Nine languages are listed; any other language, Chinese included, keeps its text
        // unchanged.
        return LanguageManager.CurrentLanguage == SystemLanguage.English ||
                LanguageManager.CurrentLanguage == SystemLanguage.German ||
                LanguageManager.CurrentLanguage == SystemLanguage.French ||
                LanguageManager.CurrentLanguage == SystemLanguage.Spanish ||
                LanguageManager.CurrentLanguage == SystemLanguage.Italian ||
                LanguageManager.CurrentLanguage == SystemLanguage.Portuguese ||
                LanguageManager.CurrentLanguage == SystemLanguage.Turkish ||
                LanguageManager.CurrentLanguage == SystemLanguage.Russian ||
                LanguageManager.CurrentLanguage == SystemLanguage.Indonesian;
    }

    /// <summary>
    /// 需要的特殊语言的字符串转为大写
    /// </summary>
    public static string ToTitleUpper(this string str) {
        // 不需要直接返回
        if(!NeedUppercaseTitleLanguage())
            return str;
        else
            return str.ToUpperInvariant();
    }

    #endregion
};
}
