/*
 * Holds the client-side copy of a player's airbase: resources, facilities, tech nodes, buffs,
 * season results, plane and weapon loadouts, challenge records and exchange counts. It also wraps
 * the "AirbaseLogic:" server requests that act on that state. LoadProfile is the entry point for
 * server data. It overwrites only the sections whose keys are present, re-derives the center
 * level, plane limits and power from the loaded facilities, and then broadcasts
 * "AirbaseProfileUpdate". The action methods (attack, challenge, build, upgrade, exchange) send
 * requests through Client.BlockedRequest and mostly leave local fields untouched, returning or
 * ignoring the server result. The query helpers compute storage limits, production speed, workers,
 * node state and exchange state from the loaded data each time they are called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cysharp.Threading.Tasks;
using Dravinix.MiniJSON;
using VelviVo;
using Dravinix.Realtime;
using Photon;
using Dravinix.GameFramework;

namespace Dravinix
{
    public class AirbaseProfile : IProfile
    {
        #region 被侦察

        /// <summary>
        /// Challenges this player issued, rebuilt from the "C" list by LoadChallengeInfos. Only
        /// entries with a positive player id and a timestamp on the current server day are kept.
        /// </summary>
        private readonly List<AirbaseChallengeData> challengeData;
        /// <summary>
        /// Challenges this player received, rebuilt from the "BC" list with the same filtering.
        /// GetNewChallengerIdList reads this list.
        /// </summary>
        private readonly List<AirbaseChallengeData> beChallengedData;

        private void LoadChallengeInfos(Dictionary<string, object> valDict)
        {
            // The server time and zone are read once, so both lists are filtered against the same
            // day boundary.
            double now = TimeManager.Inst.ServerTimestamp;
            int serverZone = TimeManager.Inst.GetServerZone();

            var challenges = DataUtil.TryGetList(valDict, "C");
            if (challenges != null)
            {
                foreach (var item in challenges)
                {
                    // Items that are not dictionaries are skipped, so one malformed entry does not
                    // stop the rest from loading.
                    if (!(item is Dictionary<string, object> itemDict)) continue;
                    AirbaseChallengeData challengeData = ExtraChallengeData(itemDict);
                    // A missing "pid" becomes 0 and is dropped here. Records from any other server
                    // day are dropped too, so a reload keeps only today's challenges.
                    if (challengeData.PlayerId <= 0 || !TimeUtil.IsSameDay(challengeData.ChallengeTimestamp, now, serverZone)) continue;
                    this.challengeData.Add(challengeData);
                }
            }

            var beChallenges = DataUtil.TryGetList(valDict, "BC");
            if (beChallenges != null)
            {
                foreach (var item in beChallenges)
                {
                    // Same shape check as the issued list; received entries pass through identical
                    // filtering.
                    if (!(item is Dictionary<string, object> itemDict)) continue;
                    AirbaseChallengeData challengeData = ExtraChallengeData(itemDict);
                    if (challengeData.PlayerId <= 0 || !TimeUtil.IsSameDay(challengeData.ChallengeTimestamp, now, serverZone)) continue;
                    beChallengedData.Add(challengeData);
                }
            }
        }

        /// <summary>
        /// Builds one record from a challenge dictionary. Both fields default to 0 when their key
        /// is absent, and the timestamp is read as an int that callers compare with
        /// ServerTimestamp.
        /// </summary>
        private AirbaseChallengeData ExtraChallengeData(Dictionary<string, object> dataDict)
        {
            return new AirbaseChallengeData()
            {
                PlayerId = DataUtil.TryGetInt(dataDict, "pid", 0),
                ChallengeTimestamp = DataUtil.TryGetInt(dataDict, "ct", 0),
            };
        }

        /// <summary>
        /// Recounts today's entries at call time instead of returning the list size. Records loaded
        /// before the server day changed stop counting once the day boundary in the server zone
        /// passes.
        /// </summary>
        public int GetChallengedCount()
        {
            double now = TimeManager.Inst.ServerTimestamp;
            int count = 0;
            int serverZone = TimeManager.Inst.GetServerZone();
            foreach (var item in challengeData)
            {
                if (!TimeUtil.IsSameDay(item.ChallengeTimestamp, now, serverZone)) continue;
                ++count;
            }
            return count;
        }

        /// <summary>
        /// Remaining daily challenges: a daily limit of 5 with 2 counted today gives 3. The value
        /// is not clamped, so it goes below zero if more entries than the limit are counted.
        /// </summary>
        public int LeftChallengedCount => AirbaseUtils.ChallengeTimesDaily - GetChallengedCount();

        /// <summary>
        /// True when a record for this exact player id falls on the current server day. Records for
        /// the same player from earlier days are ignored.
        /// </summary>
        public bool ChallengedToday(int otherPlayerId)
        {
            double now = TimeManager.Inst.ServerTimestamp;
            int serverZone = TimeManager.Inst.GetServerZone();
            foreach (var item in challengeData)
            {
                if (item.PlayerId != otherPlayerId) continue;
                if (!TimeUtil.IsSameDay(item.ChallengeTimestamp, now, serverZone)) continue;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The attack plane list is filtered to the attack facility's category. If it does not hold
        /// exactly MaxAttackPlaneCount planes, the player must confirm first; a null list also
        /// takes this path, since null?.Count never equals an int. OK then proceeds with the same
        /// short list.
        /// </summary>
        public void Challenge(int targetPlayerId)
        {
            var planeList = PhotonHelper.GetPlanesRequiredCategory(MaxAttackPlaneCategory);
            if (planeList?.Count != MaxAttackPlaneCount)
            {
                DialogPage.Show("Attack", "ConfigureAircraftNumber_Tip", null, "Cancel", null, "Ok", () => DoChallenge(targetPlayerId, planeList));
            }
            else
            {
                DoChallenge(targetPlayerId, planeList);
            }
        }

        /// <summary>
        /// Builds the weapon choice per slot and packs the client and room data. It then sends
        /// AirbaseLogic:Challenge and, when the server returns AttackInfo, joins the Photon room it
        /// describes. As an async void method, its completion is not observable by the caller.
        /// </summary>
        private async void DoChallenge(int targetPlayerId, List<string> planeList)
        {
            // FillAttackWeapon writes into this three-entry array. Each slot ends up with the
            // configured weapon while stock remains, or else the free weapon of that slot's type.
            var weapons = new string[3];
            FillAttackWeapon(weapons);
            // Slot indexes are looked up by weapon type, so the cannon, missile and bomb entries
            // below do not depend on a fixed order.
            int cannonSlot = AirbaseUtils.GetWeaponStoreSlot(WeaponType.Cannon);
            int missileSlot = AirbaseUtils.GetWeaponStoreSlot(WeaponType.Missile);
            int bombSlot = AirbaseUtils.GetWeaponStoreSlot(WeaponType.Bomb);
            // Keyed by message-field ids. It carries the realtime client id, the user id, the
            // chosen weapon per type, a Photon endpoint derived from the configured server address
            // by replacing "index" with "Photon", and the attack-side flag before it is cleared
            // below.
            var clientData = new Dictionary<int, object>()
            {
                { (int)MessageAutoPlaceholder._217, RealtimeMgr.Inst.ClientId },
                { (int)MessageAutoPlaceholder._52, Singleton<UserProfile>.Inst.id },
                { (int)MessageAutoPlaceholder._189, weapons[cannonSlot] },
                { (int)MessageAutoPlaceholder._190, weapons[missileSlot] },
                { (int)MessageAutoPlaceholder._223, weapons[bombSlot] },
                { (int)MessageAutoPlaceholder._216, ServerConfig.ServerAddress.Replace("index", "Photon") },
                { (int)MessageAutoPlaceholder._88, AirbaseUtils.AttackFromLeft },
            };
            // Format "N" yields 32 hex digits with no hyphens. The same id goes into ext,
            // SaveLastRoom and JoinOrCreateRoom, so all three name one room.
            string groupId = Guid.NewGuid().ToString("N");

            var ext = new Dictionary<string, object>()
            {
                { ((byte)MessageAutoPlaceholder.Placeholder47).ToString(), 352 },
                { ((byte)MessageAutoPlaceholder.Placeholder175).ToString(), (byte)SubGameType.NormalPVE },
                { ((byte)MessageAutoPlaceholder.PlaceholderVersion).ToString(), GameConfig.Version },
                { ((byte)MessageAutoPlaceholder.Placeholder184).ToString(), CfgUpdateMgr.BasicCfgVersionCode },    //全局版本
                { ((byte)MessageAutoPlaceholder.Placeholder2).ToString(), groupId },
            };
            // The request is awaited before any UI change, so everything after it runs only once
            // the server has answered, whatever the outcome.
            var result = await Client.BlockedRequest("AirbaseLogic:Challenge", targetPlayerId, planeList, ext, clientData);
            // Input stays disabled until the join callback runs, or is turned back on at once
            // when there is no room to join.
            PageHepler.SetInputEnabled(false);
            // Analytics record the side flag before it is cleared. Resetting it after each attempt
            // means the next attack starts from false unless something sets it again.
            GA.GameAnalysis.GA_AirbaseChallenge(AirbaseUtils.AttackFromLeft);
            AirbaseUtils.AttackFromLeft = false;
            if (result.Success)
            {
                if (result.ContainsKey("AttackInfo"))
                {
                    var info = DataUtil.TryGetDictionary(result, "AttackInfo");
                    // Remembers the room with an expiry 300 seconds after the current server time,
                    // before the join is attempted.
                    PhotonHelper.SaveLastRoom(GroupMgr.Inst.DefaultPhotonServer, groupId, (long)TimeManager.Inst.ServerTimestamp + 300);
                    // roomData and encrypt come from AttackInfo. The callback re-enables input on
                    // either outcome and shows the disconnect page when the join reports failure.
                    PhotonHelper.JoinOrCreateRoom(GroupMgr.Inst.DefaultPhotonServer, groupId, (string)info["roomData"], info.Get<bool>("encrypt")).OnCommandCompleted(t =>
                    {
                        PageHepler.SetInputEnabled(true);
                        if (!t) PageHepler.ShowPhotonDisconnectPage();
                    });
                }
                else
                {
                    PageHepler.SetInputEnabled(true);
                }
            }
            else
            {
                PageHepler.SetInputEnabled(true);
                // Each known failure code maps to a tip key, and the key names do not always match
                // the code names. For example, AirbaseNextDayChallengedTip shows
                // "ChallengeTimesLimitTip" and AirbaseLevelRequirementNotMetTip shows
                // "UnableStartChallengeTip". Any other code only logs the whole result.
                switch (result.Code)
                {
                    case (int)ResultCode.ChallengeTimesLessTip:
                        MonoSingletonAC<TipsMgr>.Inst.Create("ChallengeTimesLessTip");
                        break;
                    case (int)ResultCode.MapPositionFullTip:
                        MonoSingletonAC<TipsMgr>.Inst.Create("MapPositionFullTip");
                        break;
                    case (int)ResultCode.AlreadyChallengedThePlayerToday:
                        MonoSingletonAC<TipsMgr>.Inst.Create("AlreadyChallengedThePlayerToday");
                        break;
                    case (int)ResultCode.LastChallengeUnfinished:
                        MonoSingletonAC<TipsMgr>.Inst.Create("LastChallengeUnfinishedTip");
                        break;
                    case (int)ResultCode.AirbaseLevelRequirementNotMetTip:
                        MonoSingletonAC<TipsMgr>.Inst.Create("UnableStartChallengeTip");
                        break;
                    case (int)ResultCode.AirbaseNextDayChallengedTip:
                        MonoSingletonAC<TipsMgr>.Inst.Create("ChallengeTimesLimitTip");
                        break;
                    default:
                        Debug.LogError("数据错误" + result.ToStringExt());
                        break;
                }
            }
        }

        /// <summary>
        /// 获取最近挑战过自己的玩家
        /// note：这部分逻辑在客户端执行，主要是客户端有具体的缓存处理
        /// </summary>
        public List<int> GetNewChallengerIdList()
        {
            // 每日挑战次数最多被挑战次数
            var challengerIdList = new List<int>(AirbaseUtils.BeChallengedTimesDaily);
            // 拉取今日新挑战的玩家Id
            if (beChallengedData.Count > 0)
            {
                // Keeps today's received challengers that the local user profile still flags as
                // new, in list order. The list is not de-duplicated, so a player who challenged
                // twice today and is still flagged appears twice.
                foreach (var challengeData in beChallengedData)
                {
                    if (ProfileMgr.LocalUserProfile.IsNewChallenger(challengeData.PlayerId))
                    {
                        challengerIdList.Add(challengeData.PlayerId);
                    }
                }
            }
            return challengerIdList;
        }

        public UniTask<JsonRPCResult> GetChallengers(List<int> challengerIdList)
        {
            // Returns the request task without awaiting it, so the caller decides when to wait for
            // the challenger details.
            return Client.BlockedRequest("AirbaseLogic:GetChallengers", challengerIdList);
        }

        #endregion

        // The base's collections, empty until the server's profile fills them.
        public AirbaseProfile()
        {
            challengeData = new List<AirbaseChallengeData>();
            beChallengedData = new List<AirbaseChallengeData>();
            DefensePlanes = new List<string>();
            DefenseWeapons = new List<string>();
            AttackPlanes = new List<string>();
            AttackWeapons = new List<string>();
            FacilityId2CupResId = new Dictionary<int, string>();
            Facility = new Dictionary<int, AirbaseFacilityData>();
            Node = new Dictionary<int, int>();
            Buff = new Dictionary<int, float>();
            BattleTimeInfoDt = new Dictionary<long, int>();
        }

        /// <summary>
        /// The plane and weapon lists are readonly references. The loaders and the Change* methods
        /// replace their contents, never the list objects.
        /// </summary>
        public readonly List<string> DefensePlanes;
        public readonly List<string> DefenseWeapons;
        public readonly List<string> AttackPlanes;
        public readonly List<string> AttackWeapons;
        /// <summary>
        /// Maps facility data ids to cup resource ids. While facilities load, a facility whose id
        /// is a key here sets LastSeasonCup and ShowLastSeasonCupRank.
        /// </summary>
        public readonly Dictionary<int, string> FacilityId2CupResId;

        //基地所有的设施数据
        public Dictionary<int, AirbaseFacilityData> Facility { get; }

        //已解锁节点状态
        public Dictionary<int, int> Node { get; }

        //Buff数值
        public Dictionary<int, float> Buff { get; }

        /// <summary>
        /// Raw resource counters, each copied from the profile key of the same name when that key
        /// is present.
        /// </summary>
        public int Steel { get; set; }
        public int Oil { get; set; }
        public int Crystal { get; set; }
        public int Tech { get; set; }
        public int TechPoint { get; set; }

        //当前赛季
        public int SeasonId { get; set; }

        //当前赛季积分
        public int SeasonScore { get; set; }

        //赛季总积分
        public int SeasonMaxScore { get; set; }

        //赛季胜利次数
        public int WinCnt { get; set; }

        //赛季失败次数
        public int LoseCnt { get; set; }

        // 基地可被寻找侦察的时间
        public long CanBeFoundTime { get; set; }

        /// <summary>
        /// Times this base has been found and the allowed limit. Together with BattleTimeInfoDt
        /// they gate CalcBeAttackByAI.
        /// </summary>
        private int BeFindCnt { get; set; }
        private int CanBeFindLimit { get; set; }
        /// <summary>
        /// Keyed by battle time, parsed from the server's string keys; only the keys are read by
        /// CalcBeAttackByAI.
        /// </summary>
        private Dictionary<long, int> BattleTimeInfoDt { get; set; }

        //上赛季汇总
        public bool LastSeasonRwdReceived { get; set; }

        public List<RewardContentItem> LastSeasonRewardList { get; set; }
        public int LastSeasonId { get; set; }
        public int LastSeasonMaxScore { get; set; }
        public int LastSeasonWinCnt { get; set; }
        public int LastSeasonLoseCnt { get; set; }

        public int LastSeasonRank { get; set; }

        public List<RewardContentItem> LastSeasonRankRewardList { get; set; }
        public string LastSeasonCup { get; set; }
        /// <summary>
        /// Set while facilities load, from the cup facility's "show" flag; only a value of 1 counts
        /// as true.
        /// </summary>
        public bool ShowLastSeasonCupRank { get; private set; }
        public int HistoryBestSeasonScore { get; private set; }

        public int UpdateTime { get; set; }


        public long SeasonStageRwdState { get; set; }
        public long SeasonStageRwdState2 { get; set; }

        public int StarTicket { get; set; }

        //工人
        public int WorkerExpireTime { get; private set; }

        //每日配装系统中今天已经使用的次数
        public int TodayMatchDailyCount 
        {
            get
            {
                // MatchDailyCount applies only to the day stored in MatchDailyTime. Once the
                // server day, judged with the user's Zoom setting, differs, the getter reports 0
                // without changing the stored count. For example, a time from yesterday with a
                // count of 4 reads as 0.
                if (TimeUtil.IsSameDay(TimeManager.Inst.ServerTimestamp, MatchDailyTime, Singleton<UserProfile>.Inst.Zoom))
                {
                    return MatchDailyCount;
                }
                else
                {
                    return 0;
                }
            }
        }
        private int MatchDailyCount { get; set; }   //每日配装系统中已使用的次数
        private int MatchDailyTime { get; set; }    //用于判断是否跨天

        /// <summary>
        /// A partial update: a section changes only when its key exists, so a payload carrying only
        /// "Steel" leaves everything else as it was. There are exceptions: BattleTimeInfoDt is
        /// cleared when its key is missing, and both plane loaders run on every call.
        /// </summary>
        public void LoadProfile(Dictionary<string, object> dataDic)
        {
            if (dataDic == null) return;
            if (dataDic.ContainsKey("Steel"))
                Steel = DataUtil.TryGetInt(dataDic, "Steel", 0);
            if (dataDic.ContainsKey("Oil"))
                Oil = DataUtil.TryGetInt(dataDic, "Oil", 0);
            if (dataDic.ContainsKey("Crystal"))
                Crystal = DataUtil.TryGetInt(dataDic, "Crystal", 0);
            if (dataDic.ContainsKey("Tech"))
                Tech = DataUtil.TryGetInt(dataDic, "Tech", 0);
            if (dataDic.ContainsKey("TechPoint"))
                TechPoint = DataUtil.TryGetInt(dataDic, "TechPoint", 0);
            if (dataDic.ContainsKey("WorkerExpireTime"))
                WorkerExpireTime = DataUtil.TryGetInt(dataDic, "WorkerExpireTime", 0);
            if (dataDic.ContainsKey("SeasonScore")) 
                SeasonScore = DataUtil.TryGetInt(dataDic, "SeasonScore", 0);
            if (dataDic.ContainsKey("SeasonMaxScore")) 
                SeasonMaxScore = DataUtil.TryGetInt(dataDic, "SeasonMaxScore", 0);
            if (dataDic.ContainsKey("WinCnt")) 
                WinCnt = DataUtil.TryGetInt(dataDic, "WinCnt", 0);
            if (dataDic.ContainsKey("LoseCnt")) 
                LoseCnt = DataUtil.TryGetInt(dataDic, "LoseCnt", 0);
            if (dataDic.ContainsKey("CanBeFoundTime")) 
                CanBeFoundTime = DataUtil.TryGetLong(dataDic, "CanBeFoundTime", 0);
            if (dataDic.ContainsKey("BeFindCnt")) 
                BeFindCnt = DataUtil.TryGetInt(dataDic, "BeFindCnt", 0);
            if (dataDic.ContainsKey("CanBeFindLimit")) 
                CanBeFindLimit = DataUtil.TryGetInt(dataDic, "CanBeFindLimit", 0);
            if (dataDic.ContainsKey("BattleTimeInfoDt"))
            {
                // Replaced wholesale. Keys arrive as strings and are parsed into numbers, and
                // values are converted to int. A value that is not a dictionary leaves the map
                // empty.
                BattleTimeInfoDt.Clear();
                if (dataDic["BattleTimeInfoDt"] is Dictionary<string, object> dict)
                {
                    foreach (var kv in dict)
                    {
                        BattleTimeInfoDt.Add(int.Parse(kv.Key), Convert.ToInt32(kv.Value));
                    }
                }
            }
            else
            {
                BattleTimeInfoDt.Clear();
            }
            if (dataDic.ContainsKey("SeasonId"))
                SeasonId = DataUtil.TryGetInt(dataDic, "SeasonId", 0);
            if (dataDic.ContainsKey("HistoryBestSeasonScore"))
                HistoryBestSeasonScore = DataUtil.TryGetInt(dataDic, "HistoryBestSeasonScore", 0);
            if (dataDic.ContainsKey("MatchDaily"))
            {
                // MatchDaily is a JSON string holding a two-item array of day time and count. Any
                // other length, or a null parse result replaced by the empty list, resets both
                // fields to 0.
                List<object> matchDailyData = Json.Deserialize<List<object>>(DataUtil.TryGetString(dataDic, "MatchDaily")) ?? new List<object>();
                if (matchDailyData.Count == 2)
                {
                    MatchDailyTime = int.Parse(matchDailyData[0].ToString());
                    MatchDailyCount = int.Parse(matchDailyData[1].ToString());
                }
                else
                {
                    MatchDailyTime = 0;
                    MatchDailyCount = 0;
                }
            }

            if (dataDic.ContainsKey("LastSeasonInfo"))
            {
                // Both reward lists are reset first. A season entry without "rwd" or "rnkRwd"
                // therefore leaves them empty instead of keeping rewards from an earlier load.
                LastSeasonRewardList = new List<RewardContentItem>();
                LastSeasonRankRewardList = new List<RewardContentItem>();
                var dict = Json.Deserialize<Dictionary<string, object>>(dataDic["LastSeasonInfo"]?.ToString());
                if (dict != null)
                {
                    LastSeasonId = DataUtil.TryGetInt(dict, "seasonId", 0);
                    LastSeasonMaxScore = DataUtil.TryGetInt(dict, "maxScore", 0);
                    LastSeasonWinCnt = DataUtil.TryGetInt(dict, "winCnt", 0);
                    LastSeasonLoseCnt = DataUtil.TryGetInt(dict, "loseCnt", 0);
                    // rwdRcv is an int flag; only 1 counts as received.
                    LastSeasonRwdReceived = DataUtil.TryGetInt(dict, "rwdRcv", 0) == 1;
                    LastSeasonRank = DataUtil.TryGetInt(dict, "rank", 0);
                    if (dict.ContainsKey("rwd") && !string.IsNullOrEmpty(dict["rwd"]?.ToString()))
                    {
                        LastSeasonRewardList = CfgDataUtils.ParseRewardList(dict["rwd"].ToString());
                    }
                    if (dict.ContainsKey("rnkRwd") && !string.IsNullOrEmpty(dict["rnkRwd"]?.ToString()))
                    {
                        LastSeasonRankRewardList = CfgDataUtils.ParseRewardList(dict["rnkRwd"].ToString());
                    }
                }
            }

            if (dataDic.ContainsKey("UpdateTime"))
                UpdateTime = DataUtil.TryGetInt(dataDic, "UpdateTime", 0);

            if (dataDic.ContainsKey("SeasonStageRwdState"))
                SeasonStageRwdState = DataUtil.TryGetLong(dataDic, "SeasonStageRwdState", 0);

            if (dataDic.ContainsKey("SeasonStageRwdState2"))
                SeasonStageRwdState2 = DataUtil.TryGetLong(dataDic, "SeasonStageRwdState2", 0);

            if (dataDic.ContainsKey("StarTicket"))
                StarTicket = DataUtil.TryGetInt(dataDic, "StarTicket", 0);


            if (dataDic.ContainsKey("Facility"))
            {
                // Cup state is cleared and every known facility is reset before reading.
                // Facilities absent from this payload end up in their reset state rather than
                // keeping old values.
                LastSeasonCup = "";
                ShowLastSeasonCupRank = false;
                Facility.Values.ForEach(data => data.Reset());
                var itemDicts = Json.Deserialize<Dictionary<string, object>>(DataUtil.TryGetString(dataDic, "Facility"));
                if (itemDicts != null)
                {
                    foreach (var kv in itemDicts)
                    {
                        // TryParse leaves 0 for a key it cannot parse; only negative ids are
                        // skipped.
                        int.TryParse(kv.Key, out int id);
                        if (id < 0) continue;
                        var itemDict = kv.Value as Dictionary<string, object>;
                        // Existing facility objects are reloaded in place, so the same instance
                        // keeps holding that id's data. Ids not yet present get a new object.
                        if (Facility.TryGetValue(id, out AirbaseFacilityData itemData))
                        {
                            itemData.Load(id, itemDict);
                        }
                        else
                        {
                            itemData = new AirbaseFacilityData(id, itemDict);
                            Facility[id] = itemData;
                        }
                        // If several loaded facilities map to cups, the last one iterated decides
                        // LastSeasonCup.
                        if (FacilityId2CupResId.TryGetValue(id, out var resId))
                        {
                            LastSeasonCup = resId;
                            ShowLastSeasonCupRank = itemDict.GetInt("show", 0) == 1;
                        }
                        // Depending on the facility type, this updates CenterLevel or the attack
                        // or defense plane limits.
                        RefreshBasicData(itemData);
                    }
                }
                // Power is recomputed once after the loop because it sums over the whole Facility
                // map, including facilities that were only reset.
                RefreshPower();
            }
            if (dataDic.ContainsKey("Node"))
            {
                // Node levels are replaced wholesale. Every key and value is parsed as an int, so
                // non-numeric content throws.
                Node.Clear();
                var itemDict = Json.Deserialize<Dictionary<string, object>>(DataUtil.TryGetString(dataDic, "Node"));
                if (itemDict != null)
                {
                    foreach (var kv in itemDict)
                    {
                        int id = int.Parse(kv.Key);
                        Node[id] = int.Parse(kv.Value.ToString());
                    }
                }
            }

            if (dataDic.ContainsKey("Buff"))
            {
                // Buff values are replaced wholesale. Keys are parsed as int and values as float.
                Buff.Clear();
                var itemDict = Json.Deserialize<Dictionary<string, object>>(DataUtil.TryGetString(dataDic, "Buff"));
                if (itemDict != null)
                {
                    foreach (var kv in itemDict)
                    {
                        int id = int.Parse(kv.Key);
                        Buff[id] = float.Parse(kv.Value.ToString());
                    }
                }
            }

            //幽灵屋
            if (dataDic.ContainsKey("GHostHouse") && null != dataDic["GHostHouse"])
            {
                // The nested value is turned back into a string and parsed again. A value that is
                // not a JSON object reaches the ghost-house profile as null.
                ProfileMgr.AirBaseGHostHouseProfile.LoadProfile(Json.Deserialize(dataDic["GHostHouse"].ToString()) as Dictionary<string, object>);
            }

            // These loaders run even when their keys are absent. A null dictionary leaves the
            // plane lists as they were, but the defense loader still pads missing weapon slots.
            LoadAttackPlanes(Json.Deserialize<Dictionary<string, object>>(DataUtil.TryGetString(dataDic, "AttackPlanes")));
            LoadDefensePlanes(Json.Deserialize<Dictionary<string, object>>(DataUtil.TryGetString(dataDic, "DefensePlanes")));

            if (dataDic.ContainsKey("Challenge"))
            {
                // Both challenge lists are cleared whenever the key exists. An explicit null value
                // therefore wipes today's records without loading new ones.
                challengeData.Clear();
                beChallengedData.Clear();
                if (dataDic["Challenge"] != null)
                {
                    LoadChallengeInfos(Json.Deserialize<Dictionary<string, object>>(DataUtil.TryGetString(dataDic, "Challenge")));
                }
            }

            if (dataDic.ContainsKey("ChallengeCoin"))
            {
                ChallengeCoin = DataUtil.TryGetInt(dataDic, "ChallengeCoin", 0);
            }

            // 兑换数据
            if (dataDic.ContainsKey("Exchange"))
            {
                LoadExchangeRecord(Json.Deserialize<Dictionary<string, object>>(DataUtil.TryGetString(dataDic, "Exchange")));
            }

            // Listeners are notified once per call, after every section has been applied.
            Messenger.Broadcast("AirbaseProfileUpdate");
        }

        /// <summary>
        /// The facility type decides which derived cache the data feeds; other types need no cached
        /// value.
        /// </summary>
        private void RefreshBasicData(AirbaseFacilityData data)
        {
            switch (AirbaseFacilityTypeUtils.GetFacilityType(data.Id))
            {
                case AirbaseFacilityType.AirbaseCenter:
                    CenterLevel = data.Level;
                    break;
                case AirbaseFacilityType.AirbaseAttackConfig:
                    RefreshAttackConfig(data);
                    break;
                case AirbaseFacilityType.AirbaseDefenseConfig:
                    RefreshDefenseConfig(data);
                    break;
            }
        }

        /// <summary>
        /// Replaces the attack planes only when the dictionary is present. Weapons go through
        /// ChangeAttackWeapon, so free defaults fill any slot the server did not send.
        /// </summary>
        private void LoadAttackPlanes(Dictionary<string, object> valDict)
        {
            if (valDict != null)
            {
                AttackPlanes.Clear();
                var planes = DataUtil.TryGetList(valDict, "planes");
                if (planes != null)
                {
                    foreach (string plane in planes)
                    {
                        AttackPlanes.Add(plane);
                    }
                }

                var weapons = DataUtil.TryGetList(valDict, "weapons").ConvertAll(x => (string)x);
                ChangeAttackWeapon(weapons.ToArray());
            }
        }

        /// <summary>
        /// Replaces the defense planes only when the dictionary is present. Weapons go through
        /// ChangeDefenseWeapon, which seeds the free defaults.
        /// </summary>
        private void LoadDefensePlanes(Dictionary<string, object> valDict)
        {
            if (valDict != null)
            {
                DefensePlanes.Clear();
                var planes = DataUtil.TryGetList(valDict, "planes");
                if (planes != null)
                {
                    foreach (string plane in planes)
                    {
                        DefensePlanes.Add(plane);
                    }
                }

                var weapons = DataUtil.TryGetList(valDict, "weapons").ConvertAll(x => (string)x);
                ChangeDefenseWeapon(weapons.ToArray());
            }

            //基地防守武器
            //1.修复武器数量不够的问题
            int oldWeaponCount = DefenseWeapons.Count;
            // When fewer than two weapons exist, each index from the current count up to the
            // list's capacity receives the free weapon of the type that slot requires.
            if (oldWeaponCount < 2)
            {
                for (int i = 0; i < DefenseWeapons.Capacity; i++)
                {
                    if (i < oldWeaponCount) continue;
                    DefenseWeapons.Add(WeaponPropertyCfgData.GetFreeWeapon(AirbaseUtils.GetRequiredWeaponType(i)));
                }
            }
        }

        /// <summary>
        /// Looks up the first instance of a facility type: the enum value is used as the config id,
        /// with instance number 1.
        /// </summary>
        public AirbaseFacilityData GetFacility(AirbaseFacilityType type)
        {
            return GetFacilityByConfigId((int)type);
        }

        /// <summary>
        /// MakeDataId combines the config id and the instance number into the data id used as the
        /// Facility key.
        /// </summary>
        public AirbaseFacilityData GetFacilityByConfigId(int configId, int num = 1)
        {
            int dataId = AirbaseFacilityTypeUtils.MakeDataId(configId, num);
            return GetFacility(dataId);
        }

        /// <summary>
        /// Only real facilities count, and they must match the exact config id.
        /// </summary>
        public bool AnySameTypeFacilityBuilt(int facilityCfgId)
        {
            foreach (var kv in Facility)
            {
                var facility = kv.Value;
                if (facility.IsRealFacility && facility.CfgId == facilityCfgId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Data ids below 1000000 return null. A valid id not yet present gets a default entry
        /// built from its config id, which is stored. Such lookups therefore never return null, and
        /// they add to the Facility map.
        /// </summary>
        public AirbaseFacilityData GetFacility(int id)
        {
            //return null表示不存在
            if (id < 1000000)
            {
                return null;
            }
            if (Facility.TryGetValue(id, out AirbaseFacilityData data))
            {
                return data;
            }
            int cfgId = AirbaseFacilityTypeUtils.GetFacilityCfgId(id);
            data = Facility[id] = new AirbaseFacilityData(cfgId);
            return data;
        }

        // 基地中心
        public int CenterLevel { get; private set; }

        public int GetCenterLevel()
        {
            return CenterLevel;
        }

        /// <summary>
        /// Replaces the list with distinct codes in first-seen order, so [A, B, A] becomes [A, B].
        /// A null or empty input leaves the list empty.
        /// </summary>
        public void ChangeDefensePlane(List<string> planes)
        {
            DefensePlanes.Clear();
            if (planes != null && planes.Count > 0)
            {
                planes = planes.Distinct().ToList();
                DefensePlanes.AddRange(planes);
            }
        }

        /// <summary>
        /// Starts from two free defaults, missile at index 0 and cannon at index 1. Each known code
        /// then goes into the slot its weapon type maps to. Unknown codes and slots outside the two
        /// entries are skipped, and a later code of the same type overwrites an earlier one.
        /// </summary>
        public void ChangeDefenseWeapon(string[] weapons)
        {
            DefenseWeapons.Clear();
            DefenseWeapons.Add(WeaponPropertyCfgData.FreeMissile);
            DefenseWeapons.Add(WeaponPropertyCfgData.FreeCannon);
            if (weapons != null)
            {
                var weaponCfgData = CfgDataCollection.GetWeaponPropertyCfgData();
                foreach (string code in weapons)
                {
                    var weaponType = weaponCfgData.GetWeaponProperty(code)?.WeaponType;
                    if (weaponType == null) continue;
                    int storeSlot = AirbaseUtils.GetWeaponStoreSlot((WeaponType)weaponType);
                    if (storeSlot >= 0 && storeSlot < DefenseWeapons.Count)
                    {
                        DefenseWeapons[storeSlot] = code;
                    }
                }
            }
        }

        /// <summary>
        /// Requires an exact match; both fewer and more planes read as not configured.
        /// </summary>
        public bool AttackPlaneAllConfigured => AttackPlanes.Count == MaxAttackPlaneCount;

        public bool DefensePlaneAllConfigured => DefensePlanes.Count == MaxDefensePlaneCount;

        /// <summary>
        /// hangarLevel stays 0 unless a facility is returned, in which case it carries that
        /// facility's level.
        /// </summary>
        public bool CanConfigDefensePlane(out int hangarLevel)
        {
            hangarLevel = 0;
            var facility = GetFacility(AirbaseFacilityType.AirbaseDefenseConfig);
            if (facility != null)
            {
                hangarLevel = facility.Level;
                return true;
            }
            return false;
        }

        //判断基地重建完成
        public bool IsRebuildAirBase()
        {
            return ProfileMgr.TutorialProfile.IsComplete(TutorialStage.A1M16);
        }

        /// <summary>
        /// Runs three steps in order: the plane count check, then the storage overflow check on the
        /// building's rewards, then StartAttack. Each dialog's OK continues to the next step. The
        /// plane list is captured once, at the start.
        /// </summary>
        public void Attack(MapBuilding_AirbaseEnemy building, bool revenge = false)
        {
            string posId = building.PosId;
            var planeList = PhotonHelper.GetPlanesRequiredCategory(MaxAttackPlaneCategory);
            if (planeList?.Count != MaxAttackPlaneCount)
            {
                DialogPage.Show("Attack", "ConfigureAircraftNumber_Tip", null, "Cancel", null, "Ok", ConfirmAttack);
            }
            else { ConfirmAttack(); }

            void ConfirmAttack()
            {
                // If the rewards fit in storage, the attack starts at once. Otherwise the player
                // must confirm plundering past the limit.
                if (ProfileMgr.AirbaseProfile.CheckRewardsLimit(building.Rewards))
                {
                    StartAttack();
                    return;
                }
                DialogPage.Show("Tip", "ContinuePlunderConfirmMsg", string.Empty, "Cancel", null, "Confirm", StartAttack);
            }

            void StartAttack()
            {
                // Revenge takes the battle-id path only when the building carries a positive
                // battle id; otherwise it becomes a normal attack on the position.
                if (revenge && building.BattleId > 0)
                {
                    DoAttack(null, building.BattleId, true, planeList);
                    return;
                }
                DoAttack(posId, 0, false, planeList);
            }
        }

        /// <summary>
        /// Uses the same request shape as DoChallenge. The method name and the second argument
        /// switch with revenge: the battle id boxed as object, or the position id.
        /// </summary>
        public async void DoAttack(string posId, int battleId, bool revenge, List<string> planeList)
        {
            var weapons = new string[3];
            FillAttackWeapon(weapons);
            int cannonSlot = AirbaseUtils.GetWeaponStoreSlot(WeaponType.Cannon);
            int missileSlot = AirbaseUtils.GetWeaponStoreSlot(WeaponType.Missile);
            int bombSlot = AirbaseUtils.GetWeaponStoreSlot(WeaponType.Bomb);
            var clientData = new Dictionary<int, object>()
            {
                { (int)MessageAutoPlaceholder._217, RealtimeMgr.Inst.ClientId },
                { (int)MessageAutoPlaceholder._52, Singleton<UserProfile>.Inst.id },
                { (int)MessageAutoPlaceholder._189, weapons[cannonSlot] },
                { (int)MessageAutoPlaceholder._190, weapons[missileSlot] },
                { (int)MessageAutoPlaceholder._223, weapons[bombSlot] },
                { (int)MessageAutoPlaceholder._216, ServerConfig.ServerAddress.Replace("index", "Photon") },
                { (int)MessageAutoPlaceholder._88, AirbaseUtils.AttackFromLeft },
            };

            string groupId = Guid.NewGuid().ToString("N");

            var ext = new Dictionary<string, object>()
            {
                { ((byte)MessageAutoPlaceholder.Placeholder47).ToString(), 352 },
                { ((byte)MessageAutoPlaceholder.Placeholder175).ToString(), (byte)SubGameType.NormalPVE },
                { ((byte)MessageAutoPlaceholder.PlaceholderVersion).ToString(), GameConfig.Version },
                { ((byte)MessageAutoPlaceholder.Placeholder184).ToString(), CfgUpdateMgr.BasicCfgVersionCode },    //全局版本
                { ((byte)MessageAutoPlaceholder.Placeholder2).ToString(), groupId },
            };
            var result = await Client.BlockedRequest(revenge ? "AirbaseLogic:Revenge" : "AirbaseLogic:Attack",
                revenge ? (object)battleId : posId, planeList, ext, clientData);
            // Input is locked here. It is released in the join callback, or at once in the failure
            // branch.
            PageHepler.SetInputEnabled(false);
            GA.GameAnalysis.GA_AirbaseAttack(AirbaseUtils.AttackFromLeft);
            AirbaseUtils.AttackFromLeft = false;
            if (result.Success && result.ContainsKey("AttackInfo"))
            {
                var info = DataUtil.TryGetDictionary(result, "AttackInfo");
                // The map focus uses posId, which is null for revenge attacks.
                if (MonoSingleton<UGUIMapController>.Exist())
                {
                    MonoSingleton<UGUIMapController>.Inst.FocusMissionBuilding(posId);
                }
                PhotonHelper.SaveLastRoom(GroupMgr.Inst.DefaultPhotonServer, groupId, (long)TimeManager.Inst.ServerTimestamp + 300);
                PhotonHelper.JoinOrCreateRoom(GroupMgr.Inst.DefaultPhotonServer, groupId, (string)info["roomData"], info.Get<bool>("encrypt")).OnCommandCompleted(t =>
                {
                    PageHepler.SetInputEnabled(true);
                    if (!t) PageHepler.ShowPhotonDisconnectPage();
                });
            }
            else
            {
                // Any failure, and any success without AttackInfo, logs an error and unlocks input
                // without showing a tip.
                Debug.LogError("数据错误");
                PageHepler.SetInputEnabled(true);
            }
        }

        public async UniTask<JsonRPCResult> ChangeEnemy(string posId)
        {
            return await Client.BlockedRequest("AirbaseLogic:ChangeEnemy", posId);
        }

        public int GetNodeLevel(int nodeId)
        {
            // Nodes that are not present read as level 0.
            Node.TryGetValue(nodeId, out int level);
            return level;
        }

        public AirbaseTechNodeState GetNodeState(AirbaseTechNodeConfig config)
        {
            return GetNodeState(config, out _);
        }

        /// <summary>
        /// Returns the display state and, through upgradeState, the reason the node can or cannot
        /// be upgraded. A null config gives Empty with PathLock.
        /// </summary>
        public AirbaseTechNodeState GetNodeState(AirbaseTechNodeConfig config, out AirbaseTechUpgradeState upgradeState)
        {
            if (config == null)
            {
                upgradeState = AirbaseTechUpgradeState.PathLock;
                return AirbaseTechNodeState.Empty;
            }
            bool linkedToAirbase = false;   //与基地直接相连的节点，不用遍历其它节点。
            // Integer division groups node ids by tens. Ids 10 through 19 give 1 and count as
            // linked to the base; an id such as 23 gives 2 and needs a neighbour with a level
            // above 0.
            if (config.Id / 10 == 1)
            {
                linkedToAirbase = true;
            }
            else
            {
                //优先根据近邻节点判断是否可点击，兼容相同的局内外技能节点需要点亮任意1个的情况
                foreach (var id in config.NearNodes)
                {
                    Node.TryGetValue(id, out int level);
                    if (level > 0)
                    {
                        linkedToAirbase = true;
                        break;
                    }
                }
            }
            // A node that is not linked stops here as Lock with PathLock; its level and cost are
            // not checked.
            if (!linkedToAirbase)
            {
                upgradeState = AirbaseTechUpgradeState.PathLock;
                return AirbaseTechNodeState.Lock;
            }
            var nodeLevel = GetNodeLevel(config.Id);
            AirbaseTechNodeState GetState(AirbaseTechNodeState @default)
            {
                if (nodeLevel > 0)
                {
                    return config.Type != AirbaseTechNodeType.OptionalBuff ? AirbaseTechNodeState.Build : AirbaseTechNodeState.OptionalBuff;
                }
                else
                {
                    return @default;
                }
            }
            // The checks below overwrite each other in order, so the last failing one wins. A node
            // at max level that also lacks Tech reports AirbaseTechLock, and NeedNodeLock beats
            // both.
            upgradeState = AirbaseTechUpgradeState.CanUpgrade;
            if (nodeLevel >= config.MaxLevel)
            {
                upgradeState = AirbaseTechUpgradeState.MaxLevel;
            }
            if (Tech < config.TechNeed)
            {
                upgradeState = AirbaseTechUpgradeState.AirbaseTechLock;
            }
            // Applies only when NeedNodeId is positive. It compares the level of the first
            // instance of FacilityConfigId with NeedNodeLevel, and the lookup creates a default
            // entry if none exists.
            if (config.NeedNodeId > 0 && GetFacilityByConfigId(config.FacilityConfigId, 1).Level < config.NeedNodeLevel)
            {
                upgradeState = AirbaseTechUpgradeState.NeedNodeLock;
            }
            // The state depends only on the node's own level: built nodes report Build or
            // OptionalBuff by type, and unbuilt ones report Unlock.
            return GetState(AirbaseTechNodeState.Unlock);
        }

        /// <summary>
        /// Free workers are the maximum minus the facilities currently upgrading, floored at 0; a
        /// maximum of 3 with 2 upgrading gives 1. Once the season has ended, every worker counts as
        /// free.
        /// </summary>
        public int GetWorkerNum()
        {
            int maxWorkerNum = GetMaxWorkerNum();
            if (ProfileMgr.AirbaseSeasonProfile.CheckSeasonEnd(false))//赛季结束。
            {
                return maxWorkerNum;
            }
            int count = 0;
            foreach (var item in Facility.Values)
            {
                if (item.GetUpgradeState(out _, out _) == AirbaseFacilityUpgradeState.Upgrading)
                {
                    ++count;
                }
            }
            return Mathf.Max(0, maxWorkerNum - count);
        }
        /// <summary>
        /// Stops at the first facility found in the Upgrading state.
        /// </summary>
        public bool IsAnyUpgrading()
        {
            foreach (var item in Facility.Values)
            {
                if (item.GetUpgradeState(out _, out _) == AirbaseFacilityUpgradeState.Upgrading)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Three workers while the server time is before WorkerExpireTime, two otherwise.
        /// </summary>
        public int GetMaxWorkerNum()
        {
            if (TimeManager.Inst.ServerTimestamp < WorkerExpireTime)
            {
                return 3;
            }
            else
            {
                return 2;
            }
        }

        /// <summary>
        /// The resource id follows the facility's common type. Other types have no stored resource
        /// and give 0.
        /// </summary>
        public int GetResAmount(AirbaseFacilityType facilityType)
        {
            switch (AirbaseFacilityTypeUtils.GetFacilityCommonType(facilityType))
            {
                case AirbaseFacilityCommonType.Tank:
                    return ResHelper.GetResAmount("JS");
                case AirbaseFacilityCommonType.Storage:
                    return ResHelper.GetResAmount("GC");
                case AirbaseFacilityCommonType.Mineral:
                    return ResHelper.GetResAmount("SY");
            }
            return 0;
        }

        //判断基地存储是否已满
        public bool IsRepositoryFull()
        {
            // True as soon as any one of the three capped resources reaches its limit.
            return IsRepositoryFull("JS")
                || IsRepositoryFull("GC")
                || IsRepositoryFull("SY");
        }
        private bool IsRepositoryFull(string resId)
        {
            return ResHelper.GetResAmount(resId) >= GetStorageLimit(resId);
        }

        //计算存储上限(包含所有存储器)
        public int GetStorageLimit(string resId)
        {
            // The limit is the sum of the center's and the resource-protect facility's limits for
            // the three capped resources; 5000 plus 2000 gives 7000. Any other resource id returns
            // int.MaxValue, so it never reads as full.
            if (resId == "JS" || resId == "GC" || resId == "SY")
            {
                AirbaseFacilityData data = GetFacility(AirbaseFacilityType.AirbaseCenter);
                int limit = 0;
                if (data != null && data.Config != null)
                {
                    limit += data.Config.GetStorageLimit(resId);
                }
                data = GetFacility(AirbaseFacilityType.AirbaseResProtect);
                if (data != null && data.Config != null)
                {
                    limit += data.Config.GetStorageLimit(resId);
                }
                return limit;
            }
            else
            {
                return int.MaxValue;
            }
        }

        //计算当前繁荣度
        public int GetCurrentProsperity()
        {
            // Sums each facility's supplied prosperity; null entries add nothing.
            int prosperity = 0;
            var dict = Facility;
            if (dict != null && dict.Count > 0)
            {
                foreach (var kv in Facility)
                {
                    var data = kv.Value;
                    prosperity += data?.GetSupplyProsperity() ?? 0;
                }
            }
            return prosperity;
        }

        /// <summary>
        /// Protected amount: everything up to 10% of the protect facility's limit is kept in full,
        /// and the rest is scaled by BuffVal. With a limit of 1000, an amount of 500 and a BuffVal
        /// of 0.5, the floor is 100 and the result is floor(400 × 0.5 + 100) = 300. An amount of 80
        /// returns 80. Without the facility or its config, the result is 0.
        /// </summary>
        public int GetRepositoryProtect(string resId)
        {
            var protectFac = GetFacility(AirbaseFacilityType.AirbaseResProtect);
            if (protectFac?.Config == null) return 0;
            int limit = protectFac.Config.GetStorageLimit(resId);
            int amount = ResHelper.GetResAmount(resId);
            int minProtectedLimit = Mathf.FloorToInt(limit * 0.1f);
            return amount <= minProtectedLimit ? amount : 
                Mathf.FloorToInt((amount - minProtectedLimit) * protectFac.Config.BuffVal + minProtectedLimit);
        }

        //获取资源生产速度
        public float GetProduceSpeed(string resId)
        {
            // Sums ProduceSpeed over built facilities producing resId, then applies the matching
            // buff. Speeds of 10 and 5 with a buff of 0.2 give 15 × 1.2 = 18.
            float basicSpeed = 0f;
            //获取实际生产速度
            foreach (var kv in Facility)
            {
                AirbaseFacilityData data = kv.Value;
                if (!data.IsBuild) continue;
                if (data.Config.ProduceResId == resId)
                {
                    basicSpeed += data.Config.ProduceSpeed;
                }
            }
            // The buff is read through the profile registered in ProfileMgr, not through this
            // instance's own Buff map.
            var profile = ProfileMgr.AirbaseProfile;
            AirbaseFacilityAttrType attr;
            switch (resId)
            {
                case "JS":
                    attr = AirbaseFacilityAttrType.ProduceBuffJS;
                    break;
                case "GC":
                    attr = AirbaseFacilityAttrType.SteelProduceSpeed;
                    break;
                case "SY":
                    attr = AirbaseFacilityAttrType.ProduceBuffSY;
                    break;
                // Any resource id other than the three capped ones uses the tech point speed buff.
                default:
                    attr = AirbaseFacilityAttrType.TechPointProduceSpeed;
                    break;
            }
            float resBuff = profile.GetBuff(attr);
            return basicSpeed * (1f + resBuff);
        }

        public float GetBuff(AirbaseFacilityAttrType attr)
        {
            return GetBuff((int)attr);
        }

        public float GetBuff(int buffId)
        {
            //尝试获取已有的buff，没有的话使用默认值（默认值可能有些Buff存在）
            if (!Buff.TryGetValue(buffId, out float buff))
            {
                return GetDefaultBuff(buffId);
            }
            return buff;
        }

        private float GetDefaultBuff(int buffId)
        {
            return 0;
        }

        /// <summary>
        /// Triggers one server refresh when any facility's finish time is at least one second in
        /// the past; a finish time of 1000 with now at 1001 qualifies. The loop stops after the
        /// first request, and the request itself is throttled.
        /// </summary>
        public void RefreshAllFacilities()
        {
            foreach (var kv in Facility)
            {
                var data = kv.Value;
                if (data.UpgradeFinishTime > 0)
                {
                    if (TimeManager.Inst.ServerTimestamp - 1 >= data.UpgradeFinishTime)
                    {
                        RequestRefreshAllFacilities();
                        break;
                    }
                }
            }
        }

        #region 攻击设施相关逻辑

        public PlaneCategory MaxAttackPlaneCategory { get; private set; }
        public int MaxAttackPlaneCount { get; private set; }
        public int MaxAttackWeaponId { get; private set; }

        private void RefreshAttackConfig(AirbaseFacilityData data)
        {
            // Category, count and weapon id come from the attack facility's current-level config.
            data.Config.GetPlaneLimitParam(out PlaneCategory category, out int count, out int weaponId);
            MaxAttackPlaneCategory = category;
            MaxAttackPlaneCount = count;
            MaxAttackWeaponId = weaponId;
        }

        public void ChangeAttackPlane(List<string> planes)
        {
            AttackPlanes.Clear();
            if (planes != null && planes.Count > 0)
            {
                planes = planes.Distinct().ToList();
                AttackPlanes.AddRange(planes);
            }
        }

        public void ChangeAttackWeapon(string[] weapons)
        {
            AttackWeapons.Clear();
            AttackWeapons.Add(WeaponPropertyCfgData.FreeMissile);
            AttackWeapons.Add(WeaponPropertyCfgData.FreeCannon);
            AttackWeapons.Add(WeaponPropertyCfgData.FreeBomb);
            if (weapons != null)
            {
                var weaponCfgData = CfgDataCollection.GetWeaponPropertyCfgData();
                foreach (string code in weapons)
                {
                    var weaponType = weaponCfgData.GetWeaponProperty(code)?.WeaponType;
                    if (weaponType == null) continue;
                    int storeSlot = AirbaseUtils.GetWeaponStoreSlot((WeaponType)weaponType);
                    if (storeSlot >= 0 && storeSlot < AttackWeapons.Count)
                    {
                        AttackWeapons[storeSlot] = code;
                    }
                }
            }
        }

        /// <summary>
        /// Fills each slot with the configured attack weapon only while the player still has stock
        /// of it. A missing entry or an exhausted weapon falls back to the free weapon of the
        /// slot's required type; for example, an out-of-stock configured weapon in slot 1 is
        /// replaced by the free weapon of slot 1's type.
        /// </summary>
        public void FillAttackWeapon(string[] weapons)
        {
            int weaponKindCount = AirbaseUtils.AttackWeaponCount;
            if (weapons.Length != weaponKindCount)
            {
                Array.Resize(ref weapons, weaponKindCount);
            }
            int weaponCount = AttackWeapons.Count;  //可能由于历史原因导致数量缺失
            for (int i = 0; i < weapons.Length; ++i)
            {
                if (i < weaponCount)
                {
                    string weaponId = AttackWeapons[i];
                    if (ProfileMgr.WeaponProfile.GetAmountLeft(weaponId) > 0)
                    {
                        weapons[i] = AttackWeapons[i];
                        continue;
                    }
                }
                var weaponType = AirbaseUtils.GetRequiredWeaponType(i);
                weapons[i] = WeaponPropertyCfgData.GetFreeWeapon(weaponType);
            }
        }

        /// <summary>
        /// Keeps the configured order and drops planes whose category is above maxCategory.
        /// </summary>
        public List<string> GetAttackPlanes(PlaneCategory maxCategory)
        {
            var planes = new List<string>(AttackPlanes.Count);
            var cfgData = CfgDataCollection.GetPlaneEtcInfoCfgData();
            for (int i = 0; i < AttackPlanes.Count; ++i)
            {
                string plane = AttackPlanes[i];
                if (cfgData.GetPlaneCategory(plane) <= maxCategory)
                {
                    planes.Add(plane);
                }
            }
            return planes;
        }

        public bool IsAirbaseAttackPlane(string planeCode)
        {
            return AttackPlanes.Contains(planeCode);
        }

        #endregion

        #region 防御设施相关逻辑

        public PlaneCategory MaxDefensePlaneCategory { get; private set; }
        public int MaxDefensePlaneCount { get; private set; }
        public int MaxDefenseWeaponId { get; private set; }

        private void RefreshDefenseConfig(AirbaseFacilityData data)
        {
            (data.Config ?? data.NextLevelConfig).GetPlaneLimitParam(out PlaneCategory category, out int count, out int weaponId);
            MaxDefensePlaneCategory = category;
            MaxDefensePlaneCount = count;
            MaxDefenseWeaponId = weaponId;
        }

        #endregion

        /// <summary>
        /// After the server refresh, the season state is re-checked only while the airbase level
        /// object exists, and an open enemy bubble is closed.
        /// </summary>
        public async void RefreshSeason()
        {
            await Client.BlockedRequest("AirbaseLogic:RefreshSeason");
            if (MonoSingleton<Level2_Airbase>.Exist())
            {
                ProfileMgr.AirbaseSeasonProfile.CheckSeasonOrLevelChanged();//赛季可能结束，刷新基地状态。
            }
            if (MonoSingletonAC<BubbleManager>.Inst.CurrentBubble is AirbaseEnemyBubble)
            {
                MonoSingletonAC<BubbleManager>.Inst.HideCurrentBubble();
            }
        }

        /// <summary>
        /// Server time of the last facility refresh request; RequestRefreshAllFacilities ignores
        /// calls within one second of it.
        /// </summary>
        private double _lastRequestTime = 0;
        private const int AIAttackInterval = 28800;  // 8小时
        public async UniTask<JsonRPCResult> RequestRefreshAllFacilities(bool calcAIAttack = false)
        {
            var now = TimeManager.Inst.ServerTimestamp;
            // With the last request at 1000.0 and now at 1000.6, null is returned and nothing is
            // sent; at 1001.0 the request goes out. Callers must handle the null result.
            if (now < 1 + _lastRequestTime) return null;
            _lastRequestTime = now;
            return await Client.BlockedRequest("AirbaseLogic:RefreshAllFacilities", calcAIAttack);
        }

        public async UniTask ExchangeSlot(int facilityId, int otherFacilityId)
        {
            await Client.BlockedRequest("AirbaseLogic:ExchangeSlot", facilityId, otherFacilityId);
        }

        public async UniTask ChangeSlot(int facilityId, int slot)
        {
            await Client.BlockedRequest("AirbaseLogic:ChangeSlot", facilityId, slot);
        }

        public async UniTask<JsonRPCResult> CancelUpgrade(int facilityDataId)
        {
            return await Client.BlockedRequest("AirbaseLogic:CancelUpgrade", facilityDataId);
        }

        public async UniTask<JsonRPCResult> FinishUpgrade(int facilityDataId)
        {
            return await Client.BlockedRequest("AirbaseLogic:FinishUpgrade", facilityDataId);
        }

        /// <summary>
        /// On success, plays the collect sound once and shows an amount tip over each facility
        /// listed under "facility". Each tip is placed by projecting the facility from the airbase
        /// camera into UI space, and facilities that are not found or cannot be projected are
        /// skipped.
        /// </summary>
        public async void ReceiveProducts(AirbaseFacilityData f, RectTransform trans)
        {
            var result = await Client.BlockedRequest("AirbaseLogic:ReceiveProducts", f.Id);

            if (!result.Success)
                return;

            var outputDict = DataUtil.TryGetDictionary(result, "AirbaseOutput");
            var displayFacilities = DataUtil.TryGetDictionary(outputDict, "facility");
            // The resource id is the first key of "rewards", and every tip uses that one
            // resource's icon.
            string resId = new List<KeyValuePair<string, object>>(DataUtil.TryGetDictionary(outputDict, "rewards"))[0].Key;

            //收集资源的声音
            UnitsAudioHelper.PlayUIClip("CollectResGold", false);
            Camera cam = MonoSingleton<AirbaseEnv>.Inst.MainCamera;
            foreach (var kv in displayFacilities)
            {
                int facilityId = int.Parse(kv.Key);
                int value = Convert.ToInt32(kv.Value);
                //获取基地建筑的屏幕坐标
                var target = MonoSingleton<AirbaseFacilitySiteMgr>.Inst.FindFacility(facilityId);
                if (target != null && AirbaseFacilityUtils.GetUIWorldPosition(cam, PageMgr.UICam, trans, target.transform.position, out Vector3 targetUIPos))
                {
                    MonoSingletonAC<TipsMgr>.Inst.CreateRewardTip(UIDataUtils.GetCostSprite(resId), $"{value}", targetUIPos, 0);
                }
            }
        }

        public async UniTask<JsonRPCResult> ConfigDefensePlane()
        {
            // Sends the current lists as they stand, so ChangeDefensePlane and ChangeDefenseWeapon
            // have to be applied first. Analytics are logged only on success.
            var result = await Client.BlockedRequest("AirbaseLogic:ConfigDefensePlane", DefensePlanes, DefenseWeapons);
            if (result.Success)
            {
                //GA日志
                GA.GameAnalysis.GA_AirbaseConfigDefensePlane(DefensePlanes, DefenseWeapons);
            }
            return result;
        }

        public async UniTask<JsonRPCResult> ConfigAttackPlane()
        {
            // Sends the current attack lists as they stand; analytics are logged only on success.
            var result = await Client.BlockedRequest("AirbaseLogic:ConfigAttackPlane", AttackPlanes, AttackWeapons);
            if (result.Success)
            {
                //GA日志
                GA.GameAnalysis.GA_AirbaseConfigAttackPlane(AttackPlanes, AttackWeapons);
            }
            return result;
        }

        public async UniTask<JsonRPCResult> ViewOtherAirbase(int playerId)
        {
            return await Client.BlockedRequest("AirbaseLogic:ViewOtherAirbase", playerId);
        }

        public async UniTask<JsonRPCResult> ViewBeChallengedAirbase(int playerId)
        {
            return await Client.BlockedRequest("AirbaseLogic:ViewBeChallengedAirbase", playerId);
        }

        public async UniTask<JsonRPCResult> CheckCanChallenge(int playerId)
        {
            return await Client.BlockedRequest("AirbaseLogic:CheckCanChallenge", playerId);
        }

        /// <summary>
        /// Counts the nodes in the server season's tech tree that can be upgraded now and whose
        /// next level is affordable in tech points.
        /// </summary>
        public int GetCanUpgradeNodeNum()
        {
            int canUpgradeNodeNum = 0;
            var seasonId = ProfileMgr.AirbaseSeasonProfile.ServerSeasonId;
            var currentNodes = CfgDataCollection.GetAirbaseSeasonTechCfgData().GetConfig(seasonId).Nodes;
            if (currentNodes != null && currentNodes.Count > 0)
            {
                int unlockNodeId = 0;
                foreach (var kv in currentNodes)
                {
                    var nodeConf = kv.Value;
                    // The tier is id / 10. Once a tier is two or more above the highest built
                    // tier, the loop stops, which relies on nodes arriving in ascending id order.
                    // With tier 1 as the highest built tier, a tier 3 node such as 31 ends the
                    // loop.
                    int currentNodeId = nodeConf.Id / 10;
                    if (currentNodeId >= unlockNodeId + 2)                //从小到大遍历，相邻不解锁则说明没有解锁后续节点
                    {
                        break;
                    }
                    var nodeState = GetNodeState(nodeConf, out var upgradeState);
                    if (nodeState == AirbaseTechNodeState.Build || nodeState == AirbaseTechNodeState.OptionalBuff)
                    {
                        unlockNodeId = currentNodeId;
                    }
                    if (upgradeState == AirbaseTechUpgradeState.CanUpgrade)
                    {
                        // The cost is for the node's next level, based on its current level.
                        int needTechPoint = nodeConf.GetTechPointNeed(GetNodeLevel(nodeConf.Id));
                        if (ResHelper.IsResEnough("AirBaseTechPoint", needTechPoint, false))
                        {
                            canUpgradeNodeNum += 1;
                        }
                    }
                }
            }
            return canUpgradeNodeNum;
        }

        #region Power相关

        public int TotalPower { get; private set; }

        public int UsedPower { get; private set; }

        /// <summary>
        /// Clamped at zero: a total of 10 with 12 used gives 0, not -2.
        /// </summary>
        public int LeftPower => Mathf.Max(0, TotalPower - UsedPower);

        /// <summary>
        /// Supply comes from the power supply facility's BuffVal, or 0 at level 0. It is assigned
        /// rather than added, so the last supplier iterated wins. Usage sums CostPower over live,
        /// real facilities that do not need a rebuild. The level is raised to at least 1 for the
        /// config lookup.
        /// </summary>
        private void RefreshPower()
        {
            int totalUsed = 0;
            int totalSupply = 0;
            foreach (var kv in Facility)
            {
                var data = kv.Value;
                if (data.IsRealFacility && !data.NeedRebuild)
                {
                    int level = Mathf.Max(1, data.Level);
                    var config = CfgDataCollection.GetAirbaseFacilityCfgData().GetConfig(data.CfgId, level);
                    if (config == null) continue;
                    if (data.FacilityType == AirbaseFacilityType.AirbasePowerSupply)
                    {
                        totalSupply = data.Level == 0 ? 0 : (int)config.BuffVal;
                    }
                    else if (data.IsAlive && config.CostPower > 0)
                    {
                        totalUsed += config.CostPower;
                    }
                }
            }
            TotalPower = totalSupply;
            UsedPower = totalUsed;
        }

        #endregion

        /// <summary>
        /// Returns basic facilities. Season-specific ones are included only when the current server
        /// season's config contains them.
        /// </summary>
        public List<AirbaseFacilityData> GetBasicFacilityData()
        {
            var facilities = new List<AirbaseFacilityData>();
            var cfg = CfgDataCollection.GetAirbaseFacilityCfgData();
            var seasonCfg = CfgDataCollection.GetAirbaseSeasonTechCfgData().GetConfig(ProfileMgr.AirbaseSeasonProfile.ServerSeasonId);
            foreach (var kv in Facility)
            {
                var f = kv.Value;
                int cfgId = f.CfgId;
                if (!cfg.IsBasicFacility(cfgId)) continue;
                if (cfg.IsSeasonFacility(cfgId) && !seasonCfg.HasFacility(cfgId)) continue;
                facilities.Add(f);
            }
            return facilities;
        }

        /// <summary>
        /// Returns defense facilities, with the same season filter as the basic list.
        /// </summary>
        public List<AirbaseFacilityData> GetDefenseFacilityData()
        {
            var facilities = new List<AirbaseFacilityData>();
            var cfg = CfgDataCollection.GetAirbaseFacilityCfgData();
            var seasonCfg = CfgDataCollection.GetAirbaseSeasonTechCfgData().GetConfig(ProfileMgr.AirbaseSeasonProfile.ServerSeasonId);
            foreach (var kv in Facility)
            {
                var f = kv.Value;
                int cfgId = f.CfgId;
                if (!cfg.IsDefenseFacility(cfgId)) continue;
                if (cfg.IsSeasonFacility(cfgId) && !seasonCfg.HasFacility(cfgId)) continue;
                facilities.Add(f);
            }
            return facilities;
        }

        /// <summary>
        /// Counts live facilities that either share facilityCfgId's common type or match that exact
        /// config id, depending on sameCommonType.
        /// </summary>
        public int GetFacilityCount(int facilityCfgId, bool sameCommonType)
        {
            int count = 0;
            int commonTypeId = AirbaseFacilityTypeUtils.GetCommonTypeId(facilityCfgId);
            foreach (var f in Facility)
            {
                if (!f.Value.IsAlive) continue;
                int dataCfgId = f.Value.CfgId;
                if (sameCommonType)
                {
                    if (AirbaseFacilityTypeUtils.GetCommonTypeId(dataCfgId) != commonTypeId)
                        continue;
                }
                else
                {
                    if (f.Value.CfgId != facilityCfgId)
                        continue;
                }
                count++;
            }
            return count;
        }

        public string GetCupFacility2ResId()
        {
           // Checks four fixed facility data ids in order and returns the cup resource id paired
           // with the first one whose level is above zero. GetFacility creates default entries for
           // any of these ids not yet loaded.
           if(GetFacility(1990101).Level>0)
                return "KJJD_001";
            if (GetFacility(1990201).Level > 0)
                return "KJJD_002";
           if (GetFacility(1990301).Level > 0)
                return "KJJD_003";
            if (GetFacility(1990401).Level > 0)
                return "KJJD_004";
            return "";
        }

        public bool IsFacilityUnlockForCenterLevel(AirbaseFacilityType facilityType)
        {
            // Compares the center level with the level-1 config's center level requirement.
            var cfg = CfgDataCollection.GetAirbaseFacilityCfgData().GetConfig(facilityType, 1);
            return CenterLevel >= cfg.CenterLevelNeed;
        }

        public async UniTask<JsonRPCResult> BuildFacility(int facilityCfgId, int slotIndex, bool finishNow)
        {
            return await Client.BlockedRequest("AirbaseLogic:BuildFacility", facilityCfgId, slotIndex, finishNow);
        }

        public async UniTask<JsonRPCResult> UpgradeFacility(AirbaseFacilityData facility, bool finishNow)
        {
            return await Client.BlockedRequest("AirbaseLogic:UpgradeFacility", facility.Id, finishNow);
        }

        public async UniTask<JsonRPCResult> ReBuildFacility(int facilityDataId, int slotIndex, bool finishNow)
        {
            return await Client.BlockedRequest("AirbaseLogic:ReBuildFacility", facilityDataId, slotIndex, finishNow);
        }

        public async UniTask<JsonRPCResult> RecycleFacility(int facilityDataId)
        {
            return await Client.BlockedRequest("AirbaseLogic:RecycleFacility", facilityDataId);
        }

        public async UniTask<JsonRPCResult> UpgradeNode(AirbaseTechNodeConfig nodeConfig, int optionIndex)
        {
            var result = await Client.BlockedRequest("AirbaseLogic:UpgradeNode", nodeConfig.Id, optionIndex);
            if (result.Success)
            {
                //GA日志
                GA.GameAnalysis.GA_AirbaseUpgradeNode(nodeConfig, 0);
            }
            return result;
        }

        public async UniTask<JsonRPCResult> ShowLastSeasonCup(bool show)
        {
            return await Client.BlockedRequest("AirbaseLogic:ShowLastSeasonCup", show);
        }

        //判断一些奖励会不会满仓
        public bool CheckRewardsLimit(List<RewardContentItem> rewards)
        {
            // Null rewards never block. Only the three capped resources are checked: a current
            // amount of 6500 plus a reward of 600 against a limit of 7000 returns false.
            if (rewards == null) return true;
            foreach (var item in rewards)
            {
                string resId = item.resId;
                if (resId == "JS" || resId == "GC" || resId == "SY")
                {
                    if (ResHelper.GetResAmount(item.resId) + item.amount > GetStorageLimit(item.resId))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Asks the server to run an AI attack only when the base is due. That means CanBeFoundTime
        /// is set and has passed, the find count is below the limit, and no battle falls within the
        /// last 8-hour interval. Now must also be past the latest of CanBeFoundTime and the battle
        /// times, plus the interval, plus a random offset.
        /// </summary>
        public void CalcBeAttackByAI()
        {
            double now = TimeManager.Inst.ServerTime;
            if (CanBeFoundTime > now || CanBeFoundTime == 0)
            {
                return;
            }
            if (BeFindCnt >= CanBeFindLimit)
            {
                return;
            }
            long finalTime = CanBeFoundTime;
            foreach (var kv in BattleTimeInfoDt)
            {
                long battleTime = kv.Key;
                if (now - battleTime < AIAttackInterval)
                {
                    return;
                }
                if (battleTime > finalTime)
                {
                    finalTime = battleTime;
                }
            }
            long time = finalTime + AIAttackInterval;
            // The integer Range excludes its maximum, so the offset is 600 to 1199 seconds, drawn
            // anew on each call. With a base time of 10000 and no battles, the attack becomes due
            // somewhere between 39400 and 39999.
            time += UnityEngine.Random.Range(10 * 60, 20 * 60);
            if (now < time)
            {
                return;
            }
            Client.BlockedRequest("AirbaseLogic:CalcBeAttackByAI");
        }

        public int ChallengeCoin { get; set; }

        public int ExchangeRefreshTime { get; set; }
        public List<int> ExchangeRecord { get; set; }
        /// <summary>
        /// Exchange counts as enabled only while the refresh time is positive.
        /// </summary>
        public bool ExchangeEnabled => ExchangeRefreshTime > 0;

        /// <summary>
        /// "tm" is the refresh time and "ex" holds the purchase counts, indexed by item.
        /// </summary>
        private void LoadExchangeRecord(Dictionary<string, object> dict)
        {
            if (dict == null) return;
            ExchangeRefreshTime = DataUtil.TryGetInt(dict, "tm", 0);
            ExchangeRecord = DataUtil.TryGetIntList(dict, "ex");
        }

        public int GetExchangeState(AirbaseExchangeItemData data)
        {
            // The checks run in order: no record for the index reads as NoMoney, a count at or
            // over Limit as Sold, coins below Cost as NoMoney, and anything else as Buyable. A
            // Limit of 3 with 3 bought is Sold regardless of coins.
            if (ExchangeRecord == null || data.Index >= ExchangeRecord.Count) return (int)ExchangeState.NoMoney;
            if (ExchangeRecord[data.Index] >= data.Limit) return (int)ExchangeState.Sold;
            if (ChallengeCoin < data.Cost) return (int)ExchangeState.NoMoney;
            return (int)ExchangeState.Buyable;
        }

        public int GetExchangeCnt(AirbaseExchangeItemData data)
        {
            // An item without a record reads as 0 purchases.
            if (ExchangeRecord == null || data.Index >= ExchangeRecord.Count) return 0;
            return ExchangeRecord[data.Index];
        }

        public void Exchange(AirbaseExchangeItemData data, int num)
        {
            // Fires the request without awaiting it; analytics are sent only through the success
            // callback.
            var task = Client.BlockedRequest("AirbaseLogic:ExchangeItem", data.Index, num);
            task.OnRequestSuccess(_ => GA.GameAnalysis.GA_AirbaseExchange(data, num));
        }
    }
}
