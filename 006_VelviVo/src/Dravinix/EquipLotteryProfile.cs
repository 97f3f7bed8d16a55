/*
 * Holds the equipment lottery's wish target, wish count and draw records, loaded from a server
 * dictionary. SetWishEquip and LotteryEquip return the pending Client request, and GetEquipRecord
 * turns the stored "name:timestamp" strings into pairs with a local time.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;

namespace Dravinix
{
    public class EquipLotteryProfile : IProfile
    {
        public List<string> recordList = new List<string>();
        public string WishEquip;
        public int WishCnt;

        public void LoadProfile(Dictionary<string, object> dict)
        {
            if (dict == null) return;
            WishEquip = DataUtil.TryGetString(dict, "wish", "");
            WishCnt = DataUtil.TryGetInt(dict, "wishCnt", 0);
            if (dict.ContainsKey("rcd"))
            {
                // The record list is replaced only when "rcd" is present; otherwise the previous
                // records stay.
                recordList = ((List<object>)DataUtil.TryGetList(dict, "rcd")).ConvertAll(x=>x.ToString());
            }
        }
        
        public UniTask<JsonRPCResult> SetWishEquip(string equip)
        {
            return Client.BlockedRequest("EquipLotteryLogic:SetWishEquip", equip);
        }

        public UniTask<JsonRPCResult> LotteryEquip(int lotteryType)
        {
            return Client.BlockedRequest("EquipLotteryLogic:LotteryEquip", lotteryType);
        }

        public List<(string, DateTime)> GetEquipRecord()
        {
            var ret = new List<(string, DateTime)>();
            for (var i = 0; i < recordList.Count; i++)
            {
                // Each record is "code:timestamp", e.g. "abc:1000" gives ("abc", the local time
                // for timestamp 1000). The number is parsed with InvariantCulture so a '.' decimal
                // point works in any locale.
                var pair = recordList[i].Split(':');
                ret.Add((pair[0], TimeUtil.TimestampToLocalTime(double.Parse(pair[1], System.Globalization.CultureInfo.InvariantCulture))));
            }
            return ret;
        }
    }
}
