/*
 * Parses common-task JSON into one CommonTaskRecordDetail per slot key and records whether a
 * manual replace is still allowed today. Load clears the slots first. It then builds each record
 * from the slot's id, progress, interval, receive time and reward string, and the record's
 * constructor looks up the target in the task config. CommonTaskRecordDetail derives each task's
 * state: a positive receive time means cooling down, and progress at target means claimable. The
 * remaining methods send TaskLogic requests by slot key or count claimable slots.
 */
using System;
using System.Collections.Generic;
using Dravinix;
using Dravinix.MiniJSON;
using UnityEngine;
using Cysharp.Threading.Tasks;


namespace Dravinix
{

    public class CommonTaskProfile : JsonProfile, IProfile
    {
        private string _lastReplaceDay = string.Empty;
        private Dictionary<string, CommonTaskRecordDetail> _taskDic = new Dictionary<string, CommonTaskRecordDetail>();


        protected override void Load(string content)
        {
            // Cleared outside the try, so a parse failure leaves an empty or partially filled set.
            _taskDic.Clear();
            try
            {
                Dictionary<string, object> dict = Json.Deserialize(content) as Dictionary<string, object>;

                if (dict != null)
                {
                    if (dict.ContainsKey("slot"))
                    {
                        // A "slot" value that is not a dictionary makes this loop throw, and the
                        // catch below handles it.
                        foreach (KeyValuePair<string, object> keyValuePair in dict["slot"] as Dictionary<string, object>)
                        {
                            string key = keyValuePair.Key;
                            Dictionary<string, object> dict2 = keyValuePair.Value as Dictionary<string, object>;

                            int id = DataUtil.TryGetInt(dict2, "id", 0);
                            int cur = DataUtil.TryGetInt(dict2, "cur", 0);
                            int inter = DataUtil.TryGetInt(dict2, "itv", 0);
                            // "rcv" is passed as the receive time (third constructor argument) and
                            // "itv" as the interval, matching the constructor's parameter order.
                            int rcv = DataUtil.TryGetInt(dict2, "rcv", 0);
                            string reward = DataUtil.TryGetString(dict2, "rwd", "");

                            CommonTaskRecordDetail record = new CommonTaskRecordDetail(id, cur, rcv, inter, reward);
                            _taskDic[key] = record;
                        }

                    }
                    // The last replace day is compared with today's client time in yyyy-MM-dd
                    // form. Any mismatch, including an empty value, allows a replace today.
                    this._lastReplaceDay = DataUtil.TryGetString(dict, "replace", string.Empty);
                    string dateString = MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime.ToString("yyyy-MM-dd");
                    // 每日换一次
                    this._canReplcaceToday = this._lastReplaceDay != dateString;

                }
            }
            catch (Exception e)
            {
				// Errors are logged and not rethrown.
				Debug.LogError(e);
				Debug.LogError(e.StackTrace);
			}
        }

        public CommonTaskRecordDetail GetCommonTaskRecordDetail(string slotKey)
        {
            CommonTaskRecordDetail result = null;
            this._taskDic.TryGetValue(slotKey, out result);
            return result;
        }

        /// <summary>
        /// Set only by Load, so it stays false until data with content is loaded.
        /// </summary>
        private bool _canReplcaceToday = false;
        public bool CanReplaceToday() { return this._canReplcaceToday; }

        public UniTask<JsonRPCResult> ReceiveCommonTaskReward(string slotKey)
        {
            return Client.BlockedRequest("TaskLogic:ReceiveCommonTaskReward", slotKey);
        }
        
        public UniTask<JsonRPCResult> RequestRefreshCommonTask(string slotKey)
        {
            return Client.BlockedRequest("TaskLogic:RequestRefreshCommonTask", slotKey);
        }

        public UniTask<JsonRPCResult> ManualReplaceCommonTask(string slotKey)
        {
            return Client.BlockedRequest("TaskLogic:ManualReplaceCommonTask", slotKey);
        }

