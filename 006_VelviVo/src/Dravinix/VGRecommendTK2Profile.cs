/*
 * Mirrors VGRecommendRTSProfile for the "TK2" program: the same three maps are loaded from JSON,
 * negative task progress marks a received reward, and claim value 1 marks a received recommend
 * reward. The first reward is keyed "t1" instead of "1", and claim requests carry the "TK2" tag.
 * The invitation link is built from a URL held by the game function profile and carries more
 * parameters, while the invite code uses the same id transform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix.Base;
using Dravinix.GameFramework;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class VGRecommendTK2Profile : IProfile
    {
        //推荐的邀请码
        private List<int> RecommendPlayers = new List<int>();
        
        //任务进度
        private Dictionary<string, int> Task = new Dictionary<string, int>();
        
        //EF5领取情况
        private Dictionary<string, int> RecommendTaskRcv = new Dictionary<string, int>();
        
        public void LoadProfile(string json)
        {
            Dictionary<string, object> dict = Json.Deserialize(json) as Dictionary<string, object>;

            // The player list is cleared before the null check, but Task and RecommendTaskRcv are
            // cleared only after it, so unparseable JSON leaves their old entries.
            RecommendPlayers.Clear();
            if (dict == null)
                return;

            if (dict.ContainsKey("recommendPlayers"))
            {
                List<object> list = dict["recommendPlayers"] as List<object>;
                // Replaces the list with a new one, converting each element through
                // Convert.ToInt32.
                this.RecommendPlayers = list.ConvertAll(a => Convert.ToInt32(a));
            }
            Task.Clear();
            if (dict.ContainsKey("task"))
            {
                Dictionary<string, object> task = dict["task"] as Dictionary<string, object>;
                foreach (var kv in task)
                {
                    Task.Add(kv.Key,Convert.ToInt32(kv.Value));
                }
            }
            RecommendTaskRcv.Clear();
            if(dict.ContainsKey("recommendTaskRcv"))
            {
                Dictionary<string, object> taskRcv = dict["recommendTaskRcv"] as Dictionary<string, object>;
                foreach (var kv in taskRcv)
                {
                    RecommendTaskRcv.Add(kv.Key,Convert.ToInt32(kv.Value));
                }
            }
        }
        /// <summary>
        /// 是否可以领取第一次随机奖励
        /// </summary>
        /// <returns></returns>
        public bool HasReceiveFirstRwd()
        {
            if (RecommendPlayers == null  || RecommendPlayers.Count == 0)
                return false;
            
            // Only task "t1" with negative progress counts, and only once at least one player has
            // been recommended.
            if(Task.ContainsKey("t1") && Task["t1"] < 0)
                return true;

            return false;
        }
        /// <summary>
        /// 是否已领取TK2
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public bool HasReceivedTK2Rwd(string taskId)
        {
            if (RecommendPlayers == null  || RecommendPlayers.Count == 0)
                return false;
            // Negative progress is the received marker, ignored while the recommended player list
            // is empty.
            if(Task.ContainsKey(taskId) && Task[taskId] < 0) 
                return true;
            return false;
        }
        /// <summary>
        /// 是否已领取EF5奖励
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public bool HasReceivedEF5Rwd(string taskId)
        {
            if (RecommendPlayers == null  || RecommendPlayers.Count == 0)
                return false;
            
            if (RecommendTaskRcv.ContainsKey(taskId) && RecommendTaskRcv[taskId] == 1)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// 获取TK2任务进度
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="targetAmt"></param>
        /// <returns></returns>
        public int GetTK2TaskAmt(string taskId,int targetAmt)
        {
            if (!Task.ContainsKey(taskId))
                return 0;

            // Reports the target for a received task, so stored -1 with target 3 reads as 3
            // instead of a negative amount.
            if (HasReceivedTK2Rwd(taskId))
                return targetAmt;
            return Task[taskId];
        }
        /// <summary>
        /// 获取EF5任务进度
        /// </summary>
        /// <returns></returns>
        public int GetEF5TaskAmt()
        {
            return RecommendPlayers.Count;
        }
        public int GetTK2CanReceiveCnt()
        {
            var lst = CfgDataCollection.GetVGRecommendTK2CfgData().GetAllTK2Task();
            int cnt = 0;
            foreach (var rtcTask in lst)
            {
                // Clamps progress into 0..TargetAmt, e.g. 9 against 4 becomes 4 and counts, unless
                // HasReceivedTK2Rwd already reports the task as taken.
                var amt = Mathf.Clamp(ProfileMgr.VGRecommendTK2Profile.GetTK2TaskAmt(rtcTask.TaskId, rtcTask.TargetAmt), 0,
                    rtcTask.TargetAmt);

                if (amt >= rtcTask.TargetAmt && !HasReceivedTK2Rwd(rtcTask.TaskId))
                    cnt ++;
            }
            return cnt;
        }
        public int GetEF5CanReceiveCnt()
        {
            var lst = CfgDataCollection.GetVGRecommendTK2CfgData().GetAllRecommendTask();
            int cnt = 0;
            foreach (var rtcTask in lst)
            {
                // Each recommend task compares the same recommended player count with its own
                // target, so 2 players satisfy targets 1 and 2 only.
                var amt = Mathf.Clamp(ProfileMgr.VGRecommendTK2Profile.GetEF5TaskAmt(), 0,
                    rtcTask.TargetAmt);

                if (amt >= rtcTask.TargetAmt && !HasReceivedEF5Rwd(rtcTask.TaskId))
                    cnt ++;
            }
            return cnt;
        }
        
        public void ReceiveTK2TaskReward(string taskId,RecommendTaskItem taskItem)
        {
            // Non-blocking request; analytics are logged only on success, and no local state is
            // updated, so claimed flags refresh only through LoadProfile.
            Client.Request("DravinixGameRecommendLogic:RecevieOtherGameTaskReward", taskId, "TK2").OnRequestCompleted(t =>
            {
                if (t.Success)
                {
                    GA.GameAnalysis.GA_VGRecommendTK2(true, taskItem);
                }
            });
        }
        
        public void ReceiveEF5TaskReward(string taskId,RecommendTaskItem taskItem)
        {
            Client.Request("DravinixGameRecommendLogic:ReceiveRecommendTaskReward", taskId, "TK2").OnRequestCompleted(t =>
            {
                if (t.Success)
                {
                    GA.GameAnalysis.GA_VGRecommendTK2(false, taskItem);
                }
            });
        }
        
        public string GetInvitationUrl()
        {
            // Replaces "index" in TK2Url with the invitation page and appends code, platform,
            // channel, app identifier, FBId, the URL-encoded alias and a fixed share type.
            return ProfileMgr.GameFunctionProfile.TK2Url.Replace("index", "invitationpage") + string.Format(
                "?code={0}&platform={1}&channelId={2}&identifier={3}&fbid={4}&inviter={5}&shareType={6}",
                GetInviteCode(), GameConfig.Platform, GameConfig.ChannelId, Application.identifier,
                ServerConfig.FBId, Utils.UrlEncode(Singleton<UserProfile>.Inst.UserAlias), "VGRecommendTK2");
        }
        
        public string GetInviteCode()
        {
            int playerId = Singleton<UserProfile>.Inst.id;
            return "V2" + TagUtils.Encode(CalcConfusePlayerId(playerId));
        }
        
        public int CalcConfusePlayerId(int playerId)
        {
            // Same transform as the RTS profile: for 57, 5 * 20 + 10 - 57 = 53.
            return (Mathf.FloorToInt(playerId / 10) * 20 + 10 - playerId);
        }
    }
}
