/*
 * Keeps the player's anniversary event state as parsed from the server: experience, squad reward
 * bit masks, apply counts, manual tasks and reward flags, and party exchange and loot counts. Load
 * reads the AnniversaryEvent entry, several of whose fields are JSON strings decoded with
 * MiniJSON. Each part is overwritten only when present and decodable, so absent parts keep their
 * earlier values. The Get...Num methods combine this state with CfgDataCollection config and other
 * profiles to give the counts behind reward badges.
 */
using System;
using System.Collections.Generic;

namespace Dravinix
{
    public class AnniversaryEventProfile : IProfile
    {
        /// <summary>
        /// Maps a track key (s1, s2, t1, t2) to a claim bit mask; it is replaced wholesale whenever
        /// a SquadReward dictionary decodes.
        /// </summary>
        private Dictionary<string, int> squadRewardMaskDic = new Dictionary<string, int>();
        /// <summary>
        /// One entry per manual reward level; 0 means claimable, as read by CanReceiveManualReward.
        /// </summary>
        private int[] manualRewards = new int[50];
        /// <summary>
        /// Slots stay null until ManualTask loads; ManualTaskInited tests only the first slot.
        /// </summary>
        private AnniversaryManualTask[] manualTasks = new AnniversaryManualTask[7];
        
        public int Exp { get; private set; }
        public int[] LootList = new int[4];
        //升级券使用统计
        public int SquadAdvanced { get; private set; }
        public bool Advanced = false;
        
        public int RandomJoinCnt { get; private set; }
        public int ApplyCnt { get; private set; }
        
        //刷新时间
        public DateTime TaskRefreshTime { get; private set; }
        public bool ManualTaskInited { get { return manualTasks[0] != null; } }
        
        /// <summary>
        /// -1 marks counts not yet loaded; ExchangeInited tests only the first slot.
        /// </summary>
        private int[] exchangeList = new []{-1,-1,-1,-1,-1};
        public bool ExchangeInited { get { return exchangeList[0] != -1; } }
        public DateTime PartyRefreshTime { get; private set; }
        
