/*
 * Holds the server's current airbase season window and answers season-timing and reward questions
 * for the UI. LoadProfile copies the season id and the start, end and next-start timestamps out of
 * the server payload, then has the map building profile load airbase enemies. Score, star tickets
 * and the stage-reward bit masks are read live from ProfileMgr.AirbaseProfile, so every check
 * reflects that profile at call time. Reward claims go to the server through Client requests, and
 * analytics and callbacks run only after a successful reply. CheckSeasonOrLevelChanged drives the
 * popup flow and puts the season-reward page ahead of the level-change pages.
 */
using System;
using System.Collections.Generic;
using VelviVo;

namespace Dravinix {
    public class AirbaseSeasonProfile : IProfile
    {
        public int ServerSeasonId;
        public int SeasonStartTime;
        public int SeasonEndTime;
        public int NextSeasonStartTime;
        //设置当前是否是新赛季或者新等级
        public bool NeedCheckLevelChanged;
        /// <summary>
        /// Both score properties read through to AirbaseProfile and are not cached here.
        /// </summary>
        public int SeasonScore
        { 
            get { return ProfileMgr.AirbaseProfile.SeasonScore; }
        }
        public int SeasonMaxScore
        {
            get { return ProfileMgr.AirbaseProfile.SeasonMaxScore; }
        }
        
        public void LoadProfile(IDictionary<string, object> dict)
        {
            // Without the season entry, every field keeps its earlier value; missing inner keys
            // fall back to TryGetInt's default.
            if (!dict.ContainsKey("AirBaseSeasonInfo"))
            {
                return;
            }
            var airSeasonProfileDict = dict["AirBaseSeasonInfo"] as Dictionary<string, object>;
            ServerSeasonId = airSeasonProfileDict.TryGetInt("SeasonId");
            SeasonStartTime = airSeasonProfileDict.TryGetInt("StartTime");
            NextSeasonStartTime = airSeasonProfileDict.TryGetInt("NextStartTime");
            SeasonEndTime = airSeasonProfileDict.TryGetInt("EndTime");
            ProfileMgr.MapBuildingProfile.LoadAirbaseEnemy();
        }

        /// <summary>
        /// Ongoing only when a positive season id is loaded and server time is strictly before the
        /// end; leftTime is then the remaining seconds truncated, e.g. end 1000 at time 400.5 gives
        /// 599. Every other case is NotSeason with leftTime 0, including the gap between the end
        /// and the next start.
        /// </summary>
        public AirBaseSeasonState CheckSeasonState(out int leftTime)
        {
            leftTime = 0;
            if (ServerSeasonId <= 0)
            {
                return AirBaseSeasonState.NotSeason;
            }
            
            double curServerTime = TimeManager.Inst.ServerTimestamp;
            if (curServerTime < SeasonEndTime)
            {
                leftTime = (int) (SeasonEndTime - curServerTime);
                return AirBaseSeasonState.OngoIng;
            }
            return AirBaseSeasonState.NotSeason;
        }
        
        public bool CheckInSeasonTime(long time)
        {
            // Both bounds are inclusive.
            return time >= SeasonStartTime && time <= SeasonEndTime;
        }

        public bool CheckSeasonEnd(bool showTip = false)
        {
            // Counts as ended at the exact end timestamp, matching CheckSeasonState, which stops
            // being ongoing there; the tip appears only when requested and ended.
            bool isEnded = TimeManager.Inst.ServerTimestamp >= SeasonEndTime;
            if (showTip && isEnded)
            {
                TipsMgr.Inst.Create("BattlePassEnd_Tip");
            }
            return isEnded;
        }

        public bool CanAttackOther()
        {
            // Attacks stay allowed until one day (24 * 3600 seconds) before the end, inclusive;
            // e.g. an end of 100000 allows them up to 13600.
            int protectTime = SeasonEndTime - 24 * 3600;
            return TimeManager.Inst.ServerTimestamp <= protectTime;
        }

        public bool HasSeasonRankReward2Received()
        {
            // A null last-season rank list counts as empty.
            return (ProfileMgr.AirbaseProfile.LastSeasonRankRewardList?.Count ?? 0) > 0;
        }
        
        public bool HasSeasonReward2Received()
        {
            //一个赛季block只弹一次
            return ProfileMgr.AirbaseProfile.LastSeasonId > 0 &&
                   !ProfileMgr.AirbaseProfile.LastSeasonRwdReceived &&
                    ProfileMgr.AirbaseProfile.LastSeasonRewardList.Count > 0;
        }

