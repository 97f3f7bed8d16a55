/*
 * Tracks the local player's infinite-battle group and drives it from server commands through to
 * joining a game room. Commands pushed through RealtimeMgr.OnCommandReceived update CurrentGroup
 * and raise the static events. A prepare command sends a ready reply and arms a two-second timer,
 * and a start command leaves the group and hands the room details to PhotonHelper to join.
 * Creation runs GroupAutoMatch, then LoginAndCreateGroup (which logs in first when needed), then
 * CreateGroup, while LeaveGroup reconciles CurrentGroup with the server's reply. A disconnect
 * clears CurrentGroup before OnDisconnectEvent listeners run.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Photon;
using UnityEngine;
using Dravinix;
using Dravinix.Base.EF5;
using Dravinix.GameFramework;
using VelviVo;

namespace Dravinix.Realtime
{
    public class InfiniteBattleGroupMgr: MonoSingleton<InfiniteBattleGroupMgr>
    {
        public static event Action OnGroupListUpdateEvent;
        /// <summary>
        /// Raised with no arguments after UpdateGroup_IB is handled, after a successful
        /// CreateGroup, and after a LeaveGroup reply that still carries a group; listeners read
        /// CurrentGroup themselves.
        /// </summary>
        public static event Action OnGroupUpdateEvent;
        /// <summary>
        /// Raised from OnDisconnected after CurrentGroup has already been set to null.
        /// </summary>
        public static event Action OnDisconnectEvent;
        /// <summary>
        /// Raised only when a successful LeaveGroup reply has no group, after CurrentGroup is set
        /// to null.
        /// </summary>
        public static event Action OnLeaveGroupEvent;

        /// <summary>
        /// Null means not in a group. CreateGroup refuses to run while this is non-null, and it is
        /// only ever set from server dictionaries or cleared.
        /// </summary>
        [ShowInInspector] public InfiniteBattleGroup CurrentGroup { get; private set; }

        /// <summary>
        /// Sent as "lobby" in every CreateGroup request; it is static and writable, so changing it
        /// affects all later creations.
        /// </summary>
        public static string LobbyName = "InfiniteBattle";

        /// <summary>
        /// Created lazily on the first PrepareToStartGame_IB, stopped by StartGame_IB, and reset to
        /// null once UnfreezeCancelable has run.
        /// </summary>
        System.Timers.Timer _timer;

        /// <summary>
        /// Hooks the three static RealtimeMgr delegates. Release must remove these same handlers,
        /// otherwise the static delegates keep calling this instance after it is released.
        /// </summary>
        protected override void Construct()
        {
            RealtimeMgr.OnCommandReceived += ProcessCmdInMainThread;
            RealtimeMgr.OnDisconnectedEvent += OnDisconnected;
            RealtimeMgr.OnReconnectedEvent += OnReconnected;
        }

        protected override void Release()
        {
            RealtimeMgr.OnCommandReceived -= ProcessCmdInMainThread;
            RealtimeMgr.OnDisconnectedEvent -= OnDisconnected;
            RealtimeMgr.OnReconnectedEvent -= OnReconnected;
            // Only the two update events are cleared here; subscribers of OnDisconnectEvent and
            // OnLeaveGroupEvent remain attached.
            OnGroupListUpdateEvent = null;
            OnGroupUpdateEvent = null;
        }

        bool _subsed;

        void GroupUpdate()
        {
            if(OnGroupUpdateEvent!=null)
                OnGroupUpdateEvent();
        }
        void GroupListUpdate()
        {
            if(OnGroupListUpdateEvent!=null)
                OnGroupListUpdateEvent();
        }

        /// <summary>
        /// Receives every decoded command. "cmd" is cast directly, so a non-string value throws;
        /// matching ignores case, and unmatched commands are ignored.
        /// </summary>
        void ProcessCmdInMainThread(Dictionary<string, object> dict, string rawMsg)
        {
            string cmd = (string)dict["cmd"];
            if (cmd.Equals("UpdateGroup_IB", StringComparison.OrdinalIgnoreCase))
            {
                // The indexer throws if "group" is absent. A value that is null or not a
                // dictionary is handled as a deletion identified by "deleteId".
                Dictionary<string, object> group = dict["group"] as Dictionary<string, object>;
                if (group == null)
                {
                    string deleteId = dict.Get("deleteId", "");
                    // Only a deletion of our own group clears CurrentGroup, but GroupUpdate still
                    // fires for any deletion.
                    if (CurrentGroup != null && CurrentGroup.Id == deleteId)
                    {
                        CurrentGroup = null;
                    }
                }
                else
                {
                    InfiniteBattleGroup theGroup = InfiniteBattleGroup.FromDictionary(group);
                    // An update for a group this client has not joined leaves CurrentGroup
                    // unchanged.
                    if (theGroup.ClientIdJoined(RealtimeMgr.Inst.ClientId))
                    {
                        CurrentGroup = theGroup;
                    }
                }
            
                GroupUpdate();
            }
            else if (cmd.Equals("PrepareToStartGame_IB", StringComparison.OrdinalIgnoreCase))
            {
                // The ready reply and timer only happen while a group exists; otherwise the error
                // is logged and nothing is sent.
                if (CurrentGroup != null)
                {
                    var gid = (string)dict["gid"];
                    ReayToStart(gid);

                    //一段时间内,群组是无法取消的
                    if (_timer == null)
                    {
                        // System.Timers.Timer raises Elapsed on a thread-pool thread, not the
                        // Unity main thread; Interval is 2000 ms.
                        _timer = new System.Timers.Timer();
                        _timer.Interval = 2000;
                        _timer.Elapsed += UnfreezeCancelable;
                    }

                    _timer.Start();
                }
                else
                {
                    Debug.LogError("匹配成功准备开始游戏了,但是当前群组为空");
                }
            }
            else if (cmd.Equals("StartGame_IB", StringComparison.OrdinalIgnoreCase))
            {
                // Stopping here keeps UnfreezeCancelable from running once the game starts; _timer
                // stays non-null, so the next prepare reuses it.
                if (_timer != null)
                {
                    _timer.Stop();
                }

                if (CurrentGroup != null)
                {
                    // Set before PrepareStartGame, whose LeaveGroup call may replace or clear
                    // CurrentGroup.
                    CurrentGroup.MatchSuccess = true;
                }

                RichDebug.Debug.Log(dict.ToStringExt(), Color.red);
                // "roomId", "data" and "server" are required and cast directly. "expireAt" is
                // optional with a default of 0, but it is unboxed, so it must arrive as a boxed
                // long. "groupId" and "encrypt" fall back through Get, with encrypt defaulting to
                // false.
                var roomName = (string)dict["roomId"];
                var roomData = (string)dict["data"];
                var server = (string)dict["server"];
                long expireAt = 0L;
                if (dict.ContainsKey("expireAt")) 
                    expireAt = (long)dict["expireAt"];
                string groupId = dict.Get<string>("groupId");
                var encrypt = dict.Get("encrypt", false);

                PrepareStartGame(server, roomName, roomData, expireAt, groupId, encrypt);
            }
        }

        /// <summary>
        /// Resets the room manager, leaves the group with forBattle set, records the room, then
        /// joins it. LeaveGroup is not awaited, so the join starts before the leave reply arrives.
        /// needLogout only reaches the failure page, and the call in this class uses the default
        /// false.
        /// </summary>
        void PrepareStartGame(string server,string roomName,string roomData,long expireAt,string groupId,bool encrypt,bool needLogout=false)
        {
            GameRoomMgr.Inst.Reset();
            LeaveGroup(forBattle:true);
            PhotonHelper.SaveLastRoom(server, roomName, expireAt);
            // While the versus popup is open, battlefield loading is held off.
            if (PageMgr.IsPageActive(PageName.PopPage_InfiniteBattleVersus))
            {
                GameRoomMgr.Inst.SetCanLoadBattlefield(false);
            }
            PhotonHelper.JoinOrCreateRoom(server, roomName, roomData, encrypt).OnCommandCompleted(t =>
            {
                if (!t)//进入房间失败,回调玩家,弹窗的回调由玩家业务层控制 
                {
                    if (PageMgr.IsPageActive(PageName.Social_Group))
                    {
                        var view = FindObjectOfType<Social_Group>();
                        view.WillLoadBattleScene = false;
                    }

                    PageHepler.ShowPhotonDisconnectPage(needLogout);
                }
            });
        }
    

        /// <summary>
        /// Runs on the timer's thread. It stops and disposes the timer that fired and clears
        /// _timer, so the next prepare creates a fresh one.
        /// </summary>
        private void UnfreezeCancelable(object sender, System.Timers.ElapsedEventArgs e)
        {
            var tmpGid = CurrentGroup;
            var elapsedTimer = sender as System.Timers.Timer;
            if (elapsedTimer != null)
            {
                elapsedTimer.Stop();
                elapsedTimer.Dispose();
            }
            _timer = null;
        }

        /// <summary>
        /// Clearing first means OnDisconnectEvent listeners already see CurrentGroup as null.
        /// </summary>
        void OnDisconnected()
        {
            Clear();
            if (OnDisconnectEvent != null)
            {
                OnDisconnectEvent();
            }
        }

        void OnReconnected()
        {
            _ = _subsed;
        }
        

        void Clear()
        {
            CurrentGroup = null;
        }
        
        
        /// <summary>
        /// Builds the actor properties and extra data, then creates a group under a fresh id
        /// through the singleton instance.
        /// </summary>
        public static async Task<CommandResult> GroupAutoMatch(List<string> plane,int rentPlaneCnt,PlaneCategory planeCategory,GameMode gameMode)
        {
            var actorProperty = GroupUtils.GetPlayerProperties(0, "", "",
            ProfileMgr.WeaponProfile.ActiveCannon,ProfileMgr.WeaponProfile.ActiveMissile,ProfileMgr.WeaponProfile.ActiveBomb,gameMode, default);
            actorProperty.Add("172", plane);
            actorProperty.Add("87", rentPlaneCnt);
            // Only the first plane of a non-empty list supplies the real code and rent period. A
            // null or empty list falls back to the basic plane for the category and an empty rent
            // period.
            if(plane!=null && plane.Count>0)
            {
                var planeCode = PlaneCodeMgr.GetRealPlaneCode(plane[0], out var rentPeriod);
                actorProperty.Add("149", planeCode);
                actorProperty.Add("56", rentPeriod);
            }
            else
            {
                actorProperty.Add("149", CfgDataCollection.GetPlaneEtcInfoCfgData().GetBasicPlaneByPlaneCategory(planeCategory));
                actorProperty.Add("56", "");
            }

            // The "N" format gives 32 hex digits with no hyphens.
            var id = Guid.NewGuid().ToString("N");
             var extra = new Dictionary<string, object>
            {
                ["region"] = GameConfig.Region.ToString(),
                ["battlePlaneCat"] = planeCategory.ToString()
            };
            // Because "battlePlaneCat" is already present, CreateGroup keeps this category rather
            // than substituting its default.
            extra.Add("184", CfgUpdateMgr.BasicCfgVersionCode);
            // Input is blocked while the group is being created, and turned back on even if the
            // await throws.
            PageHepler.InputEnabled = false;
            try
            {
                return await InfiniteBattleGroupMgr.Inst.LoginAndCreateGroup(id, gameMode, actorProperty, extra);
            }
            finally
            {
                PageHepler.InputEnabled = true;
            }
        }

        /// <summary>
        /// When not logged in, it logs in through RealtimeMgr.LoginClientAsync, which also
        /// resubscribes the managers on success; any non-zero status code comes back as a
        /// CommandResult carrying that code.
        /// </summary>
        public async Task<CommandResult> LoginAndCreateGroup(string groupId, GameMode gameMode, Dictionary<string, object> actorProperty, Dictionary<string, object> extra)
        {
  
            if (RealtimeMgr.Inst.IsLogin)
                return await CreateGroup(groupId, gameMode, actorProperty, extra);
            var code = await RealtimeMgr.Inst.LoginClientAsync(RealtimeMgr.Inst.ClientId);
            if (code == 0)
            {
                return await CreateGroup(groupId, gameMode, actorProperty, extra);
            }

            return new CommandResult(code, "未连接上");
        }
        
        /// <summary>
        /// Returns code -1 without contacting the server while already in a group. The caller's
        /// extra dictionary is modified in place, and every key set below overwrites the caller's
        /// value except "battlePlaneCat".
        /// </summary>
        async Task<CommandResult> CreateGroup(string groupId, GameMode gameMode, Dictionary<string, object> actorProperty, Dictionary<string, object> extra)
        {
            if (CurrentGroup != null)
            {
                return new CommandResult(-1, "已在群组中");
            }

            if (extra == null) extra = new Dictionary<string, object>();
            extra["gid"] = groupId;
            extra["lobby"] = LobbyName;
            extra["host"] = Singleton<UserProfile>.Inst.HostNameMd5;
            extra["gameMode"] = (int) gameMode;
            extra["region"] = GameConfig.Region.ToString();
            extra["gameVersion"] = GameConfig.Version;
            extra["actorProperty"] = actorProperty;
            // When the caller put no "battlePlaneCat" in extra, BasePlane1 is used.
            if (!extra.ContainsKey("battlePlaneCat"))
                extra["battlePlaneCat"] = PlaneCategory.BasePlane1.ToString();;
            var r = await RealtimeMgr.Inst.Realtime.RunCommandAsync("CreateGroup_IB", extra);
            if (r.Success)
            {
                try
                {
                    // If parsing throws, the exception is logged and the successful result is
                    // still returned, with CurrentGroup unchanged and no GroupUpdate raised.
                    CurrentGroup = InfiniteBattleGroup.FromDictionary(r["group"] as Dictionary<string, object>);
                    GroupUpdate();
                }
                catch (Exception e)
                {   
                    Debug.LogException(e);
                }
            }
            return r;
        }
        
        /// <summary>
        /// Sends the request even when CurrentGroup is null. A failed command changes nothing
        /// locally. A reply without a group clears CurrentGroup, and a reply with one either
        /// creates CurrentGroup or merges into it.
        /// </summary>
        public async Task<CommandResult> LeaveGroup(bool forBattle = false)
        {
            var r = await RealtimeMgr.Inst.Realtime.RunCommandAsync("LeaveGroup_IB", new Dictionary<string, object>(1)
            {
                ["forBattle"] = forBattle
            });
            if (r.Success)
            {
                Dictionary<string, object> group = r["group"] as Dictionary<string, object>;
                if (group == null)
                {
                    CurrentGroup = null;
                    if(OnLeaveGroupEvent!=null)
                        OnLeaveGroupEvent();
                }
                else
                {
                    if (CurrentGroup == null)
                    {
                        CurrentGroup = InfiniteBattleGroup.FromDictionary(group);
                    }
                    else
                    {
                        CurrentGroup.UpdateFrom(group);
                    }
                    GroupUpdate();
                }
            }
            return r;
        }
        
        /// <summary>
        /// Returns null rather than a CommandResult when there is no group, so callers must check
        /// for null before reading the result.
        /// </summary>
        public async Task<CommandResult> DevelopmentStartMatch()
        {
            if (CurrentGroup == null)
                return null;
            return await RealtimeMgr.Inst.Realtime.RunCommandAsync("DevelopmentStartMatch_IB", new Dictionary<string, object>(1)
            {
                ["gid"] = CurrentGroup.Id
            });
        }
        
        /// <summary>
        /// Sent without awaiting any reply, so the outcome is not observed here.
        /// </summary>
        void ReayToStart(string gid)
        {
            RealtimeMgr.Inst.Realtime.RunCommand("ReadyToStart_IB", new Dictionary<string, object>(1)
            {
                ["gid"] = gid
            });
        }


        /// <summary>
        /// Returns CurrentGroup whatever value ignoreEntry has.
        /// </summary>
        public InfiniteBattleGroup GetCurEntryGroup(bool ignoreEntry=false)
        {
            return CurrentGroup;
        }
        
                        
        [InspectorButton]
        public void TestShowCurrentGroup()
        {
        }
    }
}
