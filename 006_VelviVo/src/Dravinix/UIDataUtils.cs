/*
 * Turns game identifiers such as resource ids, reward items, plane and equipment categories, chest
 * ids and airbase facility types into sprite names, prefab names, Unity colors and rich-text
 * strings for the UI. Most methods are a switch or a lookup in one of the static tables, and fall
 * back to an empty string or a default sprite when an id is unknown. GetRewardIcon is the main
 * dispatcher: it reads a reward item's type tag and hands off to the cost, blueprint, avatar,
 * weapon, chest, equipment, emoji and trophy helpers, turning any exception into an empty string.
 * Several methods also read config through CfgDataCollection, localized text through
 * LanguageManager, or the local profile, so those systems must be loaded before these methods are
 * called. The shown methods only read the static tables; Hash is the one method that writes to its
 * input, converting numbers in the argument array to float.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using Dravinix.GameFramework;
using Dravinix.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;
using Random = System.Random;

#endregion

namespace Dravinix
{
    /// <summary>
    /// Every member is static, and the lookup tables are built by static initializers the first
    /// time the type is used. A duplicate key added to one of the dictionary initializers would
    /// make Dictionary.Add throw at that point, surfacing as a type-initialization exception on the
    /// first call of any member.
    /// </summary>
    public static class UIDataUtils
    {
        /// <summary>
        /// Scale factor from 0–255 channel values to Unity's 0–1 range, used by ConvertColor. It is
        /// slightly below 1/255, so 255 maps to 0.9996 rather than exactly 1, whereas the Color32
        /// fields are converted by Unity, which divides by 255 and gives exactly 1.
        /// </summary>
        public static readonly float CX = 0.00392f;

        #region Color

        // C = ConvertColor(110,110,115),
        public static readonly Color Blueprint_Color_C = new Color32(110, 110, 115, 255);

        // B = ConvertColor(55,85,205),
        public static readonly Color Blueprint_Color_B = new Color32(55, 85, 205, 255);

        //A = ConvertColor(210,125,0),
        public static readonly Color Blueprint_Color_A = new Color32(210, 125, 0, 255);

        //S = ConvertColor(160,0,215),
        public static readonly Color Blueprint_Color_S = new Color32(160, 0, 215, 255);

        // C = ConvertColor(221,221,222),
        public static readonly Color Blueprint_Color_C_1 = new Color32(221, 221, 222, 255);

        // B = ConvertColor(130,165,255),
        public static readonly Color Blueprint_Color_B_1 = new Color32(130, 165, 255, 255);

        //A = ConvertColor(255,206,96),
        public static readonly Color Blueprint_Color_A_1 = new Color32(255, 206, 96, 255);

        //S = ConvertColor(235,135,255),
        public static readonly Color Blueprint_Color_S_1 = new Color32(235, 135, 255, 255);

        #endregion

        #region icons -buttons

        public const string BTN_Green_S = "H_BTN_Green_S";

        /// <summary>
        /// GetBattleChestBgIcon returns this as the background of a chest slot in the Unlocked
        /// state.
        /// </summary>
        public const string BTN_Orange_S = "H_BTN_Orange_S";

        public const string BTN_Red_S = "H_BTN_Red_S";

        public const string BTN_Gray_S = "H_BTN_Gray_S";

        #endregion

        #region icons - item backgroud

        /// <summary>
        /// GetRankItemBKGIcon gives this sprite to rows whose 0-based index is even (0, 2, 4 ...)
        /// and Item_BKG_Even to the others, so list rows alternate. The local player's row uses
        /// Item_BKG_My instead, whatever its index.
        /// </summary>
        public const string Item_BKG_Odd = "ClickableItem2";

        public const string Item_BKG_Even = "ClickableItem";

        public const string Item_BKG_My = "ClickableItem_Me";

        #endregion

        #region icons - tabs

        public const string Tab_1 = "Tab_Bg_01"; // general-panel background alpha(180)

        public const string Tab_2 = "Tab_Bg_02"; // general-panel background alpha(40, rect-transform)

        public const string Tab_3 = "Tab_Bg_03"; // general-panel background alpha(80, rect-transform)

        public const string Tab_4 = "Tab_Bg_04";

        public const string Tab_5 = "Tab_Bg_05";

        public const string Tab_6 = "Tab_Bg_06";

        public const string Tab_7 = "Tab_Bg_07";

        public const string Tab_8 = "Tab_Bg_08";

        public const string Tab_9 = "Tab_Bg_09";

        /// <summary>
        /// The equipment backgrounds; GetEquipmentBgSprite1 chooses among the first three by level,
        /// and their numeric suffixes do not follow level order.
        /// </summary>
        public const string Equipment_BGK_1 = "Bg_equipment1";

        public const string Equipment_BGK_2 = "Bg_equipment2";

        public const string Equipment_BGK_3 = "Bg_equipment3";

        public const string Equipment_BGK_4 = "Bg_equipment4";

        #endregion

        #region icons - blueprint level

        /// <summary>
        /// GetRankIcon maps ranks 1, 2 and 3 to these three sprites; any other rank gets an empty
        /// string.
        /// </summary>
        public const string NO_1 = "Icon_1";

        public const string NO_2 = "Icon_2";

        public const string NO_3 = "Icon_3";

        public const string Bottom_Level_Deepblue = "Bottom_Level_Deepblue";

        public const string Bottom_Level_Lightblue = "Bottom_Level_Lightblue";

        public const string Bottom_Level_Purple = "Bottom_Level_Purple";

        public const string Bottom_Level_Yellow = "Bottom_Level_Yellow";

        #endregion

        /// <summary>
        /// These properties forward to MiscData on every read instead of caching a value, so they
        /// reflect whatever MiscData holds at call time.
        /// </summary>
        public static Color RED_TXT_COLOR => MiscData.RED_TXT_COLOR;
        public static Color GREEN_TXT_COLOR => MiscData.GREEN_TXT_COLOR;
        public static Color WHITE_TXT_COLOR => MiscData.WHITE_TXT_COLOR;

        #region const string

        /// <summary>
        /// Maps a resource id to its base sprite name. GetCostSprite returns the value as stored,
        /// or with the "RW_" prefix for rewards, and GetRewardIcon checks this table before
        /// rewardIconDic and prefixes any match, e.g. "gold" gives "RW_Icon_Gold". Several ids
        /// share a sprite (T1 and XP, GC and GC-OL), so a sprite name does not identify one id.
        /// Keys use the default ordinal, case-sensitive string comparison.
        /// </summary>
        private static Dictionary<string, string> resourceIconDic = new Dictionary<string, string>()
        {
            {"gold", "Icon_Gold"},
            {"diamond", "Icon_Diamond"},
            {"moneyT", "LegionCash"},
            {"A1", "Parts_A_01"}, {"A2", "Parts_A_02"}, {"A3", "Parts_A_03"},
            {"B1", "Parts_B_01"}, {"B2", "Parts_B_02"}, {"B3", "Parts_B_03"},
            {"C1", "Parts_C_01"}, {"C2", "Parts_C_02"}, {"C3", "Parts_C_03"},
            {"D1", "Parts_D_01"}, {"D2", "Parts_D_02"}, {"D3", "Parts_D_03"},
            {"AX", "Mysterious_Material"},
            {"T1", "Icon_Chip"}, //晶耀
            {"XP", "Icon_Chip"}, //晶耀
            {"P1", "PM1_ECU"},
            {"P2", "PM2_Super_CPU"},
            {"P3", "PM3_Screw"},
            {"P4", "PM4_Optical_Fiber"},
            {"P5", "PM5_Fireware"},
            {"P6", "PM6_Super_Motor"},
            {"TaskScore", "Icon_MissionPoints"},

            {"CKey", "Icon_Key"},
            {"ARMedal", "8th_Icon_integral_02"},
            // 基地
            {"GC", "Icon_AirBase_Steel"},
            {"SY", "Icon_AirBase_Oil"},
            {"JS", "Icon_AirBase_Spar"},
            {"GC-OL", "Icon_AirBase_Steel"},
            {"SY-OL", "Icon_AirBase_Oil"},
            {"JS-OL", "Icon_AirBase_Spar"},
            {"JZGR", "Icon_AirBase_Worker"},
            {"AirbaseTech", "Icon_AirBase_ResearchGrade"},
            {"AirBaseTechPoint", "Icon_AirBase_TechnologyPoint"},
            {"AirbaseSeasonScore", "Icon_AirBase_Integral"},
            {"KeyBonusStar", "KeyChest_Star_01"},
            {"GHostHouseKey", "Icon_AirBase_Key"},
            {"KJJD_001", "Build_GoldCup"},
            {"KJJD_002", "Build_SilverCup"},
            {"KJJD_003", "Build_CupricCup"},
            {"KJJD_004", "Build_IronCup"},
            {"MK-LV", "PM_Random_2"},
            {"LJ-LV-1", "Parts_Random_04"},
            {"LJ-LV-2", "Parts_Random_05"},
            {"LJ-LV-3", "Parts_Random_06"},
            {"HonorCoin", "Icon_HonorCoin"},
        };

        /// <summary>
        /// Consulted only after resourceIconDic has no entry for an id. Its values are returned
        /// without a prefix being added, which is why most of them already begin with "RW_".
        /// AirBaseTechPoint, GHostHouseKey, the KJJD cups, HonorCoin and CKey also exist in
        /// resourceIconDic, so for those ids the entry there is the one GetCostSprite and
        /// GetRewardIcon return.
        /// </summary>
        private static Dictionary<string, string> rewardIconDic = new Dictionary<string, string>()
        {
            {"LTZHK_C", "RW_ReplaceCard_01"}, //置换牌（低级）
            {"LTZHK_B", "RW_ReplaceCard_02"}, //置换牌（中级）
            {"LTZHK_A", "RW_ReplaceCard_03"}, //置换牌（高级）
            {"LTZHK_S", "RW_ReplaceCard_04"}, //置换牌（绝密）
            {"LTJZ_C", "RW_Blueprint_Scroll_01"}, //蓝图（丙级）
            {"LTJZ_B", "RW_Blueprint_Scroll_02"}, //蓝图（乙级）
            {"LTJZ_A", "RW_Blueprint_Scroll_03"}, //蓝图（甲级）
            {"LTJZ_S", "RW_Blueprint_Scroll_04"}, //蓝图（绝密）
            {"LTJZ_RY", "RW_Blueprint_Scroll_05"}, //王牌蓝图
            {"CJJB", "RW_Icon_SuperGoldCoin"}, //超级金币（作为高级战场宝箱特殊资源进行奖励）
            {"F_Medal", "RW_AA_Icon_MissionPoints"}, //积分（作为重温宝箱特殊资源进行奖励）
            {"exp", "RW_Icon_xp"},
            {"LT_RY", "RW_Icon_Random_Blueprint"}, //随机王牌蓝图
            {"AirBaseTechPoint", "RW_Icon_AirBase_TechnologyPoint"},
            {"ChallengeCoin", "RW_Icon_Challenge"}, //基地挑战代币
            {"GHostHouseKey", "RW_Icon_AirBase_Key"},
            {"KJJD_001", "RW_Build_GoldCup"},
            {"KJJD_002", "RW_Build_SilverCup"},
            {"KJJD_003", "RW_Build_CupricCup"},
            {"KJJD_004", "RW_Build_IronCup"},
            {"HonorCoin", "RW_Icon_HonorCoin"},
            {"CKey", "Icon_Key"},
        };

        // 通常1024的尺寸后缀有"_Small"  且大小的变化和折扣图标的大小之比不服从数学比例
        // 在这里暂时用一个字典 维护ID和图标名的对应
        // 金币，钻石除外，因为钻石和金币的图标变化比例服从2:1比例
        public static Dictionary<int, string> smallBoostIconNamedic = new Dictionary<int, string>()
        {
            {(int)PremiumType.EXPBonusBooster, "Boost1_XP_Small"},
            {(int)PremiumType.GoldBonusBooster, "Boost2_Dold_Small"},
            {(int)PremiumType.AttackBonusBooster, "Boost3_attack_Small"},
            {(int)PremiumType.DefenceBonusBooster, "Boost4_Armor_Small"},
            {(int)PremiumType.ReloadBonusBooster, "Boost5_Reload_Small"},
            {(int)PremiumType.EnergyBonusBooster, "Boost6_Energy_Small"},
            {(int)PremiumType.MissileDefenceBonusBooster, "Boost7_Damage_Reduction_vs_Missiles_Small"},
        };

        /// <summary>
        /// A 3 by 3 grid of level and effect index; the DC prefab numbers are not in key order, for
        /// example "1_2" is DC6 and "2_3" is DC1.
        /// </summary>
        private static Dictionary<string, string> cranePrefabDic = new Dictionary<string, string>
        {
            {"1_1", "DC4"},
            {"1_2", "DC6"},
            {"1_3", "DC5"},
            {"2_1", "DC3"},
            {"2_2", "DC2"},
            {"2_3", "DC1"},
            {"3_1", "DC7"},
            {"3_2", "DC8"},
            {"3_3", "DC9"},
        };

        /// <summary>
        /// Every attribute that should show an icon needs an entry here. The A-numbers in the
        /// sprite names are not in declaration order: BombRange is A29 while BombSpeed is A28.
        /// </summary>
        private static Dictionary<PlaneAttrType, string> planeAttrIconDic = new Dictionary<PlaneAttrType, string>()
        {
            {PlaneAttrType.PlaneAgility, "A1_T12_Agility"},
            {PlaneAttrType.PlaneArmor, "A2_T1_Armor"},
            {PlaneAttrType.PlaneMaxSpeed, "A3_T10_Speed"},
            {PlaneAttrType.PlaneSpeedUp, "A4_T11_Acceleration"},
            {PlaneAttrType.PowerMax, "A5_T6_Energy"},
            {PlaneAttrType.MissileDamage, "A6_T21_Missile_Damage"},
            {PlaneAttrType.CannonDamage, "A7_T24_Cannon_Damage"},
            {PlaneAttrType.MissileLockRange, "A8_Lock_Range"},
            {PlaneAttrType.MissileLockSpeed, "A9_T20_Lock_Speed"},
            {PlaneAttrType.MissileStrafeWeight, "A10_T22_Missile_Tacking"},
            {PlaneAttrType.CritRadius, "A11_T13_Critical_Strike"},
            {PlaneAttrType.CannonOverheatThreshold, "A12_T25_Overheat_Threshold"},
            {PlaneAttrType.CannonBrustInterval, "A13_T26_Cannon_Cooldown"},
            {PlaneAttrType.CannonRange, "A14_Cannon_Range"},
            {PlaneAttrType.CannonPrecision, "A15_Cannon_Precision"},
            {PlaneAttrType.CannonSpeed, "A16_Cannoon_Speed"},
            {PlaneAttrType.MissileInterval, "A17_T23_Missile_Reload"},
            {PlaneAttrType.MissilesSpeed, "A18_Missile_Speed"},
            {PlaneAttrType.PowerRegen, "A19_T7_14_19_Energy_Regeneration"},
            {PlaneAttrType.ElectronicInterferenceReduction, "A20_T3_Electric_Jaming"},
            {PlaneAttrType.LowSpeedRoundRate, "A21_T8_Maneuver_Speed"},
            {PlaneAttrType.CannonDamageReduction, "A22_T4_Damage_Reduction_vs_Cannons"},
            {PlaneAttrType.MissileDamageReduction, "A23_T5_Damage_Reduction_vs_Missiles"},
            {PlaneAttrType.EnemyLockReduction, "A24_T2_Stealth_Rating"},
            {PlaneAttrType.EnemyFocusReduceEvade, "A25_T9_Evasion"},
            {PlaneAttrType.BombDamage, "A27_Bomb_Damage"},
            {PlaneAttrType.BombPrecision, "A31_Bomb_Precision"},
            {PlaneAttrType.BombRange, "A29_Bomb_Range"},
            {PlaneAttrType.BombInterval, "A30_Bomb_Reload"},
            {PlaneAttrType.BombSpeed, "A28_Bomb_Speed"},
        };

        /// <summary>
        /// Used by GetChestIcon, which also serves the "chest", "BX" and "SMBX" reward types.
        /// Several ids share a sprite (102 to 109, the trio 61/201/202, and 63 with 13), and
        /// unknown ids fall back to the silver chest, so a missing entry shows a silver chest
        /// rather than failing.
        /// </summary>
        private static Dictionary<int, string> _chestIconData = new Dictionary<int, string>()
        {
            {11, "RW_DZ1_Silver_Chest"},
            {12, "RW_DZ2_Gold_Chest"},
            {13, "RW_DZ3_Magical_Chest"},
            {14, "RW_DZ4_Huge_Chest"},
            {15, "RW_DZ5_Epic_Chest"},
            {16, "RW_DZ6_Legendary_Chest"},
            {17, "RW_DZ7_Super_Magical_Chest"},
            {21, "RW_DT1_Grey_Silver_Chest"},
            {22, "RW_DT2_Black_Gold_Chest"},
            {23, "RW_DT3_Dark_King_Chest"},

            {31, "RW_Season_Chest"}, //新赛季奖励

            {41, "SupplyBox_Large"}, //补给箱
            {42, "SupplyBox_Top"},
            {43, "SupplyBox_Super"},

            {61, "RW_Mian_fei"}, // 免费宝箱
            {62, "RW_Icon_Versus_box"}, // 巅峰对决宝箱


            {63, "RW_DZ3_Magical_Chest"}, //插画
            {64, "RW_DZ4_Huge_Chest"}, //插画
            {65, "RW_DZ6_Legendary_Chest"}, //插画

            // 双11宝箱
            {101, "RW_DT4_Dr_Ghost_Chest"},
            {102, "RW_Event_Chest"},
            {103, "RW_Event_Chest"},
            {104, "RW_Event_Chest"},
            {105, "RW_Event_Chest"},
            {106, "RW_Event_Chest"},
            {107, "RW_Event_Chest"},
            {108, "RW_Event_Chest"},
            {109, "RW_Event_Chest"},

            {81, "RW_Team_Chest"},


            {201, "RW_Mian_fei"}, // 试飞宝箱
            {202, "RW_Mian_fei"}, // 王牌宝箱
            {3011, "RW_TerritoryBattleChest_01"}, //基地宝箱1
            {3012, "RW_TerritoryBattleChest_02"}, //基地宝箱2
            {3013, "RW_TerritoryBattleChest_03"}, //基地宝箱3
            {3014, "RW_TerritoryBattleChest_04"}, //基地宝箱4
            {3015, "RW_TerritoryBattleChest_05"}, //基地宝箱5
            {305, "Icon_Ace_Treasure"}, //飞行之王  //将分为2 MapBox_ZH  /  maxLvL
            {306, "RW_DZ6_Legendary_Chest"}, //将分为2 MapBox_ZH  /  maxLvL
            {67, "RW_NewPlayerSupplyBox"} // 新手补给箱
        };

        #endregion

        /// <summary>
        /// Returns the mapped value, or an empty string when the key is absent, so callers test
        /// string.IsNullOrEmpty instead of catching exceptions. A null key still throws
        /// ArgumentNullException from TryGetValue.
        /// </summary>
        private static string GetValueFromDic(string key, Dictionary<string, string> dic)
        {
            string ret;
            if (!dic.TryGetValue(key, out ret))
            {
                ret = string.Empty;
            }
            return ret;
        }

        /// <summary>
        /// S and S2 share "Icon_S"; every other category uses its enum name, e.g. PlaneCategory.B
        /// gives "Icon_B".
        /// </summary>
        public static string GetBlueprintCategoryIcon(PlaneCategory categ)
        {
            string icon;
            if (categ == PlaneCategory.S || categ == PlaneCategory.S2)
            {
                icon = "Icon_S";
            }
            else
            {
                icon = "Icon_" + categ;
            }

            return icon;
        }

        /// <summary>
        /// Uses the enum name directly, so S2 gives "Sp_S2" here, whereas GetBlueprintCategoryIcon
        /// folds S2 into S.
        /// </summary>
        public static string GetPlaneCategoryIcon(PlaneCategory categ)
        {
            return $"Sp_{categ}";
        }

        /// <summary>
        /// Casts the server state to its underlying int and lets the private overload map it.
        /// </summary>
        public static string GetFluencyIcon(ServerState serverState)
        {
            return GetFluencyIcon((int)serverState);
        }

        private static string GetFluencyIcon(int fluency)
        {
            // Only the values 0 and 1 have sprites; any other state yields an empty string.
            switch (fluency)
            {
                case 0:
                    return "Signin_icon_Fluent"; // 流畅
                case 1:
                    return "Signin_icon_Maintain"; // 维护
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// darkBg true picks the lighter "_1" tint, e.g. A on a dark background is (255, 206, 96)
        /// and on a light one (210, 125, 0). S2 and any unlisted category fall to Color.white.
        /// </summary>
        public static Color GetBlueprintCategoryColor(PlaneCategory planeCate, bool darkBg)
        {
            switch (planeCate)
            {
                case PlaneCategory.C:
                    return darkBg ? Blueprint_Color_C_1 : Blueprint_Color_C;
                case PlaneCategory.B:
                    return darkBg ? Blueprint_Color_B_1 : Blueprint_Color_B;
                case PlaneCategory.A:
                    return darkBg ? Blueprint_Color_A_1 : Blueprint_Color_A;
                case PlaneCategory.S:
                    return darkBg ? Blueprint_Color_S_1 : Blueprint_Color_S;
                default:
                    return Color.white;
            }
        }

        /// <summary>
        /// Colors go through ConvertColor, so B's (153, 204, 255) becomes about (0.5998, 0.7997,
        /// 0.9996). C and unlisted categories are white, while S and S2 share the pink tone.
        /// </summary>
        public static Color GetBlueprintCategoryIconColor(PlaneCategory planeCate)
        {
            Color clr;
            switch (planeCate)
            {
                case PlaneCategory.B:
                    clr = ConvertColor(153, 204, 255);
                    break;
                case PlaneCategory.A:
                    clr = ConvertColor(255, 204, 102);
                    break;
                case PlaneCategory.S:
                case PlaneCategory.S2:
                    clr = ConvertColor(255, 153, 255);
                    break;
                default:
                    //颜色带颜色组分 正常写 如果是C 就是Color.white
                    clr = Color.white;
                    break;
            }

            return clr;
        }

        /// <summary>
        /// Returns the sprite for a cost or reward resource id. Ids whose first dash-separated part
        /// is "_R" are resolved through GetRewardIcon; all others try resourceIconDic first. With
        /// isReward the base name gets "RW_", so "diamond" gives "Icon_Diamond" or
        /// "RW_Icon_Diamond". A null resId throws from Split.
        /// </summary>
        public static string GetCostSprite(string resId, bool isReward = false)
        {
            // Split('-')[0] is the whole string when there is no dash, so "gold" is compared as
            // "gold" and only an id starting with the "_R-" segment, as in "_R-gold-xxx", or the
            // bare "_R", takes this branch.
            if (resId.Split('-')[0] == "_R")
            {
                // _R-gold-xxx
                return GetRewardIcon(resId);
            }

            var costingRes = GetValueFromDic(resId, resourceIconDic);
            if (string.IsNullOrEmpty(costingRes))
            {
                // The fallback value is returned as stored, with no prefix whatever isReward says;
                // an id in neither table gives an empty string.
                return GetValueFromDic(resId, rewardIconDic);
            }

            return isReward ? (RewardIconNamePrefix + costingRes) : costingRes;
        }

        /// <summary>
        /// Uses the same "_R" test as GetCostSprite. Sprites taken from the reward path are drawn
        /// at 0.25 of normal scale, and every other id at unit scale.
        /// </summary>
        public static Vector3 GetCostSpriteScale(string resId)
        {
            if (resId.Split('-')[0] == "_R")
            {
                // _R-gold-xxx
                return 0.25f * Vector3.one;
            }

            return Vector3.one;
        }

        /// <summary>
        /// Looks the weapon up by name in the weapon property config. An unknown name logs an error
        /// and returns null rather than an empty string, so callers that test only for an empty
        /// result must also handle null.
        /// </summary>
        public static string GetWeaponSprite(string weaponName)
        {
            WeaponProperty wp =
                CfgDataCollection.GetWeaponPropertyCfgData().GetWeaponProperty(weaponName);

            if (wp == null)
            {
                Debug.LogError(weaponName + "   not exist");
                return null;
            }

            return GetWeaponSprite(wp.WeaponType, wp.Id);
        }

        /// <summary>
        /// Builds "RW_&lt;kind&gt;_&lt;id&gt;", e.g. Cannon with id 12 gives "RW_Cannon_12". Laser
        /// weapons use the "RW_Bomb_" prefix, matching the "Choose_Bomb" sprite of
        /// GetWeaponEmptyIcon; any other type gives an empty string.
        /// </summary>
        public static string GetWeaponSprite(WeaponType wType, int weaponID)
        {
            string wIcon = string.Empty;
            if (wType == WeaponType.Cannon)
                wIcon = "RW_Cannon_" + weaponID;
            else if (wType == WeaponType.Missile)
                wIcon = "RW_Missile_" + weaponID;
            else if (wType == WeaponType.Laser)
                wIcon = "RW_Bomb_" + weaponID;

            return wIcon;
        }


        /// <summary>
        /// Picks a slot sprite by weapon type, with Laser again mapped to the bomb art; other types
        /// give an empty string.
        /// </summary>
        public static string GetWeaponEmptyIcon(WeaponType weaponType)
        {
            switch (weaponType)
            {
                case WeaponType.Missile:
                    return "Choose_Missile";
                case WeaponType.Cannon:
                    return "Choose_MachineGun";
                case WeaponType.Laser:
                    return "Choose_Bomb";
                default: break;
            }

            return string.Empty;
        }

        /// <summary>
        /// The "0.#" format keeps at most one decimal and drops a zero one: 3.0 gives "3", 3.14
        /// gives "3.1" and 2.96 rounds to "3". The decimal separator follows the current culture.
        /// </summary>
        public static string FormatFloat(float val)
        {
            return string.Format("{0:0.#}", val);
        }

        /// <summary>
        /// Same as FormatFloat with up to two decimals: 1.5 gives "1.5", 1.234 gives "1.23" and 2.0
        /// gives "2".
        /// </summary>
        public static string FormatFloat2(float val)
        {
            return string.Format("{0:0.##}", val);
        }

        /// <summary>
        /// A non-empty eggPlaneCode replaces planeCode entirely, so the egg plane's texture is
        /// returned and planeCode is ignored.
        /// </summary>
        public static string GetPlaneTexturePath(string planeCode, string eggPlaneCode = "")
        {
            if (!string.IsNullOrEmpty(eggPlaneCode))
            {
                return CfgDataCollection.GetPlaneCodeMgr().GetPlaneTexture(eggPlaneCode);
            }

            return CfgDataCollection.GetPlaneCodeMgr().GetPlaneTexture(planeCode);
        }

        /// <summary>
        /// Built from the plane code alone, without the plane code config that GetPlaneTexturePath
        /// consults.
        /// </summary>
        public static string GetPushPlaneTextureName(string planeCode)
        {
            return "PUSH_" + planeCode;
        }

        /// <summary>
        /// Config lookup; GetRewardIcon uses it for blueprint rewards whose id is longer than one
        /// character.
        /// </summary>
        public static string GetBlueprintPlaneTexturePath(string planeCode)
        {
            return CfgDataCollection.GetPlaneCodeMgr().GetPlaneBlueprintTexture(planeCode);
        }

        public static string GetIAPDiamondSprite(int index)
        {
            return "Iap_" + index;
        }

        public static string GetTeamGiftIcon(int index)
        {
            return "IAP_Team_" + index;
        }


        /// <summary>
        /// The id stays a string, so GetGoldSprite("1") gives "Icon_GoldPile_1", the same name
        /// GetIAPResIcon writes out for gold.
        /// </summary>
        public static string GetGoldSprite(string id)
        {
            return "Icon_GoldPile_" + id;
        }

        /// <summary>
        /// Keys in smallBoostIconNamedic are PremiumType values cast to int, so callers pass
        /// (int)premiumType; unlisted ids return an empty string.
        /// </summary>
        public static string GetPremiumSprite_Small(int id)
        {
            string name;
            if (!smallBoostIconNamedic.TryGetValue(id, out name))
            {
                name = string.Empty;
            }

            return name;
        }

        /// <summary>
        /// Any id that is not an integer string is replaced by "1", so "abc" gives "Avatar_1". In
        /// the CN region an avatar whose config type is Font gets the "CN_Avatar_" sprite; a
        /// missing config entry falls through to "Avatar_".
        /// </summary>
        public static string GetAvatarSprite(string ids)
        {
            int idx;
            // TryParse serves only as a check: the parsed number is discarded and the original
            // text is kept, so "007" stays "Avatar_007".
            if (!int.TryParse(ids, out idx))
            {
                ids = "1";
            }

            if (GameConfig.Region == ServerRegion.CN)
            {
                var avatCfgItem = CfgDataCollection.GetAvatarCfgData().GetAvatarInfo(ids);
                if (avatCfgItem != null && avatCfgItem.type == AvatarType.Font)
                {
                    return "CN_Avatar_" + ids;
                }
            }

            return "Avatar_" + ids;
        }

        /// <summary>
        /// isMe takes precedence over the odd and even striping.
        /// </summary>
        public static string GetRankItemBKGIcon(int index, bool isMe)
        {
            if (!isMe)
            {
                return (index % 2 == 0) ? Item_BKG_Odd : Item_BKG_Even;
            }

            return Item_BKG_My;
        }

        /// <summary>
        /// Expects time to start in the form yyyy-MM-dd: year from characters 0 to 3, month from 5
        /// and 6, day from 8 and 9. A day part of 16 selects the "_2" title key and any other day
        /// the "_1" key. Shorter strings throw from Substring, and a non-numeric day throws
        /// FormatException from Convert.ToInt32.
        /// </summary>
        public static string GetSeasonTime(string time)
        {
            if (string.IsNullOrEmpty(time))
            {
                return "NoData";
            }

            string year = time.Substring(0, 4);
            string month = time.Substring(5, 2);
            int num = Convert.ToInt32(time.Substring(8, 2));
            if (num == 16)
            {
                num = 2;
            }
            else
            {
                num = 1;
            }

            return global::LanguageManager.GetValue("TeamLeaderboardSeasonTitle_" + num, year, month);
        }

        /// <summary>
        /// Parses time the same way as GetSeasonTime, but a day of 16 picks "SecondHalfSeasonList"
        /// and any other day "FirstHalfSeasonList", with rankKey passed as an extra format
        /// argument.
        /// </summary>
        public static string GetTeamSeasonTime(string time, string rankKey)
        {
            if (string.IsNullOrEmpty(time))
            {
                return "NoData";
            }

            string year = time.Substring(0, 4);
            string month = time.Substring(5, 2);
            int day = Convert.ToInt32(time.Substring(8, 2));

            return day == 16
                ? global::LanguageManager.GetValue("SecondHalfSeasonList", year, month, rankKey)
                : global::LanguageManager.GetValue("FirstHalfSeasonList", year, month, rankKey);
        }

        /// <summary>
        /// Pairs the arguments as key, value, key, value into a Hashtable, e.g. Hash("x", 1,
        /// "time", 0.5) yields x mapped to 1f and time to 0.5f. An odd count logs an error and
        /// returns null. A duplicate or null key throws from Hashtable.Add.
        /// </summary>
        public static Hashtable Hash(params object[] args)
        {
            var hashTable = new Hashtable(args.Length / 2);
            if (args.Length % 2 != 0)
            {
                Debug.LogError("Tween Error: Hash requires an even number of arguments!");
                return null;
            }

            for (var i = 0; i < args.Length - 1; i += 2)
            {
                if (args[i + 1] != null)
                {
                    // int and double values are rewritten as float in the args array itself, which
                    // is the caller's own array when one is passed instead of separate arguments.
                    if (args[i + 1] is int)
                    {
                        var intVal = (int)args[i + 1];
                        args[i + 1] = (float)intVal;
                    }

                    if (args[i + 1] is double)
                    {
                        var doubleVal = (double)args[i + 1];
                        args[i + 1] = (float)doubleVal;
                    }
                }

                hashTable.Add(args[i], args[i + 1]);
            }

            return hashTable;
        }

        public static string GetRankSprite(int rankLevel)
        {
            return "League_" + rankLevel;
        }

        /// <summary>
        /// 获得装备绘制使用的icon
        /// </summary>
        public static string GetEquipmentIcon(EquipmentType eType, int level, int effectIdx)
        {
            // colors is indexed by level - 1 and colorIndex by effectIdx, so callers must keep
            // level at 1 or more and effectIdx at 0 or more; the check covers only the upper
            // bounds and returns an empty string above them. Level 2 with effectIdx 1 ends in
            // "_Uncommon1", while effectIdx 0 adds no digit, as in "_Epic".
            var colors = new[] { "Normal", "Uncommon", "Epic" };
            var colorIndex = new[] { "", "1", "2", "3" };
            if (level <= colors.Length && effectIdx < colorIndex.Length)
            {
                return "RW_E_" + eType.ToString().ToFirstCharUpper() + "_" + colors[level - 1] +
                       colorIndex[effectIdx];
            }

            return string.Empty;
        }

        /// <summary>
        /// 获得装备绘制使用的icon
        /// </summary>
        public static string GetEquipmentIcon(string equipFullIdx)
        {
            // Splits a full equipment code into type, level and effect index through
            // EquipmentRecordIndexDetail, then forwards to the detail overload.
            return GetEquipmentIcon(EquipmentRecordIndexDetail.DissectToDetail(equipFullIdx));
        }

        /// <summary>
        /// 获得装备绘制使用的icon
        /// </summary>
        public static string GetEquipmentIcon(EquipmentRecordIndexDetail detai)
        {
            return GetEquipmentIcon(detai.equipType, detai.level, detai.effectIdx);
        }


        /// <summary>
        /// 获得装备背景
        /// </summary>
        public static string GetEquipmentBgSprite1(int level)
        {
            // Level 1 or below gives Equipment_BGK_1, level 2 Equipment_BGK_3, and 3 or above
            // Equipment_BGK_2.
            if (level <= 1)
            {
                return Equipment_BGK_1;
            }

            if (level == 2)
            {
                return Equipment_BGK_3;
            }

            return Equipment_BGK_2;
        }


        /// <summary>
        /// Each of the four equipment slot types has a not-installed sprite; other types give an
        /// empty string.
        /// </summary>
        public static string GetEquipmentNoInstallIcon(EquipmentType type)
        {
            switch (type)
            {
                case EquipmentType.Engine:
                    return "Not_Installed_Engine";
                case EquipmentType.Armor:
                    return "Not_Installed_Armor";
                case EquipmentType.Radar:
                    return "Not_Installed_Radar";
                case EquipmentType.Crane:
                    return "Not_Installed_Crane";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// 获得背景
        /// </summary>
        public static string GetEquipmentBgSprite2(int level)
        {
            // Uses the same level bands as GetEquipmentBgSprite1 but draws on the tab backgrounds:
            // level 1 or below Tab_5, level 2 Tab_4, and 3 or above Tab_2.
            if (level <= 1)
            {
                return Tab_5;
            }

            if (level == 2)
            {
                return Tab_4;
            }

            return Tab_2;
        }

        /// <summary>
        /// 获得本性图标
        /// </summary>
        public static string GetEquipmentNatureIcon(EquipmentNature nature)
        {
            // Unlisted natures return an empty string here, while GetPlaneNatureIcon returns
            // "Empty" for the same case; the four listed natures map to the same sprite names in
            // both.
            string ret = "";
            switch (nature)
            {
                case EquipmentNature.Agile:
                    ret = "Icon_PlaneType_Agility"; //敏捷型
                    break;
                case EquipmentNature.Damage:
                    ret = "Icon_PlaneType_Attack"; //攻击型
                    break;
                case EquipmentNature.Protected:
                    ret = "Icon_PlaneType_Balence"; ////均衡型
                    break;
                case EquipmentNature.Defence:
                    ret = "Icon_PlaneType_Denfence"; ////防御型
                    break;
            }

            return ret;
        }

        public static string GetPlaneNatureIcon(PlaneNature nature)
        {
            var ret = "Empty";
            switch (nature)
            {
                case PlaneNature.Agile:
                    ret = "Icon_PlaneType_Agility"; //敏捷型
                    break;
                case PlaneNature.Damage:
                    ret = "Icon_PlaneType_Attack"; //攻击型
                    break;
                case PlaneNature.Protected:
                    ret = "Icon_PlaneType_Balence"; ////均衡型
                    break;
                case PlaneNature.Defence:
                    ret = "Icon_PlaneType_Denfence"; ////防御型
                    break;
            }

            return ret;
        }


        /// <summary>
        /// The key is "level_effectIdx", e.g. level 1 with effectIdx 2 gives "1_2" and prefab
        /// "DC6". Pairs not in cranePrefabDic, such as level 4, give "DC1".
        /// </summary>
        public static string GetCranePrefabName(int level, int effectIdx)
        {
            var key = level + "_" + effectIdx;
            string prefab;
            if (!cranePrefabDic.TryGetValue(key, out prefab))
            {
                prefab = "DC1";
            }

            return prefab;
        }

        public static string GetPlaneAttrIcon(PlaneAttrType attrType)
        {
            string icon = null;
            if (!planeAttrIconDic.TryGetValue(attrType, out icon))
            {
                Debug.LogError("属性未配置图标:" + attrType);
                // The fallback indexes the dictionary directly, so it depends on the PlaneArmor
                // entry being present; without it this path would throw KeyNotFoundException.
                icon = planeAttrIconDic[PlaneAttrType.PlaneArmor];
            }

            return icon;
        }

        // 资源基地图标
        public static string GetResourceBaseBuildingIcon(string posId)
        {
            // Only the slot ids "bx1" to "bx3" have part building icons; every other id, including
            // null, gets "Build_Gold".
            switch (posId)
            {
                case "bx1":
                    return "Build_Common_Parts";
                case "bx2":
                    return "Build_Epic_Parts";
                case "bx3":
                    return "Build_Rare_Parts";
                default:
                    return "Build_Gold";
            }
        }

        // 资源基地图标 大图标
        public static string GetResourceBaseBuildingIcon_Big(string posId)
        {
            // Returns exactly what the small-icon method returns, so both names resolve to one
            // sprite.
            return GetResourceBaseBuildingIcon(posId);
        }

        // 需要截图资源 去掉过期的
        public static FigureTextureEnum GetBossFigure(string posId)
        {
            // Uses the same "bx1" to "bx3" slot ids as GetResourceBaseBuildingIcon, with
            // figure_UI_12 for any other id.
            switch (posId)
            {
                case "bx1":
                    return FigureTextureEnum.figure_UI_13;
                case "bx2":
                    return FigureTextureEnum.figure_UI_14;
                case "bx3":
                    return FigureTextureEnum.figure_UI_15;
                default:
                    return FigureTextureEnum.figure_UI_12;
            }
        }


        //RGBA255 2 RGBA1
        public static Color ConvertColor(float r, float g, float b, float a = 255f)
        {
            // Each channel is multiplied by CX, so ConvertColor(255, 204, 102) gives about
            // (0.9996, 0.7997, 0.3998, 0.9996), with alpha defaulting to 255. Values above 255 are
            // not clamped here.
            return new Color(r * CX, g * CX, b * CX, a * CX);
        }

        /// <summary>
        /// Routes through the enum name so both overloads share one switch; S2 maps to the same
        /// purple icon as S.
        /// </summary>
        public static string GetFreeChestBlueprintIcon(PlaneCategory planeCate)
        {
            return GetFreeChestBlueprintIcon(planeCate.ToString());
        }

        public static string GetFreeChestBlueprintIcon(string planeCate)
        {
            string icon;
            // Matching is case-sensitive, so unknown strings, including a lowercase "a", get the
            // gray icon used for C.
            switch (planeCate)
            {
                case "A":
                    icon = "Icon_Blueprint_Orange";
                    break;
                case "B":
                    icon = "Icon_Blueprint_Blue";
                    break;
                case "C":
                    icon = "Icon_Blueprint_Gray";
                    break;
                case "S":
                    icon = "Icon_Blueprint_Purple"; //暂时不支持
                    break;
                case "S2":
                    icon = "Icon_Blueprint_Purple"; //暂时不支持 使用和S类型一样的模型
                    break;
                default:
                    icon = "Icon_Blueprint_Gray";
                    break;
            }

            return icon;
        }

        public static string GetPlaneDetailRichText(string label, string value)
        {
            // Wraps label and value in two Unity rich-text color tags and adds a colon after the
            // label: ("Speed", "900") gives "<color=#4c4c4c>Speed:</color>
            // <color=#323232>900</color>".
            return
                $"<color=#4c4c4c>{label}:</color> <color=#323232>{value}</color>";
        }

        /// <summary>
        /// Background tint per plane class; S2 and unlisted categories get the C color (185, 190,
        /// 200).
        /// </summary>
        public static Color GetPlaneClassBgColor(PlaneCategory planeCategory)
        {
            switch (planeCategory)
            {
                case PlaneCategory.A:
                    return new Color32(210, 170, 90, 255);
                case PlaneCategory.B:
                    return new Color32(105, 130, 210, 255);
                case PlaneCategory.C:
                    return new Color32(185, 190, 200, 255);
                case PlaneCategory.S:
                    return new Color32(145, 90, 210, 255);
                default:
                    return new Color32(185, 190, 200, 255);
            }
        }

        /// <summary>
        /// Text tint per class. The default here is (185, 190, 200), which is the C background
        /// color from GetPlaneClassBgColor, not the C text color (222, 222, 222).
        /// </summary>
        public static Color GetPlaneClassTextColor(PlaneCategory planeCategory)
        {
            switch (planeCategory)
            {
                case PlaneCategory.A:
                    return new Color32(230, 210, 170, 255);
                case PlaneCategory.B:
                    return new Color32(200, 205, 251, 255);
                case PlaneCategory.C:
                    return new Color32(222, 222, 222, 255);
                case PlaneCategory.S:
                    return new Color32(215, 185, 250, 255);
                default:
                    return new Color32(185, 190, 200, 255);
            }
        }


        /// <summary>
        /// Shares the tab backgrounds with GetEquipmentBgSprite2: Rare matches its level 2 (Tab_4),
        /// Epic its level 3 and above (Tab_2), and Common, Uncommon or any unlisted rarity its
        /// level 1 (Tab_5).
        /// </summary>
        public static string GetEquipmentRarityBKG(EquipmentRarity rarity)
        {
            switch (rarity)
            {
                case EquipmentRarity.Rare:
                    return Tab_4; //Bg_equipment2;
                case EquipmentRarity.Epic:
                    return Tab_2; //Bg_equipment3;
                case EquipmentRarity.Common:
                case EquipmentRarity.Uncommon:
                default:
                    return Tab_5; // Bg_equipment1;
            }
        }


        /// <summary>
        /// Unknown ids, including the 0 that a failed parse produces in the SMBX reward path, give
        /// the silver chest sprite.
        /// </summary>
        public static string GetChestIcon(int chestId)
        {
            if (_chestIconData.ContainsKey(chestId))
            {
                return _chestIconData[chestId];
            }

            //arg、容错
            return "RW_DZ1_Silver_Chest";
        }


        public static string GetVipIcon(int vipId)
        {
            return "Vip_" + vipId;
        }

        /// <summary>
        /// Maps a slot state, passed as the int value of BattleChestUtils.ChestStateInSlot, to its
        /// background. Invalid and Empty share the vacancy sprite, Unlocked uses the orange button,
        /// and unknown values give an empty string.
        /// </summary>
        public static string GetBattleChestBgIcon(int chestState, bool isCounting)
        {
            switch (chestState)
            {
                case (int)BattleChestUtils.ChestStateInSlot.Invalid:
                case (int)BattleChestUtils.ChestStateInSlot.Empty:
                    return "Chest_Vacancy";

                case (int)BattleChestUtils.ChestStateInSlot.Locked:
                    return "Bottom_Chest_Locked";

                // An Unlocking chest shows the unlocked background only while isCounting is true;
                // otherwise it keeps the locked background.
                case (int)BattleChestUtils.ChestStateInSlot.Unlocking:
                    if(isCounting)
                        return "Bottom_Chest_Unlocked";
                    return "Bottom_Chest_Locked";

                case (int)BattleChestUtils.ChestStateInSlot.Unlocked:
                    return BTN_Orange_S;
            
                default: break;
            }

            return string.Empty;
        }

        public static string GetRankIcon(int rank)
        {
            switch (rank)
            {
                case 1:
                    return NO_1;
                case 2:
                    return NO_2;
                case 3:
                    return NO_3;
                default:
                    break;
            }

            return string.Empty;
        }

        /// <summary>
        /// The four "X_2v2" modes reuse the category sprites that
        /// GetMapInfiniteBattleTopIconByPlaneCat returns for C, B, A and S; unknown modes give an
        /// empty string.
        /// </summary>
        public static string GetMapActTopIconByGameMode(string gameMode)
        {
            switch (gameMode)
            {
                case "CLG_SC":
                    return "Top_Bar_Integral";
                case "CLG_BB":
                    return "Top_Bar_Balloonbomb";
                case "CLG_SDW":
                    return "Top_Bar_ShootDown_Wingman";
                case "C_2v2":
                    return "Top_Bar_C";
                case "B_2v2":
                    return "Top_Bar_B";
                case "A_2v2":
                    return "Top_Bar_A";
                case "S_2v2":
                    return "Top_Bar_S";
                case "LtGenVictor":
                    return "Top_Bar_Victor";
                case "DrGhost":
                    return "Top_Bar_Doctor";
                case "ColSato":
                    return "Top_Bar_Satow";
                default:
                    break;
            }

            return string.Empty;
        }

        /// <summary>
        /// S2 and unlisted categories give an empty string.
        /// </summary>
        public static string GetMapInfiniteBattleTopIconByPlaneCat(PlaneCategory planeCategory)
        {
            switch (planeCategory)
            {
                case PlaneCategory.C:
                    return "Top_Bar_C";
                case PlaneCategory.B:
                    return "Top_Bar_B";
                case PlaneCategory.A:
                    return "Top_Bar_A";
                case PlaneCategory.S:
                    return "Top_Bar_S";
                default:
                    break;
            }

            return string.Empty;
        }


        /// <summary>
        /// A gives yellow, B deep blue, C light blue, and S and S2 purple; any unlisted category
        /// also gets deep blue.
        /// </summary>
        public static string GetBlueprintLevelBgSprite(PlaneCategory planeCate)
        {
            string sp;
            switch (planeCate)
            {
                case PlaneCategory.A:
                    sp = Bottom_Level_Yellow;
                    break;
                case PlaneCategory.B:
                    sp = Bottom_Level_Deepblue;
                    break;
                case PlaneCategory.C:
                    sp = Bottom_Level_Lightblue;
                    break;
                case PlaneCategory.S:
                case PlaneCategory.S2:
                    sp = Bottom_Level_Purple;
                    break;
                default:
                    sp = Bottom_Level_Deepblue;
                    break;
            }

            return sp;
        }

        /// <summary>
        /// Config icon keys carry an "R_" prefix. When the config returns null, the prefixed key
        /// itself is returned, so "gold" gives "R_gold". An empty string from the config is passed
        /// through, since only null triggers the fallback.
        /// </summary>
        private static string GetDBIcon(string key)
        {
            key = "R_" + key;
            var icon = CfgDataCollection.GetDBIconCfgData().GetIcon(key);
            return icon ?? key;
        }

        /// <summary>
        /// Looks up "ActIcon_&lt;tag&gt;" and takes scale from the config call. A null or empty
        /// icon falls back to the key, so an unconfigured tag X gives "ActIcon_X", while scale
        /// keeps whatever value that config call assigned.
        /// </summary>
        public static string GetFestivalGiftBagBannerIcon(string festivalTag, out Vector3 scale)
        {
            var key = "ActIcon_" + festivalTag;
            var icon = CfgDataCollection.GetDBIconCfgData().GetIcon(key, out scale);
            return string.IsNullOrEmpty(icon) ? key : icon;
        }

        // 则返回 season score level 或者dr_ghostMissionLevel (战斗宝箱)
        public static string GetChestLeagueTitle(BattleChest chest, out bool isLeague)
        {
            // isLeague is cleared first, so every return path, including a null chest, leaves it
            // false unless the league branch is reached.
            isLeague = false;
            if (chest == null)
            {
                return string.Empty;
            }

            // The mission level the local profile holds for this chest's slot takes precedence
            // over the chest's own missionLev.
            int missionLev = ProfileMgr.LocalUserProfile.GetBattleChestSlotMissionID(chest.slotId);


            // A positive profile value or any non-zero chest value selects the mission title:
            // profile 3 with chest 5 shows level 3, profile 0 with chest 5 shows level 5. If both
            // are zero, the chest counts as a league chest and its league is shown.
            if (missionLev > 0 || chest.missionLev != 0)
            {
                missionLev = missionLev > 0 ? missionLev : chest.missionLev;
                return global::LanguageManager.GetValue("MissionLevel", missionLev);
            }

            isLeague = true;
            return global::LanguageManager.GetValue("RankLevel", chest.league); //elo level
        }

        /// <summary>
        /// Returns an icon plus a transform for an in-app purchase reward line. scale starts at one
        /// and euler at zero and are adjusted per type, so a null item or an unknown type returns
        /// an empty icon with that identity transform.
        /// </summary>
        public static string GetIAPResIcon(RewardContentItem resItem, out Vector3 scale, out Vector3 euler)
        {
            string icon = string.Empty;
            scale = Vector3.one;
            euler = Vector3.zero;
            if (resItem == null)
            {
                return icon;
            }

            // k1 chooses the handler and k2 carries the id within it; any other k1 leaves the icon
            // empty.
            switch (resItem.k1)
            {
                case "LT":
                    icon = GetFreeChestBlueprintIcon(resItem.k2);
                    scale *= 0.9f;
                    break;
                case "LJ":
                    // A non-numeric or zero k2 leaves the icon empty; 4 gives "Parts_Random_04".
                    int clv = 0;
                    int.TryParse(resItem.k2, out clv);
                    if (clv == 0)
                    {
                        break;
                    }

                    icon = "Parts_Random_0" + clv;
                    break;
                case "DD":
                case "JP":
                    // Weapons are drawn at 0.27 scale and rotated 45 degrees about z. For an
                    // unknown weapon name GetWeaponSprite logs an error and returns null, and that
                    // null is returned from here unchanged.
                    icon = GetWeaponSprite(resItem.k2);
                    scale *= 0.27f;
                    euler.z = 45f;
                    break;
                // Only these five resource ids have IAP art, each with its own scale; other "R"
                // ids keep the empty icon and unit scale.
                case "R":
                    if (resItem.k2 == "diamond")
                    {
                        icon = "Iap_1";
                        scale *= 0.66f;
                    }
                    else if (resItem.k2 == "gold")
                    {
                        icon = "Icon_GoldPile_1";
                        scale *= 0.59f;
                    }
                    else if (resItem.k2 == "CKey")
                    {
                        icon = "Icon_Key";
                        scale *= 1.2f;
                    }
                    else if (resItem.k2 == "T1")
                    {
                        icon = "Icon_Chip";
                        scale *= 0.9f;
                    }
                    else if (resItem.k2 == "AX")
                    {
                        icon = "Mysterious_Material";
                        scale *= 0.85f;
                    }

                    break;
            }

            return icon;
        }


        /// <summary>
        /// idx is 0-based while the sprite number is 1-based, so the default 0 gives
        /// "Icon_Monthly_Card_1".
        /// </summary>
        public static string GetMonthlyCardIcon(int idx = 0)
        {
            return "Icon_Monthly_Card_" + (idx + 1);
        }


        /// <summary>
        /// Wraps diamond and gold amounts in their color tags, e.g. ("gold", 500) gives
        /// "&lt;color=#FFDC3CFF&gt;500&lt;/color&gt;"; any other resource returns the bare number.
        /// </summary>
        public static string GetIAPResAmount(string resId, int amt)
        {
            switch (resId)
            {
                case "diamond":
                    // kDiamond
                    return "<color=#ED93E0FF>" + amt + "</color>";
                case "gold":
                    //kGold
                    return "<color=#FFDC3CFF>" + amt + "</color>";
                default:
                    return amt.ToString();
            }
        }

        /// <summary>区域 带区域等级 亮背景</summary>
        public static string FormatRegionLightClr(int territoryId, bool appendRegionLev = true)
        {
            // Reads the territory's 1-based region level from config, picks either the
            // level-plus-name text or the plain region name as the localization key, localizes it,
            // and colors the result by level through the (int, string) overload.
            int regionLev1Based =
                CfgDataCollection.GetTerritoryCfgData().GetTerritoryCfgItem(territoryId).level;
            var regionName = appendRegionLev
                ? LocalizeUtils.GetTerritoryLevAndName(territoryId, regionLev1Based)
                : LocalizeUtils.GetTerritoryRegionName(territoryId);
            return FormatRegionLightClr(regionLev1Based, global::LanguageManager.GetValue(regionName));
        }

        /// <summary>
        /// lev is 1-based, so level 1 uses RegionLightClr[0]; levels outside 1 to 5 throw
        /// IndexOutOfRangeException.
        /// </summary>
        public static string FormatRegionLightClr(int lev, string str)
        {
            return string.Format(RegionLightClr[lev - 1], str);
        }

        /// <summary>
        /// Same 1-based indexing as FormatRegionLightClr, over the RegionDeepClr palette.
        /// </summary>
        public static string FormatRegionDeepClr(int lev, string str)
        {
            return string.Format(RegionDeepClr[lev - 1], str);
        }

        public static string FormatNameColor(string str)
        {
            return string.Format("<color=#334E7BFF>{0}</color>", str);
        }

        /// <summary>
        /// Format strings indexed by region level minus one. Both arrays must keep five entries in
        /// level order so FormatRegionLightClr and FormatRegionDeepClr stay in range for levels 1
        /// to 5.
        /// </summary>
        private static readonly string[] RegionLightClr = new[]
        {
            "<color=#38624a>{0}</color>", //L1
            "<color=#3271af>{0}</color>", //L2
            "<color=#6c4483>{0}</color>", //L3
            "<color=#956916>{0}</color>", //L4
            "<color=#832b2b>{0}</color>", //L5
        };
        private static readonly string[] RegionDeepClr = new[]
        {
            "<color=#c3e5b5>{0}</color>", //L1
            "<color=#87c8ff>{0}</color>", //L2
            "<color=#e2b0fe>{0}</color>", //L3
            "<color=#f4d854>{0}</color>", //L4
            "<color=#ffb6b4>{0}</color>", //L5
        };

        /// <summary>
        /// Declare and Evacuate have their own map icons; every other war type, including unknown
        /// values, shows the attack icon.
        /// </summary>
        public static string GetWarTypIcon(int warTyp)
        {
            switch (warTyp)
            {
                case (int)WarTyp.Declare:
                    return "BigMap_Icon_Declare";
                case (int)WarTyp.Evacuate:
                    return "BigMap_Icon_Giveup";
                default:
                    return "BigMap_Icon_Attack";
            }
        }

        /// <summary>
        /// The level is appended after a literal "0", so 3 gives "List_City_03" and 12 would give
        /// "List_City_012".
        /// </summary>
        public static string GetCityIcon(int lev)
        {
            return "List_City_0" + lev;
        }

        public static string GetCityHouseIcon(int lev)
        {
            return "BigMap_City_" + lev;
        }

        public static string GetCityHouseIconWithShade(int lev)
        {
            return "CityIcon_" + lev;
        }

        /// <summary>
        /// Only five booster types have battle buff sprites. EXP and Gold boosters and unlisted
        /// types give an empty string, and the side suffix is added only to a name that was found.
        /// </summary>
        public static string GetBuffIconInBattle(PremiumType premiumType, bool isLeft)
        {
            string icon = string.Empty;
            switch (premiumType)
            {
                case PremiumType.DefenceBonusBooster:
                    icon = "Buff_Armor";
                    break;
                case PremiumType.AttackBonusBooster:
                    icon = "Buff_Attack";
                    break;
                case PremiumType.MissileDefenceBonusBooster:
                    icon = "Buff_Damage_Reduction_vs_Missiles";
                    break;
                case PremiumType.EnergyBonusBooster:
                    icon = "Buff_Energy";
                    break;
                case PremiumType.ReloadBonusBooster:
                    icon = "Buff_Reload";
                    break;
            }

            if (!string.IsNullOrEmpty(icon))
            {
                // isLeft adds "_1" and the other side "_2", so AttackBonusBooster on the left
                // gives "Buff_Attack_1".
                icon = icon + (isLeft ? "_1" : "_2");
            }

            return icon;
        }


        /// <summary>
        /// Splits the full equipment code and keys on its code, A, C, E or R; any other code gives
        /// an empty string. The side suffix works as in GetBuffIconInBattle.
        /// </summary>
        public static string GetEquipmentBuffIconInBattle(string equipmentFullCode, bool isLeft)
        {
            string icon = string.Empty;


            var detail = EquipmentRecordIndexDetail.DissectToDetail(equipmentFullCode);
            switch (detail.code)
            {
                case "A":
                    icon = "Buff_E_Armor";
                    break;
                case "C":
                    icon = "Buff_E_Crane";
                    break;
                case "E":
                    icon = "Buff_E_Engine";
                    break;
                case "R":
                    icon = "Buff_E_Radar";
                    break;
            }

            if (!string.IsNullOrEmpty(icon))
            {
                icon = icon + (isLeft ? "_1" : "_2");
            }

            return icon;
        }

        /// <summary>
        /// Looks up resourceIconDic alone, without the rewardIconDic fallback or the prefix used by
        /// GetCostSprite; unknown ids give an empty string.
        /// </summary>
        public static string GetBlueprintPropIcon(string resId)
        {
            return GetValueFromDic(resId, resourceIconDic);
        }

        /// <summary>
        /// Wraps a bare id in a RewardContentItem built from resId followed by ":1", so the result
        /// depends on how that constructor splits the text into k1 and k2.
        /// </summary>
        public static string GetRewardIcon(string resId, bool pile = false)
        {
            //resId const id or item id or part type or chest type or equipment
            return GetRewardIcon(new RewardContentItem(resId + ":1"), pile);
        }

        private const string RewardIconNamePrefix = "RW_";

        /// <summary>
        /// Resolves a reward item to a sprite name by its type tag k1 and id k2. The whole switch
        /// sits in a try block whose catch discards every exception, so a null item, a failed
        /// Enum.Parse or int.Parse, or an error in a helper all yield an empty string instead of an
        /// exception.
        /// </summary>
        public static string GetRewardIcon(RewardContentItem item, bool pile = false)
        {
            try
            {
                var resId = item.k2;

                int clnIdx;
                switch (item.k1)
                {
                    case "R":
                        switch (item.k2)
                        {
                            case "mbbx":
                                return "AceSupply_Chest_01";
                            case "ChallengeMissionScore":
                                return "BorntoFly_Icon_Scores";

                            case "ARMedal":
                                return "8th_Icon_integral";
                            case "999":
                                return "8th_Icon_Experience";
                            case "998":
                                return "9th_Icon_Experience";
                            case "994":
                                return "10th_Icon_Experience";
                            case "JZGR_1":
                                return "Icon_Worker_1days";
                            default:
                                // With pile set, gold and diamond, or its alias "ZS", get the pile
                                // art before any table lookup: ("gold", pile) gives
                                // "RW_Icon_GoldPile_1" while ("gold", no pile) gives
                                // "RW_Icon_Gold".
                                if (pile)
                                {
                                    if (resId == "gold")
                                    {
                                        return "RW_Icon_GoldPile_1";
                                    }

                                    if (resId == "diamond" || resId == "ZS")
                                    {
                                        return "RW_Iap_1";
                                    }
                                }


                                // A resourceIconDic hit gets the "RW_" prefix; an id found only in
                                // rewardIconDic is returned as stored, and an unknown id gives an
                                // empty string.
                                if (resourceIconDic.ContainsKey(resId))
                                {
                                    return RewardIconNamePrefix + GetValueFromDic(resId, resourceIconDic);
                                }

                                return GetValueFromDic(resId, rewardIconDic);
                        }

                        break;

                    // Only the part before the first underscore is used as the avatar id, so
                    // "202_x" becomes "RW_Avatar_202" outside the CN Font case.
                    case "AV":
                        var vPath = resId.Split('_');
                        return RewardIconNamePrefix + GetAvatarSprite(vPath[0]);

                    case "LT":
                    case "BP":
                        // A single-character id is parsed as a category letter, so "A" gives
                        // "RW_Icon_Blueprint_Orange"; a letter that is not a PlaneCategory name
                        // makes Enum.Parse throw, which the catch turns into an empty string.
                        // Longer ids go to the blueprint texture path from config.
                        if (resId.Length == 1)
                        {
                            var planeCategory = (PlaneCategory)Enum.Parse(typeof(PlaneCategory), resId);
                            return RewardIconNamePrefix + GetFreeChestBlueprintIcon(planeCategory);
                        }

                        return GetBlueprintPlaneTexturePath(resId);

                    case "MK":
                        // An empty id gives the random sprite; any other id goes through
                        // GetCostSprite with the reward prefix.
                        if (string.IsNullOrEmpty(resId))
                        {
                            return "RW_PM_Random";
                        }

                        return GetCostSprite(resId, true);

                    case "LJ":
                        // A single-character id is appended after "RW_Parts_Random_0", so "5"
                        // gives "RW_Parts_Random_05"; longer ids use GetCostSprite with the reward
                        // prefix.
                        if (resId.Length == 1)
                        {
                            return "RW_Parts_Random_0" + resId;
                        }

                        return GetCostSprite(resId, true);

                    // Resolved through the DB icon config, which prepends "R_" to the id.
                    case "_R":
                        return GetDBIcon(resId);

                    case "VIP":
                        return "RW_Icon_VIP";

                    case "DD":
                    case "JP":
                    case "ZD":
                        return GetWeaponSprite(resId);

                    case "chest":
                    case "BX":
                        // These ids must be whole integers; int.Parse throws on anything else and
                        // the catch leaves the reward without an icon.
                        return GetChestIcon(int.Parse(resId));

                    case "SMBX":
                        clnIdx = 0;
                        // Only the text before the first '?' is parsed, and a failed parse leaves
                        // 0, which GetChestIcon turns into the silver chest fallback.
                        int.TryParse(resId.Split('?')[0], out clnIdx);
                        return GetChestIcon(clnIdx);

                    case "E":
                        return GetEquipmentIcon(resId);

                    case "FJ":
                    case "BZ":
                        return GetPlaneTexturePath(resId);

                    case "AirBaseTechPoint":
                        return "Icon_AirBase_ResearchGrade"; // 科技球

                    // Only the number before the first '-' is the emoji id, so "95-n" looks up
                    // emoji 95.
                    case "BQ":
                        //BQ-95-n
                        return GetEmojiIcon(int.Parse(resId.Split("-")[0]));
                    case "JZGR":
                        // The id is parsed as the day count, so "7" gives "Icon_Worker_7days"; a
                        // non-numeric id throws into the catch.
                        return GetAirbaseIapWorkerIcon(int.Parse(resId));

                    case "JZGR_1":
                        return "Icon_Worker_1days";

                    default:
                        // Trophy and honor-coin rewards carry their id in k1 itself, so they are
                        // matched on the type tag and drawn with the "RW_" variants.
                        if (item.k1 == "JB-1" || item.k1 == "JB-2" || item.k1 == "JB-3" || item.k1 == "JB-4" ||
                            item.k1 == "JB-5" || item.k1 == "JB-6" || item.k1 == "HonorCoin")
                        {
                            return GetChampionsRewardIcon(item.k1, true);
                        }

                        break;
                }
            }
            catch (Exception)
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// A full type id that is itself a localization key is used directly; otherwise the config
        /// maps it to its type id, and that id is localized instead.
        /// </summary>
        public static string GetPlaneCharName(string charFullTypeId)
        {
        
        if (global::LanguageManager.ContainsKey(charFullTypeId))
            {
                return global::LanguageManager.GetValue(charFullTypeId);
            }
            else
            {
                // 按字段查找 且如果不存在则重新查找一次
                // charfulltype-A1-1 或 charfulltype-Normal1
                return global::LanguageManager.GetValue(
                       CfgDataCollection.GetPlaneCharacterCfgData().GetTypeIdByFullTypeId(charFullTypeId));
            }

        }
        /// <summary>
        /// Values 1 to 6 map to nature name keys; anything else, including 0, gives an empty
        /// string.
        /// </summary>
        public static string GetPlaneCharRequirePlaneNatureName(int RequirePlaneNature)
        {
            switch (RequirePlaneNature)
            {
                case 1:
                    return global::LanguageManager.GetValue("EquipNature_Commom");
                case 2:
                    return global::LanguageManager.GetValue("EquipNature_Agility");
                case 3:
                    return global::LanguageManager.GetValue("EquipNature_Attack");
                case 4:
                    return global::LanguageManager.GetValue("EquipNature_Defense");
                case 5:
                    return global::LanguageManager.GetValue("EquipNature_Blance");
                case 6:
                    return global::LanguageManager.GetValue("EquipNature_Special");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Appends "%" and a quality color, e.g. (A, "12") gives
        /// "&lt;color=#FFCE60FF&gt;12%&lt;/color&gt;". B, A and the default purple use the same RGB
        /// as Blueprint_Color_B_1, _A_1 and _S_1, and S shares the default with any unlisted
        /// quality.
        /// </summary>
        public static string GetPlaneCharValue(PlaneCharQuality quality, string value)
        {
            switch (quality)
            {
                case PlaneCharQuality.C:
                    return $"<color=#A9A8A6FF>{value}%</color>";
                case PlaneCharQuality.B:
                    return $"<color=#82A5FFFF>{value}%</color>";
                case PlaneCharQuality.A:
                    return $"<color=#FFCE60FF>{value}%</color>";
                default:
                    return $"<color=#EB87FFFF>{value}%</color>";
            }
        }

        /// <summary>
        /// Three-step fallback: the full id plus "_Des_InGame", then the config type id plus
        /// "_Des_InGame", and finally GetPlaneCharAttrDes.
        /// </summary>
        public static string GetPlaneCharAddrDesInGame(string charFullTypeId)
        {
            //charFullTypeId + Des_InGame || charFullTypeId + Des_self
            var key = charFullTypeId + "_Des_InGame";
            if (global::LanguageManager.ContainsKey(key))
            {
                return global::LanguageManager.GetValue(key);
            }

            key = CfgDataCollection.GetPlaneCharacterCfgData().GetTypeIdByFullTypeId(charFullTypeId) +
                  "_Des_InGame";
            if (global::LanguageManager.ContainsKey(key))
            {
                return global::LanguageManager.GetValue(key);
            }

            return GetPlaneCharAttrDes(charFullTypeId);
        }

        /// <summary>
        /// Picks the "_Des_Self" or "_Des_Other" suffix and tries it on the full id, then on the
        /// type id. The second key is passed to GetValue without a ContainsKey check.
        /// </summary>
        public static string GetPlaneCharAddrDesInGame(string charFullTypeId, bool self)
        {
            //charFullTypeId + Des_InGame || charFullTypeId + Des_self
            // Des_Self  Des_Other 区分
            var key = charFullTypeId + (self ? "_Des_Self" : "_Des_Other");
            if (global::LanguageManager.ContainsKey(key))
            {
                return global::LanguageManager.GetValue(key);
            }

            key = CfgDataCollection.GetPlaneCharacterCfgData().GetTypeIdByFullTypeId(charFullTypeId) +
                  (self ? "_Des_Self" : "_Des_Other");
            return global::LanguageManager.GetValue(key);
        }


        /// <summary>
        /// Tries the full id plus "_Des", then the full id plus "_Des_Self", and only then the type
        /// id plus "_Des"; the type id with "_Des_Self" is not tried.
        /// </summary>
        public static string GetPlaneCharAttrDes(string charFullTypeId)
        {
            //charFullTypeId + Des || charFullTypeId + Des_self
            var key = charFullTypeId + "_Des";
            var selfKey = charFullTypeId + "_Des_Self";

            if (global::LanguageManager.ContainsKey(key))
            {
                return global::LanguageManager.GetValue(key);
            }
            else if (global::LanguageManager.ContainsKey(selfKey))
            {
                return global::LanguageManager.GetValue(selfKey);
            }

            key = CfgDataCollection.GetPlaneCharacterCfgData().GetTypeIdByFullTypeId(charFullTypeId) + "_Des";
            return global::LanguageManager.GetValue(key);
        }


        /// <summary>
        /// Gives the same result as GetPlaneCharUnlockIcon. ToUpper uses the current culture's
        /// rules, so "a1" gives "Icon_A1".
        /// </summary>
        public static string GetPlaneCharIcon(string charTypeId)
        {
            return "Icon_" + charTypeId.ToUpper();
        }

        public static string GetPlaneCharIconInGame(string charTypeId)
        {
            return "Icon_GM_" + charTypeId.ToUpper();
        }

        public static string GetPlaneCharUnlockIcon(string charTypeId)
        {
            return "Icon_" + charTypeId.ToUpper();
        }

        /// <summary>
        /// This method and its Unlock variant build the same name, "Icon_" plus the enum name, as
        /// do the two Feature_Frame methods that follow.
        /// </summary>
        public static string GetPlaneCharQualityIcon(PlaneCharQuality quality)
        {
            return "Icon_" + quality;
        }

        public static string GetPlaneCharQualityUnlockIcon(PlaneCharQuality quality)
        {
            return "Icon_" + quality;
        }

        public static string GetPlaneCharQualityBg(PlaneCharQuality quality)
        {
            return "Feature_Frame_" + quality;
        }

        public static string GetPlaneCharQualityUnlockBg(PlaneCharQuality quality)
        {
            return "Feature_Frame_" + quality;
        }

        public static string GetPlaneCharQualityLockedBg()
        {
            return "Feature_Frame_Gray";
        }

        /// <summary>
        /// S quality has a single title background. Other qualities use "_02" for the last of
        /// totalCnt entries and "_01" for the rest, so B at index 2 of 3 gives "Sp_TitleBg_B_02"
        /// and at index 0 "Sp_TitleBg_B_01".
        /// </summary>
        public static string GetPlaneCharPreviewQualityBg(PlaneCharQuality quality, int index, int totalCnt)
        {
            if (quality == PlaneCharQuality.S)
            {
                return "Sp_TitleBg_" + quality;
            }

            return "Sp_TitleBg_" + quality + (index >= totalCnt - 1 ? "_02" : "_01");
        }

        /// <summary>
        /// Shows one coloured quality, or "first~last" when the list has several entries. An empty
        /// list throws on qualities[0], and a quality missing from charQualityColorDict throws as well.
        /// </summary>
        public static string GetPlaneCharSubSloatItemTips(PlaneCategory planeCategory)
        {
            string ret = "";
            var qualities = CfgDataCollection.GetPlaneCharacterMiscCfgData().GetPlaneCharQualities(planeCategory);
            var cnt = qualities.Count;
            // Only the first and last entries appear, so [C, B, A] gives the C and A spans joined
            // by "~" and B is left out.
            if (cnt == 1)
            {
                ret = string.Format("<color={0}>{1}</color>",
                    charQualityColorDict[qualities[0]], qualities[0]);
            }
            else
            {
                var charQ0 = string.Format("<color={0}>{1}</color>",
                    charQualityColorDict[qualities[0]], qualities[0]);
                var charQe = string.Format("<color={0}>{1}</color>",
                    charQualityColorDict[qualities[cnt - 1]], qualities[cnt - 1]);
                ret = charQ0 + "~" + charQe;
            }

            return ret;
        }

        /// <summary>
        /// Hex text colors per quality, holding the same RGB values as Blueprint_Color_C, _B, _A
        /// and _S (110, 110, 115 is #6E6E73) with full alpha.
        /// </summary>
        static Dictionary<PlaneCharQuality, string> charQualityColorDict = new Dictionary<PlaneCharQuality, string>()
        {
            { PlaneCharQuality.C, "#6E6E73FF" },
            { PlaneCharQuality.B, "#3755CDFF" },
            { PlaneCharQuality.A, "#D27D00FF" },
            { PlaneCharQuality.S, "#A000D7FF" },
        };

        /// <summary>
        /// Only replacement-card, blueprint-book and super-gold ids have a particle effect; every
        /// other id gets an empty string, and a null resId throws from StartsWith.
        /// </summary>
        public static string GetParticleName(string resId)
        {
            // 获取奖励预览物品的粒子特效， 参考  DescribeParticles
            if (resId.StartsWith("LTZHK_"))
            {
                return "UIEfx_BPcard";
            }

            // Must be tested before the "LTJZ_" prefix, which would otherwise turn this id into
            // "UIEfx_BPbookRY".
            if (resId == "LTJZ_RY")
            {
                return "UIEfx_BPbookSR";
            }

            // The text after "LTJZ_" is used as is except S, which becomes "SR": "LTJZ_B" gives
            // "UIEfx_BPbookB" and "LTJZ_S" gives "UIEfx_BPbookSR".
            if (resId.StartsWith("LTJZ_"))
            {
                var q = resId.Substring(5);
                return "UIEfx_BPbook" + (q == "S" ? "SR" : q);
            }

            if (resId == "CJJB")
            {
                return "UIEfx_SuperGold";
            }

            return string.Empty;
        }

        // SWM锦标赛合金头奖励
        public static string GetChampionsRewardIcon(string constType, bool usBig = false)
        {
            // usBig changes only the six JB trophy and medal names, adding "RW_". Diamond, the
            // three avatar ids and HonorCoin give the same name either way, and unknown types give
            // an empty string.
            if (constType == "diamond")
            {
                return usBig == false ? "RW_Icon_Diamond" : "RW_Icon_Diamond";
            }

            if (constType == "AV-202")
            {
                return usBig == false ? "Avatar_202" : "Avatar_202";
            }

            if (constType == "AV-203")
            {
                return usBig == false ? "Avatar_203" : "Avatar_203";
            }

            if (constType == "AV-204")
            {
                return usBig == false ? "Avatar_204" : "Avatar_204";
            }

            if (constType == "JB-1")
            {
                return usBig == false ? "ChampionsCup_GoldTrophy_2" : "RW_ChampionsCup_GoldTrophy_2";
            }

            if (constType == "JB-2")
            {
                return usBig == false ? "ChampionsCup_SilverTrophy_2" : "RW_ChampionsCup_SilverTrophy_2";
            }

            if (constType == "JB-3")
            {
                return usBig == false ? "ChampionsCup_BronzeTrophy_2" : "RW_ChampionsCup_BronzeTrophy_2";
            }

            if (constType == "JB-4")
            {
                return usBig == false ? "ChampionsCup_Medal_1" : "RW_ChampionsCup_Medal_1";
            }

            if (constType == "JB-5")
            {
                return usBig == false ? "ChampionsCup_Medal_2" : "RW_ChampionsCup_Medal_2";
            }

            if (constType == "JB-6")
            {
                return usBig == false ? "ChampionsCup_Medal_3" : "RW_ChampionsCup_Medal_3";
            }

            if (constType == "HonorCoin")
            {
                return "RW_Icon_HonorCoin";
            }

            return "";
        }

        /// <summary>
        /// Four skill types have their own icon; every other index, including unknown values, falls
        /// through to "Icon_GM_TX_2204".
        /// </summary>
        public static string GetInfiniteBattleBufIcon(int bufIndex)
        {
            if (bufIndex == (int)programs_buff_select_pb.PlaneSkillType.PlaneSkillAttack)
            {
                return "Icon_GM_TX_2200";
            }

            if (bufIndex == (int)programs_buff_select_pb.PlaneSkillType.PlaneSkillArmor)
            {
                return "Icon_GM_TX_2201";
            }

            if (bufIndex == (int)programs_buff_select_pb.PlaneSkillType.PlaneSkillEnery)
            {
                return "Icon_GM_TX_2202";
            }

            if (bufIndex == (int)programs_buff_select_pb.PlaneSkillType.PlaneSkillReload)
            {
                return "Icon_GM_TX_2203";
            }

            return "Icon_GM_TX_2204";
        }

        /// <summary>
        /// seasonId 12 and above is shown as "S", while 11 and below, zero and negatives included,
        /// is shown as its number, so 11 gives "11".
        /// </summary>
        public static string GetSeasonUseS11(int seasonId)
        {
            //修正注释，S1以及S11为淘汰赛类型则显示 没有1-11不包含11
            return seasonId > 11 ? "S" : seasonId.ToString();
        }

        /// <summary>
        /// The name is "BQ_&lt;id&gt;", with "_1" appended for dynamic emoji, so dynamic emoji 12
        /// gives "BQ_12_1". An id missing from the emoji config gives an empty string.
        /// </summary>
        public static string GetEmojiIcon(int emojiId)
        {
            var emojiData = CfgDataCollection.GetEmojiCfgData().GetEmojiDataById(emojiId);
            string icon = "BQ_" + emojiId;
            return emojiData == null ? string.Empty : (emojiData.IsDynamic ? icon + "_1" : icon);
        }

        public static string GetAirBaseSeasonLevelIcon(int levelId)
        {
            return string.Format("AirBase_Level_{0}", levelId);
        }

        /// <summary>
        /// The sprite is chosen by bigLevel: NewBie, Team and any unlisted rank share the silver
        /// chest, and each higher rank moves one chest up the DZ series.
        /// </summary>
        public static string GetAirBaseSeasonLevelRewardBox(int levelId, AirBaseSeasonBigLevel bigLevel)
        {
            switch (bigLevel)
            {
                case AirBaseSeasonBigLevel.NewBie:
                case AirBaseSeasonBigLevel.Team:
                return "RW_DZ1_Silver_Chest";
                case AirBaseSeasonBigLevel.Captain:
                return "RW_DZ2_Gold_Chest";
                case AirBaseSeasonBigLevel.Instructor:
                return "RW_DZ3_Magical_Chest";
                case AirBaseSeasonBigLevel.Wing:
return "RW_DZ4_Huge_Chest";
case AirBaseSeasonBigLevel.Major:
 return "RW_DZ5_Epic_Chest";
 case AirBaseSeasonBigLevel.Colonel:
 return "RW_DZ6_Legendary_Chest";
 case AirBaseSeasonBigLevel.Ace:
 return "RW_DZ7_Super_Magical_Chest";
 default:
 
 return "RW_DZ1_Silver_Chest";
 }
 }
        
        /// <summary>
        /// Only Mixing, Ironworks and ElBase_oil have an "_02" empty-state bubble; the other listed
        /// types ignore isEmpty, and unlisted types give an empty string.
        /// </summary>
        public static string GetAirbaseOutputBubbleIcon(AirbaseFacilityType facilityType, bool isEmpty)
        {
            switch (facilityType.GetFacilityCommonType())
            {
                case AirbaseFacilityCommonType.Mixing:

                    if (isEmpty)
                        return "Icon_AirBase_Spar_02";
                    return "Icon_AirBase_Spar";
                case AirbaseFacilityCommonType.Ironworks:

                    if (isEmpty)
                        return "Icon_AirBase_Steel_02";
                    return "Icon_AirBase_Steel";
                case AirbaseFacilityCommonType.ElBase_oil:

                    if (isEmpty)
                        return "Icon_AirBase_Oil_02";
                    return "Icon_AirBase_Oil";
                case AirbaseFacilityCommonType.ElBase_gold:
                    return "Icon_Gold";
                case AirbaseFacilityCommonType.elBase_chip:
                    return "Icon_Chip_2";
                case AirbaseFacilityCommonType.ElBase_parts:

                    return "Parts_Random_04";
                case AirbaseFacilityCommonType.ElBase_spar:
                    return "PM_Random_2";
                default: break;
            }

            return string.Empty;
        }

        /// <summary>
        /// day is inserted directly, so 3 gives "Icon_Worker_3days"; GetRewardIcon uses this for
        /// "JZGR" rewards.
        /// </summary>
        public static string GetAirbaseIapWorkerIcon(int day)
        {
            return $"Icon_Worker_{day}days";
        }

        /// <summary>
        /// Builds "&lt;base&gt;_&lt;modelNum&gt;" from _airbaseFacilityIconBaseName, so Radar with
        /// model 2 gives "Build_zhihuibu_2"; types without a base name give an empty string.
        /// </summary>
        public static string GetAirbaseFacilityIcon(AirbaseFacilityCommonType commonType, int modelNum)
        {
            string prefix;
            if (_airbaseFacilityIconBaseName.TryGetValue(commonType, out prefix))
            {
                // These two types return the base name with no number, whatever modelNum is.
                if (commonType == AirbaseFacilityCommonType.Hangar ||
                    commonType == AirbaseFacilityCommonType.Missilestation) // 这两个建筑没有 _n 的模型 直接返回就行
                {
                    return prefix;
                }

                return $"{prefix}_{modelNum}";
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Base sprite names for GetAirbaseFacilityIcon; a facility type needs an entry here to get
        /// any building sprite.
        /// </summary>
        private static readonly Dictionary<AirbaseFacilityCommonType, string> _airbaseFacilityIconBaseName =
            new Dictionary<AirbaseFacilityCommonType, string>()
            {
                {AirbaseFacilityCommonType.Radar, "Build_zhihuibu"},
                {AirbaseFacilityCommonType.Warehouse, "Build_cangku"},
                {AirbaseFacilityCommonType.Powerstation, "Build_fadianchang"},
                {AirbaseFacilityCommonType.Rotary, "Build_fandaoxitong"},
                {AirbaseFacilityCommonType.AntiAircraftGun, "Build_fkdd"},
                {AirbaseFacilityCommonType.Patriot, "Build_FKP"},
                {AirbaseFacilityCommonType.Ironworks, "Build_gangcai"},
                {AirbaseFacilityCommonType.Hangar, "Build_hangmu"},
                {AirbaseFacilityCommonType.AntiAirRadar, "Build_hudunFDQ"},
                {AirbaseFacilityCommonType.Anti_airGun, "Build_jianongpao"},
                {AirbaseFacilityCommonType.Enhance, "Build_jiguang"},
                {AirbaseFacilityCommonType.Missilestation, "Build_FYJK"},
                {AirbaseFacilityCommonType.ElBase_gold, "Build_jinbijidi"},
                {AirbaseFacilityCommonType.Cannon, "Build_jinfangpao"},
                {AirbaseFacilityCommonType.Mixing, "Build_jingshi"},
                {AirbaseFacilityCommonType.Commandcenter, "Build_leida"},
                {AirbaseFacilityCommonType.ElBase_parts, "Build_lingjianjidi"},
                {AirbaseFacilityCommonType.AntiShipRadar, "Build_shanghaiQHQ"},
                {AirbaseFacilityCommonType.elBase_chip, "Build_xinpianjidi"},
                {AirbaseFacilityCommonType.ElBase_oil, "Build_shiyou"},
                {AirbaseFacilityCommonType.ElBase_spar, "Build_yuangxinyanjiusuo"},
                {AirbaseFacilityCommonType.Charger, "Build_zidongweixiuzhan"},
                {AirbaseFacilityCommonType.Towera, "Build_jiaguZZ"},
                {AirbaseFacilityCommonType.Towerb, "Build_yunbaodan"},
                {AirbaseFacilityCommonType.AntiVehicleGun, "Build_diancipao"},
                {AirbaseFacilityCommonType.Hunter, "Build_wurenji"},
            };

        /// <summary>
        /// The facility type is reduced to its common type first, so every variant of a common type
        /// shares one icon; unlisted types give an empty string.
        /// </summary>
        public static string GetAirbaseFacilityRadarIcon(AirbaseFacilityType facilityType)
        {
            switch (facilityType.GetFacilityCommonType())
            {
                case AirbaseFacilityCommonType.Radar:
                    return "Icon_AirBase_zhb";
                case AirbaseFacilityCommonType.Patriot:
                    return "Icon_AirBase_fkp";
                case AirbaseFacilityCommonType.AntiAircraftGun:
                    return "Icon_AirBase_fkdd";
                case AirbaseFacilityCommonType.Rotary:
                    return "Icon_AirBase_fdxt";
                case AirbaseFacilityCommonType.AntiShipRadar:
                    return "Icon_AirBase_shjcq";
                case AirbaseFacilityCommonType.Cannon:
                    return "Icon_AirBase_jfp";
                case AirbaseFacilityCommonType.Enhance:
                    return "Icon_AirBase_jg";
                case AirbaseFacilityCommonType.AntiAirRadar:
                    return "Icon_AirBase_hdfsq";
                case AirbaseFacilityCommonType.Anti_airGun:
                    return "Icon_AirBase_jnp";
                case AirbaseFacilityCommonType.Towerb:
                    return "Icon_AirBase_ybd";
                case AirbaseFacilityCommonType.AntiVehicleGun:
                    return "Icon_AirBase_dcp";
                case AirbaseFacilityCommonType.Towera:
                    return "Icon_AirBase_jgzz";
                case AirbaseFacilityCommonType.Charger:
                    return "Icon_AirBase_zdwxz";
                case AirbaseFacilityCommonType.Hunter:
                    return "Icon_AirBase_fcwrj";
                default:
                    break;
            }

            return string.Empty;
        }

        /// <summary>
        /// The four KJJD cup ids, which also appear in both icon tables, map to numbered buff
        /// sprites; any other id gives an empty string.
        /// </summary>
        public static string GetAirbaseCupBuffIcon(string cupId)
        {
            switch (cupId)
            {
                case "KJJD_001":
                    return "Buff_SJJB_1";
                case "KJJD_002":
                    return "Buff_SJJB_2";
                case "KJJD_003":
                    return "Buff_SJJB_3";
                case "KJJD_004":
                    return "Buff_SJJB_4";
                default:
                    break;
            }

            return string.Empty;
        }

        /// <summary>
        /// Uses the enum member's name, so renaming a FunctionUnlockType member changes the sprite
        /// name it needs.
        /// </summary>
        public static string GetUnLockIcon(FunctionUnlockType unLockType)
        {
            return string.Format("UnLockIcon_{0}", unLockType);
        }
    }
}
