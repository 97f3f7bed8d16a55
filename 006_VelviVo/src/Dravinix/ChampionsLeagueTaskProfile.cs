/*
 * Keeps the player's Champions League task progress as a map from task id to a completion count or
 * a negative status, tagged with the season it came from. GetTaskState returns 0 for every task
 * once that season is not the active one. GetCanReceiveCnt compares each configured task's state
 * with its target to count rewards ready to claim.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;

namespace Dravinix
{
    /// <summary>
    /// 欧冠任务信息
    /// </summary>
    public class ChampionsLeagueTaskProfile:IProfile
    {
        /// <summary>
        /// 最近记录赛季id 用于判断是否该用此数据刷新红点
        /// </summary>
        public int SeasonId = 0;
        
        /// <summary>
        /// 任务状态 key：任务id value：完成次数，负数为自定义状态
        /// </summary>
        /// <returns></returns>
        private Dictionary<int, int> taskStatusDic = new Dictionary<int, int>();
        
     
        public void LoadProfile(Dictionary<string, object> dict)
        {
            if (dict == null)
                return;
            
            // Stored so that GetTaskState can ignore progress left over from another season.
            SeasonId = dict.TryGetInt("seasonId");
            
            // The map is cleared first, so any task missing from this load reads as 0 afterwards.
            // Keys arrive as strings and are parsed to ints.
            taskStatusDic.Clear();
            var taskDic = dict["task"] as Dictionary<string, object>;
            if (taskDic != null)
                foreach (var item in taskDic)
                {
                    taskStatusDic[int.Parse(item.Key)] = Convert.ToInt32(item.Value);
                }
        }

        /// <summary>
        /// 领取任务奖励
        /// </summary>
        public UniTask<JsonRPCResult> RcvTaskRwd(int taskId)
        { 
            return Client.BlockedRequest("ChampionsLeagueTaskLogic:ReceiveTaskRwd", taskId);
        }

        /// <summary>
        /// 获取每个任务的领取状态
        /// </summary>
        /// <param name="taskId"></param>
        /// <remarks>
        /// -2 已领取
        /// -1 不可领取
        /// 0  可领取
        /// > 0 正数为完成次数 -1 -2为自定义状态
        /// </remarks>
        /// <returns></returns>
        public int GetTaskState(int taskId)
        {
            var cfg = CfgDataCollection.GetChampionsLeagueCfgData();
            ChampionsLeagueCfgItem activeSeasonData = cfg.CheckActiveSeason();
            // Returns 0 when there is no active season or the stored season differs, so stale
            // progress never counts as claimable.
            if (activeSeasonData == null || activeSeasonData.SeasonId != SeasonId) return 0;
            if (taskStatusDic.TryGetValue(taskId,out var state))
            {
                return state;
            }
            return 0;
        }
        
        /// <summary>
        /// 获取活动可领取的任务个数
        /// </summary>
        /// <returns></returns>
        public int GetCanReceiveCnt()
        {
            var receiveCnt = 0;
            var taskGroups = CfgDataCollection.GetChampionsLeagueTaskCfgData().GetTaskList();
            for (int i = 0; i < taskGroups.Count; i++)
            {
                var taskCfg = taskGroups[i];
                var rewardReceiveState = ProfileMgr.ChampionsLeagueTaskProfile.GetTaskState(taskCfg.Id);
                // Negative states fall below any positive target, so claimed (-2) and unavailable
                // (-1) tasks are not counted. For example, with a target of 3, a state of 3 counts
                // and a state of 2 does not.
                if (rewardReceiveState != -1 && rewardReceiveState >= taskCfg.TargetNum)
                {
                    receiveCnt ++;
                }
            }
            return receiveCnt;
        }
         
        
    }
}
