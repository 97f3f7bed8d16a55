/*
 * Keeps the client's copy of the player's friend data: friends, applications in both directions,
 * blacklist, recommendations, search results, recent matches and the gold give and accept state
 * for each friend. LoadProfile is the inbound path. For each key present in the server dictionary
 * it rebuilds one collection through LoadDataFromList or LoadDataFromDic, then broadcasts a
 * Messenger event. The public request methods check locally against these lists and the configured
 * friend limit before sending FriendLogic RPCs. Their callbacks only show tips, broadcast events
 * or reload the recommend and search lists. A stored list of already-read applicant ids, loaded
 * once by LoadMark, is compared with othersApplyList to count unread applications.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Sort = Dravinix.DravinixExtensions;

namespace Dravinix
{
    public class FriendSysProfile : IProfile
    {

        #region 错误码

        // 1->我的好友列表已满   , 2 -> 对方的好友列表已满
        private const int OpErrorCode_MaxFriendCnt = 1, OpErrorCode_OtherMaxFriendCnt = 2;
        /// <summary>
        /// Daily cap on accepted gold gifts. The accept methods compare it with GetAcceptGoldNum,
        /// which counts only acceptGoldDic entries in state 2.
        /// </summary>
        public static int MaxAcceptNum = 20;
        public static int AcceptOnceGoldAmount = 100;
        #endregion

        /// <summary>
        /// Set by TryFirstRequestRecommend so that its automatic request goes out once per
        /// instance. RequestRecommend can still be called directly to refresh.
        /// </summary>
        bool triedFirstRequestRecommend;


        /// <summary>
        /// Guards LoadMark so the read-application ids are loaded from local storage once, and only
        /// after a non-zero user id exists.
        /// </summary>
        bool _inited;

        /// <summary>
        /// Players who applied to me, rebuilt from '#othersApplyList'. NewFriendApplyCnt diffs it
        /// against friendList and friendsApplyList to find unread applications.
        /// </summary>
        List<PlayerFriendInfo> othersApplyList = new List<PlayerFriendInfo>();

        List<PlayerFriendInfo> myApplyList = new List<PlayerFriendInfo>();

        /// <summary>
        /// Current friends. Its Count is checked against MaxFriendCount before applying or
        /// accepting, and non-zero convIds are copied into friendConvIds whenever it is rebuilt.
        /// </summary>
        List<PlayerFriendInfo> friendList = new List<PlayerFriendInfo>();

        List<PlayerFriendInfo> blackList = new List<PlayerFriendInfo>();

        /// <summary>
        /// Replaced either by LoadProfile or by the RequestRecommend callback; searchResultList is
        /// handled the same way with RequestSearch.
        /// </summary>
        List<PlayerFriendInfo> recommendList = new List<PlayerFriendInfo>();

        List<PlayerFriendInfo> searchResultList = new List<PlayerFriendInfo>();

        /// <summary>
        /// Same once-only guard as triedFirstRequestRecommend, used by
        /// TryFirstRequestRecentMatchList.
        /// </summary>
        bool triedFirstRequestRecentMatchList;

        List<PlayerFriendInfo> recentMatchList = new List<PlayerFriendInfo>();

        /// <summary>
        /// Both dictionaries are keyed by player id, parsed from string keys. Ids missing from them
        /// read as 0 through GetGiveGoldInfo and GetAcceptGoldInfo.
        /// </summary>
        Dictionary<int, int> giveGoldDic = new Dictionary<int, int>();   //0--可赠送 1--已赠送
        Dictionary<int, int> acceptGoldDic = new Dictionary<int, int>();   //0--未领取 1--可领取 2--已领取

        /// <summary>
        /// Unread applicant ids stored by the last NewFriendApplyCnt call. ReadNewFriendApply moves
        /// them into friendsApplyList.
        /// </summary>
        List<int> newFriendsApply = new List<int>();
        /// <summary>
        /// Applicant ids already marked read, persisted under the FriendApply mark id.
        /// </summary>
        List<int> friendsApplyList = new List<int>();

        //好友系统更新标记
        public const int UF_FriendList         = 1;
        /// <summary>
        /// Bit flags combined with | for RequestUpdateFriendSys. For example, UF_FriendList |
        /// UF_OthersApplyList = 1 | 4 = 5.
        /// </summary>
        public const int UF_MyApplyList        = 1 <<1;
        public const int UF_OthersApplyList    = 1 <<2;
        public const int UF_AcceptGoldArr      = 1 <<3;

        //好友会话ID
        public List<int> friendConvIds  = new List<int>();

        public FriendSysProfile()
        {
            _inited = false;
        }

        /// <summary>
        /// Applies a partial update: only keys present in dict are touched, and each one replaces
        /// its collection wholesale before its event fires. LoadMark runs first so that
        /// read-application state can load once the user id is known. An exception stops the
        /// remaining keys, leaves the earlier keys applied, and is logged without rethrowing.
        /// </summary>
        public void LoadProfile(IDictionary<string, object> dict)
        {
            LoadMark();
            try
            {


                if (dict.ContainsKey("#friendList"))
                {
                    LoadDataFromList(friendList, dict["#friendList"]);
                    // friendConvIds is cleared and rebuilt so that removed friends drop out. A
                    // convId of 0 is skipped.
                    friendConvIds.Clear();

                    foreach (var item in friendList)
                    {
                        if (item.convId != 0)
                        {
                            friendConvIds.Add(item.convId);
                        }
                    }

                    Messenger.Broadcast("FriendMyListUpdate");
                }
                if (dict.ContainsKey("#myApplyList"))
                {
                    LoadDataFromList(myApplyList, dict["#myApplyList"]);
                    Messenger.Broadcast("FriendMyApplyListUpdate");
                    
                }
                if (dict.ContainsKey("#othersApplyList"))
                {
                    LoadDataFromList(othersApplyList, dict["#othersApplyList"]);
                    Messenger.Broadcast("FriendOthersApplyListUpdate");
                }
                if (dict.ContainsKey("#blackList"))
                {
                    LoadDataFromList(blackList, dict["#blackList"]);
                    Messenger.Broadcast("FriendBlackUpdate");
                }
                if (dict.ContainsKey("#recentMatchList"))
                {
                    LoadDataFromList(recentMatchList,dict["#recentMatchList"]);
                    Messenger.Broadcast("FriendMatchUpdate");
                }
                if (dict.ContainsKey("#friendOpError"))
                {
                    // The value is turned into a string and parsed. A non-numeric value is only
                    // logged, and numbers other than 1 and 2 match no case in
                    // HandleOpResponseError.
                    var errorCode = 0;
                    string code = dict["#friendOpError"].ToString();
                    Debug.LogWarning("服务端返回了好友操作错误码 => " + code);
                    if (int.TryParse(code, out errorCode))
                    {
                        HandleOpResponseError(errorCode);
                    }
                }

                if (dict.ContainsKey("#recommendFriends"))
                {
                    LoadDataFromList(recommendList, dict["#recommendFriends"]);
                    Messenger.Broadcast("FriendRecommendUpdate");

                }
                if (dict.ContainsKey("#searchFriends"))
                {
                    LoadDataFromList(searchResultList, dict["#searchFriends"]);
                    Messenger.Broadcast("FriendSearchResultUpdate");
                }

                // Both gold dictionaries broadcast FriendMyListUpdate rather than an event of
                // their own.
                if (dict.ContainsKey("#giveGold"))
                {
                    LoadDataFromDic(giveGoldDic, dict["#giveGold"]);
                    Messenger.Broadcast("FriendMyListUpdate");
                }

                if (dict.ContainsKey("#acceptGold"))
                {
                    LoadDataFromDic(acceptGoldDic, dict["#acceptGold"]);
                    Messenger.Broadcast("FriendMyListUpdate");
                }
            }
            catch (Exception e)
            {
                Debug.LogError("好友系统数据导入错误!");
                Debug.LogError(e.StackTrace);
            }
        }

        void HandleOpResponseError(int errorCode)
        {
            switch (errorCode)
            {
                case OpErrorCode_MaxFriendCnt:
                    MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("YourFriendsListAlreadyFull",Color.white);
                    break;
                case OpErrorCode_OtherMaxFriendCnt:
                    MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("OtherFriendsListAlreadyFull",Color.white);
                    break;
            }
        }

        /// <summary>
        /// Checks run in order: feature lock, already a friend (silently ignored), application
        /// already pending, then own list full. Only after all of them is the blocking RPC sent.
        /// The success tip does not add the player to myApplyList; that list changes only through
        /// LoadProfile.
        /// </summary>
        public void ApplyForFriend(int otherPlayerId)
        {

            if (!GameFuncMgr.IsFriendOpen())
            {
                MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("FriendFunctionLocked", Color.white, GameFuncMgr.UnlockFriendLimit);
                return;
            }

            if (IsFriend(otherPlayerId))
            {
                return;
            }

            if (IsMeApplyFriend(otherPlayerId))
            {
                MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("ApplicationAlreadySent", Color.white);
                return;
            }

            if(GetFriendsCount() >= CfgDataCollection.GetMiscCfgData().MaxFriendCount)
            {
                MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("YourFriendsListAlreadyFull", Color.white);
                return;
            }

            Client.BlockedRequest("FriendLogic:ApplyForFriend", otherPlayerId).OnRequestCompleted(
                task => {
                    if (task.Success)
                    {
                        MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("ApplicationAlreadySent", Color.white);
                    }
                });
        }

        /// <summary>
        /// Serializes the ids to a JSON string, whereas GiveGoldToFriendBatch passes its list
        /// directly. None of ApplyForFriend's local checks run here.
        /// </summary>
        public UniTask<JsonRPCResult> ApplyForFriendBatch(List<int> otherPlayerIdList)
        {
           return Client.BlockedRequest("FriendLogic:ApplyForFriendBatch",Dravinix.MiniJSON.Json.Serialize(otherPlayerIdList));
        }

        /// <summary>
        /// op 1 is checked against the friend limit. Any other op skips that check and removes the
        /// id from the read list before the request. On success, the read mark is cleared and the
        /// tip shown only if the player is in friendList when the callback runs.
        /// </summary>
        public void HandleFriendApply(int otherPlayerId, int op, string userAlias = "")
        {
            if (op == 1)
            {
                int maxFriendNum = CfgDataCollection.GetMiscCfgData().MaxFriendCount;

                //先判断当前数量是否超过最大值                          
                if (GetFriendList().Count >= maxFriendNum)
                {
                    MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("YourFriendsListAlreadyFull", Color.white);
                    return;
                }
            }
            else
            {
                RemoveForReadApply(otherPlayerId);
            }

            Client.BlockedRequest("FriendLogic:HandleFriendApply", otherPlayerId, op).OnRequestSuccess(task => 
            {
                if (GetFriendInfo(otherPlayerId) != null)
                {
                    RemoveForReadApply(otherPlayerId);
                    MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create(LanguageManager.GetValue("BeFriendTip1", userAlias), Color.white);
                }    
            });

        }

        /// <summary>
        /// 解除好友关系
        /// </summary>
        /// <param name="friendId"></param>
        /// <param name="onSuccess"></param>
        public void DissolveFriend(int friendId, Action onSuccess = null)
        {
            // Non-friends are ignored with no feedback. onSuccess runs only after the server
            // confirms, and friendList is not edited here.
            if (IsFriend(friendId))
            {
                Client.BlockedRequest("FriendLogic:DissolveFriend", friendId).OnRequestSuccess(result =>
                {
                    if (onSuccess != null)
                    {
                        onSuccess();
                    }

                });
            }
        }

        public List<PlayerFriendInfo> GetFriendList()
        {
            return friendList;
        }

        /// <summary>
        /// Linear scan by id. GetFriendInfo, IsMeApplyFriend and IsInBlackList use the same scan
        /// over their lists.
        /// </summary>
        public bool IsFriend(int playerId)
        {
            for (int i = 0; i < friendList.Count; i++)
            {
                if (friendList[i].id == playerId)
                    return true;
            }
            return false;
        }

        public PlayerFriendInfo GetFriendInfo(int playerId)
        {
            for (int i = 0; i < friendList.Count; i++)
            {
                if (friendList[i].id == playerId)
                    return friendList[i];
            }

            return null;
        }

        public bool IsMeApplyFriend(int otherPlayerId)
        {
            for (int i = 0; i < myApplyList.Count; i++)
            {
                if (myApplyList[i].id == otherPlayerId)
                    return true;
            }

            return false;
        }

        public List<PlayerFriendInfo> GetBlackList()
        {
            return blackList;
        }


        public bool IsInBlackList(int playerId)
        {
            for (int i = 0; i < blackList.Count; i++)
            {
                if (blackList[i].id == playerId)
                    return true;
            }
            return false;
        }


        public List<PlayerFriendInfo> GetOthersApplyList()
        {
            return othersApplyList;
        }

        public void TryFirstRequestRecommend()
        {
            if (!triedFirstRequestRecommend)
            {
                triedFirstRequestRecommend = true;
                RequestRecommend();
            }
        }

        public void RequestRecommend()
        {
            // Uses AsyncJsonRPC instead of the blocking client. On success it replaces
            // recommendList from '#recommendFriends' but broadcasts no event, unlike the
            // LoadProfile path.
            AsyncJsonRPC.Request("FriendLogic:GetRecommendFriends").OnRequestCompleted(task =>
            {
                if (task.Success)
                {
                    LoadDataFromList(recommendList, task["#recommendFriends"]);
                }
            });
        }

        public void RequestSearch(string searchCond)
        {
            // On success, searchResultList is replaced from '#searchFriends' with no event.
            // GetSearchResultList sorts it when it is read.
            AsyncJsonRPC.Request("FriendLogic:SearchFriends", searchCond).OnRequestCompleted(task =>
            {
                if (task.Success)
                {
                    LoadDataFromList(searchResultList, task["#searchFriends"]);
                }
            });
        }

        public List<PlayerFriendInfo> GetRecommendList()
        {
            return recommendList;
        }

        public List<PlayerFriendInfo> GetSearchResultList()
        {
            // Sorts the stored list in place by UserAlias length on every call. Lists of zero or
            // one entry are returned as they are.
            if (searchResultList.Count > 1)
            {
                Sort.BubbleSort(searchResultList, (x, y) => { return x.UserAlias.Length > y.UserAlias.Length; });
            }
            return searchResultList;
        }

        public int GetFriendsCount()
        {
            return friendList.Count;
        }

        public void AddToBlackList(int playerId)
        {
            Client.BlockedRequest("FriendLogic:AddToBlackList", playerId).OnRequestSuccess(task =>
            {
                MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("AddBlacklistSuc", Color.white);
                Messenger<bool>.Broadcast("UpdateWorldMsg", false);
                Messenger.Broadcast("UpdateFriendMsg");
            });
        }

        public UniTask<JsonRPCResult> RemoveFromBlackList(int playerId)
        {
            return Client.BlockedRequest("FriendLogic:RemoveFromBlackList", playerId);
        }

        public bool IsFriendListFull()
        {
            // Same comparison as ApplyForFriend's limit check.
            return GetFriendsCount() >=  CfgDataCollection.GetMiscCfgData().MaxFriendCount;
        }

        public void TryFirstRequestRecentMatchList()
        {
            if (!triedFirstRequestRecentMatchList)
            {
                triedFirstRequestRecentMatchList = true;
                RequestRecentMatchList();

            }
        }

        public void RequestRecentMatchList()
        {
            // The reply is not read here. recentMatchList is rebuilt only by LoadProfile.
            Client.BlockedRequest("FriendLogic:GetRecentMatchList");
        }

        public List<PlayerFriendInfo> GetRecentMatchList()
        {
            return recentMatchList;
        }


        public void RequestUpdateFriendSys(int updateFlag)
        {
            // updateFlag is a combination of the UF_ bits. Success only broadcasts
            // FriendAddListUpdate; the result data is not read.
            AsyncJsonRPC.Request("FriendLogic:RequestUpdateFriendSys", updateFlag).OnRequestSuccess(t =>
            {
                Messenger.Broadcast("FriendAddListUpdate");
            });
        }


        /// <summary>
        /// Maps one server entry to a PlayerFriendInfo. Entries that are not dictionaries give
        /// null, which LoadDataFromList drops. Some keys differ from field names: UserAvatar fills
        /// Avatar, VSPoint fills Medal, and the '#' keys fill timestamp, commonFriendCount, convId
        /// and lastLoginTime. SMT equal to 1 sets hasSMPrivilege; any other value leaves it false.
        /// </summary>
        PlayerFriendInfo ExtractInfo(object entry)
        {
            var dict = (entry as Dictionary<string, object>);
            PlayerFriendInfo info = null;
            if (dict != null)
            {
                info = new PlayerFriendInfo();
                info.id = DataUtil.TryGetInt(dict, "id");
                info.UserAlias = DataUtil.TryGetString(dict, "UserAlias");
                info.Avatar = DataUtil.TryGetString(dict, "UserAvatar");
                info.TeamName = DataUtil.TryGetString(dict, "TeamName");
                info.Exp = DataUtil.TryGetInt(dict, "Exp");
                info.Medal = DataUtil.TryGetInt(dict, "VSPoint");
                info.TeamId = DataUtil.TryGetInt(dict, "TeamId");
                info.TeamAvatar = DataUtil.TryGetString(dict, "TeamAvatar");
                info.timestamp = DataUtil.TryGetInt(dict, "#tm");
                info.commonFriendCount = DataUtil.TryGetInt(dict, "#c");
                info.convId = DataUtil.TryGetInt(dict, "#cid");
                info.lastLoginTime = DataUtil.TryGetDouble(dict, "#lt");
                info.vipTime = DataUtil.TryGetDouble(dict, "Vip");
                info.hasSMPrivilege = (DataUtil.TryGetInt(dict,"SMT") == 1);
            }

            return info;
        }

        void LoadDataFromList(List<PlayerFriendInfo> dataList, object argList)
        {
            // Clearing first means a null or non-list argument leaves dataList empty rather than
            // holding the previous contents.
            dataList.Clear();
            var list = (argList as List<object>);

            if (list != null)
            {
                foreach (var item in list)
                {
                    PlayerFriendInfo info = ExtractInfo(item);
                    if (info != null)
                        dataList.Add(info);
                }
            }
        }

        void LoadDataFromDic(Dictionary<int, int> dataDic, object dic)
        {
            // String keys are parsed into int ids; for example, {"1001": 2} becomes dataDic[1001]
            // = 2. A non-numeric key or value throws into LoadProfile's catch after the dictionary
            // has already been cleared.
            dataDic.Clear();

            var oriDic = (dic as Dictionary<string, object>);
            if (oriDic != null)
            {
                foreach (var item in oriDic)
                {
                    dataDic[int.Parse(item.Key)] = Convert.ToInt32(item.Value);
                }
            }
        }

        /// <summary>
        ///  赠送金币
        /// </summary>
        /// <param name="playerId"></param>
        /// <returns></returns>
        public UniTask<JsonRPCResult> GiveGoldToFriend(int playerId)
        {
            return Client.BlockedRequest("FriendLogic:GiveGoldToFriend",playerId);
        }

        /// <summary>
        /// 一键赠送金币
        /// </summary>
        /// <param name="playerIds"></param>
        /// <returns></returns>
        public UniTask<JsonRPCResult> GiveGoldToFriendBatch(List<int> playerIds)
        {
            return Client.BlockedRequest("FriendLogic:GiveGoldToFriendBatch",playerIds);
        }

        /// <summary>
        /// 接受金币
        /// </summary>
        /// <param name="playerId"></param>
        public void AcceptGoldFromFriend(int playerId, Action onSuccess = null)
        {
            // Only entries already accepted (state 2) count toward MaxAcceptNum; claimable entries
            // (state 1) do not.
            int curNum = GetAcceptGoldNum();
            //可领取达到每日上线，不用接收数据了
            if (curNum >= MaxAcceptNum)
            {
                MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("DailyGoldLimitReached", Color.white);
                return;
            }

            Client.BlockedRequest("FriendLogic:AcceptGoldFromPlayer",playerId).OnRequestSuccess(result =>
            {
                if (onSuccess != null)
                {
                    onSuccess();
                }
                
            });
        }

        /// <summary>
        /// 一键接受金币
        /// </summary>
        /// <param name="playerIds"></param>
        public void AcceptGoldFromFriendBatch(List<int> playerIds)
        {
            int curNum = GetAcceptGoldNum();
            // When the batch would pass the cap, only the first MaxAcceptNum - curNum ids are
            // sent. For example, curNum 17 with 5 ids makes isOver true (22 > 20), 3 ids are sent,
            // and the limit tip replaces the success tip. Otherwise the caller's list itself is
            // sent.
            bool isOver = (playerIds.Count + curNum > MaxAcceptNum);
            List<int> acceptList = new List<int>();

            if (isOver)
            {
                for (int i = 0; i < MaxAcceptNum - curNum; i++)
                {
                    acceptList.Add(playerIds[i]);
                }
            }
            else
            {
                acceptList = playerIds;
            }

            Client.BlockedRequest("FriendLogic:AcceptGoldFromPlayerBatch",acceptList).OnRequestSuccess(t =>
            {
                if (isOver)
                {
                    MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("DailyGoldLimitReached", Color.white);
                    return;
                }
                MonoSingletonAC<VelviVo.TipsMgr>.Inst.Create("GoldReceived", Color.white);
            });
        }
        

        public int GetGiveGoldInfo(int playerId)
        {
            int code;
            // An unknown id reads as 0, which is the "can give" state in giveGoldDic's encoding.
            if (giveGoldDic.TryGetValue(playerId, out code))
            {
                return code;
            }
            return 0;
        }

        public int GetAcceptGoldInfo(int playerId)
        {
            int code;
            if (acceptGoldDic.TryGetValue(playerId, out code))
            {
                return code;
            }
            return 0;
        }

        /// <summary>
        /// 已领取金币数量
        /// </summary>
        /// <returns></returns>
        public int GetAcceptGoldNum()
        {
            int acceptedCount = 0;
            foreach (var item in acceptGoldDic)
            {
                if (item.Value == 2)
                {
                    acceptedCount++;
                }
            }
            return acceptedCount;
        }

        /// <summary>
        /// 从本地获取保存的记录
        /// </summary>
        public void LoadMark()
        {
            // Until the user id is non-zero, every LoadProfile call retries. The list is loaded
            // through ProfileMgr.LocalUserProfile, while ReadNewFriendApply and RemoveForReadApply
            // save through UIMark.MarkStorage, all under the FriendApply mark id.
            if (!_inited && Singleton<UserProfile>.Inst.id != 0)
            {
                friendsApplyList = ProfileMgr.LocalUserProfile.LoadList<int>(UIMark.CusMarkId.FriendApply.ToString());
                _inited = true;
            }
        }

        /// <summary>
        /// 可领取金币数量
        /// </summary>
        public int GetCanReceiveReward()
        {
            int canReceiveCount = 0;
            // Counts only friends whose accept state is 1; ids in acceptGoldDic that are not in
            // friendList are ignored.
            foreach (var item in friendList)
            {
                if (GetAcceptGoldInfo(item.id) == 1)
                {
                    canReceiveCount++;
                }
            }
            return canReceiveCount;
        }

        /// <summary>
        /// 刷新好友申请计数
        /// </summary>
        public int NewFriendApplyCnt()
        {
            // Applicant ids minus friends minus already-read ids, and Except also drops
            // duplicates. For example, applicants {1,2,3}, friends {2} and read {3} give [1], a
            // count of 1. IsNewFriendApply and ReadNewFriendApply work on the list this stores, so
            // it must run first.
            newFriendsApply = othersApplyList.Select(ele => ele.id).Except(friendList.Select(item => item.id)).Except(friendsApplyList).ToList();
            return newFriendsApply.Count;
        }

        /// <summary>
        /// 当前玩家是否为新的好友申请者
        /// </summary>
        public bool IsNewFriendApply(int playerId)
        {
            return newFriendsApply.Contains(playerId);
        }

        /// <summary>
        /// 将新的好友申请记录到本地已读列表
        /// </summary>
        public void ReadNewFriendApply()
        {
            // The ids come from the last NewFriendApplyCnt, which already excluded read ones.
            // After saving, the list is cleared, so IsNewFriendApply returns false until
            // NewFriendApplyCnt runs again.
            friendsApplyList.AddRange(newFriendsApply);
            UIMark.MarkStorage.SaveList(UIMark.CusMarkId.FriendApply.ToString(), friendsApplyList);
            newFriendsApply.Clear();
        }

        /// <summary>
        /// 将好友申请记录从已读列表移除
        /// </summary>
        public void RemoveForReadApply(int playerId)
        {
            // Removing the id lets a later application from the same player count as new again.
            // List.Remove drops only the first occurrence.
            friendsApplyList.Remove(playerId);
            UIMark.MarkStorage.SaveList(UIMark.CusMarkId.FriendApply.ToString(), friendsApplyList);
        }
    }
}
