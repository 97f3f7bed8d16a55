/*
 * Holds the airbase ghost house state loaded from a server dictionary and sends its open and
 * reward requests. CheckGHostOpen gates availability on the airbase season, the weekday and the
 * hour. Open and ReceiveReward both use blocking requests, and ReceiveReward shows and logs the
 * rewards the server returns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dravinix {
    public class AirBaseGHostHouseProfile : IProfile {
        public DateTime RefreshTime; //刷新时间
        public bool Opened ;  //是否已打开
        public List<RewardContentItem> RewardList; //奖励列表
        public int OpenCnt; //当前开启次数

        /// <summary>
        /// A null dictionary leaves every field as it was.
        /// </summary>
        public void LoadProfile(IDictionary<string, object> dict){
            if (dict != null){
                int tm = dict.GetInt("tm"); //时间
                // "tm" is a timestamp converted to the user's time zone.
                RefreshTime = TimeUtil.GetDateTimeAtUserZone((double) tm);
                OpenCnt = dict.GetInt("op"); //开启次数
                // "rwd" is read with the indexer, so the key must be present; a value that is not
                // a list yields an empty reward list.
                var rwd = dict["rwd"] as List<object>;
                RewardList = new List<RewardContentItem>();
                if (rwd != null){
                    foreach (var rwdStr in rwd) RewardList.Add(new RewardContentItem(rwdStr.ToString()));
                }

                // Opened needs both a positive timestamp and at least one reward.
                Opened = tm > 0 && RewardList.Count > 0;
            }
        }

        public bool CheckGHostOpen(out int leftTime){
            leftTime = 0;
            if (ProfileMgr.AirbaseSeasonProfile.CheckSeasonState(out int dayLeft) != AirBaseSeasonState.OngoIng)
                return false;
            var nowTime = TimeManager.Inst.ClientTrustyNowTime;
            if (nowTime.DayOfWeek != DayOfWeek.Wednesday) //只有周三可展示
                return false;
            // The window runs from 08:00 to the end of the day. Example: at 20:00 on a Wednesday,
            // leftTime becomes 86400 - 72000 = 14400 seconds until midnight.
            if (nowTime.Hour < 8) //八点之前不可展示
                return false;
            //结束时间为当天结束
            leftTime = (int) (24 * 60 * 60
                              - nowTime.TimeOfDay.TotalSeconds);
            return true;
        }

        public bool CanOpenFree(){
            // A free open is allowed when the last refresh time is not in the same week as the
            // server's current time.
            return !TimeUtil.IsSameWeek(TimeUtil.GetDateTimeAtUserZone(TimeManager.Inst.ServerTimestamp),
                RefreshTime);
        }

        public async void Open(){
            // Returns silently outside the open window; the analytics event uses the reward list
            // as currently loaded.
            if (!CheckGHostOpen(out var lt))
                return;
            await Client.BlockedRequest("AirbaseLogic:OpenGHostHouse");
            GA.GameAnalysis.GA_GHostHouseOpen(RewardList);
        }

        public void ReceiveReward(int rewardIndex){
            if (RewardList == null || RewardList.Count <= 0)
                return;
            // The "__GHostHouseReward" entries in the response are rebuilt as "key:value" strings
            // for RewardContentItem before being shown and logged.
            Client.BlockedRequest("AirbaseLogic:ReceiveGHostHouse", rewardIndex).OnRequestSuccess(t => {
                if (t.Success && t.ContainsKey("__GHostHouseReward")){
                    var dict = t["__GHostHouseReward"] as Dictionary<string, object>;
                    var list = new List<RewardContentItem>();
                    if (dict != null){
                        foreach (var kv in dict) list.Add(new RewardContentItem($"{kv.Key}:{kv.Value}"));
                        VelviVo.PageHepler.Workflow_ShowRewardBalance(list, null, null);
                        GA.GameAnalysis.GA_GHostHouseReceive(list);
                    }
                }
            });
        }
    }
}
