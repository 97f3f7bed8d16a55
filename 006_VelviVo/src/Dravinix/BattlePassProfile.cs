using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
namespace Dravinix
{
    [CreateOrderCls(100)]
    public class BattlePassProfile : IProfile
    {
        /// <summary>
        /// 是否已购买付费奖励
        /// </summary>
        private List<int> _adv;

        /// <summary>
        /// 各个任务已达计数
        /// </summary>
        private List<int> _amt;

        /// <summary>
        /// 对于使用免费奖励
        /// </summary>
        private List<int> _rcv;

        /// <summary>
        /// 对于使用付费奖励
        /// </summary>
        private List<int> _advRcv;

        public void LoadProfile(Dictionary<string, object> content) {

            try {
                if (content != null) {
                    _adv = DataUtil.TryGetIntList(content, "adv");
                    _amt = DataUtil.TryGetIntList(content, "amt");
                    _rcv = DataUtil.TryGetIntList(content, "rcv");
                    _advRcv= DataUtil.TryGetIntList(content, "advRcv");
                }
            }
            catch (Exception e) {
#if UNITY_EDITOR || UNITY_STANDALONE
                Debug.Log(e.ToString());
#endif
                
            }
        }

        /// <summary>
        /// 获取指定活动剩余时间
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public double GetLeftTime(int idx)
        {
            if (!ProfileMgr.GameEtcProfile.IsRegVerNotLess("3.2.0"))
                return 0;
            
            if (idx < 2)
                return TimeUtil.ToTimestamp(DateTime.Parse(Singleton<UserProfile>.Inst.CreateAt)) + CfgDataCollection.GetMiscCfgData().BattlePassDuration - MonoSingleton<TimeManager>.Inst.ServerTimestamp;
            
            return ProfileMgr.GameEtcProfile.UnlockDrGhostTimestamp + CfgDataCollection.GetMiscCfgData().BattlePassDuration - MonoSingleton<TimeManager>.Inst.ServerTimestamp;
        }

        /// <summary>
        /// 全满了
        /// </summary>
        /// <returns></returns>
        public bool IsAllOutDate(){
            for (int i = 0; i < 3; i++)
            {
                if (!IsOutDate(i))
                    return false;
            }

            return true;
        }
        
        /// <summary>
        /// 是否过期或者全部领取
        /// </summary>
        /// <returns></returns>
        public bool IsOutDate(int idx)
        {
            if (!ProfileMgr.GameEtcProfile.IsRegVerNotLess("3.2.0"))
                return true;
            
            var maxAmtStage = CfgDataCollection.GetBattlePassCfgData().GetTaskList(idx).Count;
            var targetValue = (1 << maxAmtStage) - 1;
            return GetLeftTime(idx) <= 0 || (GetRcv(idx, false) == targetValue && GetRcv(idx, true) == targetValue);
        }

        /// <summary>
        /// 获取某个类型的奖励数
        /// </summary>
        /// <returns></returns>
        public int GetRewardCntByIndex(int idx) {
            if (IsOutDate(idx))
                return 0;
            
            int cnt = 0;
            var cfg = CfgDataCollection.GetBattlePassCfgData().GetTaskList(idx);
            for (int i = 0; i < cfg.Count; i++) {
                if (GetAmt(idx) < cfg[i].Amt)
                    break;
                if (!IsRewardReceived(idx, i, false))
                    cnt++;
                if (IsAdvBuy(idx) && !IsRewardReceived(idx, i, true))
                    cnt++;
            }
            return cnt;
        }

        public int GetRewardCnt() {
            int cnt = 0;
            for (int i = 0; i < 3; i++) {
                cnt += GetRewardCntByIndex(i);
            }

            return cnt;
        }

        /// <summary>
        /// 领取当前可领取的奖励
        /// </summary>
        public void ReceiveReward(int idx)
        {
            var cfg = CfgDataCollection.GetBattlePassCfgData().GetTaskList(idx);
            var rewardList=new List<ValueTuple<int, bool>>();
            for (int i = 0; i < cfg.Count; i++) {
                if (GetAmt(idx) < cfg[i].Amt)
                    break;
                if (!IsRewardReceived(idx, i, false))
                    rewardList.Add(new ValueTuple<int, bool>(i, false));
                if (IsAdvBuy(idx) && !IsRewardReceived(idx, i, true))
                    rewardList.Add(new ValueTuple<int, bool>(i, true));
            }
            
            Client.BlockedRequest("OALogic:ReceiveBattlePassReward", idx).OnRequestSuccess(r=>
            {
                GA.GameAnalysis.GA_BattlePass(idx,rewardList);
            });
        }

        /// <summary>
        /// 某个奖励是否已领取过
        /// </summary>
        /// <param name="actType"></param>
        /// <param name="idx"></param>
        /// <param name="isAdv"></param>
        /// <returns></returns>
        public bool IsRewardReceived(int actType,int idx, bool isAdv) {
            return (GetRcv(actType,isAdv) & 1 << idx) != 0;
        }
        /// <summary>
        /// 是否已购买付费奖励
        /// </summary>
        /// <returns></returns>
        public bool IsAdvBuy(int idx)
        {
            return _adv?.Count > idx && _adv[idx] == 1;
        }
        
        /// <summary>
        /// 获取当前计数
        /// </summary>
        /// <returns></returns>
        public int GetAmt(int idx)
        {
            if (_amt?.Count > idx)
                return _amt[idx];
            
            return 0;
        }

        private int GetRcv(int idx, bool isAdv)
        {
            if (isAdv)
            {
                if (_advRcv?.Count > idx)
                    return _advRcv[idx];
            }
            else
            {
                if (_rcv?.Count > idx )
                    return _rcv[idx];
            }
            
            return 0;
        }

        /// <summary>
        /// 获取第一个可领奖的藏品
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="isAdv"></param>
        /// <returns></returns>
        public int GetFirstReceivableIndex(int idx,out bool isAdv)
        {
            var cfg = CfgDataCollection.GetBattlePassCfgData().GetTaskList(idx);
            isAdv = false;
            for (int i = 0; i < cfg.Count; i++)
            {
                if (GetAmt(idx) < cfg[i].Amt)
                    break;
                if (!IsRewardReceived(idx, i, false))
                    return i;
                if (IsAdvBuy(idx) && !IsRewardReceived(idx, i, true))
                {
                    isAdv = true;
                    return i;
                }
            }
            
            return -1;
        }
    }
}
