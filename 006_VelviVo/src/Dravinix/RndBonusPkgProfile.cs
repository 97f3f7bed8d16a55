/*
 * Holds the random bonus package data: the last refresh time, the number of refreshes today and a
 * map of string keys to integers. Load parses these from JSON. IsNeedTryToGenerate checks them
 * against RndBonusPkgCfgData to decide whether another package may be generated. RecieveBonus
 * sends a claim for one position id to the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravinix;
using Dravinix.MiniJSON;

using Debug = UnityEngine.Debug;

namespace Dravinix
{
    /// <summary>
    /// 流星掉落包数据
    /// </summary>
    public class RndBonusPkgProfile : JsonProfile, IProfile
    {
        double _lastRefreshTime;
        double _refreshTimesThisDay;
        public Dictionary<string, int> BonusDic => _bonusDic;
        Dictionary<string, int> _bonusDic = new Dictionary<string, int>();

        protected override void Load(string jsonRecord)
        {
            try
            {
                // Cleared first, so a record without a bonus map, or with unparsable JSON, leaves
                // the map empty; a parse error part-way keeps the entries read before it.
                _bonusDic.Clear();

                Dictionary<string, object> dict = Json.Deserialize(jsonRecord) as Dictionary<string, object>;
                if (dict == null)
                {
                    return;
                }

                _lastRefreshTime = DataUtil.TryGetDouble(dict, "last", 0);
                // Read as an int and stored as a double for the comparison with the configured
                // count.
                _refreshTimesThisDay = DataUtil.TryGetInt(dict, "times", 0);
                try
                {
                    if (dict.ContainsKey("bonus"))
                    {
                        Dictionary<string, object> records = dict["bonus"] as Dictionary<string, object>;
                        if (records != null)
                        {
                            foreach (var rec in records)
                            {
                                _bonusDic[rec.Key] = int.Parse(rec.Value.ToString());
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Logs the raw bonus value as well as the exception, to show the format that
                    // failed.
                    Debug.LogWarning(dict["bonus"].ToString());
                    Debug.LogWarning(" 奖励数据格式不对" + e);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// All three limits must pass: the configured interval since the last refresh, the daily
        /// maximum, and a count of bonus keys not starting with "k" that stays below LimitCnt.
        /// </summary>
        public bool IsNeedTryToGenerate()
        {
            if (TimeManager.Inst.ServerTime - _lastRefreshTime
                < CfgDataCollection.GetRndBonusPkgCfgData().Interval)
            {
                return false;
            }
            if (_refreshTimesThisDay >= CfgDataCollection.GetRndBonusPkgCfgData().MaxCnt)
            {
                return false;
            }
            if (_bonusDic.Where(o => !o.Key.StartsWith("k")).ToList().Count
                >= CfgDataCollection.GetRndBonusPkgCfgData().LimitCnt)
            {
                return false;
            }

            return true;
        }

        public Cysharp.Threading.Tasks.UniTask<JsonRPCResult> RecieveBonus(string posId)
        {
            return Client.BlockedRequest("MapLogic:ReceiveRndBonusPackage", posId);
        }
    }
}
