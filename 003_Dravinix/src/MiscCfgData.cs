/*
 * Holds game-wide tuning values loaded by reflection from the miscCfg JSON object. Each public
 * property whose name matches a key gets that key's value, converted to the property's type by
 * DravinixExtensions.ConvertToBaseType. The property list is captured once in the static
 * constructor and reused by every Load. A missing key or a failed conversion is logged for that
 * property alone and the loop carries on, so one bad entry leaves only that property at its old
 * value. GetThemePlaneExperienceLevel is the one method that chooses among the loaded values.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Dravinix;
using Dravinix.MiniJSON;
using Debug = UnityEngine.Debug;

namespace Dravinix
{
    /// <summary>
    /// Every property starts at its type's zero value (0, 0f, false or null), except
    /// WipeOutResScale. Each Load re-assigns only the keys present in the new JSON.
    /// </summary>
    public class MiscCfgData : TextCfgData
    {
        /// <summary>
        /// GetProperties() with no flags returns public instance and static properties, inherited
        /// ones included, so base-class properties appear in this array too.
        /// </summary>
        private static PropertyInfo[] _properties;

        /// <summary>
        /// A static constructor runs once before the type is first used, so the reflection cost is
        /// paid once rather than on every Load.
        /// </summary>
        static MiscCfgData()
        {
            _properties = typeof(MiscCfgData).GetProperties();
        }

        /// <summary>
        /// Like every private-setter property here, this is written only by Load through
        /// PropertyInfo.SetValue, from the JSON key with exactly the same name.
        /// </summary>
        public int Slot5Price { get; private set; }

        public int Slot6Price { get; private set; }

        public int UpgradeRwdDmd { get; private set; }

        /// <summary>
        /// The time and interval values are stored as plain ints. No unit conversion happens in
        /// this class.
        /// </summary>
        public int TeamBattleExpireTime { get; private set; }

        public int CheckOnlineInterval { get; private set; }

        public int DonationDuration { get; private set; }

        public int DonationRequestDuration { get; private set; }

        public int NewTeamDonationLimit { get; private set; }

        public int NewTeamRequestLimit { get; private set; }

        public int TeamBattleChangeInterval { get; private set; }

        public int MaxRwdTimesEveryDay { get; private set; }

        public int PvpWinRwdExp { get; private set; }
        
        /// <summary>
        /// 中秋礼包 钻石（赠送）
        /// </summary>
        public int FreeFestivalGiftDiamond { get; private set; }
        
        /// <summary>
        /// 中秋礼包 金币（赠送）
        /// </summary>
        public int FreeFestivalGiftGold { get; private set; }

        /// <summary>
        ///  归队声望补偿(每小时恢复)
        /// </summary>
        public int RecoveryReputationValue { get; private set; }

        /// <summary>
        /// 装备维修箱 初始血量
        /// </summary>
        public int EquipRepInitVolume { get; private set; }

        /// <summary>
        /// 装备维修箱 血量上限
        /// </summary>
        public int EquipRepMaxVolume { get; private set; }

        /// <summary>
        /// 装备维修箱 价格
        /// </summary>
        public int EquipRepPrice { get; private set; }

        /// <summary>
        ///  boss战宝箱
        /// </summary>
        public int MapBossBoxId { get; private set; }

        public int FirstShareRwdDiamond { get; private set; }

        /// <summary>
        /// 视频广告奖励
        /// </summary>
        public int VideoAdReward { get; private set; }

        /// <summary>
        /// 安卓每日免费钻石按钮显示控制 1:显示 0:不显示
        /// </summary>
        public bool FreeDiamondVisible { get; private set; }

        /// <summary>
        /// 改名道具价格
        /// </summary>
        public int ChangeNameDiamond { get; private set; }

        /// <summary>
        /// 聊天文本字数上限
        /// </summary>
        public int ChatTextLimit { get; private set; }

        /// <summary>
        /// 聊天文本行数上限
        /// </summary>
        public int ChatTextLineLimit { get; private set; }

        /// <summary>
        /// 通行证进度差异系数配置
        /// </summary>
        public int N1 { get; private set; }

        /// <summary>
        /// N2 to N5 load the same way as N1, each from a key with its own exact name.
        /// </summary>
        public int N2 { get; private set; }

        public int N3 { get; private set; }

        public int N4 { get; private set; }

        public int N5 { get; private set; }

        /// <summary>
        /// 通行证礼包的道具数量
        /// </summary>
        public int WeeklyBPGiftContentCnt { get; private set; }

        /// <summary>
        /// 通行证礼包
        /// </summary>
        public string WeeklyBPGiftContent { get; private set; }

        /// <summary>
        /// 首次领取等级宝箱的宝箱Id
        /// </summary>
        public int FirstChestId { get; private set; }

        /// <summary>
        /// 领取等级宝箱的等级Id
        /// </summary>
        public int Level1ChestId { get; private set; }

        /// <summary>
        /// 义体试用卡ID（教学引导用）
        /// </summary>
        public int TutorialRwdCKey { get; private set; }

        /// <summary>
        /// The public setter lets code outside this class change the value after Load, and the next
        /// Load overwrites it again if the key is present.
        /// </summary>
        public int SeasonManualLimit { get; set; }

        /// <summary>
        /// 战术系统
        /// </summary>
        public float AccPRAdd { get; private set; }
        
        /// <summary>
        /// VIP速通宝箱贡献值增长
        /// </summary>
        public float VipOpenChestAdd { get; private set; }
        
        /// <summary>
        /// 速通宝箱贡献值增长
        /// </summary>
        public float AccOpenChestAdd { get; private set; }
        /// <summary>
        /// 高级通行证进度增长
        /// </summary>
        public float AccBpDonateAdd { get; private set; }
        
        /// <summary>
        /// 手册通行证进度增长
        /// </summary>
        public float SeasonManualBpDonateAdd { get; private set; }
        
        
        /// <summary>
        /// These three have public setters, so runtime changes made elsewhere persist until the
        /// next Load that carries their keys.
        /// </summary>
        public int BombWeaponLimit { get; set; }
        
       public int AirBaseLimit { get; set; }
       public int AirbaseChangeEnemyTime { get; set; }

        /// <summary>
        /// 造装置最低等级界限
        /// </summary>
        public int UnlockBlueprintPropLv { get; set; }

        /// <summary>
        /// 解锁列外装酸界限
        /// </summary>
        public int SznManPlnAddLv { get; set; }

        /// <summary>
        /// 沙城战备战数量
        /// </summary>
        public int SznManTeamGiftCount { get; set; }
        /// <summary>
        /// 沙城战备战礼包
        /// </summary>
        public string SznManTeamGiftRwd { get; set; }
        
        public int LeagueMedalProgressLimit { get; private set; }
        


        /// <summary>
        /// 好友数量上限
        /// </summary>
        public int MaxFriendCount { get; private set; }

        /// <summary>
        /// 城市政权上限
        /// </summary>
        public int HoldMaxTerritoryCnt { get; private set; }

        /// <summary>
        /// Each of these reads its own key. A missing key only logs an error and leaves the value
        /// at 0 on the first load.
        /// </summary>
        public int InviteInterval { get; private set; }
        public int MaxBidCnt { get; private set; }
        public int MapInitPosNum { get; private set; }

        /// <summary>
        /// 改名解锁等级                
        /// </summary>
        public int UnlockChangeNameLimit { get; private set; }

        /// <summary>
        /// 商城改名解锁等级                
        /// </summary>
        public int UnlockShopLimit { get; private set; }

        /// <summary>
        /// 社交解锁等级                
        /// </summary>
        public int UnlockSocialLimit { get; private set; }

        /// <summary>
        /// 好友解锁等级                
        /// </summary>
        public int UnlockFriendLimit { get; private set; }

        /// <summary>
        /// 联盟解锁等级                
        /// </summary>
        public int UnlockGroupLimit { get; private set; }

        /// <summary>
        /// 城市领地解锁等级                
        /// </summary>
        public int UnlockTerritoryLimit { get; private set; }

        /// <summary>
        /// 无限战斗解锁等级                
        /// </summary>
        public int UnlockInfiniteBattleLimit { get; private set; }

        /// <summary>
        /// 实验室解锁等级                
        /// </summary>
        public int UnlockLabLimit { get; private set; }

        /// <summary>
        /// 地图解锁等级                
        /// </summary>
        public int UnlockPrototypeLimit { get; private set; }

        /// <summary>
        /// 1V1解锁等级                
        /// </summary>
        public int Unlock1v1 { get; private set; }

        /// <summary>
        /// 2v2解锁等级                
        /// </summary>
        public int Unlock2v2 { get; private set; }

        /// <summary>
        /// 4v4解锁等级                
        /// </summary>
        public int Unlock4v4 { get; private set; }

        /// <summary>
        /// 幽灵任务解锁等级                
        /// </summary>
        public int UnlockDrGhost { get; private set; }

        /// <summary>
        /// 转盘解锁等级                
        /// </summary>
        public int UnlockColSato { get; private set; }

        /// <summary>
        /// 战胜限时等级                
        /// </summary>
        public int UnlockLtGenVictor { get; private set; }

        /// <summary>
        /// Has no description of its own, but it loads by name like the neighbouring Unlock values.
        /// </summary>
        public int UnlockLimitedTimeAct { get; private set; }

        /// <summary>
        /// 每日任务解锁等级                
        /// </summary>
        public int UnlockDailyTaskLimit { get; private set; }

        /// <summary>
        /// 世界频道解锁等级
        /// </summary>
        public int WorldChatLev { get; private set; }

        public int ChallengeLev { get; private set; }

        /// <summary>
        /// 基地宝库解锁等级
        /// </summary>
        public int UnlockActC { get; private set; }

        /// <summary>
        /// 确保打击解锁等级
        /// </summary>
        public int UnlockActB { get; private set; }

        /// <summary>
        /// 全域作战解锁等级
        /// </summary>
        public int UnlockActA { get; private set; }

        public int UnlockActS { get; private set; }

        /// <summary>
        /// 多人副本I货币奖励                
        /// </summary>
        public float DM_Gold { get; private set; }

        /// <summary>
        /// 人机练习                
        /// </summary>
        public float DM_T1 { get; private set; }

        /// <summary>
        /// The DM_ values are floats, so ConvertToBaseType is asked for a float rather than an int
        /// for these keys.
        /// </summary>
        public float DM_A1 { get; private set; }
        public float DM_A2 { get; private set; }
        public float DM_A3 { get; private set; }
        public float DM_B1 { get; private set; }
        public float DM_B2 { get; private set; }
        public float DM_B3 { get; private set; }
        public float DM_C1 { get; private set; }
        public float DM_C2 { get; private set; }
        public float DM_C3 { get; private set; }
        public float DM_D1 { get; private set; }
        public float DM_D2 { get; private set; }
        public float DM_D3 { get; private set; }
        public float DM_TeamMoney { get; private set; }
        public float DM_JS { get; private set; }
        public float DM_GC { get; private set; }
        public float DM_SY { get; private set; }
        public float DM_AirbaseTime { get; private set; }

        /// <summary>
        /// 40钻石                
        /// </summary>
        public int CreateTeamDiamond { get; private set; }

        /// <summary>
        /// 10000金币                
        /// </summary>
        public int UpgradeTeamGold { get; private set; }

        /// <summary>
        /// 1000钻石                
        /// </summary>
        public int UpgradeTeamDiamond { get; private set; }

        /// <summary>
        /// Read from its own key, separate from UpgradeTeamDiamond. Load does not relate the two.
        /// </summary>
        public int UpgradeTeamDiamond2 { get; private set; }

        /// <summary>
        /// 最多20人                
        /// </summary>
        public int MaxTeamMembers { get; private set; }
        public int TeamBattleTimeoutInterval { get; private set; }

        /// <summary>
        /// 角色更换界限                                
        /// </summary>
        public int AccountReplaceLevel { get; private set; }

        /// <summary>
        /// 联盟图章下限                                
        /// </summary>
        public int TeamMedalRequireLimit { get; private set; }

        /// <summary>
        /// 联盟名称字数上限                                
        /// </summary>
        public int TeamNameCharacterLimit { get; private set; }

        /// <summary>
        /// 联盟简介字数上限                                
        /// </summary>
        public int TeamDescCharacterLimit { get; private set; }

        /// <summary>
        /// 玩家昵称字数上限                                
        /// </summary>
        public int UserAliasCharacterLimit { get; private set; }

        /// <summary>
        /// 邮件标题字数上限                        
        /// </summary>
        public int MailTitleMaxLength { get; private set; }

        /// <summary>
        /// Loaded by name like MailTitleMaxLength. Load does not check that the two limits are
        /// consistent with each other.
        /// </summary>
        public int MailContentMaxLength { get; private set; }

        /// <summary>
        ///  必须同意协议的渠道
        /// </summary>
        public string ForceOpenAgreementChannels { get; private set; }

        /// <summary>
        /// 击杀助手
        ///  点击击杀提示按钮后界面显示时间（秒）
        /// </summary>
        public int GroupMsgItemVisibleTime { get; private set; }

        /// <summary>
        /// 击杀某个玩家获得联盟贡献值的比值
        /// </summary>
        public int Kill2TeamMoneyRate { get; private set; }

        /// <summary>
        /// 每天击杀玩家所获得的最大联盟贡献值
        /// </summary>
        public int MaxKill2TeamMoney { get; private set; }

        /// <summary>
        /// 财源广进首次宝箱奖励
        /// </summary>
        public string GetFirstReward { get; private set; }

        /// <summary>
        /// String values such as this one are stored as the raw configured text, and no item or
        /// count format inside them is parsed here.
        /// </summary>
        public string InitBpProp { get; private set; }

        /// <summary>
        /// 解锁机体条件 (格子1)
        /// </summary>
        public string UnlockCharRequireSloat1 { get; private set; }

        /// <summary>
        /// 解锁机体条件 (格子2)
        /// </summary>
        public string UnlockCharRequireSloat2 { get; private set; }

        /// <summary>
        /// 解锁机体条件 (格子3)
        /// </summary>
        public string UnlockCharRequireSloat3 { get; private set; }

        /// <summary>
        /// 解锁机体条件 (格子4)
        /// </summary>
        public string UnlockCharRequireSloat4 { get; private set; }

        /// <summary>
        /// 更新机体条件
        /// </summary>
        public string UpdateCharRequire { get; private set; }

        /// <summary>
        /// 封锁机体条件
        /// </summary>
        public string LockCharRequire { get; private set; }

        /// <summary>
        /// 解锁机体条件 (科技研发进度) (格子1)
        /// </summary>
        public float UnlockCharRequireTechProgressSloat0 { get; private set; }

        /// <summary>
        /// 解锁机体条件 (科技研发进度) (格子2)
        /// </summary>
        public float UnlockCharRequireTechProgressSloat1 { get; private set; }


        /// <summary>
        /// 限时商品持续时间
        /// </summary>
        public int KeyBonusPkgDuration { get; private set; }

        /// <summary>
        /// 限时商品指定任务Id及对应奖励 (id_金币|钻石)
        /// </summary>
        public string KeyBonusPkgTargetAndRwd { get; private set; }

        /// <summary>
        /// 回归
        ///  回归奖励道具id_数量
        /// </summary>
        public string ReturnPopReward { get; private set; }

        /// <summary>
        /// 每个回归商品需要对应的价值
        /// </summary>
        public int ReturnInvestmentValue { get; private set; }

        /// <summary>
        /// 商店刷新次数
        /// </summary>
        public int ReturnStoreRefreshCnt { get; private set; }

        /// <summary>
        /// 最低需要推荐的商品数量
        /// </summary>
        public int ReturnInvestmentRecCnt { get; private set; }

        /// <summary>
        /// 主题机体最高送的经验继承等级
        /// </summary>
        public int ThemePlaneExperienceLevel_C { get; private set; }
        /// <summary>
        /// The B, A and S levels are read by name like the C level. GetThemePlaneExperienceLevel
        /// selects among all four.
        /// </summary>
        public int ThemePlaneExperienceLevel_B { get; private set; }
        public int ThemePlaneExperienceLevel_A { get; private set; }
        public int ThemePlaneExperienceLevel_S { get; private set; }

        /// <summary>
        /// Maps each of the four categories to its loaded level. Any other PlaneCategory value
        /// falls back to the S level.
        /// </summary>
        public int GetThemePlaneExperienceLevel(PlaneCategory planeCategory)
        {
            switch (planeCategory)
            {
                case PlaneCategory.C:
                    return ThemePlaneExperienceLevel_C;
                case PlaneCategory.B:
                    return ThemePlaneExperienceLevel_B;
                case PlaneCategory.A:
                    return ThemePlaneExperienceLevel_A;
                case PlaneCategory.S:
                    return ThemePlaneExperienceLevel_S;
            }

            return ThemePlaneExperienceLevel_S;
        }

        /// <summary>
        /// 创建密钥上限
        ///Diamond_50000|Gift_50003
        /// </summary>
        public string CKeyMax { get; private set; }

        /// <summary>
        /// 密钥系统弹出图标的阶梯
        /// 3,2,1
        /// </summary>
        public int CKeyTipNum { get; private set; }

        /// <summary>
        /// Like CKeyMax, this is kept as an unparsed string.
        /// </summary>
        public string CKeyExchange { get; private set; }

        public string NewbiePlaneTip { get; private set; }

        public string NewbieOptionalPlane { get; private set; }

        /// <summary>
        /// 全球总冠军积分
        /// </summary>
        public string ChampionsStakeGlods { get; private set; }

        public int ChampionsLeagueLevelLimit { get; private set; }

        public int TerritoryNewSeasonId { get; private set; }

        /// <summary>
        /// The 0.3 set by the initializer survives only if the key is absent or converts to null,
        /// because Load skips null results.
        /// </summary>
        public float WipeOutResScale { get; private set; } = 0.3f; //清空资源比例 0.3f

        public float InfiniteBattleBattleBufLockDistanceAdd { get; private set; }

        public int EquipGiftCnt { get; private set; }

        public int AnniversaryAdvExp { get; private set; }

        public int CharacterAlternativePrice { get; private set; }

        /// <summary>
        /// 聊天窗口样式2开放安全区
        /// </summary>
        public int NewChatFeatureOpen { get; private set; }

        public int AirBaseEnemyRefreshOffset { get; private set; }

        public int AirBaseEnemyRefreshReduce { get; private set; }

        /// <summary>
        /// 20级前的限时商品每日限购次数
        /// </summary>
        public int KeyBonusPkgCntBefore20 { get; private set; }

        /// <summary>
        /// 20级后的限时商品每日限购次数
        /// </summary>
        public int KeyBonusPkgCntAfter20 { get; private set; }

        /// <summary>
        /// 20级前的限时商品刷新时间
        /// </summary>
        public int KeyBonusPkgRefreshTimeBefore20 { get; private set; }

        /// <summary>
        /// 20级后的限时商品刷新时间
        /// </summary>
        public int KeyBonusPkgRefreshTimeAfter20 { get; private set; }

        /// <summary>
        /// 开启限时礼包开关的需要钻石
        /// </summary>
        public int OpenKeyBonusPkgPrice { get; private set; }

        /// <summary>
        /// 荣誉殿堂队伍默认头像配置
        /// </summary>
        public string HOFTeamAvatars { get; private set; }


        /// <summary>
        /// 消耗点数
        /// </summary>
        public int AirbaseBuffChangePrice { get; private set; }

        /// <summary>
        /// 复仇的时间限制
        /// </summary>
        public int AirbaseRevengeTimeLimit { get; private set; }

        public string AirbaseReward { get; private set; }
        public int TeamChangeNameCost { get; private set; }

        /// <summary>
        /// 战报收藏上限
        /// </summary>
        public int BattleReportCollectLimit { get; set; }

        /// <summary>
        /// 世界频道信息免费性发言数量
        /// </summary>
        public int WorldChatFreeCount { get; private set; }

        /// <summary>
        /// 系统提醒信息时间
        /// </summary>
        public int WorldChatTimeLimit { get; private set; }

        /// <summary>
        /// 上次登录时间时间间隔
        /// </summary>
        public int WorldChatRegisterTime { get; private set; }

        /// <summary>
        /// 世界上文消息开销 ID_num
        /// </summary>
        public string WorldChatCost { get; private set; }

        public int WorldChatSpamForbidMinute { get; private set; }

        public int BattlePassDuration { get; private set; }
        /// <summary>
        /// This property has no setter, which is one reason Load excludes it by name.
        /// </summary>
        public override string ConfigFileName
        {
            get { return "miscCfg"; }
        }

        /// <summary>
        /// Holds the parsed JSON after Load. Each key that converted successfully is overwritten in
        /// place with its typed value.
        /// </summary>
        private Dictionary<string, object> dict;

        protected override void Load(string txt)
        {
            dict = Json.Deserialize(txt) as Dictionary<string, object>;
            // If the text is not a JSON object, nothing is assigned and every property keeps its
            // previous value.
            if (dict != null && _properties != null)
            {
                foreach (PropertyInfo p in _properties)
                {
                    try
                    {
                        string name = p.Name;
                        // Calling SetValue on a get-only property like ConfigFileName would throw,
                        // so both names are skipped before any lookup.
                        if (name == "ConfigFileName" || name == "CfgDataContent")
                        {
                            continue;
                        }

                        // The key is looked up by the exact property name.
                        if (dict.ContainsKey(name))
                        {
                            var rawValue = dict[name];
                            var type = p.PropertyType;
                            // A null result leaves the property as it was, which is how
                            // WipeOutResScale can keep its initializer value.
                            var typedValue = DravinixExtensions.ConvertToBaseType(rawValue, type);
                            if (typedValue != null)
                            {
                                // Writing the value back makes dict hold the same typed value that
                                // the property received.
                                dict[name] = typedValue;
                                p.SetValue(this, typedValue, null);
                            }
                        }
                        else
                        {
                            // A missing key is only logged. The property keeps its previous value,
                            // which on a first load is its type's zero, except for
                            // WipeOutResScale.
                            Debug.LogError(name + " 字段未配置!");
                        }
                    }
                    catch (Exception e)
                    {
                        // Catching exceptions per property means one bad value, such as a failed
                        // conversion or a type mismatch in SetValue, does not stop the remaining
                        // properties from loading.
                        Debug.LogException(e);
                    }
                }
            }
            else
            {
                // Reached when the JSON root is not an object, or when the property cache is null.
                Debug.LogError("数据配置错误!");
            }
        }
    }
}
