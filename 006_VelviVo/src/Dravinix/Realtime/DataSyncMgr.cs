/*
 * Receives realtime server commands and turns each one into local work on the main thread. It also
 * keeps the server told of the player's team membership. Construct and Release attach and detach
 * the two static RealtimeMgr handlers. Update polls the profile's team id while logged in and
 * sends joinTeam or leftTeam when it changes. ProcessCmdInMainThread dispatches on the command
 * name, and mail commands are sent through TimeSlice so that bursts collapse into one delayed
 * call. OnDisconnected clears the remembered team id so membership is announced again after the
 * next login.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VelviVo;
using Dravinix.CfgData;
using Dravinix.Effect;
using Dravinix.OneSDK;
using Dravinix.Realtime;
using DG.Tweening;

namespace Dravinix.Realtime
{
    [DisallowMultipleComponent]
    public class DataSyncMgr : MonoSingleton<DataSyncMgr>
    {
        /// <summary>
        /// Team id last reported to the server; it is 0 at startup and after a disconnect, so any
        /// later nonzero profile team id counts as a change.
        /// </summary>
        private int _teamId;
        /// <summary>
        /// Both handlers are static events on RealtimeMgr, so Release must remove exactly these
        /// delegates or the events would keep calling into a destroyed singleton.
        /// </summary>
        protected override void Construct()
        {
            RealtimeMgr.OnCommandReceived += ProcessCmdInMainThread;
            RealtimeMgr.OnDisconnectedEvent += OnDisconnected;
        }

        protected override void Release()
        {
            RealtimeMgr.OnCommandReceived -= ProcessCmdInMainThread;
            RealtimeMgr.OnDisconnectedEvent -= OnDisconnected;
        }

        /// <summary>
        /// Polls every frame instead of reacting to an event: a change is detected by comparing the
        /// cached id with the profile, and nothing is sent while not logged in, so a change made
        /// offline is picked up right after login.
        /// </summary>
        private void Update()
        {
            if (MonoSingleton<RealtimeMgr>.Inst.IsLogin)
            {
                if (_teamId != Singleton<UserProfile>.Inst.TeamId)
                {
                    // InTeam decides the message, not the id value; for example, a change from 0
                    // to 42 with InTeam true sends joinTeam with tid 42, while a change with
                    // InTeam false sends leftTeam.
                    if (Singleton<UserProfile>.Inst.InTeam)
                        JoinTeam();
                    else
                        LeftTeam();
                    // The id is cached only after the command is issued, so each change produces
                    // exactly one joinTeam or leftTeam.
                    _teamId = Singleton<UserProfile>.Inst.TeamId;
                }
            }
        }

        private void JoinTeam()
        {
            // Sends the hashed host name with the team id; leftTeam below sends only the host.
            MonoSingleton<RealtimeMgr>.Inst.Realtime.RunCommand("joinTeam", new Dictionary<string, object>(2)
            {
                {"host",Singleton<UserProfile>.Inst.HostNameMd5},
                {"tid",Singleton<UserProfile>.Inst.TeamId},
            });
        }

        private void LeftTeam()
        {
            MonoSingleton<RealtimeMgr>.Inst.Realtime.RunCommand("leftTeam", new Dictionary<string, object>(1)
            {
                {"host",Singleton<UserProfile>.Inst.HostNameMd5}
            });
        }

        /// <summary>
        /// Command handler: the name under "cmd" is matched case-insensitively and unmatched names
        /// are ignored; a message without "cmd" throws from the indexer before any branch runs.
        /// </summary>
        private void ProcessCmdInMainThread(Dictionary<string, object> dict, string rawMsg)
        {
            // Sequence number of this message, compared below with the profile's _sn so that only
            // messages newer than the last applied state are acted on.
            var sn = RealtimeMgr.GetSN(dict);
            var cmd = (string)dict["cmd"];

            if (cmd.Equals("SyncTeam", StringComparison.OrdinalIgnoreCase))
            {
                // Older or equal sequence numbers are dropped, so a late SyncTeam cannot overwrite
                // newer team data.
                if (sn > Singleton<UserProfile>.Inst._sn)
                {
                    // With "params" the payload is passed straight to TeamLogic:SyncTeam; without
                    // it the full team is requested again instead.
                    if (dict.ContainsKey("params"))
                    {
                        AsyncJsonRPC.Request("TeamLogic:SyncTeam", dict["params"]);
                    }
                    else
                    {
                        AsyncJsonRPC.Request("TeamLogic:GetTeam");
                    }
                }
            }
            else if (cmd.Equals("JsonRPC", StringComparison.OrdinalIgnoreCase))
            {
                if (sn > Singleton<UserProfile>.Inst._sn)
                {
                    var data = dict["data"];

                    // The data may be raw JSON text or an already parsed dictionary; values of any
                    // other type are silently skipped.
                    if (data is string str)
                    {
                        RPCResultProcesser.Process(null, new JsonRPCResult(str));
                    }
                    else if (dict["data"] is Dictionary<string, object> dataDict)
                    {
                        // Stamps the message's sequence number into a dictionary payload that
                        // lacks one, so the result processor can order it like other RPC results;
                        // an existing _sn is left as sent.
                        if (!dataDict.ContainsKey("_sn"))
                        {
                            dataDict["_sn"] = sn;
                        }
                        RPCResultProcesser.Process(null, new JsonRPCResult(dataDict));
                    }
                }
            }
            else if (cmd.Equals("ActiveUpdateProfile", StringComparison.OrdinalIgnoreCase))
            {
                GameWatchdog.PutEvent_RequestUpdateUserProfile();
            }
            else if (cmd.Equals("SyncMail", StringComparison.OrdinalIgnoreCase))
            {
                // Checked before scheduling so nothing is queued when no mail handler exists.
                if (MonoSingleton<MailHandler>.Exist())
                {
                    TimeSlice(cmd, () =>
                    {
                        // Checked again because the handler may be destroyed during the random
                        // delay before this runs.
                        if (MonoSingleton<MailHandler>.Exist())
                        {
                            MonoSingleton<MailHandler>.Inst.SyncMail();
                        }
                    });
                }
            }
            else if (cmd.Equals("SyncSysMail", StringComparison.OrdinalIgnoreCase))
            {
                if (MonoSingleton<SysMailHandler>.Exist())
                {
                    TimeSlice(cmd, () =>
                    {
                        if (MonoSingleton<SysMailHandler>.Exist())
                        {
                            MonoSingleton<SysMailHandler>.Inst.SyncMail();
                        }
                    });
                }
            }
            else if (cmd.Equals("SyncTeamMail", StringComparison.OrdinalIgnoreCase))
            {
                // Triggers the same MailHandler.SyncMail as SyncMail but under its own slice key,
                // so a SyncMail and a SyncTeamMail arriving together can each schedule one call.
                if (MonoSingleton<MailHandler>.Exist())
                {
                    TimeSlice(cmd, () =>
                    {
                        if (MonoSingleton<MailHandler>.Exist())
                        {
                            MonoSingleton<MailHandler>.Inst.SyncMail();
                        }
                    });
                }
            }
            else if (cmd.Equals("UpdateFriendSys", StringComparison.OrdinalIgnoreCase))
            {
                ProfileMgr.FriendSysProfile.RequestUpdateFriendSys(0);
            }
            else if (cmd.Equals("ForbiddenChat", StringComparison.OrdinalIgnoreCase))
            {
                var level = dict.Get("time", 0);
                var time = dict.Get("type", 0L);
                ProfileMgr.ChatProfile.UpdateForbiddenTextTime(level, time);
            }
            else if (cmd.Equals("PurchaseIAPSuccess", StringComparison.OrdinalIgnoreCase))
            {
                GameWatchdog.PutEvent_RequestUpdateUserProfile();
                // The purchase callback needs both ids; if either is missing only the profile
                // refresh above happens.
                if (dict.ContainsKey("receiptId") && dict.TryGetValue("productId", out var productIdValue))
                {
                    Level2.OnPurchaseSuccess((string)dict["receiptId"], (string)productIdValue, false);
                }
                //加载临时宝箱内容及货币补偿
                if (MonoSingleton<Level2>.Exist())
                {
                    if (dict.TryGetValue("TempChestContent", out var jsonValue))
                    {
                        RewardResponseHandler.LoadTempChestContent((string)jsonValue);
                    }
                    if (dict.TryGetValue("_EtcRwd", out var etcRwdValue))
                    {
                        RewardResponseHandler.LoadEtcRwd((string)etcRwdValue);
                    }
                }
            }
            else if (cmd.Equals("ClientRequest", StringComparison.OrdinalIgnoreCase))
            {
                AsyncJsonRPC.Request("ClientRequest", dict["params"]);
            }
            else if (cmd.Equals("RequestReplaceDeclareMsg", StringComparison.OrdinalIgnoreCase))
            {
                AsyncJsonRPC.Request("RequestReplaceDeclareMsg");
            }
            else if (cmd.Equals("ExecLua", StringComparison.OrdinalIgnoreCase))
            {
            }
            else if (cmd.Equals("TerritorySeasonReset", StringComparison.OrdinalIgnoreCase))
            {
                // 领地赛季刷新
                ProfileMgr.SeasonProfile.GetTerritoryInfo();
            }
            else if (cmd.Equals("AirBaseSeasonStart", StringComparison.OrdinalIgnoreCase))
            {
                // 空军基地赛季开始，请求数据
                ProfileMgr.AirbaseProfile.RefreshSeason();
            }
            else if (cmd.Equals("VideoRewardArrived", StringComparison.OrdinalIgnoreCase))
            {
                // The reward value is turned into text and wrapped as a single-item list, the form
                // the chest balance popup reads under "rewardContent".
                string content = dict["reward"].ToString();
                var rewardContents = new List<RewardContentItem>() { new RewardContentItem(content) };
                PageMgr.ShowTipPage("PopPage_ChestBalance", PageParam.Hash("rewardContent", rewardContents));
            }
            else if (cmd.Equals("AirBaseBeAttackedAndLose", StringComparison.OrdinalIgnoreCase))
            {
                if (MonoSingleton<Level2_Airbase>.Exist())
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("AirBaseDestroyedTip"));
                }
            }
        }
        // 处理指令在一段范围内延迟触发
        private HashSet<string> _sliceCmds = new HashSet<string>();
        /// <summary>
        /// Debounces by command name: while a call for cmd is pending, further calls for that name
        /// are dropped. For example, three SyncMail commands within two seconds yield one timer and
        /// one SyncMail call.
        /// </summary>
        private void TimeSlice(string cmd, Action action, float maxDelay = 5f)
        {
            if (_sliceCmds.Contains(cmd))
            {
                return;
            }
            _sliceCmds.Add(cmd);
            //最大延迟不能小于1
            if (maxDelay < 1f)
            {
                // Any maxDelay below 1 is replaced by the default 5, so the random window is
                // always at least 0.5 to 1 second wide.
                maxDelay = 5f;
            }
            // The delay is random between 0.5 and maxDelay seconds, which spreads the follow-up
            // requests out in time.
            UnityTimer.Timer.Register(UnityEngine.Random.Range(0.5f, maxDelay), () =>
            {
                // The key is cleared before the action runs, so a command of the same name
                // arriving during or after it starts a new cycle.
                _sliceCmds.Remove(cmd);
                action?.Invoke();
            });
        }

        private void OnDisconnected()
        {
            // Forgetting the team makes Update resend joinTeam once logged in again, even if the
            // team did not change.
            _teamId = 0;
        }

    }

}
