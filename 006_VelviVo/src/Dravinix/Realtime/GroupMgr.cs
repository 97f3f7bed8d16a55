/*
 * Keeps the client's view of lobby groups and of the one group the local player is in. Two paths
 * feed it: commands pushed by the realtime server through RealtimeMgr.OnCommandReceived, and
 * replies to commands this class sends with RunCommandAsync. Both paths end by writing
 * CurrentGroup or the _groups dictionary and raising static events for listeners. Static helpers
 * build player properties from the plane and weapon profiles, then go through Login* methods that
 * log in only when needed before creating or joining. A pushed StartGame command leaves the group
 * and joins the Photon room it names. A disconnect wipes group state, and a reconnect restores the
 * lobby subscription.
 */
using ExitGames.Client.Photon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using UnityEngine;
using Dravinix.Base.EF5;
using Dravinix.CfgData;
using VelviVo;
using Dravinix;
using Dravinix.GameFramework;
using Photon;
using System.Threading.Tasks;
using Logger = Dravinix.RichDebug.Debug;

namespace Dravinix.Realtime
{
    public class GroupMgr : MonoSingleton<GroupMgr>
    {
        /// <summary>
        /// One-shot timer started on PrepareToStartGame. When it elapses, UnfreezeCancelable sets
        /// Cancelable back to true and nulls the field, so the next prepare builds a fresh timer;
        /// StartGame only stops it and keeps the instance.
        /// </summary>
        private Timer _timer;

        /// <summary>
        /// Set by a successful SubsGroup and cleared only by a successful UnSubs; a disconnect
        /// leaves it set, so OnReconnected knows to subscribe again.
        /// </summary>
        private bool _subsed;

        /// <summary>
        /// Raised after UpdateDisplayGroups rebuilds the list and after UnSubs empties it.
        /// </summary>
        public static event Action OnGroupListUpdateEvent;
        
        /// <summary>
        /// Raised through GroupUpdate whenever CurrentGroup is created, merged or cleared by a push
        /// or a successful command reply.
        /// </summary>
        public static event Action OnGroupUpdateEvent;

        /// <summary>
        /// Raised after OnDisconnected has already cleared all group state, so handlers see empty
        /// lists and a null CurrentGroup.
        /// </summary>
        public static event Action OnDisconnectEvent;

        /// <summary>
        /// Arguments are the sender name, which is null when the chat dictionary has no "n" key,
        /// and the "c" content.
        /// </summary>
        public static event Action<string, string> OnChatEvent;

        /// <summary>
        /// Raised when LeaveGroup, CloseGroup or LeaveSpectator succeed with a reply that holds no
        /// group dictionary, after CurrentGroup is set to null.
        /// </summary>
        public static event Action OnLeaveGroupEvent;

        /// <summary>
        /// Replaced by a new sorted list on each UpdateDisplayGroups, but cleared in place by Clear
        /// and UnSubs, so a caller holding an older reference keeps stale entries after a rebuild.
        /// </summary>
        public List<DisplayGroup> DisplayGroups = new List<DisplayGroup>();

        /// <summary>
        /// Keyed by group id: delta pushes use the key sent by the server, while full lists use
        /// each DisplayGroup's Id.
        /// </summary>
        private Dictionary<string, DisplayGroup> _groups = new Dictionary<string, DisplayGroup>();

        /// <summary>
        /// Sent as "lobby" by CreateGroup, SubsGroup and UnSubs; each reads the static value at
        /// call time.
        /// </summary>
        public static string LobbyName = "lobby";

        /// <summary>
        /// Null means the player is in no group; CreateGroup and JoinGroup refuse to run while it
        /// is set.
        /// </summary>
        [ShowInInspector(color: AttributeColor.Blue)]
        public Group CurrentGroup { get; private set; }

        /// <summary>
        /// The realtime connection's own server wins when it is non-empty; otherwise the address
        /// comes from PhotonServerCfg.
        /// </summary>
        public string DefaultPhotonServer
        {
            get
            {
                if (!string.IsNullOrEmpty(RealtimeMgr.Inst.Realtime.DefaultPhotonServer))
                {
                    return RealtimeMgr.Inst.Realtime.DefaultPhotonServer;
                }
                return PhotonServerCfg.GetServerAddress();
            }
        }

        /// <summary>
        /// Hooks the three realtime events; Release removes exactly these handlers.
        /// </summary>
        protected override void Construct()
        {
            RealtimeMgr.OnCommandReceived += ProcessCmdInMainThread;
            RealtimeMgr.OnDisconnectedEvent += OnDisconnected;
            RealtimeMgr.OnReconnectedEvent += OnReconnected;
        }

        /// <summary>
        /// UnSubs only sends the request, so its success callback can run after the handlers here
        /// are detached. Only the two list and group events are reset; the timer is stopped and
        /// dropped.
        /// </summary>
        protected override void Release()
        {
            UnSubs();
            RealtimeMgr.OnCommandReceived -= ProcessCmdInMainThread;
            RealtimeMgr.OnDisconnectedEvent -= OnDisconnected;
            RealtimeMgr.OnReconnectedEvent -= OnReconnected;
            OnGroupListUpdateEvent = null;
            OnGroupUpdateEvent = null;
            if (_timer!=null)
            {
                _timer.Stop();
                _timer=null;
            }
        }

        /// <summary>
        /// Shared by the push handler and every command reply that changes CurrentGroup, so
        /// listeners always run after the new state is stored.
        /// </summary>
        private void GroupUpdate()
        {
            if (OnGroupUpdateEvent != null)
            {
                OnGroupUpdateEvent();
            }
        }

