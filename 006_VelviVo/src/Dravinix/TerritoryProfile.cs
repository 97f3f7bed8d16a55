/*
 * Holds the client copy of territory regions and answers team-scoped questions about ownership,
 * bidding, battle status and weekly rewards. LoadProfile takes the server dictionary and passes
 * the region list to LoadTerritoryData, which fills regionRecord by region id and broadcasts
 * MSG_TerritoryUpdate. Other keys update ProfileMgr.TeamProfile or queue this week's replace
 * declarations. Most queries scan regionRecord and combine it with territory config from
 * CfgDataCollection. A week is identified by a bid sequence built from the Monday of the current
 * server week, shifted by TimeManager.PRCZoneOffsetSeconds, and records compare their btSeq
 * against it to tell whether their bid data is current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Dravinix.GameFramework;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class TerritoryProfile : IProfile
    {
        /// <summary>
        /// Updated from the _sn entry only when the #Territory key is present, keeping the current
        /// value as the default.
        /// </summary>
        public long sn { set; get; }

        /// <summary>
        /// Maps region id to its record. Records are created on first sight and afterwards
        /// overwritten field by field. Nothing in this class removes entries, so a region missing
        /// from a later load keeps its old data. 210 is only the initial capacity.
        /// </summary>
        private Dictionary<int, TerritoryRegionRecord> regionRecord = (new Dictionary<int, TerritoryRegionRecord>(210));

        /// <summary>
        /// Holds pairs of region id and text for declarations whose sequence equals this week's bid
        /// sequence. This class only enqueues into it. The capacity of 3 is only the starting size.
        /// </summary>
        public Queue<KeyValuePair<int, string>> ReplaceQueue { get; private set; }

        public TerritoryProfile()
        {
            ReplaceQueue = new Queue<KeyValuePair<int, string>>(3);
        }


        public void LoadProfile(IDictionary<string, object> dict)
        {
            // Each section runs only when its key exists. The whole body sits in a catch that
            // discards any exception, so a malformed entry silently skips every later section
            // while earlier ones stay applied.
            try
            {
                if (dict.ContainsKey("#Territory"))
                {
                    List<object> list = dict["#Territory"] as List<object>;
                    LoadTerritoryData(list);
                    sn = dict.Get<long>("_sn", sn);
                }

                /* ----- LoadBasicTerritoryInfo     ----- */
                if (dict.ContainsKey("#mTTS"))
                {
                    // Convert.ToInt32 accepts whatever numeric type the deserializer produced. A
                    // failed conversion lands in the catch below.
                    int totalScore = Convert.ToInt32(dict["#mTTS"]);
                    ProfileMgr.TeamProfile.TerritoryScore = totalScore;
                }

                if (dict.ContainsKey("#mTFS"))
                {
                    int fightScore = Convert.ToInt32(dict["#mTFS"]);
                    ProfileMgr.TeamProfile.TerritoryFightScore = fightScore;
                }


                if (dict.ContainsKey("#mMNY"))
                {
                    int money = Convert.ToInt32(dict["#mMNY"]);
                    ProfileMgr.TeamProfile.Money = money;
                }

                if (dict.ContainsKey("#replaceDeclare"))
                {
                    int thisWeekSeq = GetThisWeekBidSeq();
                    // The value is itself a JSON string: an object mapping region-id strings to
                    // arrays whose first element is a bid sequence and whose second is text. Only
                    // entries for this week are queued. Example: with this week's sequence S, {12:
                    // [S, x]} queues (12, x), and an entry carrying any other sequence is dropped.
                    Dictionary<string, object> declareInfo = Json.Deserialize(dict["#replaceDeclare"].ToString()) as Dictionary<string, object>;
                    foreach (KeyValuePair<string, object> kv in declareInfo)
                    {
                        int id = Int32.Parse(kv.Key);
                        List<object> content = kv.Value as List<object>;
                        int seq = Convert.ToInt32(content[0]);
                        if (seq == thisWeekSeq)
                            ReplaceQueue.Enqueue(new KeyValuePair<int, string>(id, content[1].ToString()));
                    }

                    // Broadcast even when nothing was queued for this week.
                    Messenger.Broadcast("MSG_HasNewTerritoryReplaceDeclare");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each element is a positional array: 0 id, 1 owner, 2 bid price, 3 bid count, 4 bidder, 5
        /// defender, 6 battle seq, 7 battle state, 8 bTime, 9 tTime, 10 JSON text with team and
        /// abSeq, 11 team name, 12 avatar, 13 color id, and optionally 14 bidder team name and 15
        /// bidder avatar. An array with fewer than 14 elements throws.
        /// </summary>
        public void LoadTerritoryData(List<object> list)
        {
            if (list != null)
            {
                foreach (var obj in list)
                {
                    var info = obj as List<object>;
                    int id = Convert.ToInt32(info[0]);

                    // An existing record is reused and updated in place, so references held
                    // elsewhere see the new values.
                    if (!regionRecord.ContainsKey(id))
                    {
                        regionRecord[id] = new TerritoryRegionRecord();
                    }

                    var record = regionRecord[id];
                    record.id = id;
                    record.owner = Convert.ToInt32(info[1]);  //owner
                    record.bidPrice = Convert.ToInt32(info[2]);
                    record.bidCnt = Convert.ToInt32(info[3]);

                    record.bidder = Convert.ToInt32(info[4]);
                    record.defender = Convert.ToInt32(info[5]);
                    record.btSeq = Convert.ToInt32(info[6]);    //battle seq
                    record.btState = (TerritoryBtState)Convert.ToInt32(info[7]);

                    record.bTime = Convert.ToInt32(info[8]);
                    record.tTime = Convert.ToInt32(info[9]);

                    // A null or unparseable abandon string resets both abandon fields to 0 rather
                    // than keeping the earlier values.
                    var abandonInfo = Json.Deserialize(info[10] as string) as Dictionary<string, object>;
                    if (abandonInfo != null)
                    {
                        record.abandonByTeam = abandonInfo.TryGetInt("team", 0);
                        record.abandonSeq = abandonInfo.TryGetInt("abSeq", 0);
                    }
                    else
                    {
                        record.abandonByTeam = 0;
                        record.abandonSeq = 0;
                    }


                    record.TeamName = info[11] as string;
                    record.TeamAvatar = Convert.ToInt32(info[12]);
                    record.ColorId = Convert.ToInt32(info[13]);

                    // The bidder name and avatar are set only when both extra fields are present.
                    // With a shorter array they keep whatever an earlier load stored.
                    if (info.Count >= 16)
                    {
                        record.BidderTeamName = info[14] as string;
                        record.BidderTeamAvatar = Convert.ToInt32(info[15]);
                    }
                }
            }
            // Broadcast even when the list is null and nothing changed.
            Messenger.Broadcast("MSG_TerritoryUpdate");
        }

        private string ConvertToColor(int clrIdx)
        {
            return CfgDataCollection.GetTerritoryCfgData().GetTerritoryCLR(clrIdx);
        }

        public void RefreshAllTerritory()
        {
        }

        public void RefreshPartialTerritory(int[] territoryIdArr)
        {
        }

        public TerritoryRegionRecord GetTerritoryRegionRecord(int regionId)
        {
            // Leaves record null for an unknown region, so callers must check for null.
            regionRecord.TryGetValue(regionId, out var record);
            return record;
        }

        public int OwnTerritoryCount(int teamId)
        {
            return GetOwnTerritory(teamId).Count;
        }

        public int GetOwnTerritoryCountInArea(int teamId, int areaTag)
        {
            // Owned regions with no config entry are skipped rather than counted.
            List<int> ownRegion = GetOwnTerritory(teamId);
            int cnt = 0;
            foreach (var cityId in ownRegion)
            {
                var cityCfg = CfgDataCollection.GetTerritoryCfgData().GetTerritoryCfgItem(cityId);
                if (cityCfg != null)
                {
                    if (areaTag == cityCfg.tag)
                        cnt++;
                }
            }
            return cnt;
        }

        public int BidTerritoryCount(int teamId)
        {
            return BidTerritoryList(teamId).Count;
        }

        /// <summary>
        /// A team counts as bidding on a region only if it is the bidder for this week's sequence
        /// and not already the owner. A teamId of 0 returns an empty list.
        /// </summary>
        private List<int> BidTerritoryList(int teamId)
        {
            var bidList = new List<int>();

            if (teamId == 0)
                return bidList;

            int thisWeekSeq = GetThisWeekBidSeq();

            foreach (var kv in regionRecord)
            {
                var territoryRecord = kv.Value;
                int rcdBidder = territoryRecord.GetCurrentBidder(thisWeekSeq);
                if (territoryRecord.owner != teamId && rcdBidder == teamId)
                {
                    bidList.Add(territoryRecord.id);
                }
            }

            return bidList;
        }

        public List<int> GetOwnTerritory(int teamId)
        {
            var ownList = new List<int>();

            // Returning early for teamId 0 means regions with owner 0 are never reported as
            // anyone's.
            if (teamId == 0)
                return ownList;

            foreach (var kv in regionRecord)
            {
                if (kv.Value.owner == teamId)
                    ownList.Add(kv.Key);
            }

            return ownList;
        }

        //获取某team拥有和已竞拍的地图
        public IList<int> GetRelateCityIds(int teamId)
        {
            // Unlike BidTerritoryList, the bidder here is matched without checking the battle
            // sequence, and teamId 0 is not excluded.
            var list = new List<int>(3);
            foreach (var kv in regionRecord)
            {
                if (kv.Value.owner == teamId || kv.Value.bidder == teamId)
                {
                    list.Add(kv.Key);
                }
            }

            return list;
        }


        //如果拥有的+正在竞拍的数量 >= 限制,就不能报名更多的占领
        public bool OverflowTerritoryLimit(int teamId, int teamHonor)
        {
            // Example: with limit 5, owning 3 and bidding on 2 gives 5 >= 5, so the team is
            // blocked. The team is also blocked when bidding alone reaches BidCntLimit.
            int own = OwnTerritoryCount(teamId);
            int bidding = BidTerritoryCount(teamId);
            int limit = CfgDataCollection.GetTerritoryCfgData().MaxOwnTerritoryCount;

            return own + bidding >= limit || bidding >= CfgDataCollection.GetTerritoryCfgData().BidCntLimit;
        }

        public bool IsOwnTerritory(int regionId, int teamId)
        {
            List<int> ownList = GetOwnTerritory(teamId);
            return ownList.Contains(regionId);
        }

        public int GetOwnTerritoryCountByLev(int teamId, int regionLev)
        {
            List<int> ownList = GetOwnTerritory(teamId);
            int cnt = 0;
            foreach (var cityId in ownList)
            {
                var cityCfg = CfgDataCollection.GetTerritoryCfgData().GetTerritoryCfgItem(cityId);
                if (cityCfg != null)
                {
                    if (cityCfg.level == regionLev)
                        cnt++;
                }
            }
            return cnt;
        }

        public bool HasAnyOwnTerritoryLinkTo(int teamId, int regionId)
        {
            // True if any owned region's config lists regionId in its linkOthers. The target's own
            // linkOthers is only checked for null, so a target without that list is never
            // reachable.
            var curregion = CfgDataCollection.GetTerritoryCfgData().GetTerritoryCfgItem(regionId);
            if (curregion == null)
                return false;
            if (curregion.linkOthers == null)
                return false;
            List<int> ownList = GetOwnTerritory(teamId);
            foreach (var cityId in ownList)
            {
                var cityCfg = CfgDataCollection.GetTerritoryCfgData().GetTerritoryCfgItem(cityId);
                if (cityCfg != null)
                {
                    if (cityCfg.linkOthers != null && cityCfg.linkOthers.Contains(regionId))
                        return true;
                }
            }
            return false;
        }


        public UniTask<JsonRPCResult> BidTerritory(int regionId, int price)
        {
            // Returns the request task so the caller can await the result.
            return Client.BlockedRequest("TerritoryLogic:BidTerritory", regionId, price);
        }

        public void AbandonTerritory(int regionId)
        {
            // Sends the request without awaiting it and changes no local record.
            Client.BlockedRequest("TerritoryLogic:AbandonTerritory", regionId);
        }

        public DateTime GetThisWeekIssueRwdDateTime()
        {
            // Server time is shifted by PRCZoneOffsetSeconds, snapped back to that week's Monday
            // 00:00 and moved forward by WeeklyRwdTimeOffsetHours. The result is a wall-clock
            // DateTime in the shifted zone, not a UTC instant.
            var dateTime = TimeUtil.UNIX_START;
            dateTime = dateTime.AddSeconds(TimeManager.Inst.ServerTimestamp + TimeManager.PRCZoneOffsetSeconds);
            dateTime = TimeUtil.GetMonday00(dateTime);
            return dateTime.AddSeconds(CfgDataCollection.GetTerritoryCfgData().WeeklyRwdTimeOffsetHours * 3600f);
        }

        public double GetThisWeekIssueRwdTimestamp()
        {
            var dateTime = TimeUtil.UNIX_START;
            dateTime = dateTime.AddSeconds(TimeManager.Inst.ServerTimestamp + TimeManager.PRCZoneOffsetSeconds);
            dateTime = TimeUtil.GetMonday00(dateTime);
            // Subtracting the offset again turns the shifted reward time back into a Unix
            // timestamp comparable with ServerTimestamp. Example: with an 8 h offset and the
            // reward at shifted Monday + 20 h, the result is 12 h after the UTC midnight that
            // starts that Monday.
            return GetThisWeekIssueRwdDateTime().Subtract(TimeUtil.UNIX_START).TotalSeconds - TimeManager.PRCZoneOffsetSeconds;
        }

        public int GetThisWeekBidSeq()
        {
            DateTime dateTime = TimeUtil.UNIX_START;
            dateTime = dateTime.AddSeconds(TimeManager.Inst.ServerTimestamp + TimeManager.PRCZoneOffsetSeconds);
            dateTime = TimeUtil.GetMonday00(dateTime);
            // Encodes the shifted week's Monday as yymmdd, so a later week in the same century
            // gives a larger number. Comparisons such as btSeq < thisWeekSeq rely on that order.
            return dateTime.Year % 100 * 10000 + dateTime.Month * 100 + dateTime.Day;
        }

        public int GetLastWeekBidSeq()
        {
            DateTime dateTime = TimeUtil.UNIX_START;
            // Stepping back a full week before snapping gives the previous Monday.
            dateTime = dateTime.AddSeconds(TimeManager.Inst.ServerTimestamp + TimeManager.PRCZoneOffsetSeconds - 7 * 24 * 3600);
            dateTime = TimeUtil.GetMonday00(dateTime);
            return dateTime.Year % 100 * 10000 + dateTime.Month * 100 + dateTime.Day;
        }

        public bool HasAnyBattleForPrepare(int teamId)
        {
            // Scans every configured region rather than only the team's records, and returns on
            // the first WaitBattle.
            foreach (var cityId in CfgDataCollection.GetTerritoryCfgData().GetAllTerritoryId())
            {
                var battleStatus = GetTerritoryBattleStatus(teamId, cityId);
                if (battleStatus == TerritoryBattleStatus.WaitBattle)
                    return true;
            }
            return false;
        }

        //检查某个地块的战斗状态
        public TerritoryBattleStatus GetTerritoryBattleStatusDetail(int teamId, int regionId, out double time2)
        {
            // Checks run in this order: missing config, missing record, a battle sequence from an
            // earlier week, team not involved, no bidder, bid-period timing, and finally btState.
            // time2 comes from IsTerritoryInBidPeriod and, for Arranged battles, is replaced by
            // bTime minus now.
            time2 = 0.0;
            var territoryCfg = CfgDataCollection.GetTerritoryCfgData();
            int thisWeekBidSeq = ProfileMgr.TerritoryProfile.GetThisWeekBidSeq();

            var cfgItem = territoryCfg.GetTerritoryCfgItem(regionId);
            if (cfgItem == null)
                return TerritoryBattleStatus.InvalidCfg;

            var record = ProfileMgr.TerritoryProfile.GetTerritoryRegionRecord(cfgItem.id);
            if (record == null)
                return TerritoryBattleStatus.InvalidRecord;
            // A sequence from an earlier week gives NoBidder before the involvement check, so an
            // uninvolved team also gets NoBidder.
            if (record.btSeq < thisWeekBidSeq)
                return TerritoryBattleStatus.NoBidder; //上周竞拍的那一次战斗

            var bidder = record.GetCurrentBidder(thisWeekBidSeq);
            if (record.owner != teamId && bidder != teamId)
                return TerritoryBattleStatus.Uninvolved;

            if (bidder <= 0)
                return TerritoryBattleStatus.NoBidder;

            double ts = TimeManager.Inst.ServerTimestamp;
            var nearTer = false;
            if (territoryCfg.IsTerritoryInBidPeriod(record.bTime, cfgItem.tag, ts, out time2, out nearTer))
                return TerritoryBattleStatus.InBidPeriod;

            // Outside the bid period, a positive remaining time from IsTerritoryInBidPeriod is
            // reported as WaitBid.
            if (time2 > 0)
                return TerritoryBattleStatus.WaitBid;

            if (record.btState == TerritoryBtState.Arranged)
            {
                // time2 turns negative once the start time has passed, which is when IsFighting is
                // returned.
                time2 = record.bTime - ts;
                if (ts >= record.bTime)
                    return TerritoryBattleStatus.IsFighting;
                else
                    return TerritoryBattleStatus.WaitBattle;
            }
            else if (record.btState == TerritoryBtState.Fighting)
                return TerritoryBattleStatus.IsFighting;
            else if (record.btState == TerritoryBtState.Completed)
                return TerritoryBattleStatus.IsClosed;

            // Reached for any btState other than Arranged, Fighting or Completed.
            return TerritoryBattleStatus.WaitArrange;
        }

        public TerritoryBattleStatus GetTerritoryBattleStatus(int teamId, int regionId)
        {
            double time2 = 0.0;
            return GetTerritoryBattleStatusDetail(teamId, regionId, out time2);
        }

        // owners 和 regionId的顺序一致
        public bool IsSameTeam(out int[] owners, params int[] regionId)
        {
            // Fills owners in the same order as regionId, with 0 for unknown regions, even when
            // the method returns false. At least one region id is required.
            owners = new int[regionId.Length];
            for (int i = 0, cnt = regionId.Length; i < cnt; i++)
            {
                regionRecord.TryGetValue(regionId[i], out TerritoryRegionRecord record);
                owners[i] = record == null ? 0 : record.owner;
            }

            // An unowned first region makes the result false even when every region is unowned.
            if (owners[0] == 0)
                return false;

            for (int i = 0, cnt = regionId.Length; i < cnt; i++)
            {
                if (owners[0] != owners[i])
                    return false;
            }
            return true;
        }

        public List<int> GetCanAttackTerritoryList(int teamId)
        {
            // A region the team does not own can be attacked in two cases. If the team owns
            // something in that region's area, one of its owned regions must link to it. If the
            // team owns nothing there, the region's config level must be 1 or lower. Example:
            // owning nothing in an area opens its level-1 regions, while owning one region there
            // opens only regions it links to.
            var ownlist = GetOwnTerritory(teamId);
            var areaOwnCnt = new Dictionary<int, int>();
            foreach (var area in CfgDataCollection.GetRealTerritoryCfgData().AllArea)
            {
                areaOwnCnt[area] = GetOwnTerritoryCountInArea(teamId, area);
            }

            var ret = new List<int>();
            foreach (var kv in CfgDataCollection.GetTerritoryCfgData().GetAllTerritoryCfg())
            {
                var regioncfg = kv.Value;
                int regionId = kv.Key;
                if (ownlist.Contains(regionId))
                    continue;

                int owncntInArea = 0;
                // An area missing from AllArea counts as 0 owned.
                areaOwnCnt.TryGetValue(regioncfg.tag, out owncntInArea);

                bool canAttack = false;
                if (owncntInArea > 0)
                {
                    if (ProfileMgr.TerritoryProfile.HasAnyOwnTerritoryLinkTo(teamId, regioncfg.id))
                    {
                        canAttack = true;
                    }
                }
                else
                {
                    if (regioncfg.level <= 1)
                        canAttack = true;
                }

                if (canAttack)
                    ret.Add(regionId);
            }

            return ret;
        }


        public bool IsRewardProducedThisWeek(out double time2Next)
        {
            // Before this week's reward time the result is false and time2Next counts down to it.
            // After it, the result is true and time2Next counts down to the same time next week.
            // Example: a reward issued 3600 s ago gives 604800 - 3600 = 601200.
            time2Next = 0f;
            bool isRewardProduced = false;
            double serverTimestamp = TimeManager.Inst.ServerTimestamp;
            double myTimestamp = GetThisWeekIssueRwdTimestamp();
            if (serverTimestamp < myTimestamp)
            {
                time2Next = myTimestamp - serverTimestamp;
            }
            else
            {
                time2Next = (7 * 24 * 3600) - (serverTimestamp - myTimestamp);
                isRewardProduced = true;
            }
            return isRewardProduced;
        }

        public UniTask<JsonRPCResult> ReceiveTerritoryReward(int regionId)
        {
            return Client.BlockedRequest("TerritoryLogic:ReceiveTerritoryReward", regionId);
        }

        public bool AnyTerritoryInBidDefer(int areaTag, double timestamp, out float time2Finish)
        {
            // Looks for a bid-close extension when now is within 60 s before the area's bid end or
            // later, but before bidCloseTime. A record whose bTime is after that point but before
            // now moves the deadline to the start of bTime's minute plus 120 s, capped at
            // bidCloseTime. Records from every area are considered. Example: bid end E, bTime E+45
            // s and now E+70 s give a deadline of E+120 s, leaving 50 s.
            var result = false;
            time2Finish = 0;

            DateTime myDate = TimeUtil.UNIX_START;
            myDate = myDate.AddSeconds(timestamp + TimeManager.PRCZoneOffsetSeconds); //+8时区
            DateTime monday = TimeUtil.GetMonday00(myDate);
            var regionData = regionRecord;

            foreach (var kv in regionData)
            {
                var record = kv.Value;
                if (record == null)
                    continue;

                // The lookup depends only on GameConfig.Region and areaTag, so it returns the same
                // item on every iteration.
                var bidCfgItem = CfgDataCollection.GetTerritoryCfgData().GetBidPeriodCfgItem(GameConfig.Region, areaTag);
                if (bidCfgItem == null)
                    continue;

                DateTime bidTimeBegin = monday.AddSeconds(bidCfgItem.startTimeOffset * 3600f);
                DateTime bidTimeEnd = bidTimeBegin.AddSeconds(bidCfgItem.duration * 3600f);
                DateTime bidCloseTime = bidTimeEnd.AddSeconds(bidCfgItem.bidCloseDelay);
                DateTime nearTimeBegin = bidTimeEnd.AddSeconds(-60);
                DateTime bidDefer = bidTimeEnd;

                if (myDate <= nearTimeBegin || myDate >= bidCloseTime)
                    continue;

                var delayBidCtime = TimeUtil.UNIX_START.AddSeconds(record.bTime + TimeManager.PRCZoneOffsetSeconds); //PRCZone

                if (delayBidCtime <= nearTimeBegin || delayBidCtime >= myDate)
                    continue;
                bidDefer = delayBidCtime.AddSeconds(-delayBidCtime.Second + 120);  //跳过竞拍期间
                bidDefer = bidDefer > bidCloseTime ? bidCloseTime : bidDefer;

                if (myDate >= bidDefer || bidDefer <= bidTimeEnd)
                    continue;
                time2Finish = (float)((bidDefer - myDate).TotalSeconds);
                result = true;
                break;
            }

            return result;
        }

        public List<int> AllBattleInSeq(int teamId, int seq)
        {
            //时间升序
            return regionRecord?
                .Where(kv =>
                {
                    var r = kv.Value;
                    return r != null && r.btSeq == seq && (r.owner == teamId || r.bidder == teamId || r.defender == teamId);
                })
                .OrderBy(kv => kv.Value.bTime)
                .Select(kv => kv.Key).ToList() ?? new List<int>();
        }

        public int GetCanReceiveReward()
        {
            // Returns 0 when the player is not in a team. Otherwise it sums the per-region counts,
            // so each region adds 1 or 2.
            if (!ProfileMgr.TeamProfile.IsInTeam(UserProfile.Inst.PlayerId))
                return 0;
            var canRwdTerritory = CanReceivedRwdRegion();
            int rwdCnt = 0;
            foreach (var cnt in canRwdTerritory.Values)
            {
                rwdCnt += cnt;
            }
            return rwdCnt;
        }

        public Dictionary<int, int> CanReceivedRwdRegion()
        {
            // For each region the player's team owns there are two possible rewards. This week's
            // counts if it has been issued, the player joined before this week's issue time, and
            // the received sequence is older than this week's. Last week's counts if the region's
            // tTime and the join time both come before last week's issue time and the received
            // sequence is older than last week's.
            var canRwdTerritory = new Dictionary<int, int>();
            double time2Rwd;
            int myTeamId = UserProfile.Inst.TeamId;
            int thisWeekSeq = GetThisWeekBidSeq();
            int lastWeekSeq = GetLastWeekBidSeq();
            bool rwdProduced = IsRewardProducedThisWeek(out time2Rwd);
            long myJoinTime = ProfileMgr.TeamProfile.Myself.RealyJoinTeamTime;
            double thisWeekTs = GetThisWeekIssueRwdTimestamp();
            double lastWeekTs = thisWeekTs - 7 * 24 * 3600;

            foreach (var record in regionRecord.Values)
            {
                if (record != null)
                {
                    if (record.owner == myTeamId)
                    {
                        int regionId = record.id;
                        var cityCfg = CfgDataCollection.GetTerritoryCfgData().GetTerritoryCfgItem(regionId);
                        if (cityCfg != null)
                        {
                            var receivedSeq = ProfileMgr.GameEtcProfile.GetReceivedTerritoryRewardSeq(regionId);
                            int rewardCanReceived = 0;
                            if (rwdProduced && myJoinTime < thisWeekTs && receivedSeq < thisWeekSeq)
                                rewardCanReceived += 1;

                            if (record.tTime < lastWeekTs && myJoinTime < lastWeekTs && receivedSeq < lastWeekSeq)
                                rewardCanReceived += 1;

                            if (rewardCanReceived > 0)
                                canRwdTerritory[regionId] = rewardCanReceived;
                        }
                    }
                }
            }
            return canRwdTerritory;
        }

        //根据城池类型计算使用的飞机,优先默认
        public string GetUsefulPlane(int regionId, out PlaneCategory category)
        {
            // Returns the saved TerritoryBattle plane for the region's category only when it is
            // owned, on trial or a usable egg plane, and has not been used this week. Otherwise it
            // returns null, with no fallback plane tried.
            int thisWeekSeq = GetThisWeekBidSeq();
            category = CfgDataCollection.GetRealTerritoryCfgData().GetTerritoryPlaneCategory(regionId);
            string defIdent = ProfileMgr.LocalUserProfile.GetChoosePlane(Dravinix.Base.EF5.GameMode.TerritoryBattle.ToString(), category, true);
            var realPlane = PlaneCodeMgr.GetRealPlaneCode(defIdent, out string eggPlaneIdent);

            var ownPlanes = ProfileMgr.PlaneProfile.GetAllOwnedPlanes();
            // Trial planes from SeasonManualProfile count as owned for the check below.
            var trialPlanes = ProfileMgr.SeasonManualProfile.GetExperiencingPlaneList();
            for (int i = 0; i < trialPlanes.Count; i++)
            {
                var eachTrial = trialPlanes[i];
                if (!ownPlanes.Contains(eachTrial))
                    ownPlanes.Add(eachTrial);
            }
            var isEggPlaneLegal = !string.IsNullOrEmpty(eggPlaneIdent);

            if (ownPlanes.Contains(realPlane) || (isEggPlaneLegal && ProfileMgr.EggPlaneProfile.CanUseEggPlane(eggPlaneIdent)))
            {
                if (!ProfileMgr.GameEtcProfile.IsUsePlaneInTerritoryBattle(thisWeekSeq, defIdent))
                    return defIdent;
            }

            return null;
        }


        /// <summary>
        /// 一般用于在页面显示当前可战斗次数时刷新数据
        /// </summary>
        /// <returns></returns>
        public int RemainTerritoryBattleCnt()
        {
            // Counts this week's Arranged battles where the player's team is owner or bidder and
            // the start time is still ahead. A teamId of 0 gives 0.
            int btSeq = GetThisWeekBidSeq();
            int teamId = UserProfile.Inst.TeamId;
            double timestamp = TimeManager.Inst.ServerTimestamp;

            if (regionRecord == null || teamId == 0)
                return 0;

            return regionRecord.Count(kv =>
            {
                var record = kv.Value;
                if (record != null && record.btSeq == btSeq && record.btState == TerritoryBtState.Arranged)
                {
                    if ((record.owner == teamId || record.bidder == teamId))
                    {
                        return record.bTime > timestamp;
                    }
                }
                return false;
            });
        }
    }

    /// <summary>
    /// Mutable snapshot of one region, overwritten in place by LoadTerritoryData.
    /// </summary>
    public class TerritoryRegionRecord
    {
        public int id;
        public int owner;        //拥有者
        public int btSeq;        //战斗次序
        public TerritoryBtState btState;
        public int bidder;       //竞拍者
        public int defender;     //防守者
        public int bidPrice;     //竞拍价格
        public int bidCnt;       //竞拍次数

        public double bTime;     //战斗时间
        public double tTime;     //纳税时间

        public string TeamName;
        public int TeamAvatar;
        public int ColorId;

        public string BidderTeamName;
        public int BidderTeamAvatar;

        // Abandon Info
        public int abandonByTeam;
        public int abandonSeq;

        /// <summary>
        /// 获得匹配战斗次序的竞争者.
        /// </summary>
        /// <param name="btSeq">指定查询战斗</param>
        /// <returns></returns>
        public int GetCurrentBidder(int btSeq)
        {
            // A positive btSeq that differs from the record's own gives 0. Zero or a negative
            // value returns the stored bidder for any week.
            if (btSeq > 0)
            {
                if (btSeq != this.btSeq)
                    return (0);
            }
            return (bidder);
        }

        public int GetCurrentBidPrice(int btSeq)
        {
            // Same sequence rule as GetCurrentBidder, applied to the stored price.
            if (btSeq > 0)
            {
                if (btSeq != this.btSeq)
                    return (0);
            }
            return (bidPrice);
        }

        public int GetCurrentBidCnt(int btSeq)
        {
            // Same sequence rule as GetCurrentBidder, applied to the stored bid count.
            if (btSeq > 0)
            {
                if (btSeq != this.btSeq)
                    return (0);
            }
            return (bidCnt);
        }

        public bool IsAbandonByTeam(int teamId, int seq)
        {
            // Requires a positive seq, so seq 0 never matches even when abandonSeq is 0.
            if (abandonByTeam == teamId && seq > 0 && seq == abandonSeq)
            {
                return true;
            }
            return false;
        }
        public override string ToString()
        {
            return "id = " + id.ToString() +
                ",owner = " + owner.ToString() +
                ",btSeq = " + btSeq.ToString() +
                ",btState = " + btState.ToString() +
                ",bidder = " + bidder.ToString() +
                ",defender = " + defender.ToString() +
                ",bidPrice = " + bidPrice.ToString() +
                ",bidCnt = " + bidCnt.ToString() +
                ",bTime = " + bTime.ToString() +
                ",tTime = " + tTime.ToString() +
                ",abandonByTeam = " + abandonByTeam.ToString() +
                ",abandonSeq = " + abandonSeq.ToString();
        }
    }

    /// <summary>
    /// Plain int constants, separate from the TerritoryBtState enum stored on records.
    /// </summary>
    public class TerritoryBattleState
    {
        public const int Waiting = 0;
        public const int InBattle = 1;
        public const int BattleFinish = 2;
        public const int QuickFinish = 3;
    };
}
