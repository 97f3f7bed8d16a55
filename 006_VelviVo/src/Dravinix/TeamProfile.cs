/*
 * Holds one team's client-side state as read from server dictionaries, and answers permission,
 * membership, reward and territory questions about it. LoadProfile unwraps a "Team" entry and
 * hands it to LoadTeam. LoadTeam overwrites only the fields whose keys are present, rebuilds
 * member, pending, blacklist and gift collections, and forwards PvP bonus and territory reward
 * payloads to ProfileMgr.TeamPvpBonusProfile when the team is the current user's. LoadTeam ends by
 * rebuilding DonationMessages. The query methods below read the loaded state together with the
 * shared UserProfile and TimeManager singletons, so their answers depend on the last load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UGUIBinding;
using UnityEngine;
using Dravinix.CfgData;
using Dravinix.MiniJSON;
using Dravinix.ObscuredTypes;
using VelviVo;
using Random = UnityEngine.Random;

namespace Dravinix
{
    /// <summary>
    /// Team data model registered as an IProfile; the collections are created once in the
    /// constructor and then cleared and refilled by LoadTeam rather than replaced.
    /// </summary>
    public class TeamProfile : IProfile
    {
        // 团队ID
        private int _id = 0;

        /// <summary>
        /// Team id value that means "no team"; TEAMID_NULL carries the same value as an instance
        /// property.
        /// </summary>
        public const int NULL_ID = 0;

        // 团队名称
        public string TeamName = null;

        // 团徽
        public string TeamAvatar = null;

        // 团队类型
        public TeamTypeEnum TeamType;

        public int TeamRequire = 0;

        // 成员数上限
        public int TeamCount = 0;

        public int TeamPoint = 0;

        // 备注
        public string TeamDesc = null;

        // 战队成员
        public readonly Dictionary<int, TeamMember> TeamMembers = null;

        // 成员数，也是来自服务端的最新成员数。战队成员数量以这个为准，TeamMembers的数量可能会由于和Personal字段的同步延时而不准确
        private int _responseTeamMemberCount = 0;

        /// <summary>
        /// Prefers the loaded member dictionary and falls back to the server-reported count only
        /// when that dictionary is empty. For example, with 12 loaded members and a reported count
        /// of 15 it returns 12; with no loaded members it returns 15.
        /// </summary>
        public int TeamMemberCount
        {
            get
            {
                // 当没有战队成员时，这个值才是有效的
                if (TeamMembers != null && TeamMembers.Count > 0) {
                    return TeamMembers.Count;
                }

                return _responseTeamMemberCount;
            }
        }

        // 退组黑名单
        public readonly Dictionary<int, double> BlackList = null;

        // 玩家ID:留言时间
        public readonly Dictionary<int, PendingData> PendingList = null;

        /// <summary>
        /// Sequence value read from the "_sn" key in LoadProfile; it stays unchanged when that key
        /// is absent.
        /// </summary>
        public long SN { get; private set; }

        public TeamStatusEnum Status;
        public int ConvId = 0;
        public int SeasonRank = 0;

//社区礼包
        public readonly List<TeamGift> TeamGifts = null;

        public int TEAMID_NULL => 0;

        public int Money = 0;
        public int TerritoryScore = 0;
        public int TerritoryFightScore = 0;
        public int TerritoryCnt = 0;
        public int TerritoryRank = 0;

        private int territoryBoard = 0;

        /// <summary>
        /// When the season has reached board division, this returns the stored board and
        /// substitutes 1 when none was loaded (0 becomes 1, 3 stays 3). Before board division it
        /// always returns 0.
        /// </summary>
        public int TerritoryBoard
        {
            get {
                if (ProfileMgr.SeasonProfile.IsReachDivideBoardSeason) {
                    return territoryBoard != 0 ? territoryBoard : 1;
                }

                return 0;
            }
        }

        // 战队玩家本身
        public TeamMember Myself = null;

        private int _christmasScore = 0;
        /// <summary>
        /// The getter reports 0 whenever the current user is not in a team, even if a score was
        /// loaded; the setter stores the value unconditionally.
        /// </summary>
        public int ChristmasScore
        {
            get
            {
                if (Singleton<UserProfile>.Inst.InTeam) {
                    return _christmasScore;
                }

                return 0;
            }
            set => _christmasScore = value;
        }

        private int eliteId = 0;
        public int CreateAt = 0;

        public TeamProfile()
        {
            TeamMembers = new Dictionary<int, TeamMember>();
            PendingList = new Dictionary<int, PendingData>();
            BlackList = new Dictionary<int, double>();
            TeamGifts = new List<TeamGift>();
        }

        public readonly List<Dictionary<string, object>> DonationMessages = new List<Dictionary<string, object>>();

        //名人堂
        public HallOfFame HOF { get; set; } = new HallOfFame(null);

        /// <summary>
        /// Reads the "_sn" sequence only when a "Team" entry exists. It broadcasts
        /// "TeamProfileUpdate" only when the loaded id matches the current user's team id, so
        /// loading some other team's profile sends no update.
        /// </summary>
        public void LoadProfile(IDictionary<string, object> dict)
        {
            if (dict.ContainsKey("Team")) {
                var Team = dict["Team"] as Dictionary<string, object>;
                LoadTeam(Team);

                if (dict.ContainsKey("_sn")) {
                    SN = Convert.ToInt64(dict["_sn"]);
                }

                if (TeamId == Singleton<UserProfile>.Inst.TeamId) {
                    Messenger.Broadcast("TeamProfileUpdate");
                }
            }
        }

        private Tuple<int, int> _hofAvatarRange = null;

        public int TeamId => _id;

        public string TeamTag => TagUtils.Encode(_id, 6);

        /// <summary>
        /// Merges a server team dictionary into this object. A missing "id" keeps the previous _id.
        /// If the resulting id is 0, loading stops before any other field is touched. Scalar fields
        /// change only when their key is present, except ConvId, which resets to 0 when "ConvId" is
        /// missing.
        /// </summary>
        public void LoadTeam(Dictionary<string, object> dict)
        {
            if (dict == null) {
                return;
            }

            if (dict.ContainsKey("id")) {
                _id = Convert.ToInt32(dict["id"]);
            }

            if (_id == TEAMID_NULL) {
                return;
            }

            if (dict.ContainsKey("TeamName")) {
                TeamName = dict["TeamName"].ToString();
            }

            if (dict.ContainsKey("TeamAvatar")) {
                TeamAvatar = dict["TeamAvatar"].ToString();
            }

            if (dict.ContainsKey("TeamType")) {
                // The value is converted to text and parsed, so numeric values arrive either as
                // numbers or as strings; text that does not parse as an integer throws
                // FormatException.
                TeamType = (TeamTypeEnum) int.Parse(dict["TeamType"].ToString());
            }

            if (dict.ContainsKey("TeamPoint")) {
                TeamPoint = int.Parse(dict["TeamPoint"].ToString());
            }

            if (dict.ContainsKey("TeamRequire")) {
                TeamRequire = int.Parse(dict["TeamRequire"].ToString());
            }

            if (dict.ContainsKey("TeamCount")) {
                TeamCount = int.Parse(dict["TeamCount"].ToString());
            }

            if (dict.ContainsKey("TeamMemberCount")) {
                _responseTeamMemberCount = int.Parse(dict["TeamMemberCount"].ToString());
            }

            if (dict.ContainsKey("TeamDesc")) {
                TeamDesc = dict["TeamDesc"].ToString();
            }

            // The blacklist arrives as a JSON string mapping player id to a timestamp until which
            // that player cannot rejoin. It is cleared before parsing, so a payload that is not an
            // object leaves it empty.
            if (dict.ContainsKey("BlackList")) {
                BlackList.Clear();
                var blackList = Json.Deserialize(dict["BlackList"].ToString()) as Dictionary<string, object>;

                if (blackList != null) {
                    foreach (var i in blackList) {
                        BlackList.Add(int.Parse(i.Key), double.Parse(i.Value.ToString()));
                    }
                }
            }

            if (dict.ContainsKey("PendingList")) {
                PendingList.Clear();
                // Each pending entry must carry "name", "time", "medal" and "avatar"; a missing
                // key throws from the indexer. "Vip" and "SMT" are read leniently, and an "SMT"
                // value of 1 grants the privilege flag.
                var pendingList = Json.Deserialize(dict["PendingList"].ToString()) as Dictionary<string, object>;

                if (pendingList != null) {
                    foreach (var i in pendingList) {
                        var pid = int.Parse(i.Key);
                        var pendingInfo = i.Value as Dictionary<string, object>;

                        if (pendingInfo != null) {
                            var newPendingData = new PendingData {
                                id = pid,
                                name = pendingInfo["name"].ToString(),
                                time = long.Parse(pendingInfo["time"].ToString()),
                                medal = int.Parse(pendingInfo["medal"].ToString()),
                                avatar = pendingInfo["avatar"].ToString(),
                                vipTime = pendingInfo.TryGetLong("Vip"),
                                hasSMPrivilege = pendingInfo.TryGetInt("SMT") == 1
                            };

                            //记录战队申请状态及时间
                            PendingList.Add(pid, newPendingData);
                        }
                    }
                }
            }

            if (dict.ContainsKey("TeamMembers")) {
                // Members come either as a list of dictionaries, each holding its own "id", or as
                // a dictionary keyed by member id. Any other shape leaves the existing members
                // untouched.
                switch (dict["TeamMembers"]) {
                    case List<object> memberList:
                        TeamMembers.Clear();

                        memberList.ForEach(e => {
                            var member = e as Dictionary<string, object>;

                            if (member != null) {
                                var pid = int.Parse(member["id"].ToString());
                                var teamMember = new TeamMember(pid, member);
                                TeamMembers.Add(pid, teamMember);
                            }
                        });
                        break;
                    case Dictionary<string, object> memberDict:
                        TeamMembers.Clear();

                        foreach (var i in memberDict) {
                            var pid = int.Parse(i.Key);
                            TeamMembers.Add(pid, new TeamMember(pid, i.Value as Dictionary<string, object>));
                        }
                        break;
                }

                // Myself is reassigned only when the current user appears among the loaded
                // members; otherwise it keeps its earlier value.
                if (TeamMembers.ContainsKey(Singleton<UserProfile>.Inst.id)) {
                    Myself = TeamMembers[Singleton<UserProfile>.Inst.id];
                }
            }

            if (dict.ContainsKey("TeamGift")) {
                TeamGifts.Clear();
                var teamGiftList = dict["TeamGift"] as List<object>;

                if (teamGiftList != null) {
                    foreach (var i in teamGiftList) {
                        var gift = TeamGift.Load(i as Dictionary<string, object>);

                        if (gift != null) {
                            TeamGifts.Add(gift);
                        }
                    }
                }

                //按照社区礼包开始时间从新到老排序
                if (TeamGifts.Count > 1) {
                    // Sorts in place with the project's QuikSort, using start Time as the
                    // comparison key; sorting is skipped when there are fewer than two gifts.
                    TeamGifts.QuikSort((left, right) => left.Time < right.Time);
                }
            }

            if (dict.ContainsKey("SeasonRank")) {
                SeasonRank = int.Parse(dict["SeasonRank"].ToString());
            }

            if (dict.ContainsKey("Status")) {
                Status = (TeamStatusEnum) int.Parse(dict["Status"].ToString());
            }

            ConvId = dict.ContainsKey("ConvId") ? Convert.ToInt32(dict["ConvId"]) : TEAMID_NULL;

            // Bonus and territory reward data are forwarded only for the user's own team. When a
            // key is missing, null is passed so that TeamPvpBonusProfile resets its fields instead
            // of keeping stale values.
            if (_id == Singleton<UserProfile>.Inst.TeamId) {
                if (dict.ContainsKey("PvpBonus")) {
                    ProfileMgr.TeamPvpBonusProfile.LoadPvpBonusFieldInTeamTable(dict["PvpBonus"] as string);
                }
                else {
                    ProfileMgr.TeamPvpBonusProfile.LoadPvpBonusFieldInTeamTable(null);
                }

                if (dict.ContainsKey("TSRwd"))
                {
                    ProfileMgr.TeamPvpBonusProfile.LoadTerritorySeasonReward(dict["TSRwd"] as string);
                }
                else
                {
                    ProfileMgr.TeamPvpBonusProfile.LoadTerritorySeasonReward(null);
                }
            }

            if (dict.ContainsKey("Money")) {
                Money = Convert.ToInt32(dict["Money"]);
            }

            if (dict.ContainsKey("Territory")) {
                // The territory sub-dictionary must contain all of TC, TTS, TFS and TR; a missing
                // key throws KeyNotFoundException.
                if (dict["Territory"] is Dictionary<string, object> tiocpforyTerritory) {
                    TerritoryCnt = Convert.ToInt32(tiocpforyTerritory["TC"]);
                    TerritoryScore = Convert.ToInt32(tiocpforyTerritory["TTS"]);
                    TerritoryFightScore = Convert.ToInt32(tiocpforyTerritory["TFS"]);
                    TerritoryRank = Convert.ToInt32(tiocpforyTerritory["TR"]);
                }
            }

            if (dict.ContainsKey("EliteId")) {
                eliteId = Convert.ToInt32(dict["EliteId"]);
            }

            if (dict.ContainsKey("SeasonRank")) {
                SeasonRank = Convert.ToInt32(dict["SeasonRank"]);
            }

            if (dict.ContainsKey("CreateAt")) {
                CreateAt = Convert.ToInt32(dict["CreateAt"]);
            }

            if (dict.ContainsKey("HOF")) {
                HOF = new HallOfFame(DataUtil.TryGetDictionary(dict, "HOF"));
            }

            if (dict.ContainsKey("TerritoryBoard")) {
                territoryBoard = Convert.ToInt32(dict["TerritoryBoard"]);
            }

            if (dict.ContainsKey("ChristmasScore")) {
                ChristmasScore = Convert.ToInt32(dict["ChristmasScore"]);
            }

            // Runs after every successful load, so donation messages always reflect the members
            // just loaded.
            ProcessDonationMsg();
        }

        /// <summary>
        /// Rebuilds DonationMessages from the members of ProfileMgr.TeamProfile. A member is
        /// included only when its donation request is valid and belongs to the current user's team.
        /// Each message records the alias, the request limits, whether VIP time has not yet
        /// expired, and the request time also converted to milliseconds (e.g. 1700 seconds becomes
        /// 1,700,000).
        /// </summary>
        private void ProcessDonationMsg()
        {
            DonationMessages.Clear();

            foreach (var kv in ProfileMgr.TeamProfile.TeamMembers) {
                var profile = kv.Value.DonationRequestProfile;

                if (profile.IsValid() && profile.TeamId == Singleton<UserProfile>.Inst.TeamId) {
                    Dictionary<string, object> donationInfo = new Dictionary<string, object>() {
                        {"_sid", kv.Key},
                        {"_sn", kv.Value.UserAlias},
                        {"PlaneCode", profile.PlaneCode},
                        {"Limit", profile.LimitNum},
                        {"ReceiveNum", profile.ReceiveNum},
                        {"_vip", kv.Value.Vip >= MonoSingleton<TimeManager>.Inst.ServerTimestamp},
                        {"RequestTime", profile.RequestTime},
                        //单位为ms
                        {"ServerTimestamp", profile.RequestTime * 1000},
                        {"_smt", kv.Value.HasSeasonManualPrivilege},
                        {"_type", 0}
                    };

                    DonationMessages.Add(donationInfo);
                }
            }
        }

        public List<TeamGift> GetTeamGifts()
        {
            return TeamGifts;
        }

        /// <summary>
        /// Counts gifts the current user can still claim. A gift qualifies only if someone else
        /// posted it, it has items left, the user is not in its receive list, and it has time left.
        /// </summary>
        public int GetCanReceiveTeamGiftCount()
        {
            var count = 0;

            if (TeamGifts != null) {
                foreach (var i in TeamGifts) {
                    if (i.TycoonId != Singleton<UserProfile>.Inst.id &&
                        i.LeftCount > 0 &&
                        !i.ReceiveInfo.Contains(Singleton<UserProfile>.Inst.id) &&
                        i.GetLeftTime() > 0) {
                        count++;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Compares the member limit with the configured maximum; at the maximum, the team cannot
        /// be upgraded.
        /// </summary>
        public bool TeamUpgradeable => TeamCount < CfgDataCollection.GetMiscCfgData().MaxTeamMembers;

        public bool InPendingList(int id)
        {
            if (PendingList != null && PendingList.ContainsKey(id)) {
                return true;
            }

            return false;
        }

        public int PendingListCnt
        {
            get {
                if (PendingList != null) {
                    return PendingList.Count;
                }

                return 0;
            }
        }

        public TeamTitleEnum GetTeamTitle(int playerId)
        {
            if (TeamMembers != null && TeamMembers.ContainsKey(playerId)) {
                return TeamMembers[playerId].TeamTitle;
            }

            return TeamTitleEnum.TitleEnum_NONE;
        }

        /// <summary>
        /// Only the header and vice header titles grant edit rights; CanSendMail, CanInvite and
        /// CanKickout apply the same two-title rule.
        /// </summary>
        public bool CanEditTeam(int playerId)
        {
            var title = GetTeamTitle(playerId);
            return title == TeamTitleEnum.TitleEnum_HEADER || title == TeamTitleEnum.TitleEnum_VICE_HEADER;
        }

        public int GetTitleCount(TeamTitleEnum titleEnum)
        {
            var count = 0;

            if (TeamMembers != null) {
                foreach (var i in TeamMembers) {
                    if (i.Value.TeamTitle == titleEnum) {
                        count++;
                    }
                }
            }

            return count;
        }

        public bool CanSendMail(int playerId)
        {
            return CanEditTeam(playerId);
        }

        public bool IsCommander
        {
            get {
                return GetTeamTitle(Singleton<UserProfile>.Inst.id) == TeamTitleEnum.TitleEnum_HEADER;
            }
        }

        public bool IsFull
        {
            get {
                // Uses exact equality with the member limit, so the team counts as full only when
                // TeamMemberCount equals TeamCount.
                return TeamMemberCount == TeamCount;
            }
        }

        /// <summary>
        /// Always false while no team is loaded (id 0), even if members remain in the dictionary.
        /// </summary>
        public bool IsInTeam(int playerId)
        {
            if (_id == 0) {
                return false;
            }

            if (TeamMembers != null && TeamMembers.ContainsKey(playerId)) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A blacklist entry blocks only while its timestamp is later than the current server
        /// timestamp; expired entries stay in the dictionary but no longer match.
        /// </summary>
        public bool IsInBlackList(int playerId)
        {
            return BlackList != null && BlackList.ContainsKey(playerId) &&
                   BlackList[playerId] > MonoSingleton<TimeManager>.Inst.ServerTimestamp;
        }

        public bool IsMyTeam(int teamId)
        {
            return _id == teamId;
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failure sets reason: 1 means the team status
        /// is closed, 2 means the team type is closed, 3 means the team is full, 4 means the player
        /// is blacklisted, and 5 means the medal count is below TeamRequire. For code 4,
        /// forbiddenDay holds the whole days left, truncated: 2.5 days remaining gives 2.
        /// </summary>
        public bool CanJoin(int id, int medal, out int reason, out int forbiddenDay)
        {
            reason = 0;
            forbiddenDay = 0;

            if (Status == TeamStatusEnum.TeamStatus_CLOSED) {
                reason = 1;
                return false;
            }

            if (TeamType == TeamTypeEnum.TeamType_Closed) {
                reason = 2;
                return false;
            }

            if (IsFull) {
                reason = 3;
                return false;
            }

            if (BlackList.ContainsKey(id) &&
                BlackList[id] > MonoSingleton<TimeManager>.Inst.ServerTime) {
                forbiddenDay =
                    (int) ((BlackList[id] - MonoSingleton<TimeManager>.Inst.ServerTime) / 86400);
                reason = 4;
                return false;
            }

            if (TeamRequire > medal) {
                reason = 5;
                return false;
            }

            return true;
        }

        public bool CanInvite(int id)
        {
            var title = GetTeamTitle(id);
            return title == TeamTitleEnum.TitleEnum_HEADER || title == TeamTitleEnum.TitleEnum_VICE_HEADER;
        }

        public bool CanKickout(int id)
        {
            var title = GetTeamTitle(id);
            return title == TeamTitleEnum.TitleEnum_HEADER || title == TeamTitleEnum.TitleEnum_VICE_HEADER;
        }

        public long GetRealyJoinTime(int playerId)
        {
            if (TeamMembers != null && TeamMembers.ContainsKey(playerId)) {
                return TeamMembers[playerId].RealyJoinTeamTime;
            }

            return 0;
        }

        public long GetJoinTime(int playerId)
        {
            if (TeamMembers != null && TeamMembers.ContainsKey(playerId)) {
                return TeamMembers[playerId].JoinTeamTime;
            }

            return 0;
        }

        /// <summary>
        /// The hash is the team id, so two profiles with the same id hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return _id;
        }

        public bool HasSeasonReward(int playerId)
        {
            return TeamId != TEAMID_NULL && SeasonReward(playerId) > 0;
        }

        /// <summary>
        /// True only when a reward exists and the member's rookie flag matches isRookie.
        /// </summary>
        public bool HasSeasonReward(int playerId, bool isRookie)
        {
            return TeamId != TEAMID_NULL && SeasonReward(playerId, out bool rookie) > 0 && rookie == isRookie;
        }

        public int SeasonReward(int playerId)
        {
            return SeasonReward(playerId, out _);
        }

        /// <summary>
        /// An unknown member yields a reward of 0 and isRookie false.
        /// </summary>
        public int SeasonReward(int playerId, out bool isRookie)
        {
            var member = GetTeamMember(playerId);
            isRookie = member?.IsRookieReward ?? false;
            return member?.Reward ?? 0;
        }

        public TeamMember GetTeamMember(int memberId)
        {
            return TeamMembers != null && TeamMembers.TryGetValue(memberId, out var member) ? member : null;
        }

        public bool HasTeamMember => TeamMembers is {Count: > 0};

        public bool IsEliteTeam()
        {
            return ProfileMgr.SeasonProfile.LastEndTerritorySeasonId == eliteId;
        }

        /// <summary>
        ///拥有该等级名胜的基础得分
        /// </summary>
        /// <param name="regionLev">名胜等级</param>
        public int GetTerritoryBasicScore(int regionLev)
        {
            // Sums the occupation scores of this team's owned regions whose configured level
            // equals regionLev; regions without configuration are skipped.
            var ownRegions = ProfileMgr.TerritoryProfile.GetOwnTerritory(_id);
            var score = 0;

            foreach (var regionId in ownRegions) {
                var item = CfgDataCollection.GetTerritoryCfgData().GetTerritoryCfgItem(regionId);

                if (item != null && item.level == regionLev) {
                    score += item.score_Occupy;
                }
            }

            return score;
        }

        /// <summary>
        /// 获取拥有的名胜得出的分数
        /// </summary>
        /// <returns></returns>
        public int GetTerritoryProduceScore()
        {
            // Takes the total territory score, removes the fight score, then removes the
            // occupation score of every owned region, and clamps the result at 0. For example, 500
            // - 120 - 300 = 80, while 200 - 120 - 300 gives 0.
            var ownRegions = ProfileMgr.TerritoryProfile.GetOwnTerritory(_id);
            var baseScore = 0;

            foreach (var regionId in ownRegions) {
                var item = CfgDataCollection.GetTerritoryCfgData().GetTerritoryCfgItem(regionId);

                if (item != null) {
                    baseScore += item.score_Occupy;
                }
            }

            var currScore = TerritoryScore - TerritoryFightScore - baseScore;
            return currScore >= 0 ? currScore : 0;
        }

        public override string ToString()
        {
            return $"TeamId : {_id} , TeamName : {TeamName}, TeamMembers : {(TeamMembers != null ? TeamMembers.Count : 0)}";
        }

        /// <summary>
        /// Runs as a fire-and-forget async void. A request goes out only when the team uses a
        /// hall-of-fame avatar whose remaining time has run out.
        /// </summary>
        public async void TryRefreshTeamAvatar()
        {
            if (TeamId == TEAMID_NULL) {
                return;
            }

            if (IsHOFTeamAvatar() && HOF.GetAvatarRemainSeconds() <= 0) {
                await Client.BlockedRequest("TeamLogic:RefreshTeamAvatar");
            }
        }

        public Tuple<int, int> HOFAvatarRange
        {
            get {
                if (_hofAvatarRange == null) {
                    // Parsed from a configuration value of the form "low-high", e.g. "10-20"
                    // becomes (10, 20), and cached after the first read. A value without a dash
                    // fails on the second index.
                    var range = CfgDataCollection.GetMiscCfgData().HOFTeamAvatars.Split('-').Select(int.Parse).ToArray();
                    _hofAvatarRange = new Tuple<int, int>(range[0], range[1]);
                }

                return _hofAvatarRange;
            }
        }

        public bool IsHOFTeamAvatar()
        {
            // The avatar string yields two parts, f and b; the avatar counts as hall-of-fame if
            // either part falls inside the inclusive range.
            UGUITeamAvatarBinding.ParseAvatar(TeamAvatar, out var f, out var b);
            return f >= HOFAvatarRange.Item1 && f <= HOFAvatarRange.Item2 ||
                   b >= HOFAvatarRange.Item1 && b <= HOFAvatarRange.Item2;
        }

        public bool IsNewTeam(double time = 0d)
        {
            // A time of 0 or below means "now" on the server clock. A team counts as new for 180
            // days after CreateAt, which is 15,552,000 seconds.
            if (time <= 0d) {
                time = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
            }

            return time - CreateAt < 180 * 86400;
        }
    } // end class TeamProfile
} // end namespace Dravinix