        /// <summary>
        /// Dispatches on dict["cmd"], compared case-insensitively; the key must be present and hold
        /// a string or the indexer or cast throws. Commands not matched by any branch are ignored.
        /// </summary>
        private void ProcessCmdInMainThread(Dictionary<string, object> dict, string rawMsg)
        {
            string cmd = (string)dict["cmd"];
            if (cmd.Equals("UpdateDisplayGroups", StringComparison.OrdinalIgnoreCase))
            {
                UpdateDisplayGroups(dict);
            }
            else if (cmd.Equals("UpdateGroup", StringComparison.OrdinalIgnoreCase))
            {
                // Captured before the update, so a switch of AllowSpectator from true to false can
                // be detected once the new state is in place.
                bool oldAllowSpectator = CurrentGroup?.AllowSpectator ?? false;
                // A group dictionary means create or merge; any other value, such as null, means
                // the player is no longer in a group.
                if (dict["group"] is Dictionary<string, object> groupD)
                {
                    if (CurrentGroup == null)
                    {
                        CurrentGroup = Group.FromDictionary(groupD);
                    }
                    else
                    {
                        CurrentGroup.UpdateFrom(groupD);
                    }
                }
                else
                {
                    // The tip is chosen before CurrentGroup is cleared, because IsSpectator needs
                    // the old group; spectators and members get different tip keys.
                    var dismiss = dict.TryGetInt("dismiss");
                    if (dismiss == 1 && Level2.Exist())
                    {
                        TipsMgr.Inst.Create(CurrentGroup?.IsSpectator() == true ? "LeaderLeftTip" : "GroupDismissed");
                    }
                    CurrentGroup = null;
                }

                // Runs in both branches, so listeners hear about joins, merges and removals alike.
                GroupUpdate();

                // Example: old value true, new group has AllowSpectator false, local player not
                // the master, so the tip appears. If the group was cleared,
                // CurrentGroup?.AllowSpectator is null, which is not == false, so no tip is shown.
                if (CurrentGroup?.AllowSpectator == false && oldAllowSpectator && !IsMasterUser())
                {
                    TipsMgr.Inst.Create("RoomSpectateDisabledTip");
                }
            }
            else if (cmd.Equals("UpdateGroupChat", StringComparison.OrdinalIgnoreCase))
            {
                // Chat is dropped while not in a group or when nobody listens; a chat dictionary
                // without "c" makes the indexer throw.
                if (CurrentGroup != null && OnChatEvent != null)
                {
                    Dictionary<string, object> groupDict = dict["group"] as Dictionary<string, object>;
                    if (groupDict != null)
                    {
                        Dictionary<string, object> chatDict = groupDict["chat"] as Dictionary<string, object>;
                        if (chatDict != null)
                        {
                            OnChatEvent(chatDict.ContainsKey("n") ? ((string)chatDict["n"]) : null, (string)chatDict["c"]);
                        }
                    }
                }
            }
            else if (cmd.Equals("PrepareToStartGame", StringComparison.OrdinalIgnoreCase))
            {
                // Freezes cancelling, so CancelMatch does nothing, acknowledges with ReadyToStart
                // for the pushed gid, then starts the 2-second unfreeze timer.
                if (CurrentGroup != null)
                {
                    CurrentGroup.Cancelable = false;
                    string gid = (string)dict["gid"];
                    ReayToStart(gid);
                    // The timer is created when missing; AutoReset is off, so Elapsed fires once,
                    // 2000 ms after Start, unless StartGame stops it first.
                    if (_timer==null)
                    {
                        _timer=new Timer();
                        _timer.Interval=2000;
                        _timer.AutoReset=false;
                        _timer.Elapsed+=new ElapsedEventHandler(UnfreezeCancelable);
                    }
                    _timer.Start();
                }
                else
                {
                    // Only logs; no acknowledgement is sent and no timer starts when there is no
                    // current group.
                    Debug.LogError("匹配成功准备开始游戏了,但是当前群组为空");
                }
            }
            else if (cmd.Equals("KickedOut", StringComparison.OrdinalIgnoreCase))
            {
                TipsMgr.Inst.Create("KickedOutFromGroup");
            }
            else if (cmd.Equals("KickedOutCloseSpectate", StringComparison.OrdinalIgnoreCase))
            {
                TipsMgr.Inst.Create("观战位置已关闭，您已被系统移出");
            }
            else if (cmd.Equals("StartGame", StringComparison.OrdinalIgnoreCase))
            {
                // Stopping here keeps Cancelable false, because UnfreezeCancelable never runs for
                // this prepare.
                if (_timer != null)
                {
                    _timer.Stop();
                }

                // MatchSuccess also blocks CancelMatch. With no group here, a group held by
                // CLGroupMgr means the start belongs to that manager and is ignored.
                if (CurrentGroup != null)
                {
                    CurrentGroup.MatchSuccess = true;
                }
                else
                {
                    if (CLGroupMgr.Inst.CurrentGroup != null)
                        return;
                    if (CLGroupMgr.Inst.CurrentCLGroup != null)
                        return;
                }
                
                Logger.Log(dict.ToStringExt(), Color.red);
                // roomId, data and server are required string keys; the cast throws if one is
                // missing. expireAt is optional, defaults to 0 and must be a boxed long. groupId
                // and encrypt go through Get with defaults.
                string roomName = (string)dict["roomId"];
                string roomData = (string)dict["data"];
                string server = (string)dict["server"];
                long expireAt = 0L;
                if (dict.ContainsKey("expireAt"))
                {
                    expireAt = (long)dict["expireAt"]; 
                }
                string groupId = dict.Get<string>("groupId");
                bool encrypt = dict.Get("encrypt", false);
                // The pushed address is mapped through the reverse-proxy lookup before any join or
                // save uses it.
                server = ServerConfig.ServerUrl.GetReverseProxyUrl(server);
                PrepareStartGame(server, roomName, roomData, expireAt, groupId, encrypt);
            }
            else if (cmd.Equals("ReadyTip", StringComparison.OrdinalIgnoreCase))
            {
                // When the group page is open, the reminder shows as a bubble on its ready button;
                // otherwise a plain tip appears.
                if (PageMgr.IsPageActive("Social_Group"))
                {
                    var socialGroup = PageMgr.GetExistedPage("Social_Group") as Social_Group;
                    BubbleUnit.ShowBubble(socialGroup.BtnReadyTrans, PageParam.Hash(
                            "msg", LanguageManager.GetValue("CaptainReadyReminder"),
                            "bodySize", new Vector2(450, 150),
                            "bodyPosOffset", 23f,
                            "anchorOffset", new Vector2(-75, 0)), 
                        BubbleDirection.BBD_Down);
                }
                else
                {
                    TipsMgr.Inst.Create("CaptainBattleReminder");
                }
            }
        }

