/*
 * Builds one airbase battle entry for the map log from a server record dictionary, and parses
 * everything once in the constructor. The constructor reads ids and times, works out whether the
 * local player attacked by comparing the attacker id with the profile id, and picks the log
 * category from the battle type. Reward fields arrive as strings: attack and revenge rewards go
 * through the reward-list parser, while defender reward info is a JSON object whose "get" and
 * "lost" entries are parsed separately. The attacker snapshot JSON supplies planes, weapons and
 * the position id. The attacker's name, score and level come from the record, or from the AI
 * config for AI battles.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;
namespace Dravinix
{
    public class AirbaseLog : MapLog
    {
        /// <summary>
        /// Keeps the raw server record passed to the constructor; the private setter means only the
        /// constructor assigns it.
        /// </summary>
        public Dictionary<string, object> DataDic
        {
            get;
            private set;
        }
        public int AttackerId
        {
            get;
            set;
        }
        public AirbaseBattleResult AttackResult
        {
            get;
            set;
        }
        public AirbaseBattleResult RevengeResult
        {
            get;
            set;
        }
        /// <summary>
        /// Set in the constructor by comparing AttackerId with the local profile id; it decides
        /// which pair of result values AttackResult uses.
        /// </summary>
        public bool IsAttacker
        {
            get;
            set;
        } // 是否是玩家进攻

        public int BattleId
        {
            get;
            set;
        } // 唯一BattleID

        public int RevengeTime
        {
            get;
            set;
        }

        /// <summary>
        /// Raw timestamp from the record; CreateAt holds the same value after conversion by
        /// TimeManager.
        /// </summary>
        public int AttackTime
        {
            get;
            set;
        }

        public int DefendRwdRcv
        {
            get;
            set;
        } // 防御是否已经领取资源结算 1：已领取，0：未领取
        public List<RewardContentItem> AttackRewards { get; set; }
        /// <summary>
        /// 防御的资源结算 其中 get 就是进攻这一次，被对面获得到的资源奖励
        /// </summary>
        public Dictionary<string, object> DefenderRwdInfo { get; set; }
        /// <summary>
        /// Parsed from the "lost" entry of DefenderRwdInfo and sorted by
        /// MapBuilding_AirbaseEnemy.GetSortVal of each resource id, smallest first.
        /// </summary>
        public List<RewardContentItem> DefendeLost{ get; set; }
        /// <summary>
        /// Assigned only through the write-only RevengeRwd setter below.
        /// </summary>
        public List<RewardContentItem> RevengeRewards { get; private set; }

        /// <summary>
        /// Write-only; a null or empty string gives an empty list instead of going through the
        /// parser.
        /// </summary>
        public string RevengeRwd
        {
            set
            {
                if (!string.IsNullOrEmpty(value))
                    RevengeRewards = CfgDataUtils.ParseRewardList(value);
                else
                    RevengeRewards = new List<RewardContentItem>();
            }
        }
        public Dictionary<string, object> Planes
        {
            get;
            set;
        }
        public List<object> Weapons
        {
            get;
            set;
        }
        public Dictionary<string, object> Facility
        {
            get;
            set;
        }
        public string UserAlias
        {
            get;
            set;
        }
        public int SeasonScore
        {
            get;
            set;
        }
        public int Exp
        {
            get;
            set;
        }
        /// <summary>
        /// Cast from the record's "BattleType" integer; values at or above Mobilization put the log
        /// in the activity airbase category.
        /// </summary>
        public AirbaseAttackType BattleType
        {
            get;
            private set;
        }

        public int CenterLevel
        {
            get;
            set;
        }

        /// <summary>
        /// Decides whether name, score and center level come from the record or from the AI config
        /// keyed by AttackerId.
        /// </summary>
        public bool IsAI
        {
            get
            {
                return BattleType == AirbaseAttackType.AiAttack;
            }
        }

        /// <summary>
        /// 防守方结算信息 其中 lost 代表 玩家 get 代表 防御奖励获得.
        /// </summary>
        public List<RewardContentItem> DefenderGetRewards { get; set; } 

        public AirbaseLog(Dictionary<string, object> dataDic)
        {
            DataDic = dataDic;
            // The same "AttackTime" value is also stored unconverted in AttackTime below.
            CreateAt = MonoSingleton<TimeManager>.Inst.TimestampToClientTrustyTime(DataUtil.TryGetInt(dataDic, "AttackTime")); // 进攻时间为开始时间
            BattleId = DataUtil.TryGetInt(dataDic, "id");
            AttackerId = DataUtil.TryGetInt(dataDic, "AttackerId");
            IsAttacker = (int)Singleton<UserProfile>.Inst.id == AttackerId;
            RevengeTime = DataUtil.TryGetInt(dataDic, "RevengeTime");
            AttackTime = DataUtil.TryGetInt(dataDic, "AttackTime");
            DefendRwdRcv = DataUtil.TryGetInt(dataDic, "DefendRwdRcv");
            BattleType = (AirbaseAttackType)DataUtil.TryGetInt(dataDic, "BattleType");
            // Relies on the enum's numeric order: Mobilization and every later value count as
            // activity battles.
            if (BattleType >= AirbaseAttackType.Mobilization)
            {
                LogType = MapLogType.ActivityAirbase;
            }
            else
            {
                LogType = MapLogType.Airbase;
            }

            AttackRewards =
                CfgDataUtils.ParseRewardList(DataUtil.TryGetString(dataDic, "AttackRwd"));
            RevengeRwd = DataUtil.TryGetString(dataDic, "RevengeRwd");
            // DefenderRwdInfo is a JSON string inside the record, deserialized into a dictionary
            // whose "get" and "lost" entries are read below.
            DefenderRwdInfo =
                Json.Deserialize<Dictionary<string, object>>(
                    DataUtil.TryGetString(dataDic, "DefenderRwdInfo"));
            
            // Facility is set only when the key exists with a non-null value; otherwise it stays
            // null.
            if (dataDic.TryGetValue("Facility", out var value))
            {
                if (value != null)
                {
                    Facility = Json.Deserialize<Dictionary<string, object>>(value.ToString());
                }
            }
            var defenderGetString =DataUtil.TryGetString(DefenderRwdInfo, "get");
            
            // Unlike DefendeLost, an empty "get" string leaves DefenderGetRewards null, so readers
            // must check for null.
            DefenderGetRewards = string.IsNullOrEmpty(defenderGetString) ? null :  CfgDataUtils.ParseRewardList(defenderGetString);//防御奖励获得
            DefendeLost = CfgDataUtils.ParseRewardList(DataUtil.TryGetString(DefenderRwdInfo, "lost"));
            
            // The comparison subtracts sort values, so a resource with sort value 1 comes before
            // one with sort value 3.
            DefendeLost.Sort((a, b) => MapBuilding_AirbaseEnemy.GetSortVal(a.resId) - MapBuilding_AirbaseEnemy.GetSortVal(b.resId));

            // The same server flag reads differently by side: 1 is AttackSuccess for the attacker
            // and DefendSuccess for the defender, and any other value is the matching failure.
            int attackResult = DataUtil.TryGetInt(dataDic, "AttackResult");
            if (IsAttacker)
                AttackResult = attackResult == 1
                    ? AirbaseBattleResult.AttackSuccess
                    : AirbaseBattleResult.AttackFailed;
            else
                AttackResult = attackResult == 1
                    ? AirbaseBattleResult.DefendSuccess
                    : AirbaseBattleResult.DefendFailed;
            // Revenge results are always expressed as attack results, whatever IsAttacker is.
            RevengeResult = DataUtil.TryGetInt(dataDic, "RevengeResult") == 1
                ? AirbaseBattleResult.AttackSuccess
                : AirbaseBattleResult.AttackFailed;
            // The attacker snapshot is a nested JSON string; "pln", "wp" and "cpos" give planes,
            // weapons and the inherited PosId.
            Dictionary<string, object> snapshot =
                Json.Deserialize<Dictionary<string, object>>(
                    DataUtil.TryGetString(dataDic, "AttackerInfo"));
            Planes = DataUtil.TryGetDictionary(snapshot, "pln");
            Weapons = DataUtil.TryGetList(snapshot, "wp");
            PosId = DataUtil.TryGetString(snapshot, "cpos");
            if (!IsAI)
            {
                SeasonScore = DataUtil.TryGetInt(dataDic, "SeasonScore");
                UserAlias = DataUtil.TryGetString(dataDic, "UserAlias");
                Exp = DataUtil.TryGetInt(dataDic, "Exp");
                CenterLevel = DataUtil.TryGetInt(dataDic, "CenterLevel");
            }
            else
            {
                // For AI attackers AttackerId is the AI config key; Exp is not set on this path
                // and stays 0.
                AirbaseAIConfig cfg = CfgDataCollection.GetAirbaseAICfgData().GetAirbaseAIConfig(AttackerId);
                SeasonScore = cfg.Score;
                UserAlias = cfg.AIName;
                CenterLevel = cfg.GetCenterLevel();
            }
        }

        /// <summary>
        /// Hides eviction battles that the local player defended successfully; every other log
        /// falls back to MapLog, which shows all logs.
        /// </summary>
        public override bool NeedShow()
        {
            if (BattleType == AirbaseAttackType.Eviction && AttackResult == AirbaseBattleResult.DefendSuccess)
            {
                return false;
            }
            return base.NeedShow();
        }
    }
}
