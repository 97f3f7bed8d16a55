/*
 * Holds recruit-activity progress per task id ("task") and received-reward bitmasks ("mask") from
 * server data. GetTaskCompleteAmt reports progress, and for id 1 converts an experience amount
 * into a level through config. The reward counts compare each configured requirement with that
 * progress and skip indices whose mask bit is set.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;

namespace Dravinix
{
    public class RecruitsActProfile : IProfile
    {
        public int CreateAt { get; set; }

        /// <summary>
        /// Maps task id to progress amount.
        /// </summary>
        private Dictionary<int, int> taskAmtDic = new Dictionary<int, int>();
        /// <summary>
        /// Maps task id to a bitmask; bit i set means reward i was received.
        /// </summary>
        private Dictionary<int, int> taskMaskDic = new Dictionary<int, int>();

        public void LoadProfile(Dictionary<string, object> dataDic)
        {
            if (dataDic != null)
            {
                // Each section is rebuilt only when it is present. int.Parse throws on a key that
                // is not a number.
                var dict = DataUtil.TryGetDictionary(dataDic, "task");
                if (dict != null)
                {
                    taskAmtDic.Clear();
                    foreach (var kvp in dict)
                    {
                        taskAmtDic.Add(int.Parse(kvp.Key), System.Convert.ToInt32(kvp.Value));
                    }
                }
                
                dict = DataUtil.TryGetDictionary(dataDic, "mask");
                if (dict != null)
                {
                    taskMaskDic.Clear();
                    foreach (var kvp in dict)
                    {
                        taskMaskDic.Add(int.Parse(kvp.Key), System.Convert.ToInt32(kvp.Value));
                    }
                }
            }
        }

        public bool CheckTaskReceived(int id, int idx)
        {
            if (!taskMaskDic.TryGetValue(id, out int mask))
            {
                return false;
            }

            // Example: a mask of 5 marks indices 0 and 2 as received.
            return (mask & (1 << idx)) > 0;
        }

        public int GetTaskCompleteAmt(int id)
        {
            // An unknown id gives progress 0.
            taskAmtDic.TryGetValue(id, out int amt);

            return id == 1 ? CfgDataCollection.GetExpCfgData().GetLevel(amt) : amt;
        }

        public UniTask<JsonRPCResult> ReceiveTask(int id, int idx)
        {
            // Uses the non-blocking Client.Request.
            return Client.Request("OALogic:RecruitsActReceiveRwd", id, idx);
        }

        public int GetCanReceiveRwdNum(int idx = 0)
        {
            int n = 0;
            // idx 0 counts over task ids 1 through the active period id, or 1 through 5 when no
            // period is active. Any other idx counts only that task id.
            if (idx == 0)
            {
                int period = CfgDataCollection.GetRecruitsActCfgData().GetActivePeriodId(ProfileMgr.RecruitsActProfile.CreateAt);
                period = period <= 0 ? 5 : period;
                for (int p = 1; p <= period; p++)
                {
                    var taskInfo = CfgDataCollection.GetRecruitsActCfgData().GetTaskInfo(p);
                    var value = GetTaskCompleteAmt(p);
                    for (int i = 0; i < taskInfo.Count; i++)
                    {
                        // Example: requirements [1,3,5], progress 3 and mask 1 count index 1 only,
                        // giving 1.
                        if (taskInfo[i].req <= value && !CheckTaskReceived(p, i))
                        {
                            n++;
                        }
                    }
                }

                return n;
            }
            else
            {
                var taskInfo = CfgDataCollection.GetRecruitsActCfgData().GetTaskInfo(idx);
                var value = GetTaskCompleteAmt(idx);
                for (int i = 0; i < taskInfo.Count; i++)
                {
                    if (taskInfo[i].req <= value && !CheckTaskReceived(idx, i))
                    {
                        n++;
                    }
                }

                return n;
            }
        }

        /// <summary>
        /// Looks only at the active period and returns the first claimable index. It returns -1
        /// when no period is active or nothing is claimable. It reads through
        /// ProfileMgr.RecruitsActProfile rather than this instance.
        /// </summary>
        public int GetFirstReceivableRwdIndex()
        {
            RecruitsActCfgData recruitsActCfgData = CfgDataCollection.GetRecruitsActCfgData();
            var period = recruitsActCfgData.GetActivePeriodId(ProfileMgr.RecruitsActProfile.CreateAt);
            if (period > 0)
            {
                var taskInfo = recruitsActCfgData.GetTaskInfo(period);
                for (int i = 0; i < taskInfo.Count; i++)
                {
                    int req = taskInfo[i].req;
                    int value = ProfileMgr.RecruitsActProfile.GetTaskCompleteAmt(period);
                    if (!ProfileMgr.RecruitsActProfile.CheckTaskReceived(period, i) && value >= req)
                    {
                        return i;
                    }
                }
            }

            return -1;
        }
    }
}
