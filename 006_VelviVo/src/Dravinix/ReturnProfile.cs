/*
 * Keeps the client-side state of the return activity. This covers its start time, per-tab task
 * progress and receive masks, cumulative login and recharge rewards, the good fortune allowance
 * and store purchases. LoadProfile rebuilds this state from the server dictionary and derives
 * flags such as whether good fortune can be taken today. The query methods combine that state with
 * ReturnCfgData to report RewardTaskState values, remaining time and badge counts. The Receive,
 * Buy and Refresh methods only send blocked requests and change no fields here; fields change in
 * LoadProfile. Several callers hold 0-based indexes and add one before sending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravinix;
using Dravinix.GameFramework;
using UnityEngine;
using GA;
using VelviVo;
using Cysharp.Threading.Tasks;

namespace Dravinix
{
    public class ReturnProfile : IProfile
    {
        private int _startTimestamp = 0; // 活动开启的时间戳
        private int _dailyTime = 0;//每日累计局内时间

        /// <summary>
        /// Progress per task target type, keyed by the config's targetType string, so tasks sharing
        /// a target type share one count.
        /// </summary>
        private Dictionary<string, int> _taskAmtDic = new Dictionary<string, int>();
        /// <summary>
        /// Receive bit mask per 1-based tab id; bit taskIndex+1 set means that task's reward was
        /// taken.
        /// </summary>
        private Dictionary<int, int> _taskRcvMaskDic = new Dictionary<int, int>();

        private bool _canReceivegoodFortune; //可以领取福袋次数
        private bool _isGoodFortuneOpen; //是否开放领取福袋的权限
        private int _goodFortuneOpenRemainDay; //领取福袋剩余天数
        private int _goodFortuneOpenTime;//开启领取福袋的时间
        private int _goodFortuneRcvTimes;//领取福袋次数

        private int _loginNum; //登录次数
        private int _sumLoginRcv; //累计登录奖励领取标记

        private Dictionary<int, Dictionary<int, int>> _storeBuyDic = new Dictionary<int, Dictionary<int, int>>();//购买记录  Key: tab(volatile/lucky/diamond), Value: {key: itemId, value: 购买数量}
        private List<int> _storeGoodsList = new List<int>(8);//钻石商店货物id列表
        /// <summary>
        /// True when more than 8 goods of store 1 have never been bought; set in LoadProfile.
        /// </summary>
        private bool _hasEnoughGoods = false; 

        private int _sumRechargeRcv; //累计充值奖励领取标记
        private float _sumRechargeAmtCNY = 0;//累计充值的人民币金额
        private float _sumRechargeAmtEN = 0;//累计充值的非人民币金额

        private int _refreshCnt = 0;//钻石商店刷新次数

        /// <summary>
        /// Only the collections and the login receive mask are reset on entry. Other fields are
        /// overwritten only when their section is present, so otherwise they keep earlier values.
        /// </summary>
        public void LoadProfile(Dictionary<string, object> dict)
        {
            _sumLoginRcv = 0;
            _taskAmtDic.Clear();
            _taskRcvMaskDic.Clear();
            _storeBuyDic.Clear();
            _storeGoodsList.Clear();

            if (dict != null)
            {
                _startTimestamp = DataUtil.TryGetInt(dict, "stm", 0);
                _dailyTime = DataUtil.TryGetInt(dict, "dt", 0);

                Dictionary<string, object> taskDict = DataUtil.TryGetDictionary(dict, "task");
                if (taskDict != null)
                {
                    Dictionary<string, object> taskAmtHash = DataUtil.TryGetDictionary(taskDict, "amt");
                    if (taskAmtHash != null)
                    {
                        foreach (KeyValuePair<string, object> pair in taskAmtHash)
                        {
                            _taskAmtDic[pair.Key] = Convert.ToInt32(pair.Value);
                        }
                    }
                    Dictionary<string, object> rcvDict = DataUtil.TryGetDictionary(taskDict, "rcv");
                    if (rcvDict != null)
                    {
                        foreach (KeyValuePair<string, object> pair in rcvDict)
                        {
                            // Keys of the rcv map are tab ids as text; int.Parse throws on a
                            // non-numeric key.
                            _taskRcvMaskDic[int.Parse(pair.Key)] = Convert.ToInt32(pair.Value);
                        }
                    }
                }

                Dictionary<string, object> sumLogin = DataUtil.TryGetDictionary(dict, "sumLogin");
                if (sumLogin != null)
                {
                    _loginNum = DataUtil.TryGetInt(sumLogin, "amt", 0);
                    _sumLoginRcv = DataUtil.TryGetInt(sumLogin, "rcv", 0);
                }

                Dictionary<string, object> goodFortune = DataUtil.TryGetDictionary(dict, "goodFortune");
                if (goodFortune != null)
                {
                    _isGoodFortuneOpen = DataUtil.TryGetInt(goodFortune, "open", 0) == 1 ? true : false;
                    _goodFortuneRcvTimes = DataUtil.TryGetInt(goodFortune, "rcvTime", 0);

                    int goodFortuneLastRcvTime = DataUtil.TryGetInt(goodFortune, "rtm", 0);
                    _goodFortuneOpenTime = DataUtil.TryGetInt(goodFortune, "openTime", 0);

                    // Three receives is the cap; at 3 or more, or while not opened, nothing more
                    // can be taken.
                    if (_goodFortuneRcvTimes >= 3 || !_isGoodFortuneOpen)
                    {
                        _canReceivegoodFortune = false;
                    }
                    else
                    {
                        // The stored receive time is shifted by the user's zoom before comparing
                        // calendar days with the trusted client time. Example: open, two receives
                        // so far, the last one yesterday, means good fortune can be received.
                        var lastRcvTime = TimeUtil.UNIX_START.AddSeconds(goodFortuneLastRcvTime + UserProfile.Inst.Zoom);
                        _canReceivegoodFortune = !TimeUtil.IsSameDay(lastRcvTime,
                            TimeManager.Inst.ClientTrustyNowTime);
                    }
                }

                // Computed even when the goodFortune section is missing, and negative once more
                // days have passed than GoodFortuneDay.
                int diffDay = TimeUtil.GetDiffDay(_startTimestamp,
                    TimeManager.Inst.ServerTimestamp, UserProfile.Inst.Zoom);
                _goodFortuneOpenRemainDay = CfgDataCollection.GetReturnCfgData().GoodFortuneDay - diffDay;

                Dictionary<string, object> storeDict = DataUtil.TryGetDictionary(dict, "store");
                if (storeDict != null)
                {
                    Dictionary<string, object> buyDict = DataUtil.TryGetDictionary(storeDict, "buy");
                    if (buyDict != null)
                    {
                        foreach (KeyValuePair<string, object> pair in buyDict)
                        {
                            // Each buy entry maps a store tab id to a map of item id to count;
                            // keys at both levels are parsed as integers.
                            Dictionary<string, object> shopPair = (pair.Value as Dictionary<string, object>);
                            Dictionary<int, int> itemPair = new Dictionary<int, int>();
                            foreach (var child in shopPair)
                            {
                                itemPair[int.Parse(child.Key)] = Convert.ToInt32(child.Value);
                            }

                            _storeBuyDic[int.Parse(pair.Key)] = itemPair;
                        }
                    }

                    _refreshCnt = DataUtil.TryGetInt(storeDict, "rCnt", 0);
                    // The goods list is replaced by the parsed list rather than filled into the
                    // cleared one.
                    _storeGoodsList = DataUtil.TryGetIntList(storeDict, "goods");
                    {
                        // Counts basic goods of store 1 with no recorded purchase; more than 8
                        // sets _hasEnoughGoods.
                        int unbuyCnt = 0;
                        var basicList = CfgDataCollection.GetReturnCfgData().GetStoreGoods(1);
                        for (int ri = 0; ri < basicList.Count; ri++)
                        {
                            if (GetStoreGoodBuyTime(1, basicList[ri].id) == 0)
                                unbuyCnt++;
                        }
                        _hasEnoughGoods = unbuyCnt > 8;
                    }
                }


                Dictionary<string, object> sumRechargeDict = DataUtil.TryGetDictionary(dict, "sumRecharge");
                if (sumRechargeDict != null)
                {
                    _sumRechargeRcv = DataUtil.TryGetInt(sumRechargeDict, "rcv", 0);
                    // Both currency totals are kept, and GetSumRechargeAmt picks one by server
                    // region.
                    _sumRechargeAmtCNY = DataUtil.TryGetFloat(sumRechargeDict, "amtCNY");
                    _sumRechargeAmtEN = DataUtil.TryGetFloat(sumRechargeDict, "amtEN");
                   
                }
            }
        }

        /// <summary>
        /// 钻石商店刷新次数
        /// </summary>
        public int RefreshCnt { get { return _refreshCnt; } }

        /// <summary>
        /// 是否开启领取福袋权限
        /// </summary>
        public bool IsGoodFortuneOpen { get { return _isGoodFortuneOpen; } }

        /// <summary>
        /// 领取福袋剩余天数
        /// </summary>
        public int GoodFortuneOpenRemainDay { get { return _goodFortuneOpenRemainDay; } }

        /// <summary>
        /// 福袋领取次数
        /// </summary>
        public int GoodFortuneRcvTimes { get { return _goodFortuneRcvTimes; } }

        /// <summary>
        /// 是否可以领取福袋
        /// </summary>
        public bool CanReceivegoodFortune { get { return _canReceivegoodFortune; } }

        /// <summary>
        /// 活动开启的时间戳
        /// </summary>
        public int StartTimestamp { get { return _startTimestamp; } }

        /// <summary>
        /// 获取活动开启天数(零点刷新)
        /// </summary>
        /// <returns></returns>
        public int GetPassDays()
        {
            // Days since the start, counted by day boundaries in the user's zoom, so the start day
            // is day 0.
            return TimeUtil.GetDiffDay(_startTimestamp, TimeManager.Inst.ServerTimestamp, UserProfile.Inst.Zoom);
        }

        /// <summary>
        /// 判断活动是否已过有效期
        /// </summary>
        /// <returns></returns>
        public bool IsActive()
        {
            // Example: duration 7 is active for pass days 0 through 6 and inactive from day 7.
            int duration = CfgDataCollection.GetReturnCfgData().GetDuration();

            //判断当前是否在有效时间段内
            return GetPassDays() + 1 <= duration;
        }

        public int GetRemainSeconds()
        {
            // Example: duration 7 on pass day 2 gives 4 whole days plus the seconds to tomorrow;
            // after the end the result clamps to 0.
            int remainDays = CfgDataCollection.GetReturnCfgData().GetDuration() - GetPassDays() - 1;

            int ret = remainDays * TimeUtil.ONE_DAY + TimeManager.Inst.SecondsToTomorrow;
            return Math.Max(0, ret);
        }

        /// <summary>
        /// 根据索引获取累计登录的领取状态
        /// </summary>
        /// <param name="day"></param>
        /// <returns></returns>
        public RewardTaskState GetSumLoginReceiveState(int day)
        {
            // Bit `day` of the login mask marks a received reward; otherwise the day is ready once
            // the login count reaches it. Example: _loginNum 3 makes days 1 to 3 Done unless their
            // bits are set.
            if ((_sumLoginRcv & (1 << day)) != 0)
            {
                return RewardTaskState.Received;
            }
            else if (_loginNum >= day)
            {
                return RewardTaskState.Done;
            }
            else
            {
                return RewardTaskState.Undone;
            }
        }

        public RewardTaskState GetSumRechargeReceiveState(int idx)
        {
            if ((_sumRechargeRcv & (1 << idx)) != 0)
            {
                return RewardTaskState.Received; //已领取
            }
            // idx is 1-based for the mask bit, while the config list is 0-based.
            int cfgIdx = idx - 1;
            float target = CfgDataCollection.GetReturnCfgData().GetSumRechargeItem(cfgIdx).TargetMoneyAmt;

            if (GetSumRechargeAmt() >= target)
            {
                return RewardTaskState.Done; //可领取
            }

            return RewardTaskState.Undone; //不可领取
        }
        public float GetSumRechargeAmt()
        {
            // Every region other than CN uses the non-CNY total.
            if (GameConfig.Region != ServerRegion.CN)
            {
                return _sumRechargeAmtEN;
            }
            else
            {
                return _sumRechargeAmtCNY;
            }
        }


        /// <summary>
        /// 根据不同任务目标，获取领取状态
        /// </summary>
        /// <returns>The task state.</returns>
        /// <param name="tabId">Tab identifier.</param>
        /// <param name="taskId">Task identifier.</param>
        /// <param name="curAmt">填充当前任务已经完成的数量</param> 
        public RewardTaskState GetTaskState(int tabId, int taskId, out int curAmt)
        {
            int taskMask = 0;
            _taskRcvMaskDic.TryGetValue(tabId, out taskMask);

            int cfgTabId = tabId - 1;//传入的tabId从1开始
            // taskId is the 0-based position in that tab's config list; an out-of-range id throws.
            RewardTaskCfgItem cfgItem = CfgDataCollection.GetReturnCfgData().GetTaskList(cfgTabId)[taskId];

            // The receive bit is one past the list position, so task 0 uses bit 1.
            int cfgIndex = taskId + 1;
            if ((taskMask & (1 << cfgIndex)) != 0)
            {
                curAmt = cfgItem.targetAmount;//已领取设置为目标值，去掉N/N的显示
                return RewardTaskState.Received;
            }
            else
            {
                curAmt = 0;
                // A target type with no progress recorded leaves curAmt at 0, because TryGetValue
                // writes the default.
                _taskAmtDic.TryGetValue(cfgItem.targetType, out curAmt);
                if (cfgItem.targetAmount <= curAmt)
                {
                    return RewardTaskState.Done;
                }
                else
                {
                    return RewardTaskState.Undone;
                }
            }
        }

        /// <summary>
        /// 是否最后一天
        /// </summary>
        /// <returns></returns>
        public bool IsLastDay()
        {
            // Matches the final active day of IsActive: duration 7 makes pass day 6 the last.
            return GetPassDays() == CfgDataCollection.GetReturnCfgData().GetDuration() - 1;
        }

        /// <summary>
        /// Returns 0 when the store or the good has no record.
        /// </summary>
        public int GetStoreGoodBuyTime(int storeId, int goodId)
        {
            int ret = 0;

            Dictionary<int, int> chlidHash;
            if (_storeBuyDic.TryGetValue(storeId, out chlidHash))
            {
                chlidHash.TryGetValue(goodId, out ret);
            }

            return ret;
        }

        /// <summary>
        /// Returns the field's list itself, so changes made by the caller alter the profile's data.
        /// </summary>
        public List<int> GetDiamondStoreGoods()
        {
            return _storeGoodsList;
        }

        public void ReceiveLoginReward(int dayIndex)
        {
            // The request is sent from the callback given to PageHepler.CheckExceedBeforeAdds
            // along with the configured reward for dayIndex; the server receives the 1-based day.
            PageHepler.CheckExceedBeforeAdds(CfgDataCollection.GetReturnCfgData().GetSumLoginRwd(dayIndex), () =>
            {
                Client.BlockedRequest("ReturnLogic:ReceiveSumLogin", dayIndex + 1).OnRequestSuccess(result =>
                {
                    GA.GameAnalysis.GA_ReturnLogin(dayIndex + 1);
                });
            }, ResAddType.Receive);
        }

        public void ReceiveTaskReward(int tabIdx, int taskIdx)
        {
            // The tab goes out 1-based while the task index stays 0-based, matching GetTaskState.
            Client.BlockedRequest("ReturnLogic:ReceiveTaskRwd", tabIdx + 1, taskIdx).OnRequestSuccess(result =>
            {
                GA.GameAnalysis.GA_ReturnTask(tabIdx,taskIdx);
            });
        }

        public void RefreshDiamondStore()
        {
            // The count is captured before the request, so the analytics event logs the value at
            // the time of asking, not what the field holds when the reply arrives.
            int time = RefreshCnt;
            Client.BlockedRequest("ReturnLogic:ManualRefreshStore").OnRequestSuccess(result =>
            {
                GA.GameAnalysis.GA_ReturnStoreRefresh(time);
            });
        }



        public UniTask<JsonRPCResult> BuyStoreItem(int tab, int itemId)
        {
            // tab is 0-based here and is sent 1-based.
            return Client.BlockedRequest("ReturnLogic:BuyInStore", ((int)tab + 1), itemId);
        }

        public UniTask<JsonRPCResult> ReceiveRechargeReward(int stage)
        {
            // stage is 0-based; the server receives stage + 1, the same numbering as the recharge
            // mask bits.
            return Client.BlockedRequest("ReturnLogic:ReceiveSumRecharge", stage + 1);
        }

        public void ReceiveGoodFortuneReward()
        {
            // Captured before the request, as in RefreshDiamondStore.
            int time = GoodFortuneRcvTimes;
            Client.BlockedRequest("ReturnLogic:ReceiveGoodFortune").OnRequestSuccess(result =>
            {
                GA.GameAnalysis.GA_ReturnGoodFortune(time);
            });
        }

        /// <summary>
        /// Counts rewards that are Done, ready but not yet taken, for one activity section as a
        /// badge number. For Task, btnIdx selects one tab's count instead of the total over all
        /// three tabs; other types ignore it.
        /// </summary>
        public int GetMarkCntByType(ReturnActivityType type, int btnIdx = -1)
        {
            int markCnt = 0;
            List<int> markList = new List<int>();
            int amt = 0;
            switch (type)
            {
                case ReturnActivityType.Login:
                    // Login days 1 through 7 are checked, matching the 1-based mask bits.
                    for (int j = 0; j < 7; j++)
                    {
                        if (GetSumLoginReceiveState(j + 1) == RewardTaskState.Done)
                            markCnt++;
                    }
                    break;
                case ReturnActivityType.Task:
                    int cnt = 0;
                    // Three task tabs are read; each config list is 0-based, while GetTaskState
                    // takes a 1-based tab.
                    for (int btnId = 0; btnId < 3; btnId++)
                    {
                        cnt = 0;
                        var taskList = CfgDataCollection.GetReturnCfgData().GetTaskList(btnId);
                        for (int i = 0; i < taskList.Count; i++)
                        {
                            if (GetTaskState(btnId + 1, i, out amt) == RewardTaskState.Done)
                            {
                                cnt++;
                                markCnt++;
                            }
                        }
                        markList.Add(cnt);
                    }
                    // btnIdx must be 0 to 2 here, as it indexes the per-tab counts.
                    if (btnIdx != -1)
                        markCnt = markList[btnIdx];
                    break;
                case ReturnActivityType.GoodFortune:
                    markCnt = CanReceivegoodFortune ? 1 : 0;
                    break;
                case ReturnActivityType.SumRecharge:
                    var itemList = CfgDataCollection.GetReturnCfgData().GetSumRechargeItems();
                    for (int j = 0; j < itemList.Count; j++)
                    {
                        if (GetSumRechargeReceiveState(j + 1) == RewardTaskState.Done)
                            markCnt++;
                    }
                    break;
                default:
                    break;
            }

            return markCnt;
        }
    }
}
