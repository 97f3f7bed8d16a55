/*
 * Parses the blueprint gift offer from a JSON save: a start time, a duration in seconds, the list
 * of purchased gift indices and a list of gift entries, each with a plane, a blueprint amount and
 * a cost. Load keeps the BlueprintGift objects from earlier loads and refreshes them in place,
 * adding new ones only when the list grows, while Count limits what GetGiftData returns. IsOpen
 * needs the end time still ahead, at least one gift and a start day that is listed in canShowIdx.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Object = System.Object;
using Debug = UnityEngine.Debug;

namespace Dravinix
{
    [CreateOrderCls(5, CreateTiming = CreateTiming.Before)]
    public class BlueprintGiftProfile : JsonProfile, IProfile
    {
        /// <summary>
        /// Set during Load from the start day; canShowIdx is a field initializer, so it is ready
        /// before Load runs.
        /// </summary>
        private bool inShowIdx;

        protected override void Load(string content) {
            _purchaseList.Clear();
            Dictionary<string, Object> root = Dravinix.MiniJSON.Json.Deserialize(content) as Dictionary<string, Object>;
            if (root != null)
            {
                // "sTime", "dTime" and "bpGift" are read with the indexer, so the save must
                // contain them, while "p" and the cost keys are optional.
                int startSecond = Convert.ToInt32(root["sTime"]);
                var startTime = TimeManager.UNIX_START;
                // Start = UNIX_START + sTime + Zoom seconds. For example, sTime 86400 with Zoom
                // 3600 gives one day and one hour after UNIX_START.
                StartTime = startTime.AddSeconds(startSecond + Singleton<UserProfile>.Inst.Zoom);
                // DayOfWeek converts to 0 for Sunday through 6 for Saturday, so {3, 5} allows
                // Wednesday and Friday starts.
                inShowIdx = canShowIdx.Contains(Convert.ToInt32(StartTime.DayOfWeek));
                
                Duration  = Convert.ToInt32(root["dTime"]);

                if (root.ContainsKey("p"))
                {
                    foreach (var item in root["p"] as List<Object>)
                    {
                        _purchaseList.Add(Convert.ToInt32(item));
                    }
                }

                List<Object> reward = root["bpGift"] as List<Object>;
                Count = reward.Count;
                for (int i = 0; i < reward.Count; i++)
                {
                    Dictionary<string, Object> itemDict = reward[i] as Dictionary<string, Object>;
                    

                    var planeId          = itemDict["plane"].ToString();
                    var blueprintAmounts = System.Convert.ToInt32(itemDict["bp"]);
                    
                    var cost     = ResHelper.EmptyRes;
                    
                    // Cost keys are checked in order "zs", "diamond", "gold"; the first two both
                    // give a diamond cost. With none of them the gift costs ResHelper.EmptyRes.
                    if (itemDict.ContainsKey("zs"))
                    {
                        int diamondCost = System.Convert.ToInt32(itemDict["zs"]);
                        cost = new ResCost("diamond",diamondCost);
                    }
                    else if (itemDict.ContainsKey("diamond"))
                    {
                        int diamondCost = System.Convert.ToInt32(itemDict["diamond"]);
                        cost = new ResCost("diamond",diamondCost);
                    }
                    else if (itemDict.ContainsKey("gold"))
                    {
                        int gold = System.Convert.ToInt32(itemDict["gold"]);
                        cost = new ResCost("gold",gold);
                    }

                    // A gift counts as bought when its list index appears in "p".
                    var status = (BlueprintGiftStatus)(_purchaseList.Contains(i) ? 1 : 0);
                    BlueprintGift bg;
                    // Reuses the object at this index when one exists, so references held from
                    // earlier loads stay valid and see the new values.
                    if (_bpGift.Count < (i + 1))
                    {
                        bg = new BlueprintGift(planeId, blueprintAmounts, cost, status,i);
                        _bpGift.Add(bg);
                    } else {
                        bg = _bpGift[i];
                        bg.Refresh(planeId, blueprintAmounts, cost, status,i);
                    }
                }
            }
            else
            {
                // Content that is not a JSON object clears the offer, so IsOpen returns false
                // because Count is 0.
                StartTime =  TimeManager.UNIX_START;
                Duration = 0;
                Count = 0;
                _purchaseList.Clear();
                _bpGift.Clear();
            }
        }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartTime {
            get;
            private set;
        }
        /// <summary>
        /// 持续时间
        /// </summary>
        public int Duration {
            get;
            private set;
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndTime {
            get {
                return StartTime.AddSeconds(Duration);
            }
        }
        /// <summary>
        /// 数量，增加（0，1，2,3)
        /// </summary>
        public int Count {
            get;
            private set;
        }

        private readonly List<BlueprintGift> _bpGift = new List<BlueprintGift>(3);

        private List<int> _purchaseList  = new List<int>(3);
        
        
        /// <summary>
        /// 获取图纸礼物
        /// </summary>
        /// <returns></returns>
        public List<BlueprintGift> GetGiftData()
        {
            // Returns a new list with the first Count gifts. Objects kept from an earlier, longer
            // load lie beyond Count and are left out.
            var item= _bpGift.GetRange(0,Count);
            return item;
        }

        private List<int> canShowIdx = new List<int>() {3, 5}; 
        public bool IsOpen() {
            // The offer counts as open while the trusted client time is before EndTime, as long as
            // Count > 0 and the start day was allowed.
            return EndTime > MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime && Count > 0 && inShowIdx; 
        }


        /// <summary>
        /// With Conditional, calls to this method are removed from builds that lack UNITY_EDITOR.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        void DebugLog() {
            Debug.LogFormat("推送时间:{1}\n结束时间:{2}\n持续时间:{3}\n礼物个数:{0}\n当前客户端时间:{4}", Count, StartTime, EndTime, Duration, MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime);

            var data = GetGiftData();
            foreach (var gift in data) {
                Debug.Log(gift.ToString());
            }
        }
    }
}
