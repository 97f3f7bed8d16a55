/*
 * Reads the "championsLeagueTask" JSON object, keyed by numeric task id, into
 * ChampionsLeagueTaskCfg records. Each record holds a target count from "tarNum" (default 0) and a
 * reward built from the "rwd" string (default empty). Lookups return the stored list itself or
 * search it by id.
 */
namespace Dravinix
{
    using System;
    using System.Runtime;
    using System.Collections.Generic;
    using UnityEngine;
    using Dravinix.MiniJSON;

    public class ChampionsLeagueTaskCfgData : TextCfgData
    {
        public override string ConfigFileName
        {
            get
            {
                return "championsLeagueTask";
            }
        }

        private List<ChampionsLeagueTaskCfg> _taskCfgs = new List<ChampionsLeagueTaskCfg>();

        protected override void Load(string txt)
        {
            Dictionary<string, object> dic = Json.Deserialize(txt) as Dictionary<string, object>;
            foreach (var i in dic)
            {
                ChampionsLeagueTaskCfg taskCfg = new ChampionsLeagueTaskCfg();
                var item = i.Value as Dictionary<string, object>;
                // int.Parse throws if a key is not numeric.
                taskCfg.Id = Int32.Parse(i.Key);
                taskCfg.TargetNum = item.TryGetInt("tarNum", 0);
                taskCfg.Reward = new RewardContentItem(item.TryGetString("rwd", ""));
                _taskCfgs.Add(taskCfg);
            }
        }

        public List<ChampionsLeagueTaskCfg> GetTaskList()
        {
            return _taskCfgs;
        }

        public ChampionsLeagueTaskCfg GetTaskItem(int id)
        {
            // List.Find returns null when no task has that id. With duplicate ids, the one added
            // first wins.
            return _taskCfgs.Find(x => x.Id == id);
        }
    }

    public class ChampionsLeagueTaskCfg
    {
        public int Id;
        public int TargetNum;
        public RewardContentItem Reward;
    }
}
