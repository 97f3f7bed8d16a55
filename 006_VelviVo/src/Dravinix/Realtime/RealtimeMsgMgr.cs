/*
 * Routes realtime server pushes to game UI managers and sends the chat-room join and history
 * requests. Construct subscribes to RealtimeMgr's command and disconnect events and Release
 * unsubscribes, so the handlers are attached only while the singleton lives. Incoming commands are
 * dispatched on their "cmd" name, and replies to this class's own chat-room requests go through
 * ProcessMsgs to the same ChatRoomMsgMgr.
 */
using System;
using System.Collections.Generic;
using VelviVo;

namespace Dravinix.Realtime
{
    [UnityEngine.DisallowMultipleComponent]
    public class RealtimeMsgMgr : MonoSingleton<RealtimeMsgMgr>
    {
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

        #region Process msg in main thread

        /// <summary>
        /// The "cmd" entry is cast without a check, so every command passed here must carry a
        /// string "cmd"; names are matched ignoring case.
        /// </summary>
        private void ProcessCmdInMainThread(Dictionary<string, object> dict, string rawMsg)
        {
            var cmd = (string)dict["cmd"];
            if (cmd.Equals("RealtimeMsg", StringComparison.OrdinalIgnoreCase))
            {
                // A message that names a host is dropped unless it matches this user's
                // HostNameMd5; a message without "host" goes to every client, and one without
                // "msg" is dropped.
                if ((dict.ContainsKey("host") && (string)dict["host"] != UserProfile.Inst.HostNameMd5) || !dict.ContainsKey("msg"))
                {
                    return;
                }
                if (dict["msg"] is Dictionary<string, object> msgDict)
                {
                    var msgType = msgDict.GetMessageContent<string>("type");
                    if (msgType == "Donation")
                    {
                        TipsMgr.Inst.Create(global::LanguageManager.GetValue("DonationForYou", LocalizeUtils.GetPlaneName(msgDict.GetMessageContent<string>("plane")), msgDict.GetMessageContent<string>("alias")));
                    }
                    else if (msgType == "BattleInvite" && Level2.Exist())
                    {
                        InviteTipsMgr.Inst.ShowInviteTips(msgDict);
                    }
                }
            }
            else if (cmd.Equals("ChatRoomMsg", StringComparison.OrdinalIgnoreCase))
            {
                ChatRoomMsgMgr.Inst.OnReceived(dict);
            }
        }

        public void JoinChatRoom(string convId, bool getHistoryMsg)
        {
            RealtimeMgr.Inst.Realtime.RunCommandAsync("JoinCR", new Dictionary<string, object>(2)
            {
                {"convId", convId},
                {"getHistoryMsg", getHistoryMsg},
            }).OnCommandComplete(ProcessMsgs);
        }

        public void GetChatRoomHistoryMsg(string convId)
        {
            RealtimeMgr.Inst.Realtime.RunCommandAsync("GetCRHistoryMsg", new Dictionary<string, object>(1)
            {
                {"convId", convId},
            }).OnCommandComplete(ProcessMsgs);
        }

        /// <summary>
        /// Only replies that carry "historyMsg" are forwarded; null results and replies without
        /// history are ignored.
        /// </summary>
        private static void ProcessMsgs(CommandResult result)
        {
            if (result == null)
            {
                return;
            }
            if (result.ContainsKey("historyMsg"))
            {
                ChatRoomMsgMgr.Inst.OnReceived(result);
            }
        }

        #endregion

        private void OnDisconnected()
        {
        }
    }
}
