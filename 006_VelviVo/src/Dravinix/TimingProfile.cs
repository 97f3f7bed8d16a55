/*
 * Keeps named countdown timers, each a start time and duration compared against TimeManager's
 * server time. Load rebuilds the map from a JSON object whose values carry "s" (start) and "t"
 * (duration); StartTiming and StopTiming change the map in memory.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;
using UnityEngine;
namespace Dravinix
{
    
    //计时项
    public class TimingItem
    {
        public double startTime;
        public int sustain;
    }
    
    public class TimingProfile : JsonProfile, IProfile
    {
        private Dictionary<string, TimingItem> timingDic = new Dictionary<string, TimingItem>();
        
        protected override void Load(string json)
        {
            // Cleared first, so empty or unparsable JSON leaves no timers at all.
            timingDic.Clear();
            if (string.IsNullOrEmpty(json))
                return;
            
            var dic = Json.Deserialize(json) as Dictionary<string, object>;
            if (dic == null)
                return;
            
            foreach (var dicPair in dic)
            {
                var key = dicPair.Key;
                var value = dicPair.Value as Dictionary<string, object>;
                if (value != null)
                {
                    // Entries lacking "s" or "t" or failing to parse are logged and skipped while
                    // the others still load.
                    try
                    {
                        var item = new TimingItem();
                        item.startTime = double.Parse(value["s"].ToString());
                        item.sustain = int.Parse(value["t"].ToString());
                        timingDic[key] = item;
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                    }
                }
            }
        }

        public TimingItem GetTimingItem(string key)
        {
            TimingItem timingItem = null;
            // Unknown keys yield null.
            if (!timingDic.TryGetValue(key, out timingItem))
            {
                timingItem = null;
            }
            return timingItem;
        }

        //判断key是否计时中
        public bool IsTiming(string key)
        {
            var timeRemain = 0.0;
            return IsTiming(key, out timeRemain);
        }

        public bool IsTiming(string key, out double timeRemain)
        {
            timeRemain = 0.0;
            var item = GetTimingItem(key);
            if (item == null)
                return false;
            
            var serverTime = MonoSingleton<TimeManager>.Inst.ServerTime;
            // Example: start 1000, sustain 60, server time 1030 gives 30 remaining and true; at
            // 1060 the remainder is 0 and the result false.
            timeRemain = item.startTime + item.sustain - serverTime;
            if (timeRemain > 0)
                return true;
            else
                return false;
        }

        //开始计时
        public void StartTiming(string key, int sustain)
        {
            var item = GetTimingItem(key);
            if (item == null)
            {
                //没有
                item = new TimingItem();
            }
            // An existing item is reused and restarted from the current server time with the new
            // duration.
            item.startTime = MonoSingleton<TimeManager>.Inst.ServerTime;
            item.sustain = sustain;
            timingDic[key] = item;
        }
        
        //停止计时
        public void StopTiming(string key)
        {
            // Removing a key that is absent does nothing.
            timingDic.Remove(key);
        }
    }
}
