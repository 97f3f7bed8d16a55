/*
 * Keeps per-plane progress for the ace plane feature, loaded from a JSON object keyed by plane
 * code, and derives each plane's state from it. LoadProfile replaces the whole map. The getters
 * read that map and fall back to zero or false for an unknown plane, a missing sub-object or a
 * missing task. GetState combines the PvP win count from BattleRecordProfile, the open-reward
 * flag, per-task claim bitmasks and the configured phase targets. GetCanReceiveNum counts the
 * planes in the HasReward state across owned and experiencing planes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Dravinix.MiniJSON;
using ProfileJson = System.Collections.Generic.Dictionary<string, object>;

namespace Dravinix
{
    public class AcePlaneProfile: IProfile
    {
        public void LoadProfile(string data)
        {
            // A null result from unparsable input returns before Clear, so the previously loaded
            // data stays in place.
            ProfileJson dataJson = Json.Deserialize<ProfileJson>(data);
            if (dataJson == null)
            {
                return;
            }
            this._dataDic.Clear();
            foreach (KeyValuePair<string, object> kv in dataJson)
            {
                string planeCode = kv.Key;
                // Each value must itself be a JSON object; the cast fails on anything else.
                ProfileJson dataObj = (ProfileJson) kv.Value;
                AcePlaneData item = new AcePlaneData();
                item.OpenRcv = DataUtil.TryGetInt(dataObj, "openRcv", 0);
                ProfileJson rcvObj = DataUtil.TryGetDictionary(dataObj, "rcv");
                if (rcvObj != null)
                {
                    // Keys and values of "rcv" are parsed as integers, so a non-numeric key or
                    // value makes Int32.Parse throw after the map was already cleared.
                    item.RcvDic = rcvObj.ToDictionary(rcvKv => Int32.Parse(rcvKv.Key), 
                        rcvKv => Int32.Parse(rcvKv.Value.ToString()));
                }
                ProfileJson taskObj = DataUtil.TryGetDictionary(dataObj, "task");
                if (taskObj != null)
                {
                    // Task amounts use the same one-based task number as the "rcv" keys.
                    item.TaskDic = taskObj.ToDictionary(taskKv => Int32.Parse(taskKv.Key), 
                        taskKv => Int32.Parse(taskKv.Value.ToString()));
                }
                this._dataDic[planeCode] = item;
            }
        }
        

        public bool IsReceiveOpenReward(string planeCode)
        {
            AcePlaneData data;
            if (!this._dataDic.TryGetValue(planeCode, out data))
            {
                return false;
            }
            return data.OpenRcv == 1;
        }

        /// <summary>
        /// Task indexes are zero-based while stored keys are one-based, so index 0 reads key 1. The
        /// value returned is a bitmask of claimed phases, which GetState reads bit by bit.
        /// </summary>
        public int GetTaskRcv(string planeCode, int taskIndex)
        {
            AcePlaneData data;
            if (!this._dataDic.TryGetValue(planeCode, out data))
            {
                return 0;
            }
            if (data.RcvDic == null)
            {
                return 0;
            }
            int rcv;
            if (data.RcvDic.TryGetValue(taskIndex + 1, out rcv))
            {
                return rcv;
            }
            return 0;
        }

        /// <summary>
        /// Returns a task's progress amount with the same one-based key shift as GetTaskRcv; 0
        /// covers an unknown plane, no task object, or no entry.
        /// </summary>
        public int GetTaskAmount(string planeCode, int taskIndex)
        {
            AcePlaneData data;
            if (!this._dataDic.TryGetValue(planeCode, out data))
            {
                return 0;
            }
            if (data.TaskDic == null)
            {
                return 0;
            }
            int amount;
            if (data.TaskDic.TryGetValue(taskIndex + 1, out amount))
            {
                return amount;
            }
            return 0;
        }

        public AcePlaneState GetState(string planeCode)
        {
            // 用pvp胜场数来判断是否满足条件
            var pvpWinCnt = ProfileMgr.BattleRecordProfile.GetPvpPlaneWinCnt(planeCode);
            // Under five PvP wins the plane stays locked and no other data is consulted.
            if (pvpWinCnt < 5)
            {
                // 解锁条件 pvp胜5场
                return AcePlaneState.Lock;
            }

            bool allFinish = true;
            AcePlaneCfg cfgs = CfgDataCollection.GetAcePlaneCfgData();
            AcePlaneCfgItem cfgPlane = cfgs.GetConfig(planeCode);
            // 王牌战机判断
            if (!IsReceiveOpenReward(planeCode))
            {
                // An unclaimed open reward takes priority over every task check.
                return AcePlaneState.HasReward;
            }
            // Only the first three configured tasks are checked, each with three phases.
            for (int index = 0; index < 3; index++)
            {
                int rcv = GetTaskRcv(planeCode, index);
                // Bit p of rcv marks phase p as claimed, so 7 (binary 111) means all three phases
                // are claimed; the task is then skipped without touching its config.
                if (7 == rcv)
                {
                    continue;
                }
                AcePlaneCfgTask task = cfgPlane.TaskList[index];
                int amount = GetTaskAmount(planeCode, index);
                // Any task not fully claimed means the plane is not finished, even if none of its
                // phases can be claimed yet.
                allFinish = false;
                for (int p = 0; p < 3; p++)
                {
                    // 完成任务
                    int needAmount = task.PhaseList[p].Target1;
                    // Example: amount 12, phase targets 5/10/20, rcv 1. Phase 0 is already claimed
                    // because bit 1 is set. Phase 1 has 12 >= 10 and bit 2 clear, so the state is
                    // HasReward.
                    if (amount >= needAmount && (rcv & (1 << p)) == 0)
                    {
                        return AcePlaneState.HasReward;
                    }
                }
            }
            if (!allFinish)
            {
                return AcePlaneState.Fighting;
            }
            return AcePlaneState.Finish;
        }

        public int GetCanReceiveNum()
        {
            var owned = ProfileMgr.PlaneProfile.GetAllOwnedPlanes();
            var sold = ProfileMgr.SeasonManualProfile.GetExperiencingPlaneList();
            // Union drops duplicates, so a plane that is both owned and experiencing is counted
            // once.
            var planeCodes = owned.Union(sold);
            // 领取状态个数
            var receiveNum = 0;
            foreach (var planeCode in planeCodes)
            {
                var state = GetState(planeCode);
                if (state == AcePlaneState.HasReward)
                {
                    receiveNum += 1;
                }
            }
            return receiveNum;
        }

        private readonly Dictionary<string, AcePlaneData> _dataDic = new Dictionary<string, AcePlaneData>();

    }
}