        public void Load(IDictionary<string, object> dict)
        {
            
            if (dict.ContainsKey("AnniversaryEvent"))
            {
                Dictionary<string, object> content = dict["AnniversaryEvent"] as Dictionary<string, object>;
                if (content != null)
                {
                    // Current values are passed as TryGetInt defaults, so missing keys keep them.
                    Exp = content.TryGetInt("Exp", Exp);
                    SquadAdvanced = content.TryGetInt("SquadAdvanced", SquadAdvanced);
                    
                    // A result that is not a dictionary leaves the previous masks in place;
                    // otherwise the map is cleared and refilled.
                    Dictionary<string, object> srdRwd = Dravinix.MiniJSON.Json.Deserialize(content.TryGetString("SquadReward", "")) as Dictionary<string, object>;
                    //使用Dict记录最新的Rwd领取mask
                    if (srdRwd != null)
                    {
                        squadRewardMaskDic.Clear();
                        foreach (var kv in srdRwd)
                        {
                            squadRewardMaskDic.Add(kv.Key, Convert.ToInt32(kv.Value));
                        }
                    }

                    Dictionary<string, object> applyData = Dravinix.MiniJSON.Json.Deserialize(content.TryGetString("ApplyRcd", "")) as Dictionary<string, object>;
                    if (applyData != null)
                    {
                        RandomJoinCnt = applyData.TryGetInt("rc");
                        ApplyCnt = applyData.TryGetInt("ac");
                    }

                    // Stored as an int flag where only 1 means true, with the current value as the
                    // fallback.
                    Advanced = content.TryGetInt("Advanced", Advanced ? 1 : 0) == 1;
                    
                    //手动任务奖励领取Mask
                    var manualRwd = Dravinix.MiniJSON.Json.Deserialize(content.TryGetString("ManualReward", "")) as List<object>;
                    if (manualRwd != null)
                    {
                        for (int i = 0; i < manualRwd.Count; ++i)
                        {
                            // Entries are copied by position from index 0, and slots beyond the
                            // decoded list keep their old values.
                            manualRewards[i] = int.Parse(manualRwd[i].ToString());
                        }
                    }

                    //手动任务Data 2022/1/19
                    if(content.ContainsKey("ManualTask"))
                    {
                        var task = Dravinix.MiniJSON.Json.Deserialize(content.TryGetString("ManualTask", "")) as Dictionary<string, object>;
                        var tsk = task.TryGetList("tsk");
                        if(tsk != null)
                        {
                            for(int i=0;i<tsk.Count;++i)
                            {
                                var curTsk = tsk[i] as Dictionary<string, object>;
                                // Each entry gets a fresh task object; c equal to 1 marks
                                // completion, and missing fields default to 0.
                                manualTasks[i] = new AnniversaryManualTask{
                                    Id = curTsk.TryGetInt("id", 0),
                                    Count = curTsk.TryGetInt("ct", 0),
                                    Completed = curTsk.TryGetInt("c", 0)==1,
                                };
                            }
                            // tm holds Unix seconds shifted by the server timezone offset, so the
                            // DateTime is server-local. It changes only when a tsk list is
                            // present.
                            TaskRefreshTime = TimeManager.UNIX_START.AddSeconds(task.TryGetLong("tm",0L) + TimeManager.ServerTimezoneOffsetSeconds);
                        }
                    }

                    //派对搬砖数据 2022/1/19
                    if(content.ContainsKey("PartyRecord"))
                    {
                        var part = Dravinix.MiniJSON.Json.Deserialize(content.TryGetString("PartyRecord", "")) as Dictionary<string, object>;
                        if(part != null)
                        {
                            var exList = part.TryGetList("ex");
                            if(exList != null)
                            {
                                for(int i=0;i<exList.Count;++i)
                                {
                                    // Same positional copy as above; unlisted slots keep their
                                    // previous count or -1.
                                    exchangeList[i] = int.Parse(exList[i].ToString());
                                }
                            }

                            var lootList = part.TryGetList("lt");
                            if(lootList != null)
                            {
                                for(int i=0;i<lootList.Count;++i)
                                {
                                    LootList[i] = int.Parse(lootList[i].ToString());
                                }
                            }
                            
                            if(part.ContainsKey("tm"))
                            {
                                // This time adds UserProfile's Zoom value to the seconds instead
                                // of the server timezone offset.
                                PartyRefreshTime = TimeManager.UNIX_START.AddSeconds(part.TryGetLong("tm", 0L) + Singleton<UserProfile>.Inst.Zoom);
                            }
                        }
                    }
                }
            }
        }
        
        public bool IsRewardReceived(int idx, bool isSingle, bool isAdvance)
        {
            // Picks the mask by track: s for the single reward list, t for the squad list, and 2
            // for advanced. A missing key leaves mask 0, so nothing counts as received. E.g. idx 2
            // tests bit 4.
            var mapKey = isSingle ? (isAdvance ? "s2" : "s1") : (isAdvance ? "t2" : "t1");
            squadRewardMaskDic.TryGetValue(mapKey, out int mask);
            return (mask & 1 << idx) > 0;
        }

        public bool CanReceiveManualReward(int idx)
        {
            return manualRewards[idx] == 0;
        }

        public AnniversaryManualTask GetManualTask(int idx)
        {
            return manualTasks[idx];
        }

        public AnniversaryManualTask[] GetMannualTasks()
        {
            return manualTasks;
        }

        public int GetExchangeCount(int idx)
        {
            return exchangeList[idx];
        }

        public int GetMyLevel()
        {
            // Levels start at 1: with ExpPerLv 100 and Exp 250, the result is 250 / 100 + 1 = 3.
            return Exp / CfgDataCollection.GetAnniversaryManualCfgData().ExpPerLv + 1;
        }