        /// <summary>
        /// Accepts two payload shapes under "groups". A dictionary is a delta: a null value removes
        /// that key, a known key is merged and an unknown one is added. A list is a full snapshot:
        /// _groups is cleared and refilled, and non-dictionary entries are skipped. Example: delta
        /// {"a": null, "b": {...}} with "a" cached removes "a" and adds or merges "b". Either way,
        /// and even when "groups" matches neither shape, the list is rebuilt and the event fires. A
        /// missing "groups" key throws at the first indexer.
        /// </summary>
        private void UpdateDisplayGroups(IDictionary<string, object> dict)
        {
            if (dict["groups"] is Dictionary<string, object> groupDicts)
            {
                foreach (var key in groupDicts.Keys)
                {
                    var groupO = groupDicts[key];
                    if (groupO == null)
                    {
                        _groups.Remove(key);
                    }
                    else
                    {
                        if (_groups.ContainsKey(key))
                        {
                            _groups[key].UpdateFrom((Dictionary<string,object>)groupO);
                        }
                        else
                        {
                            _groups.Add(key,DisplayGroup.FromDictionary((Dictionary<string, object>)groupO));
                        }
                    }
                }
            }

            if(dict["groups"] is List<object> groups)
            {
                _groups.Clear();
                foreach (var groupO in groups)
                {
                    if (groupO is Dictionary<string, object> groupD)
                    {
                        var dG = DisplayGroup.FromDictionary(groupD);
                        // Add throws if the snapshot holds two groups with the same Id.
                        _groups.Add(dG.Id, dG);
                    }
                }
            }

            // Rebuilt from all cached values after both shapes, then ordered by CreateAt with the
            // project's QuikSort extension.
            DisplayGroups = _groups.Values.ToList();
            DisplayGroups.QuikSort((g1, g2) => g1.CreateAt > g2.CreateAt);
            
            if (OnGroupListUpdateEvent != null)
            {
                OnGroupListUpdateEvent();
            }
        }

        /// <summary>
        /// Elapsed handler for the one-shot timer; nulling the field makes the next
        /// PrepareToStartGame create a new timer.
        /// </summary>
        private void UnfreezeCancelable(object sender, ElapsedEventArgs e)
        {
            if (CurrentGroup!=null)
                CurrentGroup.Cancelable=true;
            _timer = null;
        }

        /// <summary>
        /// Clear runs before the event, and _subsed is left as it was, so OnReconnected can
        /// subscribe again.
        /// </summary>
        private void OnDisconnected()
        {
            Clear();
            if(OnDisconnectEvent != null)
            {
                OnDisconnectEvent();                
            }
        }

        /// <summary>
        /// Only resubscribes; CurrentGroup stays null after the disconnect until the server pushes
        /// or a command sets it.
        /// </summary>
        private void OnReconnected()
        {
            if(_subsed)
            {
                SubsGroup();
            }
        }

        /// <summary>
        /// False when not in a group; otherwise compares the group's MasterCid with this client's
        /// id.
        /// </summary>
        public bool IsMasterUser()
        {
            return CurrentGroup != null && CurrentGroup.MasterCid == RealtimeMgr.Inst.ClientId;
        }
        
        /// <summary>
        /// Uses List.Contains, so matching follows DisplayGroup's equality.
        /// </summary>
        public bool ContainsGroup(DisplayGroup @group)
        {
            return DisplayGroups.Contains(@group);
        }

        /// <summary>
        /// Leaves _subsed, the timer and the ready-tip state untouched.
        /// </summary>
        private void Clear()
        {
            _groups.Clear();
            DisplayGroups.Clear();
            CurrentGroup = null;
        }

