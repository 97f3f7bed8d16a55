/*
 * Reads "vGRecommendRTS", which holds a diamond cost, a channel id and two task maps,
 * "RecommendTask" and "RTSTask". Each map becomes a list of RecommendTaskItem, one per task id
 * key. Each task's "rwd" string is split on commas into RewardContentItems. Every key is read with
 * the indexer, so a missing key throws instead of falling back to a default.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class VGRecommendRTSCfgData : TextCfgData
    {
        public override string ConfigFileName => "vGRecommendRTS";

        private string ChannelId;
        private int DiamondCost;
        private List<RecommendTaskItem> RecommendTask;
        private List<RecommendTaskItem> RTSTask;
        protected override void Load(string cfgDataContent)
        {
            var dic = Json.Deserialize(cfgDataContent) as Dictionary<string, object>;
            var rtDic = dic["RecommendTask"] as Dictionary<string, object>;
            this.DiamondCost = dic.GetInt("DiamondCost");
            this.ChannelId = dic["ChannelId"].ToString();

            this.RecommendTask = new List<RecommendTaskItem>();
            foreach (var keyValuePair in rtDic)
            {
                string taskId = keyValuePair.Key;
                var valueDic = keyValuePair.Value as Dictionary<string, object>;
                // Recommend tasks pass 0 as the task type, while RTS tasks below read "tt".
                RecommendTaskItem rti = new RecommendTaskItem(taskId, valueDic.GetInt("tNo"), valueDic.GetInt("amt"), valueDic["rwd"].ToString(), 0);
                this.RecommendTask.Add(rti);
            }

            var rtsDic = dic["RTSTask"] as Dictionary<string, object>;
            this.RTSTask = new List<RecommendTaskItem>();
            foreach (var keyValuePair in rtsDic)
            {
                string taskId = keyValuePair.Key;
                var valueDic = keyValuePair.Value as Dictionary<string, object>;
                RecommendTaskItem rti = new RecommendTaskItem(taskId, valueDic.GetInt("tNo"), valueDic.GetInt("amt"), valueDic["rwd"].ToString(), valueDic.GetInt("tt"));
                this.RTSTask.Add(rti);
            }
        }
        
        /// <summary>
        /// Returns the stored list itself, so changes made by callers change the loaded config.
        /// </summary>
        public List<RecommendTaskItem> GetAllRecommendTask()
        {
            return RecommendTask;
        }
        
        public List<RecommendTaskItem> GetAllRTSTask()
        {
            return RTSTask;
        }

        public int GetDiamondCost()
        {
            return DiamondCost;
        }
    }

    public class RecommendTaskItem
    {
        public int TargetAmt;
        public string TaskId;
        public int TaskNo;
        public List<RewardContentItem> RewardList;

        /// <summary>
        /// The dictionary key becomes TaskId, "tNo" becomes TaskNo and "amt" becomes TargetAmt.
        /// </summary>
        public RecommendTaskItem(string taskId, int taskNo, int amt, string rwd, int taskType)
        {
            this.TaskId = taskId;
            this.TaskNo = taskNo;
            this.TargetAmt = amt;
            // Each comma-separated piece of rwd becomes one RewardContentItem, in order.
            string[] datas = rwd.Split(',');
            this.RewardList = new List<RewardContentItem>();
            foreach (var data in datas)
            {
                this.RewardList.Add(new RewardContentItem(data));
            }
        }
    }
}
