/*
 * Keeps the free chest data: the record's day string, the last receive time and the chests keyed
 * by integer id. Only the lowest-id chest that has not been received becomes the target. A chest's
 * state comes from whether it is that target and whether the cooldown interval has passed since
 * the last receive, measured in server seconds. Load rebuilds the map and must finish with
 * RefreshTargetChestId, because every state query reads the cached target id.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class FreeChestProfile : JsonProfile, IProfile
    {
        private string _day                           = String.Empty;
        private Dictionary<int, FreeChest> _chestDic  = new Dictionary<int, FreeChest>();
        private double _lastReceiveTime;
        /// <summary>
        /// Lowest id among chests with State 0, or -1 when there is none; set only by
        /// RefreshTargetChestId.
        /// </summary>
        private int _curTargetChestId                 = -1;

        /// <summary>
        /// Highest chest id seen by Load; GetFirstReceivableChestIndex loops up to it.
        /// </summary>
        public int MaxChestId { get; private set; } = 0;
        protected override void Load(string content)
        {
            _chestDic.Clear();
            _lastReceiveTime = 0;
            _day             = string.Empty;
            MaxChestId       = 0;
            var dict         = Json.Deserialize(content) as Dictionary<string, object>;
            if (dict != null)
            {
                _day             = DataUtil.TryGetString(dict, "day", String.Empty);
                _lastReceiveTime = DataUtil.TryGetDouble(dict, "time", 0);
                if (dict.ContainsKey("chest"))
                {
                    var chestDic = dict["chest"] as Dictionary<string, object>;
                    if (chestDic != null)
                    {
                        foreach (var pair in chestDic)
                        {
                            var chestId   = pair.Key;
                            var jsonChest = pair.Value as Dictionary<string, object>;
                            if (jsonChest != null)
                            {
                                int id = 0;
                                // A chest whose key is not an integer is logged and left out, and
                                // does not affect MaxChestId.
                                if (!int.TryParse(chestId, out id))
                                {
                                    UnityEngine.Debug.LogError("宝箱id 解析错误!");
                                    continue;
                                }

                                FreeChest freeChest = new FreeChest();
                                freeChest.State = DataUtil.TryGetInt(jsonChest, "st", 0);
                                freeChest.Score = DataUtil.TryGetInt(jsonChest, "jf", 0);
                                string reward   = DataUtil.TryGetString(jsonChest, "rwd", string.Empty);
                                if (!string.IsNullOrEmpty(reward))
                                {
                                    // Any reward text starting with "trunk" is replaced by a fixed
                                    // reward string before being parsed.
                                    if (reward.StartsWith("trunk"))
                                    {
                                        //源数据causes error
                                        reward = "chest-61:1";
                                    }

                                    freeChest.rewardItem = new RewardContentItem(reward);
                                }

                                _chestDic[id] = freeChest;

                                MaxChestId = id > MaxChestId ? id : MaxChestId;
                            }
                        }
                    }
                }
            }

            //先刷一次可领取的id
            RefreshTargetChestId();
        }

        /// <summary>
        /// Given chest 1 with State 1 and chests 2 and 3 with State 0, the target becomes 2; with
        /// no State 0 chest it stays -1.
        /// </summary>
        private void RefreshTargetChestId()
        {
            _curTargetChestId = -1;
            foreach (var pair in _chestDic)
            {
                int id = pair.Key;
                var fc = pair.Value;
                if (fc.State == 0)
                {
                    if (_curTargetChestId == -1)
                    {
                        _curTargetChestId = id;
                    }
                    else
                    {
                        if (id < _curTargetChestId)
                        {
                            _curTargetChestId = id;
                        }
                    }
                }
            }
        }

        public bool IsInFreeChestDay()
        {
            bool isIn = false;
            var periodList = CfgDataCollection.GetFreeChestCfgData().GetAllPeriod();
            // Time is measured in seconds since the client's first day of the week. A period is
            // open only strictly between its open and close offsets, so the boundary seconds count
            // as closed.
            var time = TimeManager.Inst.ClientTrustyNowTime - TimeManager.Inst.ClientWeekFirstDay;
            double sec = time.TotalSeconds;
            foreach (var period in periodList)
            {
                if (sec > period.openOffset && sec < period.closeOffset)
                {
                    isIn = true;
                    break;
                }
            }

            return isIn;
        }

        public int CurTargetChestId
        {
            get { return _curTargetChestId; }
        }

        public FreeChest GetFreeChest(int chestId)
        {
            FreeChest chest;
            _chestDic.TryGetValue(chestId, out chest);
            return chest;
        }

        public FreeChestState GetFreeChestState(int chestId, out double timing)
        {
            var interval       = CfgDataCollection.GetFreeChestCfgData().Interval;
            FreeChestState fcs = FreeChestState.Idle;
            FreeChest freeChest = null;
            timing              = 0;
            _chestDic.TryGetValue(chestId, out freeChest);
            // Unknown ids report Idle with zero timing.
            if (freeChest == null)
            {
                return fcs;
            }

            int target = CurTargetChestId;
            if (freeChest.State == 0)
            {
                if (chestId == target)
                {
                    var sec     = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
                    // Timing is the interval minus the seconds since the last receive. With
                    // interval 600 and last receive at 1000, time 1300 gives 300 (Waiting) and
                    // time 1700 gives -100 (WaitReceive); exactly 0 still counts as Waiting.
                    timing = interval - (sec - _lastReceiveTime);
                    //timeout or not
                    if (timing < 0)
                    {
                        fcs = FreeChestState.WaitReceive;
                    }
                    else
                    {
                        fcs = FreeChestState.Waiting;
                    }
                }
                else
                {
                    fcs = FreeChestState.Idle;
                }
            }
            else
            {
                // Any State other than 0 is reported as Received.
                fcs = FreeChestState.Received;
            }

            return fcs;
        }

        public FreeChestState GetFreeChestStateBrief(int chestId)
        {
            double f = 0;
            return GetFreeChestState(chestId, out f);
        }

        public UniTask<JsonRPCResult> ReceiveFreeChest(int chestId)
        {
            return Client.BlockedRequest("TaskLogic:ReceiveFreeChest", chestId);
        }

        //是否有可点击的
        public bool AnyChestCanReceive()
        {
            // Only the target chest can be in WaitReceive, so at most one chest makes this true.
            foreach (var pair in _chestDic)
            {
                if (GetFreeChestStateBrief(pair.Key) == FreeChestState.WaitReceive)
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsStale
        {
            get
            {
                // An empty day string never counts as stale. Otherwise the record is stale once
                // the client date, as "yyyy-MM-dd", differs from it.
                if (!string.IsNullOrEmpty(_day))
                {
                    var day = TimeManager.Inst.ClientTrustyNowTime.ToString("yyyy-MM-dd");
                    if ((day != _day))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public UniTask<JsonRPCResult> RequestRefreshFreeChest()
        {
            return Client.BlockedRequest("TaskLogic:RequestRefreshFreeChest");
        }

        public int GetFirstReceivableChestIndex()
        {
            // Reads MaxChestId from ProfileMgr.FreeChestProfile rather than from this instance. It
            // tries ids 1 through that value, and ids that are missing report Idle and are passed
            // over.
            for (int i = 1; i <= ProfileMgr.FreeChestProfile.MaxChestId; i++)
            {
                double t;
                FreeChestState state = GetFreeChestState(i, out t);
                if (state == FreeChestState.WaitReceive)
                {
                    // The id is turned into a zero-based index: chest 3 gives 2. -1 means no chest
                    // is receivable.
                    return i -1;
                }
            }

            return -1;
        }
    }

    public class FreeChest
    {
        /// <summary>
        /// State 0 marks a chest as not yet received; every other value is read as received.
        /// </summary>
        public int State;
        public RewardContentItem rewardItem;
        public int Score;

        public override string ToString()
        {
            return string.Format("[FreeChest: state={0}, reward={1}, score={2}]", State, rewardItem, Score);
        }
    }
}
