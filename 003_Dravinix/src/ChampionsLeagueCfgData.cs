/*
 * Loads season schedule items from the "championsLeague" config and answers timing questions
 * against server time. CheckActiveSeason picks the item whose start–end window holds the current
 * time. CheckCurCompetitionBattleLeftTime and the entry-button check both build on that lookup. A
 * second config, "championsLeagueRankRwd", maps season rank ranges to reward lists. Both data
 * classes rely on Load having run: before it, the season lookup returns null and GetRewards
 * returns null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dravinix
{
    public class ChampionsLeagueCfgData : TextCfgData
    {
        /// <summary>
        /// Public static and writable, so a change made anywhere affects every reader for the rest
        /// of the run.
        /// </summary>
        public static float RoundStakeScale = 1.5f;//排位赛区块成功后奖励随机倍率
        public static float StakeScale_1 = 2;
        public static float StakeScale_2 = 1.5f;
        public static float StakeScale_3 = 1.2f;

        /// <summary>
        /// Season items, in the order the deserialized JSON dictionary yields them. Stays null
        /// until Load runs, which CheckActiveSeason tests for.
        /// </summary>
        private List<ChampionsLeagueCfgItem> dataArr;

        public override string ConfigFileName
        {
            get
            {
                return "championsLeague";
            }
        }  

        public DateTime NowTime {
            get {
                return MonoSingleton<TimeManager>.Inst.ServerDateTimeAtServerTimeZoom;
            }
        }
		protected override void Load (string txt)
		{        
            dataArr = new List<ChampionsLeagueCfgItem>();
            // The config is a JSON object whose keys are numeric season ids. int.Parse below
            // throws on any other key.
            var dics = Dravinix.MiniJSON.Json.Deserialize(txt) as Dictionary<string, object>;
            //对应宝箱库的季节档
            SeasonManualCfgSeason mSeason = CfgDataCollection.GetSeasonManualCfgData().
                    GetSeasonAtGivenTime(MonoSingleton<TimeManager>.Inst.ServerTimestamp);
            // The season is resolved once, from the server timestamp at load time, and the same
            // object is handed to every item.
            foreach (KeyValuePair<string, object> pair in dics)
            {
                var item = new ChampionsLeagueCfgItem(Int32.Parse(pair.Key), pair.Value as Dictionary<string,object> , mSeason);
                dataArr.Add(item);
            }
        }

        //循环赛从0开始算  
        public ChampionsLeagueCfgItem CheckActiveSeason() {
            if(dataArr == null)
                return null;
            var nowTime = NowTime;
            // Returns the first item whose inclusive window contains now, so if windows overlap,
            // dictionary order decides.
            foreach (var item in dataArr)
            {
                if(nowTime >= item.StartTime && nowTime <= item.EndTime)
                {
                    //在赛季时间内                       
                    return item;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Sets id to the active season's id even when it then returns 0 with type Null, so callers
        /// should test type rather than id. Stages are tried as an else-if chain: finalization,
        /// then group, then finals. A finalization stage outside its battle time returns 0 with no
        /// herald check.
        /// </summary>
        public int CheckCurCompetitionBattleLeftTime(int battleTimeIndex, out  ChampionsLeagueCompetitionType type , out int id) {
            type = ChampionsLeagueCompetitionType.Null;
            id = 0;
            var item = CheckActiveSeason(); 
            if(item == null)
                return 0;
            id = item.SeasonId;      

            int leftTime = 0;
            int toNextStageTime = int.MaxValue;

            //定赛
            if(item.IsInFinalization()) {                
                if(item.IsInFinalizationBattleTime(out leftTime))
                {
                    type = ChampionsLeagueCompetitionType.Finalization;
                    return leftTime;
                }
            }

            //循环赛
            else if(item.IsInGroupCompetition()) {
                //在循环赛战斗区间
                if(item.IsInGroupCompetitionBattleTime(battleTimeIndex , out leftTime, out toNextStageTime))
                {
                    type = ChampionsLeagueCompetitionType.GroupCompetition;
                    return leftTime;
                }
                //非战斗时间点
                else {                         
                    //前序提示时间段
                    if(toNextStageTime <= item.GroupCompetition.HeraldEarlyTime)
                    {
                        // Outside battle time the herald window applies. For example, with
                        // HeraldEarlyTime 300 and 120 left until the next stage, this returns 120
                        // with the early type; with 400 left it falls through to 0.
                        type = ChampionsLeagueCompetitionType.EarlyTime2GroupCompetition;
                        return toNextStageTime;
                    }
                }
            }
            
            //半决赛 决赛
            else if(item.IsInFinalsCompetition()) {
                //在战斗区间
                if(item.IsInFinalsCompetitionBattleTime(battleTimeIndex , out leftTime, out toNextStageTime)) {                    
                    type = ChampionsLeagueCompetitionType.FinalsCompetition;
                    return leftTime;
                }
                //非战斗时间点
                else { 
                    //前序提示时间段
                    if(toNextStageTime <= item.FinalsCompetition.HeraldEarlyTime)
                    {
                        // Same herald rule as the group stage, but using the finals stage's own
                        // HeraldEarlyTime.
                        type = ChampionsLeagueCompetitionType.EarlyTime2FinalsCompetition;
                        return toNextStageTime;
                    }
                }
            }
              
            return 0;
        }

        #region  检查荣耀联赛入口按钮   赛季结束且没任何标识时隐藏
        /// <summary>
        /// Reads the season through CfgDataCollection's instance rather than this one. Returns
        /// false when no season is active or when the item's own NowTime has reached its EndTime.
        /// </summary>
        public bool CheckChampionsEntryBtnVisable() {
            var item = CfgDataCollection.GetChampionsLeagueCfgData().CheckActiveSeason();

            //没赛季时正常跳转
            if(item == null) {
                return false;
            }
            
            //结算期间是否显示
            if(item.NowTime >= item.EndTime)
            {
                return false;             
            }

            return true;
        }
        #endregion

    }

    /// <summary>
    /// rawData is a three-element list: start rank, end rank, and a comma-separated reward string
    /// that is parsed into ResCost entries.
    /// </summary>
    public class ChampionsLeagueRankRwdCfgItem
    {
        public int StartRank;
        public int EndRank;
        public List<ResCost> Rewards;
        public ChampionsLeagueRankRwdCfgItem(List<object> rawData)
        {
            StartRank = Convert.ToInt32(rawData[0]);
            EndRank = Convert.ToInt32(rawData[1]);
            Rewards = new List<ResCost>();
            foreach (var rwdItem in rawData[2].ToString().Split(','))
            {
                var cost = new ResCost(rwdItem);
                if (cost.CostType.StartsWith("AV-")) {
                        // A type beginning with "AV-" keeps only the part before the first
                        // underscore, so "AV-x_3" becomes "AV-x". ResHelper then normalizes the
                        // id.
                        cost.CostType = cost.CostType.Split('_')[0];
                }
                cost.CostType = ResHelper.UnifyResId(cost.CostType);
                Rewards.Add(cost);
            }
        }
        public override string ToString()
        {
            return string.Format("StartRank:{0} , EndRank:{1} , Rewards:{2}",
                StartRank, EndRank, Dravinix.MiniJSON.Json.Serialize(Rewards));
        }

    }

    public class ChampionsLeagueRankRwdCfgData : TextCfgData
    {
        public override string ConfigFileName
        {
            get
            {
                return "championsLeagueRankRwd";
            }
        }
        private List<ChampionsLeagueRankRwdCfgItem> dataArr = null;
        /// <summary>
        /// Largest EndRank across all entries. Ranks above it get no reward.
        /// </summary>
        private int maxRank = 0;
        protected override void Load(string txt)
        {
            dataArr = new List<ChampionsLeagueRankRwdCfgItem>();
            // Unlike the season config, this file's top level is a JSON array of rows.
            var dics = Dravinix.MiniJSON.Json.Deserialize(txt) as List<object>;
            foreach (var item in dics)
            {
                var rwd_item = new ChampionsLeagueRankRwdCfgItem(item as List<object>);
                dataArr.Add(rwd_item);
                maxRank = Mathf.Max(rwd_item.EndRank, maxRank);
            }
        }
        public List<ChampionsLeagueRankRwdCfgItem> GetRewards()
        {
            return this.dataArr;
        }

        /// <summary>
        /// With rows [1,3] and [4,10], rank 2 returns the first row and rank 11 returns null.
        /// </summary>
        public ChampionsLeagueRankRwdCfgItem GetRwdBySesonRank(int seasonRank)
        {
            if (seasonRank > maxRank)
                return null;
            foreach (var item in dataArr)
            {
                if (seasonRank >= item.StartRank && seasonRank <= item.EndRank)
                {
                    return item;
                }
            }
            // A rank no higher than maxRank that falls in no range, such as 0 or a gap between
            // rows, gets the last row in list order.
            return dataArr[dataArr.Count - 1];
        }

    }
}
