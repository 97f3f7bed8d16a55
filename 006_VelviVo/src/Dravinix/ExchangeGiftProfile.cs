/*
 * Holds purchase counts for two gift lists, the regular one and the blueprint one, parsed from a
 * JSON profile. It also works out a closing time for each list from its start time in seconds.
 * Load rebuilds both lists, and the lookups then search them by primary key.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class ExchangeGiftProfile : JsonProfile, IProfile
    {
        private readonly List<ExchangeGift> _gifts = new List<ExchangeGift>();

        private readonly List<ExchangeGift> _bpGifts = new List<ExchangeGift>();

        public DateTime EndTime { get; private set; }

        public DateTime bpEndTime { get; private set; }

        /// <summary>
        /// The keys sTime, bpsTime, gift and blueprintGift are read with the indexer, so each must
        /// be present or Load throws.
        /// </summary>
        protected override void Load(string jsonContent)
        {
            _gifts.Clear();
            _bpGifts.Clear();

            var dict = Json.Deserialize(jsonContent) as Dictionary<string, object>;
            if (dict != null)
            {
                var sTimeSec   = Convert.ToInt32(dict["sTime"]);
                var zoomOffset = Singleton<UserProfile>.Inst.Zoom;
                // The end is UNIX_START plus sTime plus the user's Zoom offset plus 172800 seconds
                // (48 hours). With sTime 1000 and Zoom 0 that is 173800 seconds after UNIX_START.
                EndTime = TimeUtil.UNIX_START.AddSeconds(sTimeSec + zoomOffset).AddSeconds(172800d); // 保底关闭时间

                var bpSTimeSec = Convert.ToInt32(dict["bpsTime"]);
                // The blueprint list closes 604800 seconds (seven days) after its shifted start
                // time.
                bpEndTime = TimeUtil.UNIX_START.AddSeconds(bpSTimeSec + zoomOffset).AddSeconds(604800d); // 保底关闭时间

                ParseGiftList(_gifts, dict["gift"]);
                ParseGiftList(_bpGifts, dict["blueprintGift"]);
            }
        }

        private void ParseGiftList(List<ExchangeGift> list, object data)
        {
            // Keys must parse as ints, and values become bought counts. Entries are only appended,
            // so the caller must clear the list first, as Load does.
            foreach (var pair in data as Dictionary<string, object>)
            {
                var key   = int.Parse(pair.Key);
                var count = Convert.ToInt32(pair.Value);

                var gift = new ExchangeGift();
                gift.primaryKey = key;
                gift.boughtCnt  = count;
                list.Add(gift);
            }
        }

        public List<ExchangeGift> GetAllGift(bool isBook = true)
        {
            // Returns the stored list itself: true gives the regular list, false the blueprint
            // list.
            return isBook ? _gifts : _bpGifts;
        }

        public ExchangeGift GetGift(int primaryKey)
        {
            // Uses the default argument, so only the regular list is searched.
            var gifts = GetAllGift();
            foreach (var gift in gifts)
            {
                if (gift.primaryKey == primaryKey)
                {
                    return gift;
                }
            }

            return null;
        }

        public int GetGiftCount(int primaryKey)
        {
            // The regular list is checked first, so a key present in both lists reports the
            // regular count. Keys in neither list give 0.
            foreach (var exchangeGift in _gifts)
            {
                if (exchangeGift.primaryKey == primaryKey)
                {
                    return exchangeGift.boughtCnt;
                }
            }

            foreach (var bpGift in _bpGifts)
            {
                if (bpGift.primaryKey == primaryKey)
                {
                    return bpGift.boughtCnt;
                }
            }

            return 0;
        }

        public bool IsOpen()
        {
            // Depends only on the blueprint prop unlock, not on EndTime or bpEndTime.
            return GameFuncMgr.IsBlueprintPropUnlock();
        }
    }

    public class ExchangeGift
    {
        public int primaryKey;
        public int boughtCnt;
    }
}
