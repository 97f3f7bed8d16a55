/*
 * Models holiday gift campaigns: each festival, keyed by an integer id in the JSON, has timed
 * periods listing IAP gift ids and whether a free gift is offered. Load derives each festival's
 * overall window from its periods. The queries scan festivals and then periods in load order and
 * return the first one whose window holds the current time. Both Effective checks read the trusted
 * client time from TimeManager when that singleton exists and the device clock otherwise.
 */
using System;
using System.Collections.Generic;
using Dravinix;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class FestivalPeriod
    {
        public DateTime startTime;
        public double duration;
        public List<int> IAPGift = new List<int>();
        public bool hasFreeGift;

        public int index;//当前节日的第几段
        public bool Effective
        {
            get
            {
                DateTime currentTime = MonoSingleton<TimeManager>.Exist() ? MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime : DateTime.Now;
                // Live over the half-open range from start to start plus duration hours, so a
                // period starting at 10:00 with duration 2 is live at 10:00 but not at 12:00.
                return startTime.AddHours(duration).CompareTo(currentTime) > 0 && startTime.CompareTo(currentTime) <= 0;
            }
        }

        public override string ToString()
        {
            return string.Format("startTime={0}, duration={1}, IAPGift={2}, hasFreeGift={3}", startTime, duration, string.Join(",", IAPGift.ToArray()), hasFreeGift);
        }
    }

    public class FestivalGift
    {
        public int id;
        public string tag;
        public List<FestivalPeriod> periods;
        //decide timeload
        public DateTime startTime;
        /// <summary>
        /// Start is the earliest period start and end the latest period end, so a festival stays
        /// effective in gaps between its periods, when GetActivePeriod finds nothing.
        /// </summary>
        public DateTime endTime;

        public bool Effective
        {
            get
            {
                DateTime currentTime = MonoSingleton<TimeManager>.Exist() ? MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime : DateTime.Now;
                return endTime.CompareTo(currentTime) > 0 && startTime.CompareTo(currentTime) <= 0;
            }
        }
        public FestivalPeriod GetActivePeriod()
        {
            // First effective period in config order, or null when none is live.
            foreach (var item in periods)
            {
                if (item.Effective)
                    return item;
            }
            return null;
        }

        public override string ToString()
        {
            return string.Format("[id={0}  tag={1}  startTime={2}  endTime={3}  period = {4} Effective = {5}]", id, tag, startTime, endTime, GetPeriodStr(), Effective);
        }

        private string GetPeriodStr()
        {
            string _tmp = string.Empty;
            foreach (var item in periods)
            {
                _tmp += "{" + item.ToString() + "}, ";
            }
            return _tmp;
        }
    }

    public class IAPFestivalGiftCfgData : TextCfgData
    {
        public override string ConfigFileName
        {
            get { return "iapFestivalGift"; }
        }
        private List<FestivalGift> iapFestivalGift = new List<FestivalGift>();

        protected override void Load(string txt)
        {
            var dict = Json.Deserialize(txt) as Dictionary<string, object>;

            iapFestivalGift.Clear();
            foreach (var item in dict)
            {
                var _config = item.Value as Dictionary<string, object>;
                FestivalGift fGift = new FestivalGift();
                // The JSON key must be an integer string, or int.Parse throws.
                fGift.id = int.Parse(item.Key);
                fGift.tag = _config["tag"].ToString();
                fGift.periods = new List<FestivalPeriod>();
                var _perList = _config["p"] as List<object>;
                // Starting from the extremes lets the first period set both bounds; with an empty
                // "p" list the festival keeps start MaxValue and end MinValue and is never
                // effective.
                DateTime _minS = DateTime.MaxValue;
                DateTime _maxE = DateTime.MinValue;
                for (int i = 0; i < _perList.Count; i++)
                {
                    var _p = _perList[i] as Dictionary<string, object>;
                    FestivalPeriod _period = new FestivalPeriod();
                    _period.index = i;
                    _period.startTime = DateTime.Parse(_p["s"].ToString());
                    _period.duration = double.Parse(_p["h"].ToString());
                    // Any nonzero "f" marks a free gift; "g" is a comma-separated list of gift
                    // ids.
                    _period.hasFreeGift = int.Parse(_p["f"].ToString()) == 0 ? false : true;
                    var _iapList = DataUtil.ParseIntList(_p["g"].ToString(), ',');
                    _period.IAPGift.Clear();
                    _period.IAPGift.AddRange(_iapList);
                    fGift.periods.Add(_period);
                    //get start and end time
                    if (_period.startTime < _minS)
                        _minS = _period.startTime;
                    // Periods at day 1 10:00 for 24 hours and day 2 10:00 for 48 hours give a
                    // festival window from day 1 10:00 to day 4 10:00.
                    var _e = _period.startTime.AddHours(_period.duration);
                    if (_e > _maxE)
                        _maxE = _e;
                }
                fGift.startTime = _minS;
                fGift.endTime = _maxE;
                iapFestivalGift.Add(fGift);
            }
        }
		/// <summary> 是否还在节日 </summary>
        public bool IsFestival()
        {
            // True when any festival's overall window holds the current time, even between its
            // periods.
            for (int i = 0, count = iapFestivalGift.Count; i < count; i++)
            {
                if (iapFestivalGift[i].Effective)
                    return true;
            }
            return false;
        }
		/// <summary> 获取一个正在进行的节日 </summary>
        public FestivalGift GetActiveFestivalGift()
        {
            for (int i = 0, count = iapFestivalGift.Count; i < count; i++)
            {
                if (iapFestivalGift[i].Effective)
                {
                    return iapFestivalGift[i];
                }
            }
            return null;
        }

        public int GetActiveFestivalPeroidIndex(int festId)
        {
            // Returns the position in the "p" list of the active period of the first festival with
            // this id, or 0 when no festival has that id.
            foreach (var item in iapFestivalGift)
            {
                if (item.id == festId)
                {
                    return item.GetActivePeriod().index;
                }
            }

            return 0;
        }

        /// <summary>
        /// This returns 0 when the festival has no active period right now. This reads TimeManager.Inst directly with no Exist check,
        /// unlike Effective.
        /// </summary>
        public double GetActiveFestivalPeriodLeftTime(int festId)
        {
            foreach (var item in iapFestivalGift)
            {
                if (item.id == festId)
                {
                    var period = item.GetActivePeriod();
                    if (period == null)
                        return 0;
                    // Seconds from now until the period ends, so 5400 when it ends in 90 minutes.
                    var _endTime = period.startTime.AddHours(period.duration);
                    var _lastTime = _endTime - MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime;
                    return _lastTime.TotalSeconds;
                }
            }

            return 0;
        }

        public bool FreeAndCanReceive(Func<int, bool> canBuyFreeHolidayGift)
        {
            var festivalGift = GetActiveFestivalGift();
            if (festivalGift != null)
            {
                var _period = festivalGift.GetActivePeriod();
                // Only the first effective festival is checked, and the delegate is called only
                // once a live period with a free gift is found.
                if (_period != null && _period.hasFreeGift && canBuyFreeHolidayGift(festivalGift.id))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
