/*
 * Loads a JSON array of drop-reward periods, each with a start time "s", a length "h" in hours
 * and, per resource id, a list of rates limited to daily hour windows. GetActivePeriod picks the
 * first period that covers a moment, and TryGetRewardRate on that period returns the first rate
 * for a resource whose window contains that moment's time of day.
 */
using System;
using System.Collections.Generic;
using Dravinix;
using Dravinix.MiniJSON;

namespace Dravinix
{
public class ResRate
{
    public string ResId;
    public float Rate;
    public int StartSecondOnDay;
    public int EndSecondOnDay;
}

public class BattleDropReward : RewardTaskPeriod
{
    public List<ResRate> Rates;

    public BattleDropReward(Dictionary<string, object> dict)
    {
        id = DataUtil.TryGetInt(dict, "id", 0);
        tag = DataUtil.TryGetString(dict, "tag", String.Empty);
        // A missing "s" gives an empty string, which DateTime.Parse rejects with FormatException.
        startTime = DateTime.Parse(DataUtil.TryGetString(dict, "s", String.Empty));
        // Hours become seconds; "h" of 1.5 gives an end 5400 seconds after the start.
        endTime = startTime.AddSeconds(DataUtil.TryGetFloat(dict, "h", 0) * 3600);
        Rates = new List<ResRate>();
        foreach (var rate in DataUtil.TryGetDictionary(dict, "res"))
        {
            foreach (var r in rate.Value as List<object>)
            {
                var d = r as Dictionary<string, object>;
                var resRate = new ResRate();
                resRate.ResId = rate.Key ;
                resRate.Rate = DataUtil.TryGetFloat(d,"rate", 0);
                // Hour values become seconds of the day, so "sh" of 20 gives 72000, with fractions
                // truncated by the int cast.
                resRate.StartSecondOnDay = (int)(DataUtil.TryGetFloat(d, "sh", 0) * 3600);
                resRate.EndSecondOnDay = (int)(DataUtil.TryGetFloat(d, "eh", 0) * 3600);
                Rates.Add(resRate);
            }
        }
    }

    public float TryGetRewardRate(string resId,DateTime dateTime)
    {
        // Window bounds are seconds added to TimeManager.GetOclock00(dateTime); both ends are
        // inclusive, and a window whose end is earlier than its start never matches.
        var zeroDateTime = TimeManager.GetOclock00(dateTime);
        foreach (var rate in Rates)
        {
            if (rate.ResId == resId)
            {
                var sdt = zeroDateTime.AddSeconds(rate.StartSecondOnDay);
                var edt = zeroDateTime.AddSeconds(rate.EndSecondOnDay);
                if (dateTime >= sdt && dateTime <= edt)
                {
                    return rate.Rate;
                }
            }
        }

        // 0 when no rate for this resource covers the time.
        return 0;
    }
}

public class BattleDropCfgData : TextCfgData
{
    private List<BattleDropReward> battleDropRewards = new List<BattleDropReward>();
    public override string ConfigFileName
    {
        get { return "battleDropReward"; }
    }
    protected override void Load(string text)
    {
        var json = Json.Deserialize(text) as List<object>;
        battleDropRewards.Clear();
        foreach (var v in json)
        {
            var dict = v as Dictionary<string, object>;

            battleDropRewards.Add(new BattleDropReward(dict));
        }
    }

    public BattleDropReward GetActivePeriod(DateTime now)
    {
        foreach (var br in battleDropRewards)
        {
            // The start is inclusive and the end exclusive; if periods overlap, the earliest in
            // file order wins.
            if (now >= br.startTime && now < br.endTime)
                return br;
        }

        return null;
    }

}
}
