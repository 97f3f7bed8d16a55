/*
 * Reads voucher activity periods from the "periods" array. Each period carries an id, a tag, start
 * and end times, and a list of "discount|condition" strings that are split into two parallel
 * integer lists. GetActivePeriod compares TimeManager's ClientTrustyNowTime against each period to
 * pick the current one, and IsActive reports whether one exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix;

namespace Dravinix
{
    public class VoucherPeriod : BasicActivityCfgPeriod
    {
        /// <summary>
        /// Discounts and Conditions are parallel lists: index i of each comes from the same voucher
        /// string.
        /// </summary>
        public List<int> Discounts = new List<int>();
        public List<int> Conditions = new List<int>();
    }

    public class VoucherCfgData : TextCfgData
    {
        private List<VoucherPeriod> _dataList = new List<VoucherPeriod>();
        public override string ConfigFileName
        {
            get
            {
                return "voucher";
            }
        }

        protected override void Load(string cfgDataContent)
        {
            // The list is cleared first so that a reload replaces the periods instead of adding to
            // them.
            _dataList.Clear();

            var root = MiniJSON.Json.Deserialize<Dictionary<string, object>>(cfgDataContent);
            var periodList = DataUtil.TryGetList(root, "periods");

            for(int i = 0; i < periodList.Count; ++i)
            {
                var periodDic = periodList[i] as Dictionary<string, object>;
                var period = new VoucherPeriod();
                period.id = DataUtil.TryGetInt(periodDic, "id");
                period.tag = DataUtil.TryGetString(periodDic, "tag");
                // "st" and "et" go through DateTime.Parse, which throws if either string is not a
                // readable date.
                period.startTime = DateTime.Parse(DataUtil.TryGetString(periodDic, "st"));
                period.endTime = DateTime.Parse(DataUtil.TryGetString(periodDic, "et"));
                {
                    var voucherList = DataUtil.TryGetList(periodDic, "vouchers");
                    for(int j = 0; j < voucherList.Count; ++j)
                    {
                        var voucherStr = voucherList[j].ToString();
                        // A string such as "10|100" adds 10 to Discounts and 100 to Conditions. A
                        // string without a '|' throws IndexOutOfRangeException on elemList[1].
                        var elemList = voucherStr.Split('|');
                        period.Discounts.Add(int.Parse(elemList[0]));
                        period.Conditions.Add(int.Parse(elemList[1]));
                    }
                }
                _dataList.Add(period);
            }
        }

        public VoucherPeriod GetActivePeriod()
        {
            var now = MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime;
            for(int i = 0; i < _dataList.Count; ++i)
            {
                var period = _dataList[i];
                // Both bounds are exclusive, so a time exactly equal to startTime or endTime does
                // not count as active. When periods overlap, the first one in list order wins.
                if(now < period.endTime && now > period.startTime)
                {
                    return period;
                }
            }
            return null;
        }

        public bool IsActive()
        {
            var period = GetActivePeriod();
            return period != null;
        }
    }
}
