/*
 * Keeps the player's anniversary squad: its id, creation time, approval flag, pending applicants
 * and members, all replaced from a server dictionary by LoadProfile. UpdateSquadInfo requests
 * fresh info and routes the reply back into LoadProfile, which broadcasts MSG_AnniversarySquad
 * whenever the squad key is present. The remaining methods derive values from that state: member
 * ordering, an applicant badge, a level summed from member experience, a 24-hour lock and an
 * invitation link.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Dravinix.MiniJSON;
using Dravinix.GameFramework;

namespace Dravinix
{
    public class AnniversarySquadProfile : IProfile
    {
        public int SquadId { get; private set; }
        public int CreateTime { get; private set; }
        public bool Approval { get; private set; }

        /// <summary>
        /// SquadId 0 is the no-squad value; it is also set when the squad entry is not an object.
        /// </summary>
        public bool HasSquad => SquadId != 0;

        /// <summary>
        /// Public and mutable; LoadProfile clears and refills it in place, so held references see
        /// the change.
        /// </summary>
        public List<(int userId, int exp, string avatar, string name)> ApplyList = new();
        public List<(int userId, int exp, int lastTime, int taskId, string avatar, string name)> MemberList = new();

        /// <summary>
        /// Nothing happens unless the squad key is present; within it, ApplyList and MemberList are
        /// rebuilt only when their own keys appear. ApplyList arrives as a JSON string keyed by
        /// user id, Member as an already parsed list.
        /// </summary>
        public void LoadProfile(IDictionary<string, object> dict)
        {
            if (dict.ContainsKey("squad"))
            {
                if (dict["squad"] is Dictionary<string, object> squadInfo)
                {
                    SquadId = squadInfo.TryGetInt("id");
                    CreateTime = squadInfo.TryGetInt("CreateTime");
                    Approval = squadInfo.TryGetInt("Approval") == 1;
                    if (squadInfo.ContainsKey("ApplyList"))
                    {
                        ApplyList.Clear();
                        if (Json.Deserialize(squadInfo.TryGetString("ApplyList")) is Dictionary<string, object> applyList)
                        {
                            foreach (var (key, val) in applyList)
                            {
                                var applyInfo = val as Dictionary<string, object>;
                                ApplyList.Add((int.Parse(key), applyInfo.TryGetInt("e"), applyInfo.TryGetString("a"),
                                    applyInfo.TryGetString("n")));
                            }
                        }
                    }

                    if (squadInfo.ContainsKey("Member"))
                    {
                        MemberList.Clear();
                        if (squadInfo["Member"] is List<object> members)
                        {
                            foreach (var member in members)
                            {
                                var memberInfo = member as Dictionary<string, object>;
                                MemberList.Add((memberInfo.TryGetInt("id"), memberInfo.TryGetInt("e"), memberInfo.TryGetInt("t"),
                                    memberInfo.TryGetInt("tId"), memberInfo.TryGetString("a"), memberInfo.TryGetString("n")));
                            }
                        }
                    }
                }
                else
                {
                    // A squad value that is not an object, such as null, resets every field to the
                    // no-squad state.
                    SquadId = 0;
                    CreateTime = 0;
                    Approval = false;
                    ApplyList.Clear();
                    MemberList.Clear();
                }

                // Sent after both the filled branch and the reset branch, so views refresh either
                // way.
                Messenger.Broadcast("MSG_AnniversarySquad");
            }
        }

        /// <summary>
        /// Sorts MemberList in place with a comparison on lastTime and returns that same list, not
        /// a copy.
        /// </summary>
        public List<(int userId, int exp, int lastTime, int taskId, string avatar, string name)> GetMembers()
        {
            MemberList.QuikSort((x, y)=>x.lastTime > y.lastTime);
            return MemberList;
        }
        
        /// <summary>
        /// Applicant badge: the pending count is returned only if the squad is not locked and the
        /// first member after sorting is the current user; otherwise 0.
        /// </summary>
        public int GetApplyCntPoint()
        {
            var memberInfos = GetMembers();
            if (memberInfos.Count > 0 && !IsSquadLock() && memberInfos[0].userId == Singleton<UserProfile>.Inst.id)
            {
                return ApplyList.Count;
            }

            return 0;
        }

        /// <summary>
        /// Each member adds exp divided by ExpPerLv, rounded down, plus one. Example: ExpPerLv 100
        /// with members at 250 and 40 exp gives 3 + 1 = 4.
        /// </summary>
        public int GetSquadLevel()
        {
            int squadLevel = 0;
            var expPerLv = CfgDataCollection.GetAnniversaryManualCfgData().ExpPerLv;
            for (int i = 0; i < MemberList.Count; i++)
            {
                squadLevel += MemberList[i].exp / expPerLv + 1;
            }

            return squadLevel;
        }

        /// <summary>
        /// CreateTime 0 never locks; otherwise the squad locks once server time passes 86400
        /// seconds after creation, so a squad created at 1000 is locked after 87400.
        /// </summary>
        public bool IsSquadLock()
        {
            return CreateTime > 0 && CreateTime + 3600 * 24 < TimeManager.Inst.ServerTime;
        }

        public void UpdateSquadInfo()
        {
            Client.Request("AnniversaryEventLogic:GetSquadInfo", SquadId).OnRequestSuccess(LoadProfile);
        }
        
        /// <summary>
        /// Builds the share link by replacing "index" in the server address with the invitation
        /// page, then appending the squad code, platform, channel, app identifier, FB id,
        /// URL-encoded user alias and share type.
        /// </summary>
        public string GetInvitationUrl()
        {
            return ServerConfig.ServerAddress.Replace("index", "squadinvitationpage") +
                   $"?code={SquadId}&platform={GameConfig.Platform}&channelId={GameConfig.ChannelId}" +
                   $"&identifier={Application.identifier}&fbid={ServerConfig.FBId}" +
                   $"&inviter={Utils.UrlEncode(Singleton<UserProfile>.Inst.UserAlias)}" +
                   "&shareType=AnniversarySquad";
        }
    }
}