        //红点状态,判断是否有可领取的奖励
        public int GetCanReceiveRwdNum()
        {
            // Returns zero without a squad. Otherwise each reward whose required level (Item1) is
            // reached counts once if its normal track is unclaimed, and once more for the advanced
            // track when SquadAdvanced is 1. Personal rewards use the player's level and squad
            // rewards use the squad level.
            if (!ProfileMgr.AnniversarySquadProfile.HasSquad)
            {
                return 0;
            }

            int outNum = 0;
            var singleList = CfgDataCollection.GetAnniversaryEventCfgData().SingleRwdList;
            //获取个人部分
            var anniversaryLv = GetMyLevel();
            for (int i = 0; i < singleList.Count; ++i)
            {
                if (singleList[i].Item1 <= anniversaryLv)
                {
                    if (!IsRewardReceived(i, true, false))
                    {
                        outNum++;
                    }
                    if (SquadAdvanced == 1 && !IsRewardReceived(i, true, true))
                    {
                        outNum++;
                    }
                }
            }

            //获取公会部分
            singleList = CfgDataCollection.GetAnniversaryEventCfgData().SquadRwdList;
            anniversaryLv = ProfileMgr.AnniversarySquadProfile.GetSquadLevel();
            for (int i = 0; i < singleList.Count; ++i)
            {
                if (singleList[i].Item1 <= anniversaryLv)
                {
                    if (!IsRewardReceived(i, false, false))
                    {
                        outNum++;
                    }
                    if (SquadAdvanced == 1 && !IsRewardReceived(i, false, true))
                    {
                        outNum++;
                    }
                }
            }

            return outNum;
        }
        
        /// <summary>
        /// 获取周年庆可领取的奖励数
        /// </summary>
        /// <returns></returns>
        public int GetManualCanReceiveNum()
        {
            int canReceiveNum = 0;
            // The level is capped at 30, and 30 reward slots are scanned. Slot i (config id i + 1)
            // counts when the level exceeds i and its flag is 0, and ResType 2 rewards also need
            // Advanced. E.g. level 4 checks slots 0 to 3.
            var curLv = Math.Min(30, Exp / CfgDataCollection.GetAnniversaryManualCfgData().ExpPerLv + 1);
            
            for (int i = 0; i < 30; i++)
            {
                AnniversaryManualRewardItemData itemData = CfgDataCollection.GetAnniversaryManualCfgData().GetRewardData(i + 1);
                if (curLv > i && CanReceiveManualReward(i))
                {
                    if (itemData.ResType != 2 || ProfileMgr.AnniversaryEventProfile.Advanced)
                    {
                        canReceiveNum++;
                    }
                }
            }
            
            return canReceiveNum;
        }

        public int GetPartyCanExchangeNum()
        {
            // Returns zero until exchange counts load. An item counts when its used count is below
            // its limit and every required resource amount is held; the first shortfall stops
            // checking that item.
            if(!ExchangeInited)
            {
                return 0;
            }
            
            int outNum=0;
            for(int i=0;i<CfgDataCollection.GetAnniversaryPartyCfgData().ExchangeCount;++i)
            {
                var curItem = CfgDataCollection.GetAnniversaryPartyCfgData().GetData(i);
                bool canExchange = GetExchangeCount(i) < curItem.Limit;
                if(canExchange)
                {
                    for(int j=0;j<curItem.Items.Count; ++j)
                    {
                        if(ProfileMgr.MiscResProfile.GetResAmount(curItem.Items[j]) < curItem.Amounts[j])
                        {
                            canExchange = false;
                            break;
                        }
                    }

                    if(canExchange)
                    {
                        outNum++;
                    }
                }
            }

            return outNum;
        }

        public int GetCanCompleteManualTaskNum()
        {
            // Returns zero until tasks load. It counts tasks whose progress meets the configured
            // condition and are not yet completed.
            if(!ManualTaskInited)
            {
                return 0;
            }

            int outNum=0;
            foreach(var task in manualTasks)
            {
                var curCfg = CfgDataCollection.GetAnniversaryManualCfgData().GetTaskData(task.Id);
                if(task.Count >= curCfg.Condition && !task.Completed)
                {
                    outNum++;
                }
            }
            return outNum;
        }
    }
}
