/*
 * Holds the spring festival activity configuration, read from one JSON object by Load into a time
 * window plus lists for the login, turntable, firework and exchange sections. The period decides
 * whether the activity is running, based on the TimeManager client time. NeedShowOpenPage and
 * GetLeftTime measure from its start and end. Turntable and firework entries are looked up either
 * by list position or by their configured index, and GetFireworkLevel maps a score onto the
 * firework reward table. GetLoot picks one loot resource from weighted entries, skipping those
 * whose limit is used up, with a roll taken from a seed and a player id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using Dravinix.Base.EF5;

namespace Dravinix
{
    public class SpringFestActCfgData : Dravinix.TextCfgData
    {
        public override string ConfigFileName
        {
            get { return "springFestAct"; }
        }

        public int MaxFireworkLevel
        {
            // Counts the firework reward rows loaded from firework.rwd; the value does not come
            // from the Lv fields.
            get { return FireworkRewardData.Count; }
        }

        private SpringFestActPeriod    _period;
        public  int                    LoginTaskId;
        public  List<RewardContentItem> LoginRwds;
        public  List<SpringFestActTurntableRewardItemData> TurntableRewards;
        public  List<SpringFestActTurntableTaskItemData> TurntableTasks;
        public  List<SpringFestActFireworkTaskItemData> FireworkTasks;
        public  List<SpringFestActFireworkRewardData> FireworkRewardData;
        public  List<SpringFestActExchangeItemData> Exchanges;
        public  List<SpringFestActLootItemData> Loots;
        
        protected override void Load(string cfgDataContent)
        {
            Dictionary<string, object> rootDic = Dravinix.MiniJSON.Json.Deserialize<Dictionary<string, object>>(cfgDataContent);
            _period = new SpringFestActPeriod();
            _period.id = DataUtil.TryGetInt(rootDic, "id");
            // DateTime.Parse throws if st or et is not a readable date, so a bad time field stops
            // the whole load.
            _period.startTime = DateTime.Parse(DataUtil.TryGetString(rootDic, "st"));
            _period.endTime = DateTime.Parse(DataUtil.TryGetString(rootDic, "et"));
            
            Dictionary<string, object> loginDic = DataUtil.TryGetDictionary(rootDic, "login");
            LoginTaskId = DataUtil.TryGetInt(loginDic, "taskId");
            LoginRwds = DataUtil.TryGetList(loginDic, "rwd").Select(str =>
            {
                return new RewardContentItem(str.ToString());
            }).ToList();

            Dictionary<string, object> turntableDic = DataUtil.TryGetDictionary(rootDic, "turntable");
            // Turntable rewards keep the config's idx value as Index, while the task, firework and
            // exchange lists below use their list position instead.
            TurntableRewards = DataUtil.TryGetList(turntableDic, "rwd")
                .Select(d =>
                {
                    var dic = (Dictionary<string, object>) d;
                    return new SpringFestActTurntableRewardItemData()
                    {
                        Index = DataUtil.TryGetInt(dic, "idx"),
                        Reward = new RewardContentItem(DataUtil.TryGetString(dic, "rwd"))
                    };
                }).ToList();
            TurntableTasks = DataUtil.TryGetList(turntableDic, "task")
                .Select((d,index) =>
                {
                    var dic = (Dictionary<string, object>) d;
                    return new SpringFestActTurntableTaskItemData()
                    {
                        Index = index,
                        Id = DataUtil.TryGetInt(dic, "id"),
                        Amount = DataUtil.TryGetInt(dic, "amt"),
                        Reward = new RewardContentItem(DataUtil.TryGetString(dic, "rwd")),
                        Desc = DataUtil.TryGetString(dic, "des"),
                    };
                }).ToList();

           Dictionary<string, object> fireworkDic = DataUtil.TryGetDictionary(rootDic, "firework");
           FireworkTasks = DataUtil.TryGetList(fireworkDic, "task")
               .Select((d, index) =>
               {
                   var dic = (Dictionary<string, object>)d;
                   return new SpringFestActFireworkTaskItemData()
                   {
                       Index = index,
                       Id = DataUtil.TryGetInt(dic, "id"),
                       Amount = DataUtil.TryGetInt(dic, "amt"),
                       Reward = new RewardContentItem(DataUtil.TryGetString(dic, "rwd")),
                   };
               }).ToList();
           // Rows stay in config order; GetFireworkLevel scans them from the end and
           // GetFireworkRewardRequireScore reads them by position, so the order of this list
           // matters.
           FireworkRewardData = DataUtil.TryGetList(fireworkDic, "rwd")
               .Select((d, index) =>
               {
                   var dic = (Dictionary<string, object>) d;
                   return new SpringFestActFireworkRewardData()
                   {
                       Index = index,
                       Lv = DataUtil.TryGetInt(dic, "lv"),
                       Require = DataUtil.TryGetInt(dic, "req"),
                       FreeRewards = CfgDataUtils.ParseRewardList(DataUtil.TryGetString(dic, "free")),
                       AdvRewards = CfgDataUtils.ParseRewardList(DataUtil.TryGetString(dic, "adv")),
                   };
               }).ToList();

           Dictionary<string, object> exchangeDic = DataUtil.TryGetDictionary(rootDic, "exchange");
           Exchanges = DataUtil.TryGetList(exchangeDic, "rwd")
               .Select((d, index) =>
               {
                   var dic = (Dictionary<string, object>)d;
                   return new SpringFestActExchangeItemData()
                   {
                       Index = index,
                       Reward = new RewardContentItem(DataUtil.TryGetString(dic, "rwd")),
                       Cost = DataUtil.TryGetString(dic, "cost").Split(',').Select(s =>
                       {
                           // Each comma-separated part of the cost string becomes its own
                           // RewardContentItem.
                           return new RewardContentItem(s);
                       }).ToList(),
                       Limit = DataUtil.TryGetInt(dic, "limit"),
                   };
               }).ToList();
           // Loot entries come from the exchange section, and their order must match the per-entry
           // counts passed to GetLoot.
           Loots = DataUtil.TryGetList(exchangeDic, "loot").Select(d =>
           {
               var dic = (Dictionary<string, object>)d;
               return new SpringFestActLootItemData()
               {
                   Res = DataUtil.TryGetString(dic, "res"),
                   Weight = DataUtil.TryGetInt(dic, "weight"),
                   Limit = DataUtil.TryGetInt(dic, "limit"),
               };
           }).ToList();
        }

        public SpringFestActPeriod GetActivePeriod()
        {
            // Returns null outside the start-end window, so callers can treat null as inactive.
            return _period.IsActive() ? _period : null;
        }

        public bool IsActive()
        {
            return GetActivePeriod() != null;
        }

        public bool NeedShowOpenPage()
        {
            if (!IsActive())
                return false;
            // TimeSpan.Days keeps only whole days, so 6 days and 23 hours counts as 6 and still
            // shows the page; from the seventh full day on it doesn't.
            double passDays = (MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime - _period.startTime).Days;
            return passDays < 7;
        }

        public double GetLeftTime()
        {
            if (_period == null)
                return 0;
            // Negative once the end time has passed; 0 only when no period has been loaded.
            return (_period.endTime - MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime).TotalSeconds;
        }

        public SpringFestActTurntableTaskItemData GetTurntableTask(int idx)
        {
            // The list position equals the task's Index, since Load assigns Index from position.
            return TurntableTasks[idx];
        }

        public SpringFestActTurntableRewardItemData GetTurntableRewardItem(int idx)
        {
            if (idx < 0 || idx >= TurntableRewards.Count)
                return null;
            return TurntableRewards[idx];
        }

        public RewardContentItem GetTurntableRewardByPos(int pos)
        {
            // Matches the configured Index, not the list position, and returns the first reward
            // with that index, or null if there is none.
            foreach (var rewardItemData in TurntableRewards)
            {
                if (pos == rewardItemData.Index)
                    return rewardItemData.Reward;
            }
            return null;
        }

        public int GetFireworkLevel(int score)
        {
            // Walks from the last row down and returns the Lv of the first row whose Require the
            // score reaches. With rows requiring 0, 100 and 300 for levels 1, 2 and 3, a score of
            // 150 skips 300, meets 100 and gives level 2.
            for (int i = FireworkRewardData.Count - 1; i >= 0; i--)
            {
                var data = FireworkRewardData[i];
                if (score >= data.Require)
                {
                    return data.Lv;
                }
            }
            // Reached when the score is below every requirement or the table is empty.
            return 1;
        }

        public SpringFestActFireworkRewardData GetFireworkRewardData(int idx)
        {
            if (idx < 0 || idx >= FireworkRewardData.Count)
                return null;
            return FireworkRewardData[idx];
        }

        public int GetFireworkRewardRequireScore(int idx)
        {
            return FireworkRewardData[idx].Require;
        }

        /// <summary>
        /// Each index of lootList holds how many times the loot at the same index of Loots has been
        /// taken; missing indexes count as 0, and a Limit of 0 means no cap.
        /// </summary>
        public string GetLoot(int seed, int playerId, List<int> lootList)
        {
            var sum = 0;
            var loots = new List<SpringFestActLootItemData>();
            for (int i = 0; i < Loots.Count; i++)
            {
                var l = Loots[i];
                var curAmt = i >= lootList.Count ? 0 : lootList[i];
                if (l.Limit == 0 || l.Limit > curAmt)
                {
                    sum += l.Weight;
                    loots.Add(l);
                }
            }

            if (loots.Count == 0)
                return null;

            var range = new List<float>();
            var curW = 0f;
            for (var i = 0; i < loots.Count; i++)
            {
                var l = loots[i];
                // Each weight is first turned into whole thousandths by integer division and then
                // back into a fraction, so the shares can add up to slightly less than 1. With
                // weights 30 and 70 the sum is 100, the shares are 0.3 and 0.7, and the bounds are
                // 0.3 and 1.0.
                curW += (1000 * l.Weight / sum) * 0.001f;
                range.Add(curW);
            }
            // Setting the last bound to 1 gives the rounding loss to the last entry, so any roll
            // up to 1 finds an entry.
            range[range.Count -1] = 1;

            // The roll is fixed by seed plus player id: a total of 42 gives 0.42, which in the
            // 30/70 example passes 0.3 and lands on the second entry.
            var lootR = ((seed + playerId) % 100) * 0.01f;
            for (int i = 0; i < range.Count; i++)
            {
                var r = range[i];
                if (lootR <= r)
                {
                    return loots[i].Res;
                }
            }

            return null;
        }
    }

    public class SpringFestActPeriod : Dravinix.BasicActivityCfgPeriod
    {
        public bool IsActive()
        {
            var now = MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime;
            // Both bounds are strict, so the exact start and end instants count as inactive.
            if (startTime < now && endTime > now)
                return true;
            return false;
        }

        public string GetTimeString()
        {
            // Months and days are written without leading zeros.
            return $"{startTime.ToString("yyyy-M-d")}~{endTime.ToString("yyyy-M-d")}";
        }
    }

    public class SpringFestActTurntableRewardItemData
    {
        public int Index;
        public RewardContentItem Reward;
    }

    public class SpringFestActTurntableTaskItemData
    {
        public int Index { get; set; }
        public int Id { get; set; }
        public int Amount { get; set; }
        public string Desc { get; set; }
        public RewardContentItem Reward { get; set; }
    }

    public class SpringFestActFireworkTaskItemData
    {
        public int Index { get; set; }
        public int Id { get; set; }
        public int Amount { get; set; }
        public RewardContentItem Reward { get; set; }
    }

    public class SpringFestActFireworkRewardData
    {
        public int Index;
        public int Lv;
        public int Require;
        public List<RewardContentItem> FreeRewards { get; set; }
        public List<RewardContentItem> AdvRewards { get; set; }
    }

    public class SpringFestActExchangeItemData
    {
        public int Index;
        public RewardContentItem Reward;
        public List<RewardContentItem> Cost;
        public int Limit;
    }

    /// <summary>
    /// Weight is the relative chance of being drawn in GetLoot; Limit caps how often an entry can
    /// be drawn, and 0 means no cap.
    /// </summary>
    public class SpringFestActLootItemData
    {
        public string Res;
        public int Weight;
        public int Limit;
    }

}
