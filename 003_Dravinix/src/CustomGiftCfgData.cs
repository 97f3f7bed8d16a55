/*
 * Loads custom gift periods (id, start and end) and gift items (fixed and optional reward lists)
 * from customGift. Callers find the current period with GetActivePeriod, which checks
 * TimeManager's ClientTrustyNowTime, and fetch items by position. The IAP ids and the buy limit
 * are fixed in code, not read from the file.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class CustomGiftCfgData : TextCfgData
    {
        public readonly int[] IapArr = {814, 815, 816, 817, 818};
        public const int BuyLimit = 2;

        private readonly List<CustomGiftPeriod> _periodList = new List<CustomGiftPeriod>();
        private readonly List<CustomGiftCfgItem> _itemList = new List<CustomGiftCfgItem>();

        public override string ConfigFileName => "customGift";

        protected override void Load(string cfgDataContent)
        {
            var js = cfgDataContent.Deserialize() as Dictionary<string, object>;
            // If the content does not deserialize to an object, both lists keep their previous
            // contents.
            if (js != null)
            {
                // "act" and "items" are read with the indexer, so a missing key throws.
                var actList = js["act"] as List<object>;
                _periodList.Clear();
                for (var i = 0; i < actList.Count; i++)
                {
                    var subJs = actList[i] as Dictionary<string, object>;
                    var item = new CustomGiftPeriod
                    {
                        Id = subJs.TryGetInt("id"),
                        StartTime = DateTime.Parse(subJs["st"].ToString()),
                        EndTime = DateTime.Parse(subJs["et"].ToString())
                    };
                    _periodList.Add(item);
                }
                
                var itemsList = js["items"] as List<object>;
                _itemList.Clear();
                for (var i = 0; i < itemsList.Count; i++)
                {
                    var subJs = itemsList[i] as Dictionary<string, object>;
                    var item = new CustomGiftCfgItem
                    {
                        Index = i,
                        RewardList = CfgDataUtils.ParseRewardList(subJs.TryGetString("rwd")),
                        OptionalRewardList = CfgDataUtils.ParseRewardList(subJs.TryGetString("optRwd")),
                    };
                    _itemList.Add(item);
                }
            }
        }

        public CustomGiftPeriod GetActivePeriod()
        {
            foreach (var period in _periodList)
            {
                // Returns the first period in file order whose window contains the current time.
                if (period.IsActive())
                    return period;
            }
            return null;
        }

        public CustomGiftCfgItem GetItem(int index)
        {
            // An index past the end gives null; a negative index throws.
            if (index < _itemList.Count)
                return _itemList[index];
            return null;
        }
    }

    public class CustomGiftPeriod
    {
        public int Id;
        public DateTime StartTime;
        public DateTime EndTime;

        public bool IsActive()
        {
            // Both bounds are exclusive.
            return TimeManager.Inst.ClientTrustyNowTime > StartTime &&
                   TimeManager.Inst.ClientTrustyNowTime < EndTime;
        }

        public double GetLeftTime()
        {
            var time = (EndTime - TimeManager.Inst.ClientTrustyNowTime).TotalSeconds;
            // Clamped to 0 once EndTime has passed.
            return time < 0 ? 0 : time;
        }
    }
}