        // 拿到可领取的任务数量，会用来做红点
        public int GetCanReceiveTaskCount()
        {
            int result = 0;

            foreach (KeyValuePair<string, CommonTaskRecordDetail> keyValuePair in this._taskDic)
            {
                if (keyValuePair.Value.GetCommonTaskState() == CommonTaskState.WaitReceive)
                {
                    result++;
                }
            }

            return result;
        }
    }

    public class CommonTaskRecordDetail
    {
        /// <summary>
        /// Taken from the config's tgtNum, or 999999 when the task id has no config entry.
        /// </summary>
        public int target { get; private set; }
        public int taskId;
        public int current;
        public int interval;
        /// <summary>
        /// A positive value marks a claimed task that is waiting out its interval.
        /// </summary>
        public double receiveTime;
        public Dictionary<string, int> rewardContent = new Dictionary<string, int>();

        public CommonTaskRecordDetail(int taskId, int current, double receiveTime, int interval, string reward)
        {
            this.taskId = taskId;
            this.current = current;
            this.receiveTime = receiveTime;
            this.interval = interval;
            CommonTaskCfgDetail cfg = CfgDataCollection.GetCommonTaskCfgData().GetCommonTaskCfgDetail(taskId);
            // With no config entry the reward string is not parsed, so rewardContent stays empty.
            if (cfg == null)
            {
                this.target = 999999;
                return;
            }
            this.target = cfg.tgtNum;
            rewardContent.Clear();
            // Rewards are comma-separated "uid:amount" pairs. Repeated uids are summed, unparsable
            // amounts count as 0, and entries without ':' are skipped; for example "a:5,b:2,a:3"
            // gives a=8, b=2.
            foreach (string oneReward in reward.Split(','))
            {
                string[] r = oneReward.Split(':');
                if (r.Length > 1)
                {
                    string rUid = r[0];
                    int rAmount = 0;
                    if (!int.TryParse(r[1], out rAmount))
                    {
                        rAmount = 0;
                    }

                    int oldAmount = 0;
                    if (rewardContent.TryGetValue(rUid, out oldAmount))
                    {
                        rewardContent[rUid] = rAmount + oldAmount;
                    }
                    else
                    {
                        rewardContent[rUid] = rAmount;
                    }
                }
            }
        }

        /// <summary>
        /// Progress fraction clamped to 0..1; for example, current 3 and target 4 give 0.75.
        /// </summary>
        public float Progress { get { return Mathf.Clamp((float)current / (float)target, 0, 1); } }

        public CommonTaskState GetCommonTaskState()
        {
            CommonTaskState resultState = CommonTaskState.ToBeDone;
            // Receive time is checked first, so a task that is cooling down reports Timing even
            // when its progress has reached the target.
            if (receiveTime > 0)
            {
                resultState = CommonTaskState.Timing;
            }
            else if (current >= target)
            {
                resultState = CommonTaskState.WaitReceive;
            }
            else
            {
                resultState = CommonTaskState.ToBeDone;
            }

            return resultState;
        }

        public double GetTimeToNext()
        {
            // Remaining wait is interval minus the time elapsed since receiveTime, floored at 0.
            // Example: interval 3600 with 1000 elapsed leaves 2600.
            var timeDelta = MonoSingleton<TimeManager>.Inst.ServerTimestamp - receiveTime;
            var leftTime = interval - timeDelta;
            if (leftTime < 0f)
            {
                leftTime = 0f;
            }

            return leftTime;
        }
        /// <summary>
        /// Returns the first entry in dictionary enumeration order, or an empty string when there
        /// are no rewards; GetFirstRewardAmount reads the same first entry.
        /// </summary>
        public string GetFirstRewardType()
        {
            foreach (var itr in rewardContent)
            {
                return itr.Key;
            }
            return string.Empty;
        }
        public int GetFirstRewardAmount()
        {
            foreach (var itr in rewardContent)
            {
                return itr.Value;
            }
            return 0;
        }
    }
}
