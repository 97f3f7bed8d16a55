/*
 * Tracks how many times each voucher has been exchanged in the current festival exchange period.
 * The counts are dropped whenever the active period's id differs from the stored one.
 * FestivalExchange checks the voucher, its exchange limit and the player's resources locally. It
 * then raises the local count and sends the exchange request.
 */
using System;
using System.Collections.Generic;

namespace Dravinix
{
    public class FestivalExchangeProfile : IProfile
    {
        private int _id;
        private Dictionary<int, int> _exchangeTimesDic = new Dictionary<int, int>();

        public void LoadProfile(Dictionary<string, object> dict)
        {
            _id = 0;
            // Reset first, so a null dict or a parse failure leaves id 0 and no counts, or only
            // the counts parsed before the failure.
            _exchangeTimesDic.Clear();
            try
            {
                if (dict != null)
                {
                    _id = DataUtil.TryGetInt(dict, "id", 0);
                    var et = DataUtil.TryGetDictionary(dict, "et");
                    if (et != null)
                    {
                        foreach (var item in et)
                        {
                            _exchangeTimesDic[int.Parse(item.Key)] = Convert.ToInt32(item.Value);
                        }
                    }
                }
            }
            catch (Exception) { }
            // Runs after loading so counts saved for an earlier period are cleared against the
            // currently active period.
            Refresh();
        }

        public int GetExchangeTimes(int voucherId)
        {
            int times;
            // A voucher with no entry reports 0.
            _exchangeTimesDic.TryGetValue(voucherId, out times);
            return times;
        }

        private void Refresh()
        {
            DateTime now = TimeManager.Inst.ClientTrustyNowTime;
            var period = CfgDataCollection.GetFestivalExchangeCfgData().GetActivePeriod(now);
            // With no active period the stored id and counts are kept as they are.
            if (period == null)
            {
                return;
            }

            if (_id != period.id)
            {
                _id = period.id;
                _exchangeTimesDic.Clear();
            }
        }

        public void FestivalExchange(int voucherId)
        {
            if (voucherId < 0)
            {
                // Negative voucher ids are treated as voucher 0.
                voucherId = 0;
            }

            DateTime now = TimeManager.Inst.ClientTrustyNowTime;
            FestivalExchangePeriod period = CfgDataCollection.GetFestivalExchangeCfgData().GetActivePeriod(now);
            if (period == null)
            {
                return;
            }

            FestivalExchangeVoucher voucher = period.GetFestivalExchangeVoucher(voucherId);
            if (voucher == null)
            {
                return;
            }

            // Refresh runs before reading the count, so a new period starts again from 0 times.
            Refresh();
            var curTime = GetExchangeTimes(voucherId);
            if (curTime >= voucher.maxExchangeTimes)
            {
                return;
            }

            bool enough = true;
            foreach (var fromRes in voucher.fromRes)
            {
                // Each cost is checked under the key "k1-k2" built from its two parts. The first
                // shortfall stops the exchange without sending anything.
                if (!ProfileMgr.MiscResProfile.IsResEnough(fromRes.k1 + "-" + fromRes.k2, fromRes.amount))
                {
                    enough = false;
                    break;
                }
            }

            if (!enough)
            {
                return;
            }

            // The local count goes up before the request is sent, not on its success; only the
            // analytics call waits for success.
            _exchangeTimesDic[voucherId] = curTime + 1;
            Client.BlockedRequest("OALogic:FestivalExchange", period.id, voucherId).OnRequestSuccess((t) =>
            {
                GA.GameAnalysis.GA_FestivalExchange(period.id, voucherId);
            });
        }

        public void AddExchangeTime(int voucherId)
        {
            // Only vouchers already in the map are incremented; an unknown id is ignored rather
            // than set to 1.
            if (_exchangeTimesDic.ContainsKey(voucherId))
            {
                _exchangeTimesDic[voucherId]++;
            }
        }
    }
}
