/*
 * Keeps the client's view of Champions League battle groups and the player's own match group in
 * step with a realtime server. Public entry points log in when needed, run named server commands
 * (subscribe, create, join, start match, cancel, leave) and fold the returned group dictionaries
 * into CLGroups, CurrentGroup and CurrentCLGroup. Commands pushed by the server arrive in
 * ProcessCmdInMainThread, which updates the same state, starts Photon rooms or opens pop pages.
 * Group updates also refresh three per-player caches of names, avatars and team ids that the Get
 * methods at the end read. Static events tell listeners when the list or current group changes,
 * when the link drops and when the player leaves a group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ExitGames.Client.Photon;
using Photon;
using Photon.Pun;
using Photon.Realtime;
using VelviVo;
using UnityEngine;
using Player = Photon.Realtime.Player;
using Timer = System.Timers.Timer;
using Random = UnityEngine.Random;

namespace Dravinix.Realtime
{
    /// <summary>
    /// Reached through the singleton's Inst; the static helpers below go through Inst to reach the
    /// group state.
    /// </summary>
    public class CLGroupMgr : MonoSingleton<CLGroupMgr>
    {
        /// <summary>
        /// Raised after the whole list is replaced (UpdateGroups), emptied after an unsubscribe, or
        /// changed by one group through UpdateGroup.
        /// </summary>
        public static event Action OnGroupListUpdateEvent; 
        /// <summary>
        /// Raised after incremental list pushes, match-group changes, create/start/leave results
        /// and ClearAllGroupBattle_CL.
        /// </summary>
        public static event Action OnGroupUpdateEvent;
        /// <summary>
        /// Raised from OnDisconnected after all local group state has been cleared, so handlers
        /// already see empty state.
        /// </summary>
        public static event Action OnDisconnectEvent;
        /// <summary>
        /// Raised when a leave finishes with no group left, or when the server answers that the
        /// group no longer exists.
        /// </summary>
        public static event Action OnLeaveGroupEvent;
        [ShowInInspector(groupName: "", color: AttributeColor.Navy)]
        public Group CurrentGroup { get; private set; }
        /// <summary>
        /// Battle group the player joined; usually the same object as an entry of CLGroups, and it
        /// is re-bound by Id whenever the list is rebuilt.
        /// </summary>
        public CLGroup CurrentCLGroup { get; private set; }
        /// <summary>
        /// All subscribed battle groups, keyed by group id; both full reloads and incremental
        /// pushes write here.
        /// </summary>
        public Dictionary<string, CLGroup> CLGroups = new Dictionary<string, CLGroup>();
        /// <summary>
        /// One-shot timer created on PrepareToStartGameMatchGroup_CL that turns cancelling back on
        /// two seconds later unless StartGame stops it first.
        /// </summary>
        Timer _timer;
        
        /// <summary>
        /// Avatar per player id, filled from the attacker and defender of each group added to the
        /// list.
        /// </summary>
        private Dictionary<int, string> allUserAvatars = new Dictionary<int, string>();
        private Dictionary<int, string> allUserNames = new Dictionary<int, string>();
        private Dictionary<int, int> allUserTeamIds = new Dictionary<int, int>();
        
        public static int MatchGroupType   = 1;
        public static int BattleGroupType = 2;
        public static string LobbyName = "ChampionsLeague";

        /// <summary>
        /// Gates SyncChampionsLeagueCfgData pushes; a push also has to carry this client's hashed
        /// host name before the config is reloaded.
        /// </summary>
        [Header("允许长连接实时更新TerritoryMisc数据")] 
        public bool EnableSyncChampionsLeagueCfgData = true;

        /// <summary>
        /// Hooks the realtime manager's events; Release removes exactly these three handlers.
        /// </summary>
        protected override void Construct()
        {
            RealtimeMgr.OnCommandReceived += ProcessCmdInMainThread;
            RealtimeMgr.OnDisconnectedEvent += OnDisconnected;
            RealtimeMgr.OnReconnectedEvent += OnReconnected;
        }



        private void GroupUpdate()
        {
            if (OnGroupUpdateEvent != null) OnGroupUpdateEvent();
        }

        private void GroupListUpdate()
        {
            if (OnGroupListUpdateEvent != null) OnGroupListUpdateEvent();
        }
        /// <summary>
        /// Asks the server to unsubscribe first, then detaches the handlers, so the unsubscribe
        /// reply can still clear CLGroups through its callback.
        /// </summary>
        protected override void Release()
        {
            UnSubs();
            RealtimeMgr.OnCommandReceived -= ProcessCmdInMainThread;
            RealtimeMgr.OnDisconnectedEvent -= OnDisconnected;
            RealtimeMgr.OnReconnectedEvent -= OnReconnected;
            
            OnGroupListUpdateEvent = null;
            OnGroupUpdateEvent = null;
            // Stopping the timer keeps a pending two-second unfreeze from running after release.
            if (_timer != null)
            {
                _timer.Stop();
                _timer = null;
            }
        }


        /// <summary>
        /// Subscribes only while a season is active; the task is not awaited, so the caller gets no
        /// result or failure.
        /// </summary>
        public void Subs()
        {
            if (CfgDataCollection.GetChampionsLeagueCfgData().CheckActiveSeason() == null) return;
            LoginAndSubsGroups();
        }

        /// <summary>
        /// Logs in first when needed; a login code of 0 counts as success, and any other code
        /// becomes a failed result with code -1, so the real login code is lost here.
        /// </summary>
        public async Task<CommandResult> LoginAndSubsGroups(IList<int> battleIds = null)
        {
            if (RealtimeMgr.Inst.IsLogin)
            {
                return await SubsBattleGroups(battleIds);
            }
            else
            {
                var code = await RealtimeMgr.Inst.Realtime.LoginClientAsync(RealtimeMgr.Inst.ClientId);

                if (code == 0)
                {
                    return await SubsBattleGroups(battleIds);
                }
                return new CommandResult(-1, "未连接上");
            }
        }

        /// <summary>
        /// On success the server reply replaces the whole local list through UpdateGroups; on
        /// failure the list stays as it was and the result is passed back.
        /// </summary>
        private async Task<CommandResult> SubsBattleGroups(IList<int> battleIds = null)
        {
            var commandResult = await RealtimeMgr.Inst.Realtime.RunCommandAsync("SubscribeGroup_CL", new Dictionary<string, object>(1)
            {
                {"battleIds", battleIds},
                {"host", UserProfile.Inst.HostNameMd5},
            });
            if (commandResult.Success)
            {
                UpdateGroups(commandResult, commandResult.RawData);
            }
            
            return commandResult;
        }
        
        /// <summary>
        /// Does nothing when the realtime manager does not exist, and local state is cleared only
        /// in the success callback, so a failed unsubscribe leaves CLGroups and the caches filled.
        /// </summary>
        public void UnSubs()
        {
            if (RealtimeMgr.Exist())
            {
                RealtimeMgr.Inst.Realtime.RunCommandAsync("UnSubscribeGroup_CL",
                    new Dictionary<string, object>(1)
                    {
                        {"lobby", LobbyName}
                    }).OnCommandSuccess((t) =>
                {
                    CLGroups.Clear();
                    ClearUserNameAndAvatarCache();
                    if (OnGroupListUpdateEvent != null) OnGroupListUpdateEvent();
                });
            }
        }
        
        
        /// <summary>
        /// Full replacement of the list, used for subscribe replies. Without a "groups" key nothing
        /// happens at all; with a key whose value is not a list, the list is kept but
        /// OnGroupListUpdateEvent still fires.
        /// </summary>
        private void UpdateGroups(IDictionary<string, object> commandResult, string rawData)
        {
            if (commandResult.ContainsKey("groups"))
            {
                var groups = commandResult["groups"] as List<object>;
                if (groups != null)
                {
                    CLGroups.Clear();
                    ClearUserNameAndAvatarCache();
                    // The current group's id is saved and the reference dropped, so it comes back
                    // only if the new list holds a group with the same Id; e.g. current "g7" and a
                    // reply with g3 and g7 leave CurrentCLGroup pointing at the new g7 object.
                    var currentGroupId = "";
                    if (CurrentCLGroup != null)
                    {
                        currentGroupId = CurrentCLGroup.Id;
                        CurrentCLGroup = null;
                    }
                    // Each element must be a Dictionary<string, object> or null, since the foreach
                    // casts every element; null elements are skipped.
                    foreach (Dictionary<string, object> groupDict in groups)
                    {
                        if (groupDict != null)
                        {
                            var group = CLGroup.FromDictionary(groupDict);
                            // Ids must be unique within one reply, because Add throws on a
                            // repeated key.
                            CLGroups.Add(group.Id, group);
                            AddUserNameAndAvatar2Cache(group);

                            if (currentGroupId == group.Id)
                            {
                                CurrentCLGroup = group;
                            }
                        }
                    }
                }
                GroupListUpdate();
            }
        }
        
        /// <summary>
        /// Dispatches every pushed command by its "cmd" string, compared without regard to case;
        /// the entry must be present and be a string or the cast or lookup throws.
        /// </summary>
        private void ProcessCmdInMainThread(Dictionary<string, object> dict, string rawMsg)
        {
            string cmd = (string)dict["cmd"];
            if (cmd.Equals("UpdateGroups_CL", StringComparison.OrdinalIgnoreCase))
            {
                
                // UpdateGroups_CL is incremental: "groups" maps group id to new data, and a null
                // value means the group was removed.
                if (dict.ContainsKey("groups"))
                {
                    var groups = dict["groups"] as Dictionary<string, object>;
                    if (groups != null)
                    {
                        var currentGroupId = "";
                        if (CurrentCLGroup != null)
                        {
                            currentGroupId = CurrentCLGroup.Id;
                        }
                        foreach (var pair in groups)
                        { 
                            var id = pair.Key;
                            var groupData = pair.Value;
                            if (groupData == null)
                            {
                                // Removing the group also drops CurrentCLGroup when it was that
                                // group.
                                CLGroups.Remove(id);
                                if (currentGroupId == id)
                                {
                                    CurrentCLGroup = null;
                                }
                            }
                            else
                            {
                                // Known groups are updated in place so existing references,
                                // including CurrentCLGroup, see the new data; unknown ids get a
                                // new object.
                                if (CLGroups.ContainsKey(id))
                                {
                                    CLGroups[id].UpdateFrom((Dictionary<string, object>) groupData);
                                }
                                else
                                {
                                    CLGroups.Add(id, CLGroup.FromDictionary((Dictionary<string, object>) groupData));
                                }
                                // Cache entries are only added or overwritten here; players of
                                // removed groups stay in the caches until the next full reload or
                                // disconnect.
                                AddUserNameAndAvatar2Cache(CLGroups[id]);
                                // Matching uses the group object's Id, not the dictionary key, so
                                // the current group is re-bound only if both agree.
                                if (currentGroupId == CLGroups[id].Id)
                                {
                                    CurrentCLGroup = CLGroups[id];
                                }
                            }
                        }
                    }
                }
                // Listeners are told even when the push carried no "groups" entry.
                GroupUpdate();
            }
            else if (cmd.Equals("UpdateMatchGroup_CL", StringComparison.OrdinalIgnoreCase))
            {
                // A null or non-dictionary "group" means the player is no longer in a match group;
                // the first group creates CurrentGroup and later ones update it in place.
                var groupDic = dict["group"] as Dictionary<string, object>;
                if (groupDic == null)
                {
                    CurrentGroup = null;
                }
                else if (CurrentGroup == null)
                {
                    CurrentGroup = Group.FromDictionary(groupDic);
                }
                else
                {
                    CurrentGroup.UpdateFrom(groupDic);
                }
                GroupUpdate();
            }
            else if (cmd.Equals("PrepareToStartGameMatchGroup_CL", StringComparison.OrdinalIgnoreCase))
            {
                // Once the match is about to start, cancelling is frozen, readiness is reported
                // with the pushed gid, and the timer is started to unfreeze after 2000 ms if
                // StartGame does not come.
                if (CurrentGroup != null)
                {
                    CurrentGroup.Cancelable = false;
                    var gid = (string) dict["gid"];
                    ReayToStart(gid);
                    // The timer is created once and reused; UnfreezeCancelable sets _timer to null
                    // after it fires, so the next prepare builds a fresh one.
                    if (_timer == null)
                    {
                        _timer = new Timer();
                        _timer.Interval = 2000;
                        _timer.AutoReset = false;
                        _timer.Elapsed += UnfreezeCancelable;   
                    }

                    _timer.Start();
                }
                else
                {
                    // A prepare push without a match group is only logged; no readiness is sent
                    // and no timer starts.
                    Debug.LogError("匹配成功准备开始游戏了,但是当前群组为空");
                }
            }
            else
            {
                // StartGame stops the unfreeze timer so Cancelable stays false, and marks
                // MatchSuccess, which CancelMatch also checks before sending a cancel.
                if (cmd.Equals("StartGame", StringComparison.OrdinalIgnoreCase))
                {
                    if (_timer != null)
                    {
                        _timer.Stop();
                    }
                    // A start for a client that is in neither kind of group is ignored.
                    if (CurrentGroup == null && CurrentCLGroup == null) return;
                    if (CurrentGroup != null)
                    {
                        CurrentGroup.MatchSuccess = true;
                    }

                    RichDebug.Debug.Log(dict.ToStringExt(), Color.red);
                    // roomId, data and server are required string entries; a missing key throws
                    // from the indexer.
                    var roomId = (string) dict["roomId"];
                    var roomData = (string) dict["data"];
                    var server = (string) dict["server"];

                    long expireAt = 0;
                    if (dict.ContainsKey("expireAt"))
                    {
                        // The cast unboxes, so expireAt must arrive boxed as a long; when the key
                        // is absent the expiry stays 0.
                        expireAt = (long) dict["expireAt"];
                    }
                    string groupId = dict.Get("groupId", (string) null);

                    bool encrypt = dict.Get("encrypt", false);

                    PrepareStartGame(server, roomId, roomData, expireAt, groupId, encrypt);
                }
                else if (cmd.Equals("QuickFinish_CL", StringComparison.OrdinalIgnoreCase))
                {
                    // A quick finish is handled only while Level2 exists: the versus pop page is
                    // closed, and the result page opens only when data holds a "Battle" entry and
                    // GameMode names a defined enum member, e.g. an unknown name shows nothing.
                    if (Level2.Exist())
                    {
                        if (PageMgr.IsPageActive("PopPage_Versus"))
                        {
                            PageMgr.ReturnPage();
                        }

                        if (dict["data"] is Dictionary<string,object> dataDic)
                        {
                            if (dataDic.ContainsKey("Battle"))
                            {
                                var gameMode = dataDic.TryGetString("GameMode", "");
                                var championsLeagueBattleId = dataDic.TryGetInt("ChampionsLeagueBattleId", 0);
                                if (Enum.IsDefined(typeof(Base.EF5.GameMode), gameMode))
                                {
                                    PageMgr.ShowPopPage("PopPage_ChampionsBattleQuickOver",
                                        PageParam.Hash("gameMode", (Base.EF5.GameMode) Enum.Parse(typeof(Base.EF5.GameMode), gameMode),
                                            "championsLeagueBattleId", championsLeagueBattleId));
                                }
                            }
                        }
                    }
                }
                else if (cmd.Equals("OnChampionsRewardCanReceive", StringComparison.OrdinalIgnoreCase))
                {
                    // The rank and a ReceiveState of 1 are stored whenever seasonRank is present;
                    // the reward page also needs an active season, Level2, no quick-over page on
                    // screen, the page not yet shown for that season, and a positive rank.
                    if (dict.ContainsKey("seasonRank"))
                    {
                        ProfileMgr.ChampionsLeagueProfile.SeasonRank = dict.GetInt("seasonRank", 0);
                        ProfileMgr.ChampionsLeagueProfile.ReceiveState = 1;
                        var activeSeasonCfgItem = CfgDataCollection.GetChampionsLeagueCfgData().CheckActiveSeason();
                        if (activeSeasonCfgItem != null)
                        {
                            if (!PageMgr.IsPageActive("PopPage_ChampionsBattleQuickOver") && Level2.Exist())
                            {
                                if (!ProfileMgr.LocalUserProfile.GetChampionsRwdCanReceivePopPageShow(activeSeasonCfgItem.SeasonId))
                                {
                                    if (ProfileMgr.ChampionsLeagueProfile.SeasonRank > 0)
                                    {
                                        PageMgr.ShowPopPage("PopPage_ChampionsRewardShow",
                                            PageParam.Hash("seasonRank", ProfileMgr.ChampionsLeagueProfile.SeasonRank, "isReceive", true));
                                    }
                                }
                            }
                        }
                    }
                }
                else if (cmd.Equals("SubsGroupBattleAgain_CL", StringComparison.OrdinalIgnoreCase))
                {
                    // Resubscribes on server request; the task is not awaited and its result is
                    // used only through UpdateGroups on success.
                    SubsBattleGroups();
                }
                else if (cmd.Equals("ClearAllGroupBattle_CL", StringComparison.OrdinalIgnoreCase))
                {
                    // Empties the list only; CurrentCLGroup and the player caches are left as they
                    // are.
                    CLGroups.Clear();
                    GroupUpdate();
                }
                else if (cmd.Equals("SyncChampionsLeagueCfgData", StringComparison.OrdinalIgnoreCase))
                {
                    // Reloads the league config from the pushed content only for this client's
                    // hashed host and only while the sync flag is on.
                    if (EnableSyncChampionsLeagueCfgData && (string) dict["host"] == UserProfile.Inst.HostNameMd5)
                        CfgDataCollection.GetChampionsLeagueCfgData().LoadConfig((string) dict["content"]);
                }
                else if (cmd.Equals("RefreshSquad", StringComparison.OrdinalIgnoreCase))
                {
                    ProfileMgr.AnniversarySquadProfile.UpdateSquadInfo();
                }
            }
        }

        /// <summary>
        /// Runs when the two-second timer elapses; it restores cancelling for the current match
        /// group and drops the timer reference.
        /// </summary>
        private void UnfreezeCancelable(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (CurrentGroup != null) CurrentGroup.Cancelable = true;
            _timer = null;
        }

        /// <summary>
        /// All group state is cleared before handlers run, so a later reconnect rebuilds it from
        /// the server.
        /// </summary>
        private void OnDisconnected()
        {
            Clear();
            if (OnDisconnectEvent != null) OnDisconnectEvent();
        }
        
        /// <summary>
        /// Resubscribes without waiting, and inside Level2 also checks for an unfinished battle to
        /// rejoin.
        /// </summary>
        private void OnReconnected()
        {
            SubsBattleGroups();
            if (Level2.Exist())
            {
                CheckGroup();
            }
        }

        /// <summary>
        /// Merges one group from a join reply: a parsed group is inserted or replaced by Id;
        /// otherwise the value is read as a group id string and that entry is removed, and any
        /// other value leaves the list unchanged. The list event fires whenever the key exists.
        /// </summary>
        private void UpdateGroup(IDictionary<string, object> commandResult, string rawData)
        {
            if (commandResult.ContainsKey("group"))
            {
                var group = CLGroup.FromDictionary(commandResult["group"] as Dictionary<string, object>);
                if (group != null)
                {
                    CLGroups[group.Id] = group;
                    AddUserNameAndAvatar2Cache(CLGroups[group.Id]);
                }
                else
                {
                    var id = commandResult["group"] as string;
                    if (id != null)
                    {
                        CLGroups.Remove(id);
                    }
                }

                GroupListUpdate();
            }
        }

        /// <summary>
        /// Resets the list, caches and both current groups without raising any event;
        /// OnDisconnected raises its own afterwards.
        /// </summary>
        void Clear()
        {
            CLGroups.Clear();
            ClearUserNameAndAvatarCache();
            CurrentGroup = null;
            CurrentCLGroup = null;
        }

        /// <summary>
        /// Upserts the attacker and defender into all three caches, last write wins. If both ids
        /// are equal, names and avatars end up with the defender's values but the team id with the
        /// attacker's, since team ids are written in the opposite order.
        /// </summary>
        void AddUserNameAndAvatar2Cache(CLGroup group)
        {
            if (!allUserAvatars.ContainsKey(group.Attacker))
            {
                allUserAvatars.Add(group.Attacker, group.AttackerAvatar);
            }
            else
            {
                allUserAvatars[group.Attacker] = group.AttackerAvatar;
            }
            
            if (!allUserNames.ContainsKey(group.Attacker))
            {
                allUserNames.Add(group.Attacker, group.AttackerName);
            }
            else
            {
                allUserNames[group.Attacker] = group.AttackerName;
            }
            
            if (!allUserAvatars.ContainsKey(group.Defender))
            {
                allUserAvatars.Add(group.Defender, group.DefenderAvatar);
            }
            else
            {
                allUserAvatars[group.Defender] = group.DefenderAvatar;
            }
            
            if (!allUserNames.ContainsKey(group.Defender))
            {
                allUserNames.Add(group.Defender, group.DefenderName);
            }
            else
            {
                allUserNames[group.Defender] = group.DefenderName;
            }
            
            if (!allUserTeamIds.ContainsKey(group.Defender))
            {
                allUserTeamIds.Add(group.Defender, group.DefenderTeamId);
            }
            else
            {
                allUserTeamIds[group.Defender] = group.DefenderTeamId;
            }
            
            if (!allUserTeamIds.ContainsKey(group.Attacker))
            {
                allUserTeamIds.Add(group.Attacker, group.AttackerTeamId);
            }
            else
            {
                allUserTeamIds[group.Attacker] = group.AttackerTeamId;
            }
            
        }
        void ClearUserNameAndAvatarCache()
        {
            allUserAvatars.Clear();
            allUserNames.Clear();
            allUserTeamIds.Clear();
        }

        /// <summary>
        /// Refuses when the player already has a match group or a battle group. The caller's extra
        /// dictionary is filled in place, and these keys overwrite whatever the caller put under
        /// the same names.
        /// </summary>
        private async Task<CommandResult> CreateGroup(string groupId, 
            Base.EF5.GameMode gameMode, 
            Base.EF5.ActMode actMode, 
            Dictionary<string, object> actorProperty,
            Dictionary<string, object> extra)
        {
            if (CurrentGroup != null)
            {
                return new CommandResult(-1, "已在群组中");
            }
            if (CurrentCLGroup != null)
            {
                return new CommandResult(-1, "已在群组中");
            }
            if (extra == null) extra = new Dictionary<string, object>();
            extra["gid"] = groupId;
            extra["lobby"] = LobbyName;
            extra["host"] = UserProfile.Inst.HostNameMd5;
            extra["gameMode"] = (int) gameMode;
            extra["actMode"] = (int) actMode;
            extra["region"] = GameFramework.GameConfig.Region.ToString();
            extra["gameVersion"] = GameFramework.GameConfig.Version;
            extra["actorProperty"] = actorProperty;
            // createOnly defaults to true, which sends CreateGroup_CL; a caller that sets it to
            // false gets JoinOrCreateGroup_CL. The flag itself is sent along with the other
            // extras.
            var createOnly = extra.Get("createOnly", true);
            var commandResult = await RealtimeMgr.Inst.Realtime.RunCommandAsync(createOnly ? "CreateGroup_CL": "JoinOrCreateGroup_CL", extra);
           
            if (commandResult.Success)
            {
                // A reply that cannot be parsed is only logged, so the result still reports
                // success while CurrentGroup may remain null.
                try
                {
                    CurrentGroup= Group.FromDictionary(commandResult["group"] as Dictionary<string, object>);
        
                    GroupUpdate();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            
            return commandResult;
        }


        /// <summary>
        /// Matchmaking is started only after the group was created; otherwise the create or login
        /// failure is returned unchanged.
        /// </summary>
        public async Task<CommandResult> LoginAndCreateGroupAndStart(string groupId, Base.EF5.GameMode gameMode, Base.EF5.ActMode actMode,
            Dictionary<string, object> actorProperty,
            Dictionary<string, object> extra = null)
        {
            var commandResult = await LoginAndCreateGroup( groupId, gameMode, actMode, actorProperty, extra);
            if (commandResult.Success)
            {
                return await StartMatch();
            }
            return commandResult;
        }


        /// <summary>
        /// Unlike the subscribe and join paths, this logs in through RealtimeMgr.Inst directly and
        /// returns the real login code on failure.
        /// </summary>
        public async Task<CommandResult> LoginAndCreateGroup(string groupId,Base.EF5.GameMode gameMode, Base.EF5.ActMode actMode,
            Dictionary<string, object> actorProperty,
            Dictionary<string, object> extra)
        {
            if (RealtimeMgr.Inst.IsLogin)
            {
                return await CreateGroup(groupId, gameMode, actMode, actorProperty, extra);
            }
            else
            {
                var code = await RealtimeMgr.Inst.LoginClientAsync(RealtimeMgr.Inst.ClientId);

                if (code == 0)
                {
                    return await CreateGroup(groupId, gameMode, actMode, actorProperty, extra);
                }
                return new CommandResult(code, "未连接上");
            }
        }

        /// <summary>
        /// On success the reply updates CurrentGroup in place, so this must run only while a match
        /// group exists or the update throws.
        /// </summary>
        public async Task<CommandResult> StartMatch()
        {
            var commandResult = await RealtimeMgr.Inst.Realtime.RunCommandAsync("StartMatch_CL");
            
            if (commandResult.Success)
            {
                CurrentGroup.UpdateFrom(commandResult["group"] as Dictionary<string, object>);

                GroupUpdate();
            }
            
            return commandResult;
        }

       

        /// <summary>
        /// Sends a cancel only while a match group exists, cancelling is not frozen and no match
        /// has started; the reply updates the group but raises no event.
        /// </summary>
        public void CancelMatch()
        {
            if (CurrentGroup != null && CurrentGroup.Cancelable && !CurrentGroup.MatchSuccess)
            {
                RealtimeMgr.Inst.Realtime.RunCommandAsync("cancelMatch").OnCommandSuccess((t) =>
                {
                    CurrentGroup.UpdateFrom((Dictionary<string, object>) t["group"]);
                });
            }
        }

      
        /// <summary>
        /// Same login-then-act pattern as subscribing, with a failed login turned into code -1.
        /// </summary>
        public async  Task<CommandResult> LoginAndJoinGroup(string groupId, Dictionary<string, object> actorProperty)
        {
            if (RealtimeMgr.Inst.IsLogin)
            {
                
                return await JoinGroup(groupId, actorProperty);
            }
            else
            {
                var code = await RealtimeMgr.Inst.Realtime.LoginClientAsync(RealtimeMgr.Inst.ClientId);

                if (code == 0)
                {
                    return await JoinGroup(groupId, actorProperty);
                }
                return new CommandResult(-1, "未连接上");
            }
        }

        /// <summary>
        /// On success the returned group goes into CLGroups through UpdateGroup; CurrentCLGroup is
        /// not set here but by JoinChampionsLeagueBattleGroup.
        /// </summary>
        private async Task<CommandResult> JoinGroup(string groupId, Dictionary<string, object> actorProperty)
        {
            var props = new Dictionary<string, object>(3)
            {
                {"gid", groupId},
                {"actorProperty", actorProperty}
            };
            var commandResult = await RealtimeMgr.Inst.Realtime.RunCommandAsync("JoinGroup_CL", props);

            if (commandResult.Success)
            {
                UpdateGroup(commandResult, commandResult.RawData);
            }
            
            return commandResult;
        }


        /// <summary>
        /// forBattle is true when PrepareStartGame leaves before entering a room. A reply without a
        /// group means the player is out of both groups; a remaining group is routed by its
        /// gameMode.
        /// </summary>
        public async Task<CommandResult> LeaveGroup(bool forBattle = false)
        {
            var commandResult = await RealtimeMgr.Inst.Realtime.RunCommandAsync("LeaveGroup_CL", new Dictionary<string, object>(1)
            {
                {"forBattle", forBattle}
            });
            
            if (commandResult.Success)
            {
                var groupDic = commandResult["group"] as Dictionary<string, object>;
                if (groupDic == null)
                {
                    CurrentGroup = null;
                    CurrentCLGroup = null;
                    if (OnLeaveGroupEvent != null) OnLeaveGroupEvent();
                }
                else
                {
                    var gameMode = groupDic.Get("gameMode", 0);
                    // Only the classic league mode counts as a match group; any other game mode,
                    // including a missing one read as 0, is treated as a battle group.
                    if (gameMode == (int)Base.EF5.GameMode.ChampionsLeagueClassic)
                    {
                        if (CurrentGroup == null)
                        {
                            CurrentGroup = Group.FromDictionary(groupDic);
                        }
                        else
                        {
                            CurrentGroup.UpdateFrom(groupDic);
                        }
                    }
                    else
                    {
                        if (CurrentCLGroup == null)
                        {
                            // A battle group built here is a separate object and is not added to
                            // CLGroups.
                            CurrentCLGroup = CLGroup.FromDictionary(groupDic);
                        }
                        else
                        {
                            CurrentCLGroup.UpdateFrom(groupDic);
                        }
                    }
                    
                    
                    GroupUpdate();
                }
            }
            else
            {
                // A failure with "GroupNotExist" is treated as a completed leave so local state
                // does not point at a vanished group.
                if (commandResult.ErrorMsg.Equals("GroupNotExist"))
                {
                    //群组不存在
                    CurrentGroup = null;
                    CurrentCLGroup = null;
                    if (OnLeaveGroupEvent != null) OnLeaveGroupEvent();
                }
            }
            
            return commandResult;
        }


        /// <summary>
        /// On success this updates CurrentGroup in place, so it needs an existing match group;
        /// ChangePlane relies on it.
        /// </summary>
        public async  Task<CommandResult> UpdateActorProperty(Dictionary<string, object> actorProperty)
        {
            var commandResult = await RealtimeMgr.Inst.Realtime.RunCommandAsync("updateActorProperty_CL", new Dictionary<string, object>()
            {
                {"actorProperty", actorProperty}
            });
            if (commandResult.Success)
            {
                CurrentGroup.UpdateFrom((Dictionary<string, object>) commandResult["group"]);
                GroupUpdate();
            }
            
            return commandResult;
        }


        /// <summary>
        /// Same shape as UpdateActorProperty but sends group-level properties, and it also requires
        /// CurrentGroup on success.
        /// </summary>
        private async  Task<CommandResult> UpdateGroupProperty(Dictionary<string, object> property)
        {
            var commandResult = await RealtimeMgr.Inst.Realtime.RunCommandAsync("updateGroupProperty", new Dictionary<string, object>()
            {
                {"groupProperty", property}
            });
            if (commandResult.Success)
            {
                CurrentGroup.UpdateFrom((Dictionary<string, object>) commandResult["group"]);

                GroupUpdate();
            }
            
            return commandResult;
        }


        


        /// <summary>
        /// Resets the room manager, leaves any group for battle without waiting and records server,
        /// room and expiry, then joins or creates the Photon room. If the versus page is open,
        /// battlefield loading is held back.
        /// </summary>
        void PrepareStartGame(string server, string roomName, string roomData, long expireAt, string groupId, bool encrypt, bool needLogout = false)
        {
            MonoSingletonAC<GameRoomMgr>.Inst.Reset();
            if (CurrentGroup != null || CurrentCLGroup != null)
            {
                LeaveGroup(true);
                PhotonHelper.SaveLastRoom(server, roomName, expireAt);
            }

            if (PageMgr.IsPageActive("PopPage_Versus"))
            {
                MonoSingletonAC<GameRoomMgr>.Inst.SetCanLoadBattlefield(false);
            }

            PhotonHelper.JoinOrCreateRoom(server, roomName, roomData, encrypt).OnCommandCompleted((t) =>
            {
                // On a failed join the group page is told not to load the battle scene, and the
                // disconnect page opens with the needLogout flag, false unless a caller passes
                // true.
                if (!t)
                {
                    if (PageMgr.IsPageActive("Social_Group"))
                    {
                        FindObjectOfType<Social_Group>().WillLoadBattleScene = false;
                    }

                    PageHepler.ShowPhotonDisconnectPage(needLogout);
                }
            });
        }

        /// <summary>
        /// Fire-and-forget readiness report for the given group id; the result is not read.
        /// </summary>
        void ReayToStart(string gid)
        {
            RealtimeMgr.Inst.Realtime.RunCommand("ReadyToStart_CL", new Dictionary<string, object>(1)
            {
                {"gid", gid}
            });
        }
        
        /// <summary>
        /// groupId is always null at the check below, so each call creates a new group named by a
        /// 32-hex-digit GUID without hyphens; the actor properties come from the currently equipped
        /// weapons.
        /// </summary>
        public static async Task<CommandResult> GroupAutoMatch(Base.EF5.GameMode gameMode, string plane, string eggPlaneCode)
        {
            string groupId = null;
            var activeCannon = ProfileMgr.WeaponProfile.ActiveCannon;
            var activeMissile = ProfileMgr.WeaponProfile.ActiveMissile;
            var activeBomb = ProfileMgr.WeaponProfile.ActiveBomb;
            var actorProperties = GroupUtils.GetPlayerProperties(0, plane, eggPlaneCode, 
                activeCannon,
                activeMissile,
                activeBomb, 
                gameMode, 
                Base.EF5.ActMode.Play);

            if (string.IsNullOrEmpty(groupId))
            {
                groupId = Guid.NewGuid().ToString("N");
            }
            
            var extraProps = new Dictionary<string, object>();
            extraProps["region"] = GameFramework.GameConfig.Region.ToString();
            // Input stays blocked for the whole login, create and start sequence. If that sequence
            // throws, input is still turned back on.
            PageHepler.InputEnabled = false;
            try
            {
                var commandResult = await Inst.LoginAndCreateGroupAndStart(groupId, gameMode, Base.EF5.ActMode.Play,actorProperties, extraProps);
                return commandResult;
            }
            finally
            {
                PageHepler.InputEnabled = true;
            }
        }

        /// <summary>
        /// Returns the first group, in dictionary enumeration order, that is in Prepare or
        /// Indeterminacy, passes CanJoin(0) and has a battle time later than server time; null if
        /// none.
        /// </summary>
        public CLGroup GetCurrentPrepareGroup()
        {
            foreach (var pair in CLGroups)
            {
                var group = pair.Value;
                if (group.GroupState == ChampionsLeague_GroupState.Prepare
                    || group.GroupState == ChampionsLeague_GroupState.Indeterminacy)
                {
                    if (group.CanJoin(0))
                    {
                        if (group.BattleTime > TimeManager.Inst.ServerTimestamp)
                        {
                            return group;
                        }
                    }
                }
            }

            return null;
        }
        
        /// <summary>
        /// Picks the settled group whose battle time lies in the past and is closest to now, e.g.
        /// now 1000 and battle times 900 and 950 give gaps 100 and 50, so the 950 group wins; ties
        /// keep the first found.
        /// </summary>
        public CLGroup GetLastGroupNearNow()
        {
            // Starting at Int32.MaxValue means a gap at or above that value is never chosen.
            double minDiff = Int32.MaxValue;
            CLGroup minGroup = null;
            foreach (var pair in CLGroups)
            {
                var group = pair.Value;
                if (group.GroupState != ChampionsLeague_GroupState.Prepare && group.GroupState != ChampionsLeague_GroupState.Indeterminacy)
                {
                    //已经比赛完毕了
                    if (group.BattleTime < TimeManager.Inst.ServerTimestamp)
                    {
                        var differ = TimeManager.Inst.ServerTimestamp - group.BattleTime;
                        if (differ < minDiff)
                        {
                            minDiff = differ;
                            minGroup = group;
                        }
                    }
                }
            }

            return minGroup;
        }
        
        /// <summary>
        /// Returns the group type of the first joinable group whose type is ordered at or below
        /// GroupCompetition_D, or Null when there is none.
        /// </summary>
        public ChampionsLeague_GroupType GetMeGroupCompetitionGroupId()
        {
            foreach (var pair in CLGroups)
            {
                var group = pair.Value;
                if (group.CanJoin(0))
                {
                    if (group.GroupId <= ChampionsLeague_GroupType.GroupCompetition_D)
                    {
                        return group.GroupId;
                    }
                }
            }

            return ChampionsLeague_GroupType.Null;
        }
        
        
        /// <summary>
        /// Validates the season and plane before joining. A chosen plane above the season's
        /// category cap is cleared and the current plane is used; if that too exceeds the cap, a
        /// tip is shown and nothing is sent.
        /// </summary>
        public static void JoinChampionsLeagueBattleGroup(string groupId, Base.EF5.GameMode gameMode)
        {
            var activeSeasonItem = CfgDataCollection.GetChampionsLeagueCfgData().CheckActiveSeason();
            if (activeSeasonItem == null) return;
            
            var choosePlane = ProfileMgr.LocalUserProfile.GetChoosePlane_ChampionsLeague(gameMode);
            var plane = PlaneCodeMgr.GetRealPlaneCode(choosePlane, out var eggPlaneCode);
            if (!string.IsNullOrEmpty(plane))
            {
                if (CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(plane) > activeSeasonItem.MaxUsePlaneCategory)
                {
                    plane = string.Empty;
                    ProfileMgr.LocalUserProfile.SetChoosePlane_ChampionsLeague(gameMode, "");
                }
            }
            //切换飞机时由世纪争霸赛事配置中配置的最大飞机等级来修正
            var fixPlane = ProfileMgr.PlaneProfile.CurrentPlane;
            // This line must run before the next, because it tests the plane still empty after the
            // cap check, choosing the egg plane of the fallback plane only in that case.
            eggPlaneCode = string.IsNullOrEmpty(plane) ? ProfileMgr.LocalUserProfile.GetEggPlane(fixPlane) : eggPlaneCode;
            plane = string.IsNullOrEmpty(plane) ? fixPlane : plane;
          
            if (CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(plane) > activeSeasonItem.MaxUsePlaneCategory)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("PlaneClassNotCorrect", activeSeasonItem.MaxUsePlaneCategory));
                return;
            }
           
            var activeCannon = ProfileMgr.WeaponProfile.ActiveCannon;
            var activeMissile = ProfileMgr.WeaponProfile.ActiveMissile;
            var activeBomb = ProfileMgr.WeaponProfile.ActiveBomb;
            var actorProperties = GroupUtils.GetPlayerProperties(0, plane, eggPlaneCode,
                activeCannon,
                activeMissile,
                activeBomb, 
                gameMode,
                Base.EF5.ActMode.Play);


            // The reputation check comes after the properties are built, so a failed check simply
            // returns with no request sent.
            if (!PageHepler.CheckReputation()) return;

            Inst.LoginAndJoinGroup(groupId, actorProperties).OnCommandComplete((t) =>
            {
                if (!t.Success)
                {
                    // Codes 2 and 3 map to their own tips; other failures return silently.
                    if (t.Code == 2)
                    {
                        MonoSingletonAC<TipsMgr>.Inst.Create("JoinRoomFailedTip2");
                    }
                    else if (t.Code == 3)
                    {
                        MonoSingletonAC<TipsMgr>.Inst.Create("JoinRoomFailedTip1");
                    }

                    return;
                }
             
                
                // The join reply has already been merged into CLGroups, so the current battle
                // group is taken from there when present before the versus page opens with
                // AutoStart.
                if (Inst.CLGroups.ContainsKey(groupId))
                {
                    Inst.CurrentCLGroup = Inst.CLGroups[groupId];
                }
                PageMgr.ShowBasePage("PopPage_Versus", PageParam.Hash("AutoStart", true, "ChampionsLeagueGroupType" ,BattleGroupType));
            });
        }
        
        /// <summary>
        /// Checks for an unfinished league battle during group or finals phases. Returns true only
        /// when both the Photon rejoin and the join-or-create fallback fail and the disconnect page
        /// was shown; a successful rejoin also returns false.
        /// </summary>
        public static async Task<bool> CheckGroup()
        {
            var activeSeasonItem = CfgDataCollection.GetChampionsLeagueCfgData().CheckActiveSeason();
            if (activeSeasonItem == null) return false;


            if (!activeSeasonItem.IsInGroupCompetition()
            && !activeSeasonItem.IsInFinalsCompetition()) return false;
            
            var commandResult = await RealtimeMgr.Inst.Realtime.RunCommandAsync("GetCLBGroup");
            if (commandResult.Success)
            {
                if (commandResult.ContainsKey("group"))
                {
                    var currentGroup = CLGroup.FromDictionary(commandResult["group"] as Dictionary<string, object>);

                    if (currentGroup != null && currentGroup.RoomId != null)
                    {
                        var jsonRpcResult = await ProfileMgr.ChampionsLeagueProfile.CheckBattleUnFinish(currentGroup.BattleId);
                        if (jsonRpcResult.Success)
                        {
                            if (jsonRpcResult.Get("ChampionsCheckBattleUnFinish", false))
                            {
                                // The active scene name is stored on the local Photon player
                                // before rejoining the room.
                                var localPlayer = PhotonNetwork.LocalPlayer;
                                var hash = new ExitGames.Client.Photon.Hashtable();
                                hash.Add("CurrentScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                                localPlayer.SetCustomProperties(hash);
                                
                                var ret = await PhotonClient.ConnectToPhotonAndRejoinRoomAsync(currentGroup.PhotonAddress,
                                    PhotonHelper.Port, currentGroup.RoomId, false);
                                if (!ret)
                                {
                                    if (!await PhotonHelper.JoinOrCreateRoom(currentGroup.PhotonAddress, currentGroup.RoomId,
                                        currentGroup.RoomData, true))
                                    {
                                        PageHepler.ShowPhotonDisconnectPage(true);
                                        return true;
                                    }    
                                }
                                
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Sends the new plane, egg plane and the active cannon and missile under numeric actor
        /// property keys; it goes through UpdateActorProperty, so a match group must exist.
        /// </summary>
        public Task<CommandResult> ChangePlane(string newPlaneCode, string eggPlaneCode)
        {
            var changePlaneProp = new Dictionary<string, object>
            {
                {"149", newPlaneCode},
                {"56", eggPlaneCode},
                {"189", ProfileMgr.WeaponProfile.ActiveCannon},
                {"190", ProfileMgr.WeaponProfile.ActiveMissile}
            };
            return UpdateActorProperty(changePlaneProp);
        }

        /// <summary>
        /// True only when the player has a match group, a season is active and the current time is
        /// outside the finalization battle window for today's joined battle index; the out index is
        /// not used.
        /// </summary>
        public bool CheckInChampionsLeagueFinalizationAndOutOfBattleTime()
        {
            if (CurrentGroup != null)
            {
                var activeSeasonItem = CfgDataCollection.GetChampionsLeagueCfgData().CheckActiveSeason();
                var index = 0;
                if (activeSeasonItem != null && 
                    !activeSeasonItem.IsInFinalizationBattleTime(out index, ProfileMgr.ChampionsLeagueProfile.TodayJoinedBattleIndex))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Finds the championship group whose Stage ends in decimal digit 3, e.g. 23 matches and 21
        /// does not; null if none.
        /// </summary>
        public CLGroup GetChampionshipsGroup()
        {
            foreach (var pair in CLGroups)
            {
                var group = pair.Value;
                if (group.GroupId == ChampionsLeague_GroupType.FinalsCompetition_Championships)
                {
                    if (group.Stage % 10 == 3)
                    {
                        return group;
                    }
                }
            }

            return null;
        }
        
        
        
        /// <summary>
        /// Linear search returning the first group with the given battle id, or null.
        /// </summary>
        public CLGroup GetCLGroupByBattleId(int battleId)
        {
            foreach (var pair in CLGroups)
            {
                    var group = pair.Value;
                    if (group.BattleId == battleId)
                    {
                        return group;
                    }

                
            }

            return null;
        }

        /// <summary>
        /// Same search as GetChampionshipsGroup but for the third-place match.
        /// </summary>
        public CLGroup GetThirdWinnerChampionshipsGroup()
        {
            foreach (var pair in CLGroups)
            {
                var group = pair.Value;
                if (group.GroupId == ChampionsLeague_GroupType.FinalsCompetition_ThirdMatch)
                {
                    if (group.Stage % 10 == 3)
                    {
                        return group;
                    }
                }
            }

            return null;
        }
        
        
        
        /// <summary>
        /// Collects distinct positive attacker and defender ids from GroupCompetition824 groups
        /// whose Stage ends in 3, in order of first appearance.
        /// </summary>
        public List<int> GetRankIn32Players()
        {
            var rankList = new List<int>();
            foreach (var pair in CLGroups)
            {
                var key = pair.Key;
                var group = pair.Value;

                if (group.StageType == ChampionsLeague_StageType.GroupCompetition824 && group.Stage % 10 == 3)
                {
                    if (!rankList.Contains(group.Attacker) && group.Attacker > 0)
                    {
                        rankList.Add(group.Attacker);
                    }

                    if (!rankList.Contains(group.Defender) && group.Defender > 0)
                    {
                        rankList.Add(group.Defender);
                    }
                }
            }

            return rankList;
        }

        /// <summary>
        /// General filter: groups of the given stage type whose Stage modulo 10 equals
        /// stageRemainder, default 1, limited to one group type unless groupIndex is Null.
        /// </summary>
        public List<CLGroup> GetGroupCompetitionRankIn8Players(ChampionsLeague_StageType stageType,ChampionsLeague_GroupType groupIndex, int stageRemainder = 1)
        {
            var rankList = new List<CLGroup>();
            foreach (var pair in CLGroups)
            {
                var key = pair.Key;
                var group = pair.Value;

                if (group.StageType == stageType && group.Stage % 10 == stageRemainder)
                {
                    if (groupIndex == ChampionsLeague_GroupType.Null || group.GroupId == groupIndex)
                    {
                        rankList.Add(group);    
                    }
                    
                }
            }

            return rankList;
        }
        
        /// <summary>
        /// Collects distinct winner ids of finished GroupCompetition824 groups whose Stage ends in
        /// 3; unlike GetRankIn32Players, no id filter is applied.
        /// </summary>
        public List<int> GetRankIn16Players()
        {
            var rankList = new List<int>();
            foreach (var pair in CLGroups)
            {
                var key = pair.Key;
                var group = pair.Value;

                if (group.StageType == ChampionsLeague_StageType.GroupCompetition824 && group.Stage % 10 == 3 && group.IsBattleFinished)
                {
                    if (!rankList.Contains(group.Winner))
                    {
                        rankList.Add(group.Winner);
                    }
                }
            }

            return rankList;
        }
        
        /// <summary>
        /// Returns GroupCompetition422 groups whose Stage ends in 3, finished or not.
        /// </summary>
        public List<CLGroup> GetRankIn8Groups()
        {
            var rankList = new List<CLGroup>();
            foreach (var pair in CLGroups)
            {
                var key = pair.Key;
                var group = pair.Value;

                if (group.StageType == ChampionsLeague_StageType.GroupCompetition422 && group.Stage % 10 == 3 && !rankList.Contains(group)
                  )
                {
                    
                    rankList.Add(group);
                 
                }
            }

            return rankList;
        }
        
        /// <summary>
        /// Returns finals 8-to-4 groups whose Stage ends in 3.
        /// </summary>
        public List<CLGroup> GetFinalsRankIn8Groups()
        {
            var rankList = new List<CLGroup>();
            foreach (var pair in CLGroups)
            {
                var key = pair.Key;
                var group = pair.Value;

                if (group.GroupId == ChampionsLeague_GroupType.FinalsCompetition_824 && group.Stage % 10 == 3 && !rankList.Contains(group)
                )
                {
                    
                    rankList.Add(group);
                 
                }
            }

            return rankList;
        }
        
        /// <summary>
        /// Returns finals 4-to-2 groups whose Stage ends in 3.
        /// </summary>
        public List<CLGroup> GetFinalsRankIn4Groups()
        {
            var rankList = new List<CLGroup>();
            foreach (var pair in CLGroups)
            {
                var key = pair.Key;
                var group = pair.Value;

                if (group.GroupId == ChampionsLeague_GroupType.FinalsCompetition_422 && group.Stage % 10 == 3 && !rankList.Contains(group)
                )
                {
                    
                    rankList.Add(group);
                 
                }
            }

            return rankList;
        }

        /// <summary>
        /// Like GetRankIn8Groups but keeps only finished battles.
        /// </summary>
        public List<CLGroup> GetRankIn8Players()
        {
            var rankList = new List<CLGroup>();
            foreach (var pair in CLGroups)
            {
                var key = pair.Key;
                var group = pair.Value;

                if (group.StageType == ChampionsLeague_StageType.GroupCompetition422 && group.Stage % 10 == 3 &&
                    group.IsBattleFinished && !rankList.Contains(group))
                {
                    rankList.Add(group);
                }
            }

            return rankList;
        }
        

        /// <summary>
        /// Reads the name cache filled by group updates; an unknown id, or one cleared by a reload
        /// or disconnect, yields an empty string.
        /// </summary>
        public string GetPlayerName(int playerId)
        {
            if (!allUserNames.ContainsKey(playerId))
            {
                return "";
            }

            return allUserNames[playerId];
        }
        
        /// <summary>
        /// Same lookup against the avatar cache, with an empty string for unknown ids.
        /// </summary>
        public string GetPlayerAvatar(int playerId)
        {
            if (!allUserAvatars.ContainsKey(playerId))
            {
                return "";
            }

            return allUserAvatars[playerId];
        }
        /// <summary>
        /// Unknown ids yield team id 0.
        /// </summary>
        public int GetPlayerTeamId(int playerId)
        {
            if (!allUserTeamIds.ContainsKey(playerId))
            {
                return 0;
            }

            return allUserTeamIds[playerId];
        }
    }
}
