/*
 * Keeps a local cache of territory-battle groups in step with the realtime server and offers join,
 * leave, kick and property commands. Construct subscribes to RealtimeMgr's command, disconnect and
 * reconnect events. Pushed commands reach ProcessCmdInMainThread, which replaces, patches or
 * removes entries in TBGroups and then raises OnGroupListUpdateEvent or
 * OnGroupPropertyUpdateEvent. Commands that need a session go through LoginAndSubsGroups or
 * LoginAndJoinGroup, which log in first when needed and fold successful replies back into the
 * cache. A disconnect clears the cache; a reconnect while Level2 exists calls CheckGroup to return
 * to the group's Photon room.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using Dravinix;
using Dravinix.Base;
using Dravinix.Base.EF5;
using VelviVo;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Dravinix.Realtime
{
    public class TBGroupMgr : MonoSingleton<TBGroupMgr>
    {
        /// <summary>
        /// These events are static, so they outlive the instance. Release clears the list and
        /// property events but not OnDisconnectEvent.
        /// </summary>
        public static event Action OnGroupListUpdateEvent;
        public static event Action OnDisconnectEvent;
        public static event Action<TBGroup> OnGroupPropertyUpdateEvent;

        /// <summary>
        /// Release must remove exactly these three subscriptions; otherwise RealtimeMgr would keep
        /// calling handlers on a released instance.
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
            OnGroupListUpdateEvent = null;
            OnGroupPropertyUpdateEvent = null;
        }

        private void GroupListUpdate()
        {
            if (OnGroupListUpdateEvent != null)
            {
                OnGroupListUpdateEvent();
            }
        }

        /// <summary>
        /// 登录后对比本地缓存的群是否已在服务端解散，如果有房间id则重新联机
        /// </summary>
        /// <returns></returns>
        public static async Task<bool> CheckGroup()
        {
            // Asks the server for the player's current group. Only a reply holding a group with a
            // RoomId leads to a Photon reconnect; every other case returns false.
            CommandResult b = await MonoSingleton<RealtimeMgr>.Inst.Realtime.RunCommandAsync("GetTBGroup");
            if (b.Success && b.ContainsKey("group"))
            {
                TBGroup group = TBGroup.FromDictionary(b["group"] as Dictionary<string, object>);
                if (group != null && group.RoomId != null)
                {
                    // Publishes the active scene name as the local player's CurrentScene property
                    // before reconnecting.
                    Player localPlayer = PhotonNetwork.NetworkingClient.LocalPlayer;
                    Hashtable hashtable = new Hashtable();
                    hashtable.Add("CurrentScene", SceneManager.GetActiveScene().name);
                    localPlayer.SetCustomProperties(hashtable);

                    // First tries to rejoin the existing room; if that fails, it joins or creates
                    // the room at the group's Photon address using its RoomData. When both fail,
                    // the disconnect page is shown and true is still returned, so true means a
                    // group with a room was found, not that the room was entered.
                    bool rejoined = await PhotonClient.ConnectToPhotonAndRejoinRoomAsync(group.PhotonAddress, PhotonHelper.Port, group.RoomId, false);
                    if (!rejoined)
                    {
                        bool result = await PhotonHelper.JoinOrCreateRoom(group.PhotonAddress, group.RoomId, group.RoomData,
                                          true);
                        if (!result)
                        {
                            PageHepler.ShowPhotonDisconnectPage(true);
                            return true;
                        }

                        return result;
                    }

                    return rejoined;
                }
            }

            return false;
        }

        /// <summary>
        /// Groups keyed by group id. UpdateGroups rebuilds it as a whole, while pushed commands and
        /// single-group replies add, replace or remove entries.
        /// </summary>
        public Dictionary<string, TBGroup> TBGroups = new Dictionary<string, TBGroup>();
        public TBGroup GetGroup(string groupId)
        {
            if (TBGroups.ContainsKey(groupId))
            {
                return TBGroups[groupId];
            }

            return null;
        }


        /// <summary>
        /// 进入游戏后的订阅
        /// </summary>
        public void Subs()
        {
            // Subscribes only for team members who have at least one city battle in this week's
            // bid sequence. The returned task is not awaited.
            if (Singleton<UserProfile>.Inst.InTeam)
            {
                List<int> cityIds = ProfileMgr.TerritoryProfile.AllBattleInSeq(ProfileMgr.TeamProfile.TeamId,
                    ProfileMgr.TerritoryProfile.GetThisWeekBidSeq());
                if (cityIds.Count > 0)
                {
                    LoginAndSubsGroups(cityIds);
                }
            }
        }

        /// <summary>
        /// 如果未登录则进行登录，登录成功则连接上服务器并订阅指定城市
        /// </summary>
        /// <param name="cityIds"></param>
        /// <returns></returns>
        public async Task<CommandResult> LoginAndSubsGroups(IList<int> cityIds)
        {
            // A login result of 0 means success. Any other code returns a -1 CommandResult without
            // sending the command.
            if (MonoSingleton<RealtimeMgr>.Inst.IsLogin)
            {
                return await SubsCityGroups(cityIds);
            }
            else if (await MonoSingleton<RealtimeMgr>.Inst.Realtime.LoginClientAsync(MonoSingleton<RealtimeMgr>.Inst.ClientId) == 0)
            {
                return await SubsCityGroups(cityIds);
            }
            else
            {
                return new CommandResult(-1, "未连接上");
            }
        }

        private async Task<CommandResult> SubsCityGroups(IList<int> cityIds)
        {
            // Sends the city ids together with the player's host hash; only a successful reply
            // refreshes the cache.
            CommandResult b = await MonoSingleton<RealtimeMgr>.Inst.Realtime.RunCommandAsync(
                "SubscribeGroup_TB",
                new Dictionary<string, object>(1) { { "cityIds", cityIds }, { "host", Singleton<UserProfile>.Inst.HostNameMd5 } });
            if (b.Success)
            {
                UpdateGroups(b, b.RawData);
            }
            return b;
        }
        private void UpdateGroups(IDictionary<string, object> commandResult, String rawData)
        {
            // A reply without "groups" changes nothing and notifies no one. With a "groups" list,
            // the cache is cleared and rebuilt, so groups missing from the reply are dropped. If
            // "groups" is present but not a list, the cache is kept but listeners are still
            // notified.
            if (commandResult.ContainsKey("groups"))
            {
                List<object> groups = commandResult["groups"] as List<object>;
                if (groups != null)
                {
                    TBGroups.Clear();
                    // The typed foreach casts each element. A null element passes the cast and is
                    // skipped, a non-dictionary element throws, and Add throws on a duplicate
                    // group id.
                    foreach (Dictionary<string, object> groupDict in groups)
                    {
                        if (groupDict != null)
                        {
                            TBGroup group = TBGroup.FromDictionary(groupDict);
                            TBGroups.Add(group.Id, group);
                        }
                    }
                }
                GroupListUpdate();
            }
        }
        //处理推送的命令消息，该方法在主线程中执行
        private void ProcessCmdInMainThread(Dictionary<string, object> dict, String rawMsg)
        {
            // Every pushed message must carry a string "cmd". Names are matched
            // case-insensitively, and unknown commands are ignored.
            String cmdName = (String)dict["cmd"];
            if (cmdName.Equals("UpdateGroup_TB", StringComparison.OrdinalIgnoreCase))
            {
                UpdateGroup(dict, rawMsg);
            }
            else if (cmdName.Equals("UpdateGroups_TB", StringComparison.OrdinalIgnoreCase))
            {
                // Incremental update: each entry maps a group id to new data, or to null to delete
                // that group. Cached groups are patched in place with UpdateFrom, so any reference
                // to the same TBGroup object sees the change; unknown ids are created.
                Dictionary<string, object> groups = dict["groups"] as Dictionary<string, object>;
                if (groups != null)
                {
                    foreach (KeyValuePair<string, object> entry in groups)
                    {
                        string key = entry.Key;
                        object value = entry.Value;

                        if (value == null)
                        {
                            TBGroups.Remove(key);
                        }
                        else
                        {
                            if (TBGroups.ContainsKey(key))
                            {
                                TBGroups[key].UpdateFrom((Dictionary<string, object>)value);
                            }
                            else
                            {
                                TBGroups.Add(key, TBGroup.FromDictionary((Dictionary<string, object>)value));
                            }
                        }
                    }

                    GroupListUpdate();
                }
            }
            else if (cmdName.Equals("QuickFinish_TB", StringComparison.OrdinalIgnoreCase))
            {
                // Quick-finish results are handled only while Level2 exists. The countdown popup
                // is hidden, and the pushed data is turned back into JSON for the simulator.
                if (MonoSingleton<Level2>.Exist())
                {
                    PageMgr.Hide("PopPage_TerritoryCountTime");
                    var battleDataDictionary = dict["data"] as Dictionary<string, object>;
                    var battleDataJson = Dravinix.MiniJSON.Json.Serialize(battleDataDictionary);
                    BattleResultCalc.BattleResultData result = BattleResultCalcSimulator.CalcResult(battleDataJson, out var battleJsonData);

                    // When _pt is 1 and the result is not a win, a tip dialog is shown and the
                    // method returns without recording the result or showing the territory popup.
                    if (battleJsonData != null && battleJsonData.Get("_pt", 0) == 1)
                    {
                        if (result.GameResult != GameResult.Win)
                        {
                            DialogPage.Show("Tip", "NoPlayersToSpectateTip", string.Empty, "Cancel", null, "Ok", null, true, true, null,"H_BTN_Red_S");
                            return;
                        }
                    }

                    FightStatusDataMgr.StartBattle();
                    FightStatusDataMgr.AnalyseGameResult(result, battleDataJson);

                    // The territory popup appears only when the data holds a "Battle" dictionary
                    // with a "Territory" value, which is converted to an int region id.
                    if (battleDataDictionary != null && battleDataDictionary.ContainsKey("Battle"))
                    {
                        var battleData = battleDataDictionary["Battle"] as Dictionary<string, object>;
                        if (battleData != null && battleData.ContainsKey("Territory"))
                        {
                            var regionId = Convert.ToInt32(battleData["Territory"]);
                            PageMgr.ShowPopPage("PopPage_GameQuickOverTerritory", PageParam.Hash("regionId", regionId));
                        }
                    }
                }
            }
            else if (cmdName.Equals("UpdateGroupProperty_TB", StringComparison.OrdinalIgnoreCase))
            {
                OnUpdateGroupProperty(dict, rawMsg);
            }
            else if (cmdName.Equals("KickedOutCloseSpectate", StringComparison.OrdinalIgnoreCase))
            {
                MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("KickedAsSpectatorTip");
            }
            else if (cmdName.Equals("KickedOut_TB", StringComparison.OrdinalIgnoreCase))
            {
                MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("KickedByLeaderTip");
            }
        }

        /// <summary>
        /// Clears all cached groups before notifying listeners, so handlers see an empty cache.
        /// </summary>
        private void OnDisconnected()
        {
            Clear();
            if (OnDisconnectEvent != null)
            {
                OnDisconnectEvent();
            }
        }

        /// <summary>
        /// CheckGroup's task is discarded, so its result and any exception go unobserved here.
        /// </summary>
        private void OnReconnected()
        {
            if (MonoSingleton<Level2>.Exist())
            {
                _ = CheckGroup();
            }
        }

        /// <summary>
        /// If "group" parses into a TBGroup, that group replaces the cached entry with the same id.
        /// Otherwise a string value is taken as an id to remove. Listeners are notified whenever
        /// the key is present, even if nothing changed.
        /// </summary>
        private void UpdateGroup(IDictionary<string, object> commandResult, String rawData)
        {
            if (commandResult.ContainsKey("group"))
            {
                TBGroup group = TBGroup.FromDictionary(commandResult["group"] as Dictionary<string, object>);
                if (group != null)
                {
                    TBGroups[group.Id] = group;
                }
                else
                {
                    string groupId = commandResult["group"] as string;
                    if (groupId != null)
                    {
                        TBGroups.Remove(groupId);
                    }
                }
                GroupListUpdate();
            }

        }

        /// <summary>
        /// Property pushes only apply to groups already in the cache. An unknown id is ignored and
        /// no event fires.
        /// </summary>
        private void OnUpdateGroupProperty(IDictionary<string, object> commandResult, String rawData)
        {
            if (commandResult.TryGetValue("groupProperty", out var groupProps))
            {
                if (groupProps is Dictionary<string, object> dict)
                {
                    var id = DataUtil.TryGetString(dict, "id");
                    if (TBGroups.TryGetValue(id, out var tBGroup))
                    {
                        tBGroup.UpdateProperty(dict);
                        OnGroupPropertyUpdateEvent?.Invoke(tBGroup);
                    }
                }
            }
        }

        private void Clear()
        {
            TBGroups.Clear();
        }

        /// <summary>
        /// Same login-then-run flow as LoginAndSubsGroups, returning code -1 when login fails.
        /// </summary>
        public async Task<CommandResult> LoginAndJoinGroup(string groupId, Dictionary<string, object> actorProperty, bool invite = false)
        {
            if (MonoSingleton<RealtimeMgr>.Inst.IsLogin)
            {
                return await JoinGroup(groupId, actorProperty, invite);
            }
            else if (await MonoSingleton<RealtimeMgr>.Inst.Realtime.LoginClientAsync(MonoSingleton<RealtimeMgr>.Inst.ClientId) == 0)
            {
                return await JoinGroup(groupId, actorProperty, invite);
            }
            else
            {
                return new CommandResult(-1, "未连接上");
            }
        }

        private async Task<CommandResult> JoinGroup(string groupId, Dictionary<string, object> actorProperty, bool invite = false)
        {
            // The invite key is added only when invite is true; otherwise it is left out of the
            // request rather than sent as false.
            Dictionary<string, object> para = new Dictionary<string, object>(3)
            { { "gid", groupId }, { "actorProperty", actorProperty } };
            if (invite)
            {
                para.Add("invite", true);
            }
            CommandResult r = await MonoSingleton<RealtimeMgr>.Inst.Realtime.RunCommandAsync("JoinGroup_TB", para);
            if (r.Success)
            {
                UpdateGroup(r, r.RawData);
            }
            return r;
        }

        /// <summary>
        /// The reply is not applied to the cache; TBGroups changes only through later pushes or
        /// other command replies.
        /// </summary>
        public async Task<CommandResult> LeaveGroup()
        {
            CommandResult r = await MonoSingleton<RealtimeMgr>.Inst.Realtime.RunCommandAsync("LeaveGroup_TB");
            return r;
        }

        /// <summary>
        /// Like JoinGroup, a successful reply is passed to UpdateGroup so the cache reflects the
        /// server's view of the group.
        /// </summary>
        public async Task<CommandResult> UpdateActorProperty(Dictionary<string, object> actorProperty)
        {
            CommandResult r = await MonoSingleton<RealtimeMgr>.Inst.Realtime.RunCommandAsync("UpdateActorProperty_TB", new Dictionary<string, object>() {
            { "actorProperty", actorProperty } });
            if (r.Success)
            {
                UpdateGroup(r, r.RawData);
            }
            return r;
        }

        public async Task<CommandResult> UpdateGroupProperty(string groupId, Dictionary<string, object> groupProperty)
        {
            CommandResult result = await MonoSingleton<RealtimeMgr>.Inst.Realtime.RunCommandAsync("UpdateGroupProperty_TB", new Dictionary<string, object>() {
            { "gid", groupId },
            { "groupProperty", groupProperty }});
            if (result.Success)
            {
                UpdateGroup(result, result.RawData);
            }
            return result;
        }

        public async Task<CommandResult> RemovePlayer(string kid)
        {
            // Sends the id of the player to kick, this user's id, and this player's team title as
            // an int.
            CommandResult r = await MonoSingleton<RealtimeMgr>.Inst.Realtime.RunCommandAsync("KickInGroup_TB", new Dictionary<string, object>() { { "kid", kid }, { "uid", Identifys.UserId }, { "tt", (int)ProfileMgr.TeamProfile.GetTeamTitle(Singleton<UserProfile>.Inst.PlayerId) } });
            if (r.Success)
            {
                UpdateGroup(r, r.RawData);
            }
            return r;
        }

        /// <summary>
        /// True when a cached group reports that it contains the player (Contain) and is not
        /// Ending. GetMyGroup below returns the first such group in dictionary order, or null.
        /// </summary>
        public bool InGroup()
        {
            foreach (var groupIdKv in TBGroups)
            {
                if (groupIdKv.Value.Contain() && groupIdKv.Value.GroupState != GroupState.Ending)
                {
                    return true;
                }
            }

            return false;
        }

        public TBGroup GetMyGroup()
        {
            foreach (var groupIdKv in TBGroups)
            {
                if (groupIdKv.Value.Contain() && groupIdKv.Value.GroupState != GroupState.Ending)
                {
                    return groupIdKv.Value;
                }
            }

            return null;
        }

        public static bool IsTBGroup(string groupId)
        {
            // Territory-battle group ids are recognised only by the "TerritoryBattle_" prefix; a
            // null id gives false.
            return groupId != null && groupId.StartsWith("TerritoryBattle_");
        }

        /// <summary>
        /// Builds the player properties from the plane resolved for the group's region and the
        /// active weapons, passing 0 as the final argument where the spectator variant passes 1. It
        /// then joins and maps failure codes 2, 3 and 7 to their tips; a success shows
        /// JoinGroupSuccessful.
        /// </summary>
        public static void JoinTerritoryBattleGroup(string groupId, bool invite = false)
        {
            var serverId = PlaneCodeMgr.GetRealPlaneCode(PhotonHelper.GetCurrentPlane(GameMode.TerritoryBattle, ActMode.Normal, 0, false, TBUtils.GroupId2Region(groupId)), out var regionId);

            var execPlane = ProfileMgr.WeaponProfile.ActiveCannon;
            var slotMissile = ProfileMgr.WeaponProfile.ActiveMissile;
            var slotBomb = ProfileMgr.WeaponProfile.ActiveBomb;
            var playerProp = GroupUtils.GetPlayerProperties(0, serverId, regionId, execPlane, slotMissile, slotBomb, GameMode.TerritoryBattle, ActMode.Normal,0);

            MonoSingleton<TBGroupMgr>.Inst.LoginAndJoinGroup(groupId, playerProp, invite).OnCommandComplete(t =>
            {
                if (!t.Success)
                {
                    if (t.Code == 2)
                    {
                        MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("JoinRoomFailedTip2");
                    }
                    else if (t.Code == 3)
                    {
                        MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("JoinRoomFailedTip1");
                    }
                    else if (t.Code == 7)
                    {
                        MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("JoinRoomFailedTip4");
                    }
                    else if (t.Code == 22)
                    {
                        // endTime must be a boxed long. The warning shows only while endTime is
                        // still ahead of server time, with the difference rounded up. blackType 1
                        // selects RemoveTip, and any other value selects RemovedFromTeamTip.
                        long endTime = (long)t["endTime"];
                        if (endTime > MonoSingleton<TimeManager>.Inst.ServerTimestamp)
                        {
                            int blackType = Convert.ToInt32(t["blackType"]);
                            VelviVo.ConfirmPage_BeKickout.ShowWarnPage(
                                (float)Math.Ceiling(endTime - MonoSingleton<TimeManager>.Inst.ServerTimestamp),
                                blackType == 1 ? "RemoveTip" : "RemovedFromTeamTip"
                            );
                        }
                    }
                }
                else
                {
                    MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("JoinGroupSuccessful");
                }
            });
        }


        /// <summary>
        /// Spectator variant: when no server id is resolved for the region, it falls back to the
        /// player's current plane, and it passes 1 as the final property argument. Code 3 shows
        /// TeamSpectatorFullTip instead of JoinRoomFailedTip1, and codes 32 and 24 get tips of
        /// their own.
        /// </summary>
        public static void JoinTerritoryBattleGroupAsSpectator(string groupId, bool invite = false)
        {
            var serverId = PlaneCodeMgr.GetRealPlaneCode(PhotonHelper.GetCurrentPlane(GameMode.TerritoryBattle, ActMode.Normal, 0, false, TBUtils.GroupId2Region(groupId)), out var regionId);
            if (string.IsNullOrEmpty(serverId))
            {
                //非归属地加入团队战,取自己当前的机型配置
                serverId = ProfileMgr.PlaneProfile.CurrentPlane;
            }

            var execPlane = ProfileMgr.WeaponProfile.ActiveCannon;
            var slotMissile = ProfileMgr.WeaponProfile.ActiveMissile;
            var slotBomb = ProfileMgr.WeaponProfile.ActiveBomb;
            var playerProp = GroupUtils.GetPlayerProperties(0, serverId, regionId, execPlane, slotMissile, slotBomb, GameMode.TerritoryBattle, ActMode.Normal, 1);

            MonoSingleton<TBGroupMgr>.Inst.LoginAndJoinGroup(groupId, playerProp, invite).OnCommandComplete(t =>

            {
                if (!t.Success)
                {
                    if (t.Code == 2)
                    {
                        MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("JoinRoomFailedTip2");
                    }
                    else if (t.Code == 3)
                    {
                        MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("TeamSpectatorFullTip");
                    }
                    else if (t.Code == 7)
                    {
                        MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("JoinRoomFailedTip4");
                    }
                    else if (t.Code == 32)
                    {
                        MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("SpectatorFunctionClosedTip");
                    }
                    else if (t.Code == 24)
                    {
                        MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("TeamSpectatorFullTip");
                    }
                    else if (t.Code == 22)
                    {
                        long endTime = (long)t["endTime"];
                        if (endTime > MonoSingleton<TimeManager>.Inst.ServerTimestamp)
                        {
                            int blackType = Convert.ToInt32(t["blackType"]);
                            VelviVo.ConfirmPage_BeKickout.ShowWarnPage(
                                (float)Math.Ceiling(endTime - MonoSingleton<TimeManager>.Inst.ServerTimestamp),
                                blackType == 1 ? "RemoveTip" : "RemovedFromTeamTip"
                            );
                        }
                    }
                }
                else
                {
                    MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("JoinSpectateSuccessTip");
                }
            });
        }
    }
}
