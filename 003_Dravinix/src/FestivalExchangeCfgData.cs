/*
 * Loads festival exchange periods from a JSON array and looks them up by time or id. Each period
 * has a start time, an end time computed from a duration in hours, and a list of vouchers. Each
 * voucher trades the rewards in fromRes for those in toRes, up to a maximum count. Lookups scan
 * the list in file order and return the first match or null.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class FestivalExchangePeriod : BasicActivityCfgPeriod
    {
        public List<FestivalExchangeVoucher> voucherList = new List<FestivalExchangeVoucher>();

        /// <summary>
        /// Linear search; returns the first voucher with a matching id, or null if none matches.
        /// </summary>
        public FestivalExchangeVoucher GetFestivalExchangeVoucher(int voucherId)
        {
            for (int i = 0; i < voucherList.Count; i++)
            {
                if (voucherList[i].voucherId == voucherId)
                {
                    return voucherList[i];
                }
            }

            return null;
        }

        public override string ToString()
        {
            return string.Format(
                "[FestivalLoginCfgItem: id={0}, tag={1}, startTime={2}, endTime={3}, voucherList={4}]", id, tag,
                startTime, endTime, Json.Serialize(voucherList));
        }
    }

    public class FestivalExchangeVoucher
    {
        public int voucherId = 0;
        public int maxExchangeTimes = 0;
        /// <summary>
        /// Resources given up in one exchange, parsed from the voucher's "f" string.
        /// </summary>
        public List<RewardContentItem> fromRes = new List<RewardContentItem>();
        /// <summary>
        /// Resources received in one exchange, parsed from the voucher's "t" string.
        /// </summary>
        public List<RewardContentItem> toRes = new List<RewardContentItem>();

        public override string ToString()
        {
            return string.Format(
                "[FestivalExchangeVoucher: voucherId={0}, maxExchangeTimes={1}, fromRes={2}, toRes={3}]", voucherId,
                maxExchangeTimes, fromRes, toRes);
        }
    }

    public class FestivalExchangeCfgData : TextCfgData
    {
        protected List<FestivalExchangePeriod> allItems = new List<FestivalExchangePeriod>();

        public override string ConfigFileName
        {
            get { return "festivalExchange"; }
        }

        /// <summary>
        /// Entries are read in array order. "s" must be a date string that DateTime.Parse accepts,
        /// and "h" a number of hours, possibly fractional. A missing "s", "h" or "vc" throws
        /// KeyNotFoundException, whereas id, tag and the voucher fields are read through the
        /// DataUtil.TryGet helpers.
        /// </summary>
        protected override void Load(string txt)
        {
            allItems.Clear();
            List<object> dicList = Json.Deserialize(txt) as List<object>;
            foreach (object dicObj in dicList)
            {
                Dictionary<string, object> dataDic = dicObj as Dictionary<string, object>;
                FestivalExchangePeriod festivalExchangePeriod = new FestivalExchangePeriod();

                festivalExchangePeriod.id = DataUtil.TryGetInt(dataDic, "id");
                festivalExchangePeriod.tag = DataUtil.TryGetString(dataDic, "tag");

                festivalExchangePeriod.startTime = DateTime.Parse((string) dataDic["s"]);
                // Example: an "h" of 48 ends the period exactly two days after its start, and 1.5
                // ends it 90 minutes after.
                festivalExchangePeriod.endTime =
                    festivalExchangePeriod.startTime.AddHours(Convert.ToSingle(dataDic["h"]));

                festivalExchangePeriod.voucherList.Clear();
                List<object> voucherListObj = dataDic["vc"] as List<object>;
                foreach (object voucherDicObj in voucherListObj)
                {
                    Dictionary<string, object> voucherDic = voucherDicObj as Dictionary<string, object>;
                    FestivalExchangeVoucher festivalExchangeVoucher = new FestivalExchangeVoucher();
                    festivalExchangeVoucher.voucherId = DataUtil.TryGetInt(voucherDic, "vid");
                    festivalExchangeVoucher.maxExchangeTimes = DataUtil.TryGetInt(voucherDic, "m");
                    festivalExchangeVoucher.fromRes =
                        CfgDataUtils.ParseRewardList(DataUtil.TryGetString(voucherDic, "f"));
                    festivalExchangeVoucher.toRes =
                        CfgDataUtils.ParseRewardList(DataUtil.TryGetString(voucherDic, "t"));
                    festivalExchangePeriod.voucherList.Add(festivalExchangeVoucher);
                }

                allItems.Add(festivalExchangePeriod);
            }
        }

        /// <summary>
        /// Both bounds are exclusive, so the exact start and end instants count as inactive. If
        /// periods overlap, the one earlier in the file wins.
        /// </summary>
        public FestivalExchangePeriod GetActivePeriod(DateTime dateTime)
        {
            for (int i = 0; i < allItems.Count; i++)
            {
                FestivalExchangePeriod p = allItems[i];
                if (dateTime > p.startTime && dateTime < p.endTime)
                {
                    return p;
                }
            }

            return null;
        }

        public FestivalExchangePeriod GetPeriod(int id)
        {
            foreach (var p in allItems)
            {
                if (p.id == id)
                {
                    return p;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the live list, so callers see the next reload and any changes they make are
        /// kept.
        /// </summary>
        public List<FestivalExchangePeriod> GetAllPeriod()
        {
            return allItems;
        }
    }
}
