/*
 * Keeps the player's donation counters plus a nested record of blueprints donated per requester,
 * request time and plane code. LoadProfile parses a JSON string, keeps the whole dictionary in
 * _rawData and clears the period and team counters once their windows have passed. CanDonation
 * runs a fixed sequence of checks, and Donation then takes one blueprint through
 * ProfileMgr.BlueprintProfile and records it. GetDonationCount reads the same record Donation
 * writes, so the per-request limit sees donations made since loading.
 */
using System.Collections.Generic;

namespace Dravinix
{
    public class DonationProfile : IProfile
    {
        /// <summary>
        /// Holds the top-level counters ("dt", "dn", "tdn", "twdn") and also entries keyed by
        /// requester id, mapping request time to plane code to donated count.
        /// </summary>
        private Dictionary<string, object> _rawData;
        public long DonationTime { get; private set; }
        public int DonationNum { get; private set; }
        public int TotalDonationNum { get; private set; }
        public int TeamDonationNum { get; private set; }

        public void LoadProfile(string content)
        {
            _rawData = Dravinix.MiniJSON.Json.Deserialize(content) as Dictionary<string, object>;
            if (_rawData != null)
            {
                DonationTime = _rawData.TryGetLong("dt", 0);
                // DonationNum counts only inside the current DonationDuration window; once more
                // than that many seconds have passed since "dt", the stored "dn" is ignored.
                if (TimeManager.Inst.ServerTimestamp - DonationTime > CfgDataCollection.GetMiscCfgData().DonationDuration)
                {
                    DonationNum = 0;
                }
                else
                {
                    DonationNum = _rawData.TryGetInt("dn", 0);
                }
                TotalDonationNum = _rawData.TryGetInt("tdn", 0);
                var teamDonationDic = _rawData.TryGetDictionary("twdn");
                if (teamDonationDic != null)
                {
                    TeamDonationNum = teamDonationDic.TryGetInt("n", 0);
                    if (TeamDonationNum != 0)//防止时区问题
                    {
                        long createTime = teamDonationDic.TryGetLong("t", 0);
                        long recoverTime = teamDonationDic.TryGetLong("rt", 0);
                        // The team count is cleared only when a recovery time "rt" later than the
                        // creation time "t" has passed; e.g. t=100, rt=200, now=250 gives 0, while
                        // now=150 keeps it.
                        if (createTime < recoverTime && TimeManager.Inst.ServerTimestamp > recoverTime)
                        {
                            TeamDonationNum = 0;
                        }
                    }
                }
                else
                {
                    TeamDonationNum = 0;
                }

                //额外重置一次
                if (TimeManager.Inst.ServerTimestamp > DonationTime + CfgDataCollection.GetMiscCfgData().DonationDuration)
                {
                    DonationNum = 0;
                }
            }
        }

        public int GetDonationCount(int donorId, long requestTime, string planeCode)
        {
            // Walks _rawData[donorId][requestTime][planeCode]; any missing or non-dictionary level
            // yields 0.
            if (_rawData != null && _rawData.ContainsKey(donorId.ToString()))
            {
                var stepOne = _rawData[donorId.ToString()] as Dictionary<string, object>;
                if (stepOne != null && stepOne.ContainsKey(requestTime.ToString()))
                {
                    var stepTwo = stepOne[requestTime.ToString()] as Dictionary<string, object>;
                    if (stepTwo != null && stepTwo.ContainsKey(planeCode))
                        return int.Parse(stepTwo[planeCode].ToString());
                }
            }

            return 0;
        }
        
        //能否捐赠
        public bool CanDonation(int donorId, long requestTime, string planeCode , out int reason)
        {
            reason = 0;
            // Reason codes follow the order of checks, so the first failing rule wins: 1 the donor
            // id is the player's own, 2 joined the team too recently, 3 period limit reached, 4
            // category not allowed at this rank, 5 this donation would exceed the limit, 6
            // per-request limit reached, 7 no blueprint owned.
            if (donorId == UserProfile.Inst.id)//请求者与捐赠者一致
            {
                reason = 1;
                return false;
            }

            if (TimeManager.Inst.ServerTimestamp < ProfileMgr.TeamProfile.GetJoinTime(UserProfile.Inst.id) + CfgDataCollection.GetMiscCfgData().NewTeamDonationLimit)
            {
                reason = 2;
                return false;
            }
            
            int curRank = CfgDataCollection.GetRankEtcCfgData().GetRank(UserProfile.Inst.Medal);
            int teamDonatePerDayLimit = CfgDataCollection.GetRankEtcCfgData().GetDonateLimit(curRank);
            if (DonationNum >= teamDonatePerDayLimit)
            {
                reason = 3;
                return false;
            }

            PlaneEtcInfo planeInfo = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planeCode);
            int bpDonateLimit = CfgDataCollection.GetRankEtcCfgData().GetBpDonateLimit(curRank, planeInfo.Category);
            if (bpDonateLimit <= 0)//勋章不允许请求，刷新后需要立刻停止数据更新
            {
                reason = 4;
                return false;
            }