        public int CheckSeasonStageRewardCnt2Receive()
        {
            // Counts configured stage rewards whose level is strictly below the level reached with
            // max score and whose base (tag 0) bit is unset. The current level itself and the
            // second track are not counted.
            CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().GetProgress(ProfileMgr.AirbaseSeasonProfile.SeasonMaxScore, out int curLevel, out var _, out var _);
            var cfgList = CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().GetAllSeasonRewardCfgItems();
            int i = 0;
            foreach (var cfg in cfgList)
            {
                if (!IsStageRewardBeReceived(cfg.SeasonLevelId) && cfg.SeasonLevelId < curLevel)
                {
                    i++;
                }
            }

            return i;
        }

        public bool NeedShowSeasonChangedAndLevelChanged()
        {
            // Season ids of 1 and below never show the page. An unclaimed last-season reward takes
            // precedence and suppresses it; otherwise the GameEtcProfile counter decides.
            if (ServerSeasonId <= 1)
            {
                return false;
            }
            //onload时包含切换赛季的逻辑
            if (HasSeasonReward2Received())
            {
                return false;
            }
            if (ProfileMgr.GameEtcProfile.NeedRecordAirBaseSeason > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each level id is a bit position in a 64-bit mask: tag 0 reads the base mask, any other
        /// tag reads the second mask. E.g. levelId 3 tests 1L &lt;&lt; 3 = 8.
        /// </summary>
        public bool IsStageRewardBeReceived(int levelId, int tag = 0)
        {
            if (tag == 0)
            {
                return (ProfileMgr.AirbaseProfile.SeasonStageRwdState & (1L << levelId)) > 0;
            }
            return (ProfileMgr.AirbaseProfile.SeasonStageRwdState2 & (1L << levelId)) > 0;
        }
        
        public bool HasStageRewardToReceive(int curLevel)
        {
            // Scans levels 1 through curLevel inclusive, so bit 0 is never checked. It returns
            // true at the first level with an unset base bit, or with an unset second-mask bit
            // when the player holds star tickets.
            for (int i = 1; i <= curLevel; ++i)
            {
                if ((ProfileMgr.AirbaseProfile.SeasonStageRwdState & (1L << i)) == 0)
                {
                    return true;
                }

                //没有续费/星票的时候不提示双倍
                if (ProfileMgr.AirbaseProfile.StarTicket > 0 && (ProfileMgr.AirbaseProfile.SeasonStageRwdState2 & (1L << i)) == 0)
                {
                    return true;
                }
            }

            return false;
        }
        
        public void ReceiveAllStageReward(Action cbk = null)
        {
            CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().GetProgress(ProfileMgr.AirbaseSeasonProfile.SeasonMaxScore, out int curLevel, out int maxLevel, out float percent);
            var cfgList = CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().GetAllSeasonRewardCfgItems();
            //用来发送GA, 告诉哪些已经成功领取了
            var canReceiveList = new List<(int, int)>();
            // Builds the analytics list locally before the request; the server then claims
            // everything in one call.
            for (int i = 0; i < cfgList.Count; i++)
            {
                var cfg = cfgList[i];
                //满足条件并且没有领过奖的话 就是能领取
                var fstStatus = (curLevel <= cfg.SeasonLevelId &&
                           ProfileMgr.AirbaseSeasonProfile.SeasonMaxScore < cfg.RequireScore) ? 
                                ProfileMgr.AirbaseSeasonProfile.IsStageRewardBeReceived(cfg.SeasonLevelId) ? 2 : 0 : 
                                    ProfileMgr.AirbaseSeasonProfile.IsStageRewardBeReceived(cfg.SeasonLevelId) ? 2 : 1;
                // Status 0 means not reached: the current level is at or below this level and max
                // score is under its requirement. Status 2 means already claimed, and 1 means
                // claimable. E.g. curLevel 5 and level 7 needing 700, with max score 650, gives 0
                // or 2 but never 1.
                if (fstStatus == 1)
                {
                    canReceiveList.Add((cfg.SeasonLevelId, 0));
                }

                // The second track is collected only while the player holds star tickets, and it
                // reads the tag 1 mask.
                if (ProfileMgr.AirbaseProfile.StarTicket > 0)
                {
                    var secondStatus = (curLevel <= cfg.SeasonLevelId &&
                                  ProfileMgr.AirbaseSeasonProfile.SeasonMaxScore < cfg.RequireScore) ? 
                                       ProfileMgr.AirbaseSeasonProfile.IsStageRewardBeReceived(cfg.SeasonLevelId, 1) ? 2 : 0 : 
                                           ProfileMgr.AirbaseSeasonProfile.IsStageRewardBeReceived(cfg.SeasonLevelId, 1) ? 2 : 1;
                    if (secondStatus == 1)
                    {
                        canReceiveList.Add((cfg.SeasonLevelId, 1));
                    }
                }
            }
            
            Client.Request("AirbaseLogic:ReceiveAllSeasonStageReward")
                .OnRequestSuccess(t =>
                {
                    // The callback and analytics run only on a successful reply that carries the
                    // reward entry. The reward page appears only when that entry is a dictionary,
                    // with each key:value pair becoming one reward item.
                    if (t.Success && t.ContainsKey("AirBaseStageReward"))
                    {
                        var dict = t["AirBaseStageReward"] as Dictionary<string, object>;
                        List<RewardContentItem> items = new List<RewardContentItem>();
                        if (dict != null)
                        {
                            foreach (var kv in dict)
                            {
                                items.Add(new RewardContentItem($"{kv.Key}:{kv.Value}"));
                            }
                            PageHepler.Workflow_ShowRewardBalance(items);
                        }

                        // Analytics reports the locally computed list, not what the server
                        // returned.
                        foreach (var item in canReceiveList)
                        {
                            int level = item.Item1;
                            int type = item.Item2;
                            GA.GameAnalysis.GA_StarLevelHandbook_ClaimReward(type,level);
                        }
                        cbk?.Invoke();
                    }
                });
        }

        public void ReceiveStageReward(int levelId, int tag, Action cbk = null)
        {
            // Skips the request when the chosen track's bit is already set. On success it logs
            // both analytics events and invokes the callback without touching the masks itself.
            if (IsStageRewardBeReceived(levelId, tag))
                return;
            Client.Request("AirbaseLogic:ReceiveSeasonStageReward", levelId, tag)
                .OnRequestSuccess(t =>
                {
                    if (t.Success && t.ContainsKey("AirBaseStageReward"))
                    {
                        GA.GameAnalysis.GA_StarLevelHandbook_ClaimReward(tag, levelId);
                        GA.GameAnalysis.GA_AirbaseReceiveStageReward(ServerSeasonId,levelId);
                        cbk?.Invoke();
                    }
                });
        }

        public void ReceiveSeasonReward()
        {
            //请求领取赛季详细奖励
            if (!HasSeasonReward2Received())
            {
                return;
            }
            
            // The success handler does nothing here.
            Client.BlockedRequest("AirbaseLogic:ReceiveSeasonReward")
                .OnRequestSuccess(t => { });
        }

        public void RecordAirBase()
        {
            //避免过场动画中断了,没有记录赛季的情况
            Client.BlockedRequest("AirbaseLogic:RecordAirBase");
        }

        public bool CheckSeasonCupActive()
        {
            int leftTime;
            var result = CheckSeasonState(out leftTime);
            return result == AirBaseSeasonState.OngoIng;
        }
        
        public void CheckSeasonOrLevelChanged()
        {
            // Does nothing while the tutorial runs. Otherwise a pending season reward opens the
            // reward page and the level check is left for later.
            if (TutorialMgr.Inst.IsWork)
            {
                return;
            }

            if (ProfileMgr.AirbaseSeasonProfile.HasSeasonReward2Received())
            {
                PageMgr.ShowBasePage<AirBaseSeasonRewardPage>();
            }
            else
            {
                CheckLevelChanged();
            }
        }
        
        public bool CheckLevelChanged()
        {
            //赛季切换和赛季等级切换
            if (ProfileMgr.AirbaseSeasonProfile.NeedShowSeasonChangedAndLevelChanged())
            {
                VelviVo.PageMgr.ShowBasePage<AirBaseSeasonLevelChangedPage>();
                NeedCheckLevelChanged = false;
                return true;
            }

            if (NeedCheckLevelChanged)
            {
                NeedCheckLevelChanged = false;
                var lastLevel = ProfileMgr.LocalUserProfile.GetAirBaseSeasonLevel(ProfileMgr.AirbaseSeasonProfile.ServerSeasonId);
                CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().GetProgress(ProfileMgr.AirbaseProfile.SeasonScore,
                    out var curLevel);
                if (lastLevel != 0)
                {
                    if (curLevel != lastLevel)
                    {
                        PageMgr.ShowPopPage<VelviVo.AirBaseLevelChangedPage>(PageParam.Hash("lastLevel", lastLevel, "curLevel", curLevel));
                        return true;
                    }
                }
                else
                {
                    ProfileMgr.LocalUserProfile.SetAirBaseSeasonLevel(ProfileMgr.AirbaseSeasonProfile.ServerSeasonId, curLevel);
                }
            }

            return false;
        }
    }
}
