/*
 * Game-wide definitions for rewards, airbase facilities, resource ids and equipment.
 * RewardContentItem turns a server reward string of the form id:amount into a k1 category key, a
 * k2 item key, an amount and an optional extraTag, running k2 through ResHelper.UnifyResId on most
 * paths. AirbaseFacilityTypeUtils packs and unpacks facility ids as cfgId * 100 + number and
 * derives a common type from the cfgId. ResId gathers resource id constants and lookups over them,
 * EquipmentRecordIndexDetail splits an underscore-separated equipment index, and the comparer
 * structs give enum-keyed collections equality based on the integer value.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

namespace Dravinix
{
    #region CLASSIC
    /// <summary>
    /// 奖励物品项
    /// </summary>
    [Serializable]
    public class RewardContentItem {
        public RewardExtraType ExtraType { get; set; }
        public string resId;
        public string k1;
        public string k2;
        public int amount;
        public int useTime;
        // 额外标记：目前主要是战报道具使用，需要传入额外数据给战报
        public string extraTag;

        /// <summary>
        /// Builds an item from keys that are already known. resId is set to empty, useTime stays 0,
        /// and tag defaults to an empty string rather than null.
        /// </summary>
        public RewardContentItem(string key1, string key2, int amt, string tag="") {
            this.k1 = key1;
            this.k2 = key2;
            this.amount = amt;
            this.extraTag = tag;
            resId = string.Empty;
        }

        /// <summary>
        /// Parses a server reward string. The part before the first ':' is resId, and the second
        /// part, when present and non-empty, is the amount. A null or empty string sets only k1, to
        /// empty, and leaves amount at 0 and the other strings null.
        /// </summary>
        public RewardContentItem(string rewardStr) {
            // 分辨后台给的类型标记做进一步解析
            if (!string.IsNullOrEmpty(rewardStr)) {
                string[] vals = rewardStr.Split(':');
                int varLen = vals.Length;
                resId = vals[0];
                // 特殊对抗战报道具结果
                if(resId.StartsWith("ExResult_")) {
                    // For example, "ExResult_abc:5" gives k2 "abc", extraTag "ExResult" and amount
                    // 5. This branch leaves k1 null and skips UnifyResId. It requires a numeric
                    // second part, because without one the indexing or int.Parse throws.
                    k2 = resId.Substring("ExResult_".Length);
                    extraTag = "ExResult";
                    amount = int.Parse(vals[1]);
                } else {
                    // A '-' anywhere in resId selects the KEY_1-KEY_2 form below; without one,
                    // prefix matching on '_' decides the keys.
                    string[] keys = resId.Split('-');
                    if (keys.Length == 1) {
                        // keys is re-split on '_', so keys[1] is the text after the first
                        // underscore. For example, "ExBZ_9_ID_1" gives keys[1] "9" and therefore
                        // k2 "9".
                        keys = resId.Split('_');
                        // KEY_1
                        if (resId.StartsWith("EQP_")) {
                            // 装备
                            k1 = "E";
                            // Substring keeps everything after the prefix, underscores included,
                            // unlike the keys[1] branches: "EQP_12_3" gives k2 "12_3".
                            k2 = resId.Substring("EQP_".Length);
                        } else if (resId.StartsWith("ExFJ_") || resId.StartsWith("FJ_")) {
                            // 飞机
                            k1 = "FJ";
                            k2 = keys[1];
                            // Both prefixes map to k1 "FJ", and only the Ex form gets a tag. Plain
                            // "FJ_" gets an empty tag rather than null.
                            extraTag = resId.StartsWith("ExFJ_") ? "ExFJ" : "";
                        }
                        else if (resId.StartsWith("ExBZ_")) {
                            // 防具 "ExBZ_9_ID_1" // 运营活动奖励特征 以"Ex"开头
                            k1 = "BZ";
                            k2 = keys[1];
                            extraTag = "ExBZ";
                        } else if (resId.StartsWith("ExBp_")) {
                            // 蓝图 "ExBp_1_LV_1" // 运营活动奖励特征 以"Ex"开头
                            k1 = "LT";
                            k2 = keys[1];
                            extraTag = "ExBp";
                        } else if (resId.StartsWith("ExRes_")) {
                            k1 = "R";
                            // 6 and 7 are the lengths of "ExRes_" and "ExMail_", so k2 is the rest
                            // of resId after the prefix.
                            k2 = resId.Substring(6);
                            extraTag = "ExRes";
                        } else if (resId.StartsWith("ExMail_")) {
                            k1 = "R";
                            k2 = resId.Substring(7);
                            extraTag = "ExMail";
                        } else if (resId.StartsWith("BP_")) {
                            // 蓝图 战斗结算奖励  "BP_1_LV_1"
                            k1 = "BP";
                            k2 = keys[1];
                        } else if (resId.StartsWith("chest_")) {
                            k1 = "chest";
                            k2 = keys[1];
                        } else if (resId.StartsWith("VIP_")) {
                            k1 = "VIP";
                            k2 = keys[1];
                        } else if (resId.StartsWith("W_")) {
                            k1 = "ZD"; // 直接返回直升机
                            k2 = keys[1];
                        } else {
                            // Any other id, with or without underscores, is taken as a resource.
                            // For example, "gold:100" gives k1 "R", k2 "gold" and amount 100.
                            k1 = "R";
                            k2 = resId;
                        }
                    } else {  // KEY_1-KEY_2  //注意：切勿混乱构造KEY结构，出现，装备，飞机，碎片都多结构定义的混乱的情况
                        // k1 starts as the text before the first '-' and is then rewritten for
                        // each case. For example, "plane-5" becomes k1 "FJ" and k2 "5".
                        k1 = keys[0];
                        switch (k1) {
                            case "plane":
                                k1 = "FJ";
                                k2 = keys[1];
                                break;
                            case "DD": // 点点积分, 覆盖掉PYTHON 传上来的信息
                            case "JP": // 点点积分, 覆盖掉PYTHON 传上来的信息
                            case "ZD":  //直升机积分
                                // keys[1] must have at least two characters, or Substring throws.
                                // k1 keeps its original value in these cases.
                                k2 = keys[1].Substring(2); // 去掉点点 占位字头
                                break;
                            case "JS": // 飞机经验
                            case "GC": // 飞机经验
                            case "SY": // 飞机经验
                            case "AirBaseTechPoint":
                            case "GHostHouseKey":
                            case "KJJD_001":
                            case "KJJD_002":
                            case "KJJD_003":
                            case "KJJD_004":
                                // These ids are kept whole as resources: the full resId, dash
                                // included, becomes k2 under k1 "R".
                                k1 = "R";
                                k2 = resId;
                                break;
                            default:
                                // Marker forms take the third part. For example, "BP-LV-3" gives
                                // k1 "BP" and k2 "3"; with no third part, k2 becomes empty.
                                if (keys[1] == "LV" || keys[1] == "ID" || keys[1] == "RND") {
                                    this.k2 = keys.Length > 2 ? keys[2] : string.Empty;
                                } else if (k1.Equals("BQ") || k1.Equals("ExEmoji_BQ")) {
                                    if(k1.Equals("ExEmoji_BQ")) {
                                        k1 = "BQ";
                                        extraTag = "ExEmoji";
                                    }
                                    // Emoji keys may hold a second dash. "BQ-1-2" gives k2 "1-2",
                                    // and "ExEmoji_BQ-1" gives k1 "BQ", k2 "1" and extraTag
                                    // "ExEmoji". Any parts past the third are dropped.
                                    k2 = keys.Length > 2 ? keys[1] + "-" + keys[2] : keys[1];
                                } else {
                                    // For example, "X-7" gives k2 "7", and any parts after the
                                    // second are ignored.
                                    this.k2 = keys[1];
                                } 
                                break;
                        }

                        // 加速卡特殊处理
                        if (k1 == "AV" && keys.Length > 2) {
                            // This runs after the switch, so it sees the final k1. For example,
                            // "AV-202-30" falls to the default case with k2 "202" and then gets
                            // useTime 30. keys[2] must be numeric.
                            useTime = int.Parse(keys[2]);
                        }
                    }
                    // Every path except ExResult, in both the '-' and '_' forms, normalises k2
                    // here before the amount is read.
                    this.k2 = ResHelper.UnifyResId(k2);
                    // The amount stays 0 when there is no second part or it is empty, as in "gold"
                    // or "gold:". A non-numeric value makes int.Parse throw.
                    if (varLen > 1 && !string.IsNullOrEmpty(vals[1])) {
                        amount = int.Parse(vals[1]);
                    }
                }
            } else 
                this.k1 = string.Empty;
        }

        /// <summary>
        /// Shows only k1, k2, amount and extraTag; resId, useTime and ExtraType are not included.
        /// </summary>
        public override string ToString() {
            return string.Format("[ChestContentItem: k1={0}, k2={1}, amount={2}, extraTag={3}]", 
                    k1, k2, amount, extraTag);
        }
    }

    /// <summary>
    /// Buff id constants, numbered without gaps from 1001 to 1028 in declaration order.
    /// </summary>
    public class AirbaseBuffIdAlias
    {
        //======== > 防空
        //> 导弹buff
        public const int 防空导弹伤害加成 = 1001;
        public const int 防空导弹装甲加成 = 1002;
        public const int 防空导弹追踪加成 = 1003;
        //> 机炮buff
        public const int 防空炮伤害加成 = 1004;
        public const int 防空炮装甲加成 = 1005;
        public const int 防空炮射程加成 = 1006; // 机炮只有buff  没有调整项

        //======== > 进攻
        //> 导弹buff
        public const int 进攻飞机导弹伤害加成 = 1007;
        //> 机炮buff
        public const int 进攻飞机机炮伤害加成 = 1008;
        //> 炸弹buff 
        public const int 进攻飞机炸弹伤害加成 = 1009;

        //> 公共buff
        public const int 进攻飞机装甲加成 = 1010;
        public const int 进攻飞机抗导弹减免加成 = 1011;
        public const int 进攻飞机抗机炮减免加成 = 1012;
        public const int 进攻飞机敏捷加成 = 1013;
        public const int 进攻飞机速度加成 = 1014;       // 进攻飞机速度buff 

        public const int 进攻飞机导弹锁定距离加成 = 1015;   
        public const int 进攻飞机电子干扰加成 = 1016;

        public const int 降低进攻飞机导弹伤害 = 1017;
        public const int 降低进攻飞机机炮伤害 = 1018;
        public const int 降低进攻飞机炸弹伤害 = 1019;
        public const int 降低进攻飞机装甲 = 1020;
        public const int 降低进攻飞机抗导弹减免 = 1021;
        public const int 降低进攻飞机抗机炮减免 = 1022;
        public const int 降低进攻飞机敏捷 = 1023;
        public const int 降低进攻飞机速度 = 1024;

        // misc
        public const int 建设资源产量加成 = 1025; // 降低后俩个资源建筑的消耗
        public const int 赛季资源产量加成 = 1026; //赛季期间,俩个资源建筑产量buff
        public const int 掠夺建设资源加成 = 1027; // 降低攻击者掠夺建设资源

        public const int 进攻飞机炸弹装填速度加成 = 1028;
    }

    /// <summary>
    /// Facility ids pack a config id and an instance number as cfgId * 100 + number. The number
    /// must stay within 0 to 99 for the cfgId to be recoverable. Config ids in turn divide by 100
    /// to give a common type id.
    /// </summary>
    public static class AirbaseFacilityTypeUtils {
        // 判断某种设施类型是否为攻击设施
        public static bool IsAttackFacility(AirbaseFacilityType facilityType) {
            // This goes through GetFacilityCommonType, so config ids that map to Buff or
            // OptionalBuff are never attack facilities.
            var commonType = GetFacilityCommonType(facilityType);
            return IsAttackFacility(commonType);
        }
        public static bool IsAttackFacility(AirbaseFacilityCommonType facilityCommonType) {
            switch (facilityCommonType) {
                case AirbaseFacilityCommonType.GuardGun:
                case AirbaseFacilityCommonType.AntiAirGun:
                case AirbaseFacilityCommonType.AntiAirMissile:
                case AirbaseFacilityCommonType.LongRangeMissile:
                case AirbaseFacilityCommonType.Laser:
                case AirbaseFacilityCommonType.SuperCannon:
                    return true;
                default:
                    return false;
            }
        }

        // 判断某种设施类型是否有显示编号
        public static bool HasDisplayNumber(AirbaseFacilityType facilityType) {
            var commonType = GetFacilityCommonType(facilityType);
            return HasDisplayNumber(commonType);
        }
        /// <summary>
        /// Only the seven listed common types lack a number. Every other type has one, including
        /// Buff and OptionalBuff.
        /// </summary>
        public static bool HasDisplayNumber(AirbaseFacilityCommonType facilityType) {
            switch (facilityType) {
                case AirbaseFacilityCommonType.Defence1:
                case AirbaseFacilityCommonType.Defence2:
                case AirbaseFacilityCommonType.Defence3:
                case AirbaseFacilityCommonType.Defence4:
                case AirbaseFacilityCommonType.Defence5:
                case AirbaseFacilityCommonType.PowerStation:
                case AirbaseFacilityCommonType.Cup:
                    return false;
                default:
                    return true;
            }
        }

        // 解析设施配置和编号
        public static void ParseFacilityId(int facilityId, out int cfgId, out int number, out AirbaseFacilityType facilityType) {
            // For example, 50103 gives cfgId 501, number 3 and facilityType 501. The type is the
            // cfgId cast directly, whether or not the enum defines that value.
            cfgId = facilityId / 100;
            number = facilityId % 100;
            facilityType = (AirbaseFacilityType)cfgId;
        }
        // 获取设施对应编号
        public static int GetFacilityNumber(int facilityId, int limitCnt) {
            // The type is looked up from facilityId / 100, so types without a display number
            // return 0 whatever the id holds.
            if(!HasDisplayNumber(GetFacilityType(facilityId))) {
                return 0;
            }
            // When more than one instance is allowed, the number is the id's last two digits:
            // 50103 gives 3. With a limit of 1 or less, it is the cfgId's last two digits instead:
            // 50103 gives 501 % 100 = 1.
            if(limitCnt > 1) {
                return facilityId % 100;
            } else {
                return facilityId / 100 % 100;
            }
        }
        // 获取设施cfgId
        public static int GetFacilityCfgId(int facilityId) {
            return facilityId / 100;
        }
        // 获取设施id
        public static int GetFacilityId(int cfgId) {
            // Returns the id of a config's first instance: cfgId 501 gives 50101.
            return cfgId * 100 + 1;
        }
        // 获取设施id
        public static int GetFacilityId(AirbaseFacilityType type) {
            return GetFacilityId((int)type);
        }
        // 合成id
        public static int MakeDataId(int cfgId, int num) {
            // A num below 1, such as 0 or a negative value, is raised to 1. So MakeDataId(501, 0)
            // returns 50101, matching GetFacilityId(501).
            return cfgId * 100 + Mathf.Max(1, num);
        }
        // 获取设施类型
        public static AirbaseFacilityType GetFacilityType(int facilityId) {
            return (AirbaseFacilityType)GetFacilityCfgId(facilityId);
        }
        // 获取设施大类型
        public static AirbaseFacilityCommonType GetFacilityCommonType(int facilityId) {
            AirbaseFacilityType facilityType = GetFacilityType(facilityId);
            return GetFacilityCommonType(facilityType);
        }
        // 获取设施大类型
        public static AirbaseFacilityCommonType GetFacilityCommonType(AirbaseFacilityType facilityType) {
            // The common type id is the type divided by 100. A result from 200 to 299 maps to Buff
            // and one from 300 to 399 maps to OptionalBuff. For example, type 20105 gives 201 and
            // then Buff, while type 501 gives 5, which is cast straight to the common type.
            int facilityTypeId = (int)facilityType / 100;
            switch (facilityTypeId / 100) {
                case 2:
                return AirbaseFacilityCommonType.Buff;
                case 3:
                return AirbaseFacilityCommonType.OptionalBuff;
                default:
                return (AirbaseFacilityCommonType)facilityTypeId;
            }
        }
        // 获取大类型Id
        public static int GetCommonTypeId(int facilityCfgId) {
            // This is plain division with no Buff or OptionalBuff remapping, so 20105 yields 201
            // here even though GetFacilityCommonType reports Buff.
            return facilityCfgId / 100;
        }
        // 获取大类型Id
        public static int GetCommonTypeId(AirbaseFacilityType facilityType) {
            return GetCommonTypeId((int)facilityType);
        }
        // 是否相同的大类型
        public static bool IsSameCommonType(AirbaseFacilityType facilityType1, AirbaseFacilityType facilityType2) {
            // Compares the raw ids from GetCommonTypeId. Types 20105 and 20205 give 201 and 202
            // and count as different, even though both map to Buff.
            return GetCommonTypeId(facilityType1) == GetCommonTypeId(facilityType2);
        }
        // 是否外部建筑
        public static bool IsOutterRes(AirbaseFacilityCommonType commonType) {
            return commonType == AirbaseFacilityCommonType.GoldenFactory ||
                    commonType == AirbaseFacilityCommonType.ChipFactory ||
                    commonType == AirbaseFacilityCommonType.PartsFactory ||
                    commonType == AirbaseFacilityCommonType.ModulesFactory;
        }
        public static bool IsOutterRes(int facilityCfgId) {
            // Casts the raw common type id, so a cfgId counts as outer only when cfgId / 100
            // equals one of the four factory values.
            return IsOutterRes((AirbaseFacilityCommonType)GetCommonTypeId(facilityCfgId));
        }
    }

    /// <summary>
    /// Event codes grouped by range: 1 to 6 for kinds of destroyed unit, then 30, 50 and 100 for
    /// the wave, mission result and shot-down plane events.
    /// </summary>
    public class BattleEventsCode
    {
        //击毁AI飞机
        public const int UnitDestroy_AIPlane = 1;
        //击毁电子干扰车
        public const int UnitDestroy_RadarUnit = 2;
        //击毁氢气球
        public const int UnitDestroy_BalloonBomb = 3;
        //击毁高射炮
        public const int UnitDestroy_AAGun = 4;
        //击毁高射导弹
        public const int UnitDestroy_AAMissile = 5;
        //击毁无人机
        public const int UnitDestroy_Pilotless = 6;

        //通过波次
        public const int PassWave = 30;
        //打赢
        public const int MissionResult = 50;
        //击落空战飞机
        public const int ShootDownPlane = 100;
    }
    /// <summary>
    /// Resource id strings and helpers that classify them. Every comparison here is a
    /// case-sensitive string match.
    /// </summary>
    public static class ResId
    {
        public const string RES_Exp = "exp";
        public const string RES_Gold = "gold";
        public const string RES_Diamond = "diamond";
        public const string RES_A1 = "A1";
        public const string RES_A2 = "A2";
        public const string RES_A3 = "A3";
        public const string RES_B1 = "B1";
        public const string RES_B2 = "B2";
        public const string RES_B3 = "B3";
        public const string RES_C1 = "C1";
        public const string RES_C2 = "C2";
        public const string RES_C3 = "C3";
        public const string RES_D1 = "D1";
        public const string RES_D2 = "D2";
        public const string RES_D3 = "D3";

        public const string RES_AX = "AX";  //超时空加速器
        public const string RES_T1 = "T1";  //高级战术技巧
        public const string RES_XP = "XP";  //武器经验

        public const string RES_P1 = "P1";
        public const string RES_P2 = "P2";
        public const string RES_P3 = "P3";
        public const string RES_P4 = "P4";
        public const string RES_P5 = "P5";
        public const string RES_P6 = "P6";

        public const string RES_MoneyT = "moneyT";//加速道具话费
        public const string RES_CJJB = "CJJB";// 超级蓝图（万能卡）
        public const string RES_LTZHK_C = "LTZHK_C";
        public const string RES_LTZHK_B = "LTZHK_B";
        public const string RES_LTZHK_A = "LTZHK_A";
        public const string RES_LTZHK_S = "LTZHK_S";
        public const string RES_LTJZ_C = "LTJZ_C";
        public const string RES_LTJZ_B = "LTJZ_B";
        public const string RES_LTJZ_A = "LTJZ_A";
        public const string RES_LTJZ_S = "LTJZ_S";
        public const string RES_LTJZ_RY = "LTJZ_RY"; //熟练度
        public const string RES_LT_RY = "LT_RY"; //熟练度

        public const string RES_CML_R1AVATAR = "AV-202";
        public const string RES_CML_R2AVATAR = "AV-203";
        public const string RES_CML_R3AVATAR = "AV-204";
        public const string RES_CML_R1JB = "JB-1";
        public const string RES_CML_R2JB = "JB-2";
        public const string RES_CML_R3JB = "JB-3";
        public const string RES_CML_R4JB = "JB-4";
        public const string RES_CML_R5JB = "JB-5";
        public const string RES_CML_R6JB = "JB-6";
        public const string RES_INFINITEBATTLE_SEASONSCORE = "infiniteScore";            //排名赛赛季积分
        public const string RES_CKey = "CKey"; // ckey抢矿入口钥匙
        public const string RES_GC = "GC";
        public const string RES_SY = "SY";
        public const string RES_JS = "JS";

        public const string RES_GC_OverLimit = "GC-OL";
        public const string RES_SY_OverLimit = "SY-OL";
        public const string RES_JS_OverLimit = "JS-OL";

        public const string RES_JZGR = "JZGR";     // 气氛值道具
        public const string RES_AirbaseTech = "AirbaseTech";   // 基地科研
        public const string RES_AirbaseTechPoint = "AirBaseTechPoint"; // 基地科研点数
        public const string AirbaseSeasonScore = "AirbaseSeasonScore"; // 基地赛季积分

        public const string AirbaseChallengeCoin = "ChallengeCoin"; // 挑战币

        public const string MK_LV = "MK-LV";   // X系列蓝图
        public const string LJ_LV_1 = "LJ-LV-1";   // X系列飞机1级
        public const string LJ_LV_2 = "LJ-LV-2";   // X系列飞机2级
        public const string LJ_LV_3 = "LJ-LV-3";   // X系列飞机3级

        public const string GHostHouseKey = "GHostHouseKey";  // 抢矿活动入场钥匙
        public const string KJJD_001 = "KJJD_001";  // 科技竞赛个人-青铜
        public const string KJJD_002 = "KJJD_002";  // 科技竞赛个人-铂金
        public const string KJJD_003 = "KJJD_003";  // 科技竞赛个人-白银
        public const string KJJD_004 = "KJJD_004";  // 科技竞赛个人-黄金

        public const string KeyBonusStar = "KeyBonusStar";// 开箱必中道具
        public const string KeyBonusCount = "KeyBonusCount";
        public const string HonorCoin = "HonorCoin"; // 沉家浜荣誉积分

        /// <summary>
        /// The string id ends with the numeric id declared next to it: 247 here and 995 for the
        /// fragment.
        /// </summary>
        public const string SeasonLotteryScore = "_R-247";
        public const int SeasonLotteryScoreId = 247;

        public const string SeasonLotteryFragment = "_R-995";
        public const int SeasonLotteryFragmentId = 995;

        /// <summary>
        /// Filled once by the static constructor and not changed afterwards in this class;
        /// IsMoneyResource only reads it.
        /// </summary>
        private static HashSet<string> _moneyResIds;
        static ResId() {
            // Besides the constants, the set holds the extra short ids "g", "JB", "d", "ZS", "P7"
            // and "P8", so these also count as money.
            _moneyResIds = new HashSet<string> {
                "g", "JB", RES_Gold,
                "d", "ZS", RES_Diamond,
                RES_T1, RES_XP,
                RES_A1, RES_A2, RES_A3,
                RES_B1, RES_B2, RES_B3,
                RES_C1, RES_C2, RES_C3,
                RES_D1, RES_D2, RES_D3,
                RES_P1, RES_P2, RES_P3, RES_P4, RES_P5, RES_P6, "P7", "P8",
                RES_JS, RES_GC, RES_SY
            };
        }

        // 获取图纸卡对应的飞机类型
        public static string GetBlueprintCardId(PlaneCategory category) {
            // Only C, B, A and S have cards; any other category, including None, gives an empty
            // string.
            switch(category) {
                case PlaneCategory.C:
                return RES_LTZHK_C;
                case PlaneCategory.B:
                return RES_LTZHK_B;
                case PlaneCategory.A:
                return RES_LTZHK_A;
                case PlaneCategory.S:
                return RES_LTZHK_S;
            }
            return string.Empty;
        }

        // 根据图纸卡获取飞机类型
        public static PlaneCategory GetRelatedPlaneCategory(string resId) {
            // The LTJZ_ and LTZHK_ ids of a grade both map to the same category, so this reverses
            // GetBlueprintCardId. Any other id, CJJB included, gives None.
            switch(resId) {
                case RES_LTJZ_C: case RES_LTZHK_C:
                return PlaneCategory.C;
                case RES_LTJZ_B: case RES_LTZHK_B:
                return PlaneCategory.B;
                case RES_LTJZ_A: case RES_LTZHK_A:
                return PlaneCategory.A;
                case RES_LTJZ_S: case RES_LTZHK_S:
                return PlaneCategory.S;
            }
            return PlaneCategory.None;
        }

        // 判定是否蓝图相关道具
        public static bool IsBlueprintProp(string resId) {
            if (string.IsNullOrEmpty(resId)) return false;
            // A null or empty id returns false before StartsWith is called. Any LTZHK_ or LTJZ_
            // prefix counts, not only the declared grades, and so does the CJJB card.
            return resId.StartsWith("LTZHK_") || resId.StartsWith("LTJZ_") || resId == RES_CJJB;
        }

        // 获取空军基地奖杯道具
        public static string GetAirbaseCupResId(int facilityCfgId) {
            // Maps the four cup config ids to their KJJD ids; any other cfgId gives an empty
            // string.
            switch(facilityCfgId) {
                case (int)AirbaseFacilityType.Cup1: return ResId.KJJD_001;
                case (int)AirbaseFacilityType.Cup2: return ResId.KJJD_002;
                case (int)AirbaseFacilityType.Cup3: return ResId.KJJD_003;
                case (int)AirbaseFacilityType.Cup4: return ResId.KJJD_004;
                default: return string.Empty;
            }
        }

        // 是否金币相关资源
        public static bool IsMoneyResource(string resId) {
            // Checks for exact membership in _moneyResIds, so "gold" counts as money but "Gold"
            // and "gold-1" do not.
            return _moneyResIds.Contains(resId);
        }
        
        // 是否表情或表情相关头像
        public static bool IsEmojiOrAvatar(string resId) {
            // Unlike IsBlueprintProp, this has no null check, so resId must not be null. It
            // matches only the dash forms: "AV-202" matches, but "ExEmoji_BQ-1" does not.
            return resId.StartsWith("BQ-") || resId.StartsWith("AV-");
        }
        // Named by the game's files; not listed above.
        public const string XP = RES_XP;
        /// <summary>
        /// These aliases share their values with the constants they name, so either spelling
        /// compares equal.
        /// </summary>
        public const string T1 = RES_T1;
        public const string gold = RES_Gold;
        public const string JS = RES_JS;
        public const string SY = RES_SY;
        public const string GC = RES_GC;
        public const string ChallengeCoin = AirbaseChallengeCoin;
    }
    #endregion   

    #region CUSTOM FX TYPE

    /// <summary>
    /// The parsed form of an equipment index string, which is either code_level or
    /// code_level_idx_effect_nature. Instances are created only through DissectToDetail.
    /// </summary>
    public class EquipmentRecordIndexDetail
    {
        //指定的ID值
        public string fullIdx;
        //基本ID
        public string code;
        //等级
        public int level;
        //在同等级下的排雷
        public int idxInLevel;
        //效果数值标记
        public int effectIdx;
        //性质数值标记
        public EquipmentNature nature;

        public EquipmentType equipType;

        /// <summary>
        /// Set to true only after every parsing step has succeeded.
        /// </summary>
        public bool isValid;

        private EquipmentRecordIndexDetail() { }

        public static EquipmentRecordIndexDetail DissectToDetail(string equipmentIndex)
        {
            // The result is returned even when parsing fails, so callers must check isValid rather
            // than expect null or an exception.
            var ret = new EquipmentRecordIndexDetail();
            try
            {
                // For example, "EQ_3_2_5_1" gives code "EQ", level 3, idxInLevel 2, effectIdx 5
                // and nature 1, while "EQ_3" sets only code and level.
                string[] strArr = equipmentIndex.Split('_');
                ret.fullIdx = equipmentIndex;
                ret.code = strArr[0];
                // level and effectIdx use int.Parse, so bad text fails the whole parse. idxInLevel
                // and nature use TryParse and fall back to 0.
                ret.level = int.Parse(strArr[1]);
                // Once a third part exists, five parts are required; with three or four parts, the
                // index lookups throw.
                if(strArr.Length > 2)
                {
                    int.TryParse(strArr[2], out ret.idxInLevel);
                    ret.effectIdx = int.Parse(strArr[3]);
                    var natureId = 0;
                    int.TryParse(strArr[4], out natureId);
                    ret.nature = (EquipmentNature) natureId;
                }

                ret.equipType = EquipmentUtils.GetEquipmentType(ret.code);
                ret.isValid = true;
            }
            catch(Exception e)
            {
                // This catch is reached by null input, a missing or non-numeric level, or too few
                // parts. The error is logged, isValid stays false, and any fields set before the
                // failure keep their values.
                Debug.LogError("错误的装备id : " + equipmentIndex);
                Debug.LogException(e);
            }
            return ret;
        }
    }

    #endregion

    

    /// <summary>
    /// Compares by enum value and hashes by the underlying int, so equal values always hash alike.
    /// The same pattern repeats for each enum below. As a struct with no fields, every instance,
    /// including default, behaves the same.
    /// </summary>
    public struct TechPropertyTypeComparer : IEqualityComparer<TechPropertyType> {
        public bool Equals(TechPropertyType x, TechPropertyType y) {
            return x == y;
        }

        public int GetHashCode(TechPropertyType x) {
            return (int)x;
        }
    }

    public struct PlaneAttrTypeComparer : IEqualityComparer<PlaneAttrType> {
        public bool Equals(PlaneAttrType x, PlaneAttrType y) {
            return x == y;
        }

        public int GetHashCode(PlaneAttrType x) {
            return (int)x;
        }
    }

    public struct PlaneCategoryComparer : IEqualityComparer<PlaneCategory> {
        public bool Equals(PlaneCategory x, PlaneCategory y) {
            return x == y;
        }

        public int GetHashCode(PlaneCategory x) {
            return (int)x;
        }
    }

    public struct PlaneNatureComparer : IEqualityComparer<PlaneNature> {
        public bool Equals(PlaneNature x, PlaneNature y) {
            return x == y;
        }

        public int GetHashCode(PlaneNature x) {
            return (int)x;
        }
    }

    public struct EquipmentNatureComparer : IEqualityComparer<EquipmentNature> {
        public bool Equals(EquipmentNature x, EquipmentNature y) {
            return x == y;
        }

        public int GetHashCode(EquipmentNature x) {
            return (int)x;
        }
    }

    public struct EquipmentEffectComparer : IEqualityComparer<EquipmentEffect> {
        public bool Equals(EquipmentEffect x, EquipmentEffect y) {
            return x == y;
        }

        public int GetHashCode(EquipmentEffect x) {
            return (int)x;
        }
    }

    public struct WeaponPropertyTypeComparer : IEqualityComparer<WeaponPropertyType> {
        public bool Equals(WeaponPropertyType x, WeaponPropertyType y) {
            return x == y;
        }
        public int GetHashCode(WeaponPropertyType x) {
            return (int)x;
        }
    }

    /// <summary>
    /// Two TutorialStage values are equal exactly when their integer values are equal.
    /// </summary>
    public struct TutorialStageComparer : IEqualityComparer<TutorialStage> {
        public bool Equals(TutorialStage x, TutorialStage y) {
            return x == y;
        }

        public int GetHashCode(TutorialStage x) {
            return (int)x;
        }
    }
}