            // The donation is weighted by plane category; e.g. DonationNum 8, weight 3, limit 10
            // gives 11 > 10 and reason 5, even though check 3 passed.
            if (DonationNum + CfgDataCollection.GetPlaneUpgradeCfgData().GetDonationEqualNum(planeInfo.Category) > teamDonatePerDayLimit)
            {
                reason = 5;
                return false;
            }

            if (GetDonationCount(donorId, requestTime, planeCode) >= bpDonateLimit)
            {
                reason = 6;
                return false;
            }

            if (ProfileMgr.BlueprintProfile.GetOwnBlueprint(planeCode) == 0)
            {
                reason = 7;
                return false;
            }


            return true;
        }

        //捐赠
        public bool Donation(string planeCode, int userId, long requestTime)
        {
            
            // Returns true only when SubBlueprint succeeds, and only then do the counters and the
            // nested count change.
            string key = userId.ToString();
            string timeStampKey = requestTime.ToString();
            int donateCount = 1;

            if (_rawData != null)
            {
                if (!_rawData.ContainsKey(key))
                {
                    // Missing requester and time levels are created with a 0 count for this plane,
                    // and they stay in _rawData even if the blueprint cannot be taken.
                    _rawData.Add(key, new Dictionary<string, object>() { { timeStampKey, new Dictionary<string, object>() { { planeCode, 0 } } } });
                }
                if (_rawData.ContainsKey(key))
                {
                    var stepOne = _rawData[key] as Dictionary<string, object>;
                    if (stepOne != null)
                    {
                        if (!stepOne.ContainsKey(timeStampKey))
                        {
                            stepOne.Add(timeStampKey, new Dictionary<string, object>() { { planeCode, 0 } });
                        }
                        var stepTwo = stepOne[timeStampKey] as Dictionary<string, object>;
                        // If the time entry already exists without this plane code, nothing is
                        // added and the call ends by returning false.
                        if (stepTwo != null && stepTwo.ContainsKey(planeCode))
                        {
                            if (ProfileMgr.BlueprintProfile.SubBlueprint(planeCode, 1))
                            {
                                stepTwo[planeCode] = int.Parse(stepTwo[planeCode].ToString()) + 1;
                                DonationNum += donateCount;
                                TotalDonationNum += donateCount;
                                return true;
                            }
                        }
                    }
                }
            }

            //扣点成功则初始化基础数据
            if (_rawData == null && ProfileMgr.BlueprintProfile.SubBlueprint(planeCode, 1))
            {
                // With no loaded profile, the blueprint is taken first and only then is a fresh
                // record built holding this single donation with count 1.
                _rawData = new Dictionary<string, object>()
                {
                    {key,new Dictionary<string, object>(){{timeStampKey , new Dictionary<string , object>(){{planeCode,1}}}}},
                    {"dn", donateCount},
                    {"tdn", donateCount},
                };
                return true;
            }

            return false;
        }
        
        public long DonationCoolingTime
        {
            get
            {
                // Reading this property clears DonationNum when the seconds since DonationTime are
                // an exact multiple of DonationDuration, e.g. 172800 elapsed with a duration of
                // 86400.
                if (((long)TimeManager.Inst.ServerTimestamp - DonationTime) % CfgDataCollection.GetMiscCfgData().DonationDuration == 0)
                {
                    DonationNum = 0;
                }
                // The remaining time is DonationDuration minus the server's seconds into the
                // current day, regardless of DonationTime.
                return CfgDataCollection.GetMiscCfgData().DonationDuration - (long)TimeManager.Inst.SecondsOfDayServer;
            }
        }
    }
}