        /// <summary>
        /// Returns code -1 without sending when already in a group. The caller's extra dictionary
        /// is filled in place with group id, lobby, host hash, modes, region, version and actor
        /// properties. createOnly defaults to true and picks "CreateGroup"; false picks
        /// "JoinOrCreateGroup". A reply that fails to parse is logged, but the successful result is
        /// still returned with CurrentGroup possibly unchanged.
        /// </summary>
        async Task<CommandResult> CreateGroup(string groupId, GameMode gameMode, ActMode actMode, Dictionary<string, object> actorProperty, Dictionary<string, object> extra)
        {
            if (CurrentGroup != null)
            {
                return new CommandResult(-1, "已在群组中");
            }

            if(extra == null)
            {
                extra = new Dictionary<string, object>();
            }
            extra["gid"] = groupId;
            extra["lobby"] = LobbyName;
            extra["host"] = UserProfile.Inst.HostNameMd5;
            extra["gameMode"] = (int)gameMode;
            extra["actMode"] = (int)actMode;
            extra["region"] = GameConfig.Region.ToString();
            extra["gameVersion"] = GameConfig.Version;
            extra["actorProperty"] = actorProperty;


            // Example: Rematch puts createOnly false in extra, so this reads false and the
            // join-or-create command is sent.
            bool createOnly = extra.Get("createOnly", true);
                        
            CommandResult commandResult = await RealtimeMgr.Inst.Realtime.RunCommandAsync(createOnly ? "CreateGroup" : "JoinOrCreateGroup", extra);
            if(commandResult.Success)
            {
                try
                {
                    CurrentGroup = Group.FromDictionary(commandResult["group"] as Dictionary<string, object>);
                    GroupUpdate();
                }catch(Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return commandResult;
        }

        /// <summary>
        /// Starts the match only after the create succeeded and returns the StartMatch result; a
        /// failed create is returned as is.
        /// </summary>
        public async Task<CommandResult> LoginAndCreateGroupAndStart(string groupId, GameMode gameMode, ActMode actMode, Dictionary<string, object> actorProperty, Dictionary<string, object> extra = null)
        {
            CommandResult commandResult = await LoginAndCreateGroup(groupId, gameMode, actMode, actorProperty, extra);
            if (commandResult.Success)
            {
                return await StartMatch();
            }
            return commandResult;
        }
        
        /// <summary>
        /// LoginClientAsync reports success as 0; any other value is returned as the CommandResult
        /// code with a connection error message, and no create is tried.
        /// </summary>
        public async Task<CommandResult> LoginAndCreateGroup(string groupId, GameMode gameMode, ActMode actMode, Dictionary<string, object> actorProperty, Dictionary<string, object> extra)
        {
            if (RealtimeMgr.Inst.IsLogin)
            {
                return await CreateGroup(groupId, gameMode, actMode, actorProperty, extra);
            }

            var t = await RealtimeMgr.Inst.LoginClientAsync(RealtimeMgr.Inst.ClientId);
            if (t == 0)
            {
                return await CreateGroup(groupId, gameMode, actMode, actorProperty, extra);
            }
            return new CommandResult(t, "未连接上");
        }

        /// <summary>
        /// Same login pattern as LoginAndCreateGroup, ending in SubsGroup.
        /// </summary>
        public async Task<CommandResult> LoginAndSubs()
        {
            if(RealtimeMgr.Inst.IsLogin)
            {
                return await SubsGroup();
            }

            var t = await RealtimeMgr.Inst.LoginClientAsync(RealtimeMgr.Inst.ClientId);
            if(t == 0)
            {
                return await SubsGroup();
            }
            return new CommandResult(t, "未连接上");
        }

        /// <summary>
        /// Same login pattern, ending in JoinGroup.
        /// </summary>
        public async Task<CommandResult> LoginAndJoinGroup(string groupId, Dictionary<string, object> actorProperty, Camp camp, bool invite = false)
        {            
            if(RealtimeMgr.Inst.IsLogin)
            {
                return await JoinGroup(groupId, actorProperty, camp, invite);
            }

            var t = await RealtimeMgr.Inst.LoginClientAsync(RealtimeMgr.Inst.ClientId);
            if(t == 0)
            {
                return await JoinGroup(groupId, actorProperty, camp, invite);
            }
            return new CommandResult(t, "未连接上");
        }


        /// <summary>
        /// Returns code -1 without sending when already in a group. "camp" is added as a byte only
        /// when not Camp.None, and "invite" only when true, so the dictionary holds two to four
        /// keys.
        /// </summary>
        async Task<CommandResult> JoinGroup(string groupId, Dictionary<string, object> actorProperty, Camp camp, bool invite = false)
        {
            if (CurrentGroup != null)
            {
                return new CommandResult(-1, "已在群组中");
            }

            Dictionary<string, object> joinDict = new Dictionary<string, object>(4);
            joinDict.Add("gid", groupId);
            joinDict.Add("actorProperty", actorProperty);

            if (camp!=Camp.None)
            {
                joinDict.Add("camp", (byte)camp);
            }

            if (invite)
            {
                joinDict.Add("invite", invite);
            }

            CommandResult commandResult = await RealtimeMgr.Inst.Realtime.RunCommandAsync("joinGroup", joinDict);
            if (commandResult.Success)
            {
                try
                {
                    CurrentGroup = Group.FromDictionary(commandResult["group"] as Dictionary<string, object>);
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
        /// Sends the Ready actor property, keyed by its byte code written as a string, through
        /// UpdateActorProperty.
        /// </summary>
        Task<CommandResult> Ready(bool ready)
        {
            Dictionary<string, object> actorProperty = new Dictionary<string, object>();
            actorProperty.Add(((byte)ActorPropertyKeyCode.Ready).ToString(), ready);
            return UpdateActorProperty(actorProperty);
        }

        /// <summary>
        /// Maps agreement directly onto the ready flag.
        /// </summary>
        public Task<CommandResult> ChangeOpinion(bool agree)
        {
            return Ready(agree);
        }

        /// <summary>
        /// Merges the returned group into CurrentGroup, which therefore must already be set when
        /// the reply succeeds.
        /// </summary>
        public async Task<CommandResult> StartMatch()
        {
            CommandResult commandResult = await RealtimeMgr.Inst.Realtime.RunCommandAsync("startMatch");

            if (commandResult.Success)
            {
                CurrentGroup.UpdateFrom(commandResult["group"] as Dictionary<string, object>);
                GroupUpdate();
            }

            return commandResult;

        }

        /// <summary>
        /// Sends only when in a group, cancelling is not frozen by PrepareToStartGame and StartGame
        /// has not set MatchSuccess. The request is not awaited; on success the group is merged
        /// without raising OnGroupUpdateEvent.
        /// </summary>
        public void CancelMatch()
        {
            if(CurrentGroup != null && CurrentGroup.Cancelable && !CurrentGroup.MatchSuccess)
            RealtimeMgr.Inst.Realtime.RunCommandAsync("cancelMatch").OnCommandSuccess(t => {
                CurrentGroup.UpdateFrom((Dictionary<string, object>)t["group"]);
            });
        }

        /// <summary>
        /// forBattle is true when PrepareStartGame leaves the group for a battle. A successful
        /// reply without a group dictionary means the player is out; with one, the player is still
        /// in that group and its state is created or merged.
        /// </summary>
        public async Task<CommandResult> LeaveGroup(bool forBattle = false)
        {
            var commandResult = await RealtimeMgr.Inst.Realtime.RunCommandAsync("LeaveGroup",
                new Dictionary<string, object>(1) { { "forBattle", forBattle} });
            if (commandResult.Success)
            {
                if (commandResult["group"] is not Dictionary<string, object> groupD)
                {
                    CurrentGroup = null;
                    if (OnLeaveGroupEvent != null)
                    {
                        OnLeaveGroupEvent();
                    }
                }
                else
                {
                    if (CurrentGroup == null)
                    {
                        CurrentGroup = Group.FromDictionary(groupD);
                    }
                    else
                    {
                        CurrentGroup.UpdateFrom(groupD);
                    }

                    GroupUpdate();
                }
            }

            return commandResult;
        }

        /// <summary>
        /// Handles its reply exactly like LeaveGroup: no group dictionary clears CurrentGroup and
        /// raises OnLeaveGroupEvent, otherwise the group is created or merged.
        /// </summary>
        public async Task<CommandResult> CloseGroup()
        {
            var commandResult = await RealtimeMgr.Inst.Realtime.RunCommandAsync("CloseGroup");
            if (commandResult.Success)
            {
                if (commandResult["group"] is not Dictionary<string, object> groupD)
                {
                    CurrentGroup = null;
                    if (OnLeaveGroupEvent != null)
                    {
                        OnLeaveGroupEvent();
                    }
                }
                else
                {
                    if (CurrentGroup == null)
                    {
                        CurrentGroup = Group.FromDictionary(groupD);
                    }
                    else
                    {
                        CurrentGroup.UpdateFrom(groupD);
                    }

                    GroupUpdate();
                }
            }

            return commandResult;
        }

        /// <summary>
        /// The command result itself is passed to UpdateDisplayGroups, so a successful reply must
        /// carry a "groups" entry.
        /// </summary>
        public async Task<CommandResult> SubsGroup()
        {
            var commandResult = await RealtimeMgr.Inst.Realtime.RunCommandAsync("SubscribeGroup", new Dictionary<string,object>(1) { { "lobby", LobbyName} });
            if (commandResult.Success)
            {
                _subsed = true;
                UpdateDisplayGroups(commandResult);
            }
            return commandResult;
        }

        /// <summary>
        /// Skipped when RealtimeMgr no longer exists. The cached list is emptied and listeners told
        /// only when the server confirms the unsubscribe.
        /// </summary>
        public void UnSubs()
        {
            if (RealtimeMgr.Exist())
            {
                RealtimeMgr.Inst.Realtime.RunCommandAsync("UnSubscribeGroup", new Dictionary<string, object>(1) { { "lobby", LobbyName } }).OnCommandSuccess(t=> {
                    _subsed = false;
                    _groups.Clear();
                    DisplayGroups.Clear();
                    if (OnGroupListUpdateEvent != null)
                    {
                        OnGroupListUpdateEvent();                        
                    }
                });
            }
        }

        /// <summary>
        /// Every key is a GroupDeclarInfoCode byte written as a string. Team fields are added only
        /// when the player is in a team. CurrentGroup must be set, since the camp is read from it
        /// before sending.
        /// </summary>
        public async Task<CommandResult> SendToChannel(string msg)
        {
            var declarInfo =new Dictionary<string, object>()
            {
                { ((byte)GroupDeclarInfoCode.Content).ToString(), msg},
                { ((byte)GroupDeclarInfoCode.PlayerAvatar).ToString(), UserProfile.Inst.UserAvatar},
                { ((byte)GroupDeclarInfoCode.PlayerAlias).ToString(), UserProfile.Inst.UserAlias},
                { ((byte)GroupDeclarInfoCode.PlayerId).ToString(), UserProfile.Inst.PlayerId},
                { ((byte)GroupDeclarInfoCode.PlayerLevel).ToString(), UserProfile.Inst.Level},
                { ((byte)GroupDeclarInfoCode.Camp).ToString(), CurrentGroup.GetMyCamp()},
                { ((byte)GroupDeclarInfoCode.Vip).ToString(), ProfileMgr.VipProfile.IsVip()},
                {((byte)GroupDeclarInfoCode.SeasonChampion).ToString(),ProfileMgr.SeasonManualProfile.HasPrivilege()}
            }; 
            if (UserProfile.Inst.InTeam)
            {
                declarInfo[((byte)GroupDeclarInfoCode.TeamId).ToString()] = UserProfile.Inst.TeamId;
                declarInfo[((byte)GroupDeclarInfoCode.TeamAvatar).ToString()] = ProfileMgr.TeamProfile.TeamAvatar;
                declarInfo[((byte)GroupDeclarInfoCode.TeamName).ToString()] = ProfileMgr.TeamProfile.TeamName;
                declarInfo[((byte)GroupDeclarInfoCode.TeamTitle).ToString()] = (int)ProfileMgr.TeamProfile.Myself.TeamTitle;
            }

            var commandResult = await RealtimeMgr.Inst.Realtime.RunCommandAsync("BroadcastToChannel",
                new Dictionary<string, object>(1)
                {
                    { "declarInfo", declarInfo }
                });
            if (commandResult.Success)
            {
                try
                {
                    CurrentGroup.UpdateFrom((Dictionary<string, object>)commandResult["group"]);
                    GroupUpdate();
                }
                catch(Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return commandResult;
        }

        /// <summary>
        /// Sends the client id to kick as "kid"; on success the merged group is announced, and
        /// parse errors are logged instead of thrown.
        /// </summary>
        public async Task<CommandResult> RemovePlayer(string kickClientId)
        {
            var commandResult = await RealtimeMgr.Inst.Realtime.RunCommandAsync("KickInGroup",new Dictionary<string,object>() { { "kid", kickClientId} });
            if (commandResult.Success)
            {
                try
                {
                    CurrentGroup.UpdateFrom((Dictionary<string, object>)commandResult["group"]);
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
        /// Shared by Ready and other callers; the successful reply is merged into CurrentGroup and
        /// announced.
        /// </summary>
        public async Task<CommandResult> UpdateActorProperty(Dictionary<string,object> actorProperty)
        {
            var commandResult = await RealtimeMgr.Inst.Realtime.RunCommandAsync("updateActorProperty", new Dictionary<string, object>() { { "actorProperty", actorProperty } });
            if (commandResult.Success)
            {
                CurrentGroup.UpdateFrom((Dictionary<string, object>)commandResult["group"]);
                GroupUpdate();
            }
            return commandResult;
        }

        /// <summary>
        /// Same flow as UpdateActorProperty, but the properties are sent as "groupProperty".
        /// </summary>
        public async Task<CommandResult> UpdateGroupProperty(Dictionary<string,object> property)
        {
            var commandResult =await RealtimeMgr.Inst.Realtime.RunCommandAsync("updateGroupProperty", new Dictionary<string, object>() { { "groupProperty", property } });
            if (commandResult.Success)
            {
                CurrentGroup.UpdateFrom((Dictionary<string, object>)commandResult["group"]);
                GroupUpdate();
            }
            return commandResult;
        }

        /// <summary>
        /// Not awaited and changes no local state; the chat comes back to everyone through the
        /// UpdateGroupChat push.
        /// </summary>
        public void ChatInGroup(string txt)
        {
            RealtimeMgr.Inst.Realtime.RunCommand("ChatInGroup", new Dictionary<string, object>() { { "chat", new Dictionary<string, object>() { {"n",UserProfile.Inst.UserAlias },{ "c", txt } } } });
        }

        /// <summary>
        /// The room manager is reset first. Unless the id belongs to a TB group, the group is left
        /// with forBattle true, not awaited, and the room is saved as the last room with its
        /// expiry. An open versus page delays battlefield loading. If the room join fails, the
        /// group page stops expecting the battle scene and the disconnect page is shown; StartGame
        /// never passes needLogout, so it stays false on that path.
        /// </summary>
        private void PrepareStartGame(string server, string roomName, string roomData, long expireAt, string groupId, bool encrypt, bool needLogout = false)
        {
            GameRoomMgr.Inst.Reset();

            if (!TBGroupMgr.IsTBGroup(groupId))
            {
                LeaveGroup(true);
                PhotonHelper.SaveLastRoom(server, roomName, expireAt);
            }
            
            if(PageMgr.IsPageActive("PopPage_Versus"))
            {
                //需要准备客户端携带的数据
                GameRoomMgr.Inst.SetCanLoadBattlefield(false);
            }
            PhotonHelper.JoinOrCreateRoom(server, roomName, roomData, encrypt).OnCommandCompleted((bool b) => {
                if(!b)
                {
                    if (PageMgr.IsPageActive("Social_Group"))
                    {
                        UnityEngine.Object.FindObjectOfType<Social_Group>().WillLoadBattleScene = false;
                    }
                    PageHepler.ShowPhotonDisconnectPage(needLogout);
                }
            });
        }

        /// <summary>
        /// Acknowledges PrepareToStartGame for the given gid without waiting for a reply.
        /// </summary>
        private void ReayToStart(string gid)
        {
            RealtimeMgr.Inst.Realtime.RunCommand("ReadyToStart", new Dictionary<string, object>(1) { { "gid", gid}});
        }

        /// <summary>
        /// Fills the loadout from the player's current state: plane codes from the current plane
        /// and the active cannon, missile and bomb. extra and groupId are passed as null, so a new
        /// id is generated later.
        /// </summary>
        public static Task<CommandResult> GroupAutoMatch(GameMode gameMode, ActMode actMode, int stage, bool isFriendlyBattle = false, bool autoStart = false)
        {
            string planeCode = PlaneCodeMgr.GetRealPlaneCode(PhotonHelper.GetCurrentPlane(gameMode, actMode, stage, autoStart), out string eggPlaneCode);
            var cannon = ProfileMgr.WeaponProfile.ActiveCannon;
            var missile = ProfileMgr.WeaponProfile.ActiveMissile;
            var bomb = ProfileMgr.WeaponProfile.ActiveBomb;

            return GroupAutoMatch(gameMode, actMode, stage, isFriendlyBattle, autoStart, null,null,planeCode,eggPlaneCode, cannon,missile,bomb);
        }

        // The rematch path (GameRoomMgr) passes the loadout codes it carried in the finished room; the group is
        // joined with the player's current loadout, as in the overloads above, and the codes ride along in extra.
        public static Task<CommandResult> GroupAutoMatch(GameMode gameMode, ActMode actMode, int stage, bool isFriendlyBattle, bool autoStart, Dictionary<string, object> extra, string groupId,
            string planeCategoryCode, string usedPlane, string propIdAndNumbers, string squadronPlaneCategoryCode, string squadronPlaneUsedPlane, string talent)
        {
            extra ??= new Dictionary<string, object>();
            extra["planeCategoryCode"] = planeCategoryCode; extra["usedPlane"] = usedPlane; extra["propIdAndNumbers"] = propIdAndNumbers;
            extra["squadronPlaneCategoryCode"] = squadronPlaneCategoryCode; extra["squadronPlaneUsedPlane"] = squadronPlaneUsedPlane; extra["talent"] = talent;
            string planeCode = PlaneCodeMgr.GetRealPlaneCode(PhotonHelper.GetCurrentPlane(gameMode, actMode, stage, autoStart), out string eggPlaneCode);
            return GroupAutoMatch(gameMode, actMode, stage, isFriendlyBattle, autoStart, extra, groupId, planeCode, eggPlaneCode,
                ProfileMgr.WeaponProfile.ActiveCannon, ProfileMgr.WeaponProfile.ActiveMissile, ProfileMgr.WeaponProfile.ActiveBomb);
        }

        public static Task<CommandResult> JoinGroupMatch(string groupId, GameMode gameMode, ActMode actMode, int stage, Camp camp, bool invite,
            string planeCategoryCode, string usedPlane, string propIdAndNumbers, string squadronPlaneCategoryCode, string squadronPlaneUsedPlane, string talent)
        {
            return JoinGroupMatch(groupId, gameMode, actMode, stage, camp, invite);
        }

        /// <summary>
        /// Example: Training with a friendly battle gives true; Training without one gives true
        /// only if the mode itself supports spectators.
        /// </summary>
        private static bool CanAllowSpectator(GameMode gameMode, bool isFriendlyBattle)
        {
            if (gameMode.IsModeWithSpectator())
            {
                return true;
            }
            return isFriendlyBattle && gameMode == GameMode.Training;
        }

        /// <summary>
        /// An empty groupId becomes a new GUID in "N" format, 32 hex digits with no hyphens.
        /// Spectating is allowed only when both the mode permits it and the player's setting allows
        /// it. Input stays disabled for the whole login-and-create and is re-enabled in finally,
        /// even when an exception is thrown.
        /// </summary>
        public static async Task<CommandResult> GroupAutoMatch(GameMode gameMode, ActMode actMode, int stage, bool isFriendlyBattle, bool autoStart,Dictionary<string,object> extra,string groupId,string plane,string eggPlaneCode,string cannon, string missile, string bomb)
        {
            var playerProperty = GroupUtils.GetPlayerProperties(stage, plane, eggPlaneCode, cannon, missile, bomb,gameMode,actMode);
            if (string.IsNullOrEmpty(groupId))
            {
                groupId = Guid.NewGuid().ToString("N");
            }
            
            if(extra == null)
            {
                extra = new Dictionary<string, object>();
            }

            extra["friendlyBattle"] = isFriendlyBattle;
            extra["autoStart"] = autoStart;
            extra["region"] = GameConfig.Region.ToString();
            extra["allowSpectator"] = CanAllowSpectator(gameMode, isFriendlyBattle) && ProfileMgr.LocalUserProfile.AllowSpectator;

            PageHepler.InputEnabled = false;
            
            try
            {
                if (autoStart)
                {
                    return await GroupMgr.Inst.LoginAndCreateGroupAndStart(groupId, gameMode, actMode, playerProperty, extra);
                }
                return await GroupMgr.Inst.LoginAndCreateGroup(groupId, gameMode, actMode, playerProperty, extra);
            }
            finally
            {
                PageHepler.InputEnabled = true;
            }
        }

        /// <summary>
        /// Unlike the auto-match overload, the current plane is looked up without the autoStart
        /// flag; the loadout comes from the active weapons.
        /// </summary>
        public static Task<CommandResult> JoinGroupMatch(string groupId, GameMode gameMode, ActMode actMode, int stage, Camp camp, bool invite, int playerType = 0)
        {
            string planeCode = PlaneCodeMgr.GetRealPlaneCode(PhotonHelper.GetCurrentPlane(gameMode, actMode, stage), out string eggPlaneCode);
            var cannon = ProfileMgr.WeaponProfile.ActiveCannon;
            var missile = ProfileMgr.WeaponProfile.ActiveMissile;
            var bomb = ProfileMgr.WeaponProfile.ActiveBomb;
            return JoinGroupMatch(groupId, gameMode, actMode, stage, camp, invite, planeCode, eggPlaneCode, cannon, missile, bomb, playerType);
        }

        /// <summary>
        /// playerType 1 marks a spectator join and picks the spectator tips. Input toggling and all
        /// tips depend on Level2 existing, checked separately at each point. Failure codes 2, 3, 7,
        /// 4 and 22 each map to a tip key; other failing codes show nothing. The result is returned
        /// unchanged either way.
        /// </summary>
        public static async Task<CommandResult> JoinGroupMatch(string groupId, GameMode gameMode, ActMode actMode, int stage, Camp camp, bool invite,string plane, string eggPlane, string cannon , string missile, string bomb, int playerType = 0)
        {
            var playerProperty = GroupUtils.GetPlayerProperties(stage, plane, eggPlane, cannon, missile, bomb, gameMode, actMode, playerType);
            
            if (Level2.Exist())
                PageHepler.InputEnabled = false;

            var isSpectator = playerType == 1;
            
            CommandResult commandResult;
            try
            {
                commandResult = await GroupMgr.Inst.LoginAndJoinGroup(groupId, playerProperty, camp, invite);
            }
            finally
            {
                if (Level2.Exist())
                    PageHepler.InputEnabled = true;
            }
            
            if (Level2.Exist())
            {
                if (!commandResult.Success)
                {
                    if (commandResult.Code == 2)
                    {
                        TipsMgr.Inst.Create("JoinRoomFailedTip2");
                    }
                    else if (commandResult.Code == 3)
                    {
                        TipsMgr.Inst.Create(isSpectator ? "观战人数已满，无法进入队伍观战" : "JoinRoomFailedTip1");
                    }
                    else if (commandResult.Code == 7)
                    {
                        TipsMgr.Inst.Create("JoinRoomFailedTip4");
                    }
                    else if (commandResult.Code == 4 || commandResult.Code == 22)
                    {
                        TipsMgr.Inst.Create("UnableJoinRoomAgainTip");
                    }
                }
                else
                {
                    TipsMgr.Inst.Create(isSpectator ? "JoinSpectateSuccessTip" : "JoinGroupSuccessful");
                }
            }

            return commandResult;
        }

        /// <summary>
        /// The loadout uses the given plane and egg plane with the active weapons. createOnly false
        /// makes CreateGroup send JoinOrCreateGroup for this groupId, and the camp rides in extra
        /// as a byte. No match is started here.
        /// </summary>
        public static Task<CommandResult> Rematch(string groupId, GameMode gameMode, ActMode actMode, string plane, string eggPlane, int stage, Camp camp, bool isFriendlyBattle, int rematchLeftTime)
        {
            var cannon = ProfileMgr.WeaponProfile.ActiveCannon;
            var missile = ProfileMgr.WeaponProfile.ActiveMissile;
            var bomb = ProfileMgr.WeaponProfile.ActiveBomb;
            var playerProperty = GroupUtils.GetPlayerProperties(stage, plane, eggPlane, cannon, missile, bomb, gameMode, actMode);

            Dictionary<string, object> extra = new Dictionary<string, object>()
            {
                {"friendlyBattle", isFriendlyBattle},
                {"region", GameConfig.Region.ToString()},
                {"rematch", true},
                {"rematchLeftTime", rematchLeftTime},
                {"createOnly", false},
                {"camp", (byte)camp}
            };
            
            return GroupMgr.Inst.LoginAndCreateGroup(groupId, gameMode, actMode, playerProperty, extra);
        }
        
        /// <summary>
        /// 观战成功后注意需要重新查询关卡状态
        /// </summary>
        /// <returns></returns>
        public async Task<CommandResult> BecomeSpectator()
        {
            // Replaces CurrentGroup with a freshly parsed group instead of merging; a failure is
            // only logged and returned.
            var commandResult = await RealtimeMgr.Inst.Realtime.RunCommandAsync("BecomeSpectator");
            if (commandResult.Success)
            {
                try
                {
                    CurrentGroup = Group.FromDictionary((Dictionary<string, object>)commandResult["group"]);
                    GroupUpdate();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            else
            {
                Debug.LogError("加入观战失败 : " + commandResult.ErrorMsg);
            }

            return commandResult;
        }

        /// <summary>
        /// Handles its reply the same way as LeaveGroup and CloseGroup.
        /// </summary>
        public async Task<CommandResult> LeaveSpectator()
        {
            var commandResult = await RealtimeMgr.Inst.Realtime.RunCommandAsync("LeaveSpectator");
            if (commandResult.Success)
            {
                if (commandResult["group"] is not Dictionary<string, object> groupD)
                {
                    CurrentGroup = null;
                    if (OnLeaveGroupEvent != null)
                    {
                        OnLeaveGroupEvent();
                    }
                }
                else
                {
                    if (CurrentGroup == null)
                    {
                        CurrentGroup = Group.FromDictionary(groupD);
                    }
                    else
                    {
                        CurrentGroup.UpdateFrom(groupD);
                    }

                    GroupUpdate();
                }
            }

            return commandResult;
        }

        /// <summary>
        /// Cooldown state shared by SendReadyTip and CanSendReadyTip: the group the last tip
        /// belongs to and the unscaled time it was sent.
        /// </summary>
        private string _readyTipGroupId;
        private float _readyTipTime;
        /// <summary>
        /// Records the time before sending, so the cooldown starts even if the command fails. It
        /// does not check the cooldown itself; callers are expected to ask CanSendReadyTip first.
        /// CurrentGroup must be set.
        /// </summary>
        public async Task<CommandResult> SendReadyTip()
        {
            if (CurrentGroup.Id != _readyTipGroupId)
            {
                _readyTipGroupId = CurrentGroup.Id;
            }

            _readyTipTime = Time.unscaledTime;
            
            var commandResult = await RealtimeMgr.Inst.Realtime.RunCommandAsync("ReadyTip");

            return commandResult;
        }

        /// <summary>
        /// The cooldown is 10 seconds of unscaled time per group, and it is reset when the group Id
        /// changes. For example, 3.2 s after a tip elapsed is 3.2, so cd is ceil(6.8) = 7 and the
        /// method returns false.
        /// </summary>
        public bool CanSendReadyTip(out int cd)
        {
            // Example: the first check in a new group resets the time to 0, so elapsed equals
            // Time.unscaledTime, for instance 120, which gives cd = -110 and returns true.
            if (CurrentGroup.Id != _readyTipGroupId)
            {
                _readyTipGroupId = CurrentGroup.Id;
                _readyTipTime = 0;
            }

            var elapsed = Time.unscaledTime - _readyTipTime;
            cd = Mathf.CeilToInt(10 - elapsed);
            return elapsed > 10;
        }
    }
}
