/*
 * Tracks achievement states per achievement id, parsed from a JSON object mapping id to state, and
 * derives stars, progress and pending rewards from the achievement config. State 1 means reached
 * and waiting to be claimed, 2 means claimed, and an absent id counts as 0. CalcAchievementDetail
 * compares a live counter from other profiles with the configured condition and promotes the id to
 * the waiting state in memory. RefreshAchievement runs that over every configured achievement.
 * CompareAchievements then diffs star counts per tag against a static snapshot of earlier states
 * and queues a popup for tags that gained stars.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Dravinix.MiniJSON;
using UnityEngine;

namespace Dravinix {
    /// <summary>
    /// One popup entry: the localized achievement name and the star count before and after the
    /// change.
    /// </summary>
    public class UnlockAchievementInfo {
        public string name;
        public int fromStar;
        public int toStar;
    }

	public class AchievementProfile : JsonProfile,IProfile {

        public const int STATE_WaitReceive = 1;
        public const int STATE_Received = 2;

        /// <summary>
        /// Static snapshot of states from the last comparison, shared by all instances; null means
        /// no snapshot has been taken yet.
        /// </summary>
        private static Dictionary<int, int> _achievementsStateCache;

        /// <summary>
        /// After this call, the next CompareAchievements snapshots the already-refreshed states, so
        /// that comparison finds no gains and shows no popup.
        /// </summary>
        public static void UnloadAchievementCache() {
            _achievementsStateCache = null;
        }


        #region data

        private Dictionary<int,int> _achievementsState = new Dictionary<int, int>(); //成就状态
        #endregion

        #region 载入数据

        protected override void Load(string content) {

            // Clearing first means a parse failure leaves only the entries read before the
            // exception; the error is logged and not rethrown.
            _achievementsState.Clear();
            try {
                var dic = Json.Deserialize(content) as Dictionary<string, object>;
                if (dic != null) {
                    foreach (var kv in dic) {
                        // Keys must be integer strings, while values go through Convert.ToInt32,
                        // so numbers stored as long or double are accepted.
                        int key = int.Parse(kv.Key);
                        int value = Convert.ToInt32(kv.Value);
                        _achievementsState[key] = value;
                    }
                }
            }catch (Exception e) {
                Debugger.LogError(e.StackTrace);
            }
        }
        #endregion

        #region 成就
        /// <summary>
        /// 获取当前激活的成就ID
        /// </summary>
        /// <param name="achievementTag"></param>
        /// <returns></returns>
        public int GetActiveAchievementId(string achievementTag) {
            // Walks the levels of a tag in config order and returns the first id not yet claimed.
            // If every level is claimed the last id is returned, and an empty list yields -1.
            int id = -1;
            List<Achievement> archs = CfgDataCollection.GetAchievementCfgData().GetAchievementList(achievementTag);

            for (int i = 0; i < archs.Count; i++) {
                int q = archs[i].id;
                if (GetAchievementState(q) != STATE_Received) {
                    id = q;
                    break;
                }

                // Example: levels 101, 102, 103 with 101 and 102 claimed returns 103. With all
                // three claimed, the loop reaches 103 and this branch returns it.
                if(i == archs.Count - 1) {
                    
                    id = q;
                }
            }

            return id;
        }

        public Achievement GetAchievement(string archTag) {
            // The tag "S2" is answered with null before any lookup.
            if(archTag == "S2") {
                return null;
            }
            int id = GetActiveAchievementId(archTag);

            if (id < 0) {
                return null;
            }

            return CfgDataCollection.GetAchievementCfgData().GetAchievement(id);
        }

        /// <summary>
        /// 获取成就的星数
        /// </summary>
        /// <param name="achievementTag"></param>
        /// <returns></returns>
        public int GetStarNum(string achievementTag) {
            // Counts one star per level that is waiting or claimed. States are read as stored, so
            // RefreshAchievement or CalcAchievementDetail must run first to include newly reached
            // levels.
            List<Achievement> archs = CfgDataCollection.GetAchievementCfgData().GetAchievementList(achievementTag);
            int count = 0;
            for (int i = 0; i < archs.Count; i++) {
                int id = archs[i].id;
                int state = GetAchievementState(id);
                if (IsReachAchievement(state)) {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// 获取成就状态
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private int GetAchievementState(int id) {
            // An id with no stored entry is treated as state 0, not reached.
            int state = 0;

            if (!_achievementsState.TryGetValue(id, out state)) {
                state = 0;
            }

            return state;
        }

        /// <summary>
        /// 计算成就详情
        /// </summary>
        /// <param name="id"></param>
        /// <param name="state"></param>
        /// <param name="targetValue"></param>
        /// <param name="currentValue"></param>
        /// <param name="progress"></param>
        public void CalcAchievementDetail(int id,out int state, out int targetValue, out int currentValue, out float progress) {
            // All outputs default to zero, and callers get exactly that for an id missing from
            // config.
            state = 0;
            targetValue = 0;
            currentValue = 0;
            progress = 0;

            Achievement archs = CfgDataCollection.GetAchievementCfgData().GetAchievement(id);

            if(archs == null ) {
                return;
            }
            
            state = GetAchievementState(id);
            targetValue = archs.condition;

            // A reached or claimed level reports full progress without reading the live counter.
            if (IsReachAchievement(state)) {
                currentValue = targetValue;

                progress = 1;

                return;
            }

            currentValue = GetAchievementCurrentValue(archs.tag);

            // A zero target gives progress 0, yet the check below still marks the level as
            // waiting, since any non-negative current value reaches it.
            if (targetValue == 0) {
                progress = 0;
            }
            else {
                // Progress is not clamped: current 4 against target 10 gives 0.4, while 15 against
                // 10 gives 1.5.
                progress = (float)currentValue / targetValue;
            }

            if (currentValue >= targetValue) {
                // This writes into the loaded state map, so later star counts and
                // CompareAchievements see the level as reached before the server reports it.
                state = STATE_WaitReceive;

                _achievementsState[id] = state;
            }

        }

        /// <summary>
        /// 领取奖励
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public UniTask<JsonRPCResult> ReceiveAchievement(int id) {
            // Sends the achievement id to the server through a blocking request; the local state
            // map is not changed here.
            return Client.BlockedRequest("TaskLogic:ReceiveAchievementReward", new object[] { id });
        }
        #endregion


        #region public
        /// <summary>
        /// 刷新成就状态
        /// </summary>
        public void RefreshAchievement() {
            //遍历刷新成就状态
            List<string> achievementTags = CfgDataCollection.GetAchievementCfgData().GetAllAchievementTag();
            // CalcAchievementDetail is called only for its side effect on the state map; the out
            // values are discarded.
            foreach (string achievementTag in achievementTags)
            {
                List<Achievement> achievementLevels =
                    CfgDataCollection.GetAchievementCfgData().GetAchievementList(achievementTag);
                foreach (var achievement in achievementLevels) {
                    int id = achievement.id;
                    CalcAchievementDetail(id, out int state, out int targetValue, out int currValue, out float progress);
                }
            }

            // Must run after the loop so the comparison sees the promoted states.
            CompareAchievements();
        }

        /// <summary>
        /// 比较成就
        /// </summary>
        private void CompareAchievements() {
            // On the first run the snapshot is a copy of the current states, so every tag has
            // equal old and new stars and nothing is queued.
            if(_achievementsStateCache == null) {
                _achievementsStateCache = new Dictionary<int, int>();
                foreach (var item in _achievementsState) {
                    _achievementsStateCache[item.Key] = item.Value;
                }
            }
            
            //遍历刷新成就状态
            List<string> achievementTags = CfgDataCollection.GetAchievementCfgData().GetAllAchievementTag();

            Queue<UnlockAchievementInfo> infoList = new Queue<UnlockAchievementInfo>();
            foreach (string tag in achievementTags) {
                // oldStar counts this tag's levels that were waiting or claimed in the snapshot,
                // the same way GetStarNum counts current stars.
                int oldStar = 0;
                List<Achievement> achievementLevels =
                    CfgDataCollection.GetAchievementCfgData().GetAchievementList(tag);
                foreach (var achievement in achievementLevels) {
                    int id = achievement.id;
                    int old = 0;
                    if (!_achievementsStateCache.TryGetValue(id, out old)) {
                        old = 0;
                    }
                    if (IsReachAchievement(old)) {
                        oldStar++;
                    }
                }

                int currStar = GetStarNum(tag);
                if (currStar > oldStar) {
                    UnlockAchievementInfo info = new UnlockAchievementInfo();
                    info.name = LocalizeUtils.GetAchievementName(tag);
                    info.fromStar = oldStar;
                    // 只有1个target value的，是为了完成成就
                    if (achievementLevels.Count == 1)
                    {
                        info.toStar = 3;
                    }
                    else
                    {
                        info.toStar = currStar;
                    }
                    infoList.Enqueue(info);
                }
            }

            // The snapshot is updated before the popup check, so each gain is reported once even
            // when no popup is shown. Keys are only added or overwritten, never removed.
            foreach (var item in _achievementsState) {
                _achievementsStateCache[item.Key] = item.Value;
            }

            // The queue goes to the popup page under the "info" key only when a Han or
            // BattleManager singleton exists.
            if (infoList.Count > 0 && NeedPopAchievementUI()) {
                var param = new PageParam();
                param["info"] = infoList;

                VelviVo.PageMgr.ShowTipPage("PopPage_Achieve", param);
            }
        }

        private bool NeedPopAchievementUI() {
            if(MonoSingleton<Han>.Exist() || MonoSingleton<BattleManager>.Exist()) {
                return true;
            }
            return false;
        }
        private bool IsReachAchievement(int achievementState) {
            if (achievementState == STATE_Received ||
                achievementState == STATE_WaitReceive) {
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Counts levels in the waiting state across all tags. Because it goes through
        /// CalcAchievementDetail, it also promotes newly reached levels in the state map, but it
        /// does not run CompareAchievements.
        /// </summary>
        public int GetWaitReceiveAchiCnt() {
            int count = 0;
            List<string> achievementTags = CfgDataCollection.GetAchievementCfgData().GetAllAchievementTag();
            //遍历刷新成就状态
            foreach (string s in achievementTags) {
                List<Achievement> archieve = CfgDataCollection.GetAchievementCfgData().GetAchievementList(s);
                for (int i = 0; i < archieve.Count; i++) {
                    int id = archieve[i].id;
                    int state;
                    int targetValue;
                    int currValue;
                    float progress;
                    CalcAchievementDetail(id, out state, out targetValue, out currValue, out progress);
                    if (state == STATE_WaitReceive) {
                        count++;
                    }
                }
            }
            return count;
        }

        #endregion



        #region private

        /// <summary>
        /// Maps an achievement tag to its live counter from other profiles. Unlisted tags give 0,
        /// which never reaches a positive target.
        /// </summary>
        private int GetAchievementCurrentValue(string achievementTag) {
            int value = 0;
            switch (achievementTag) {
                //击杀数
                case "GenKillCnt":
                    value = ProfileMgr.BattleRecordProfile.GenKillCnt;
                    break;
                //配队
                case "Team":
                    value = Singleton<UserProfile>.Inst.InTeam ? 1 : 0;
                    break;
                //领取低级礼包
                case "FreeBonusPkgCnt":
                    value = ProfileMgr.BattleRecordProfile.FreeBonusPkgCnt;
                    break;
                //购买付费礼包
                case "PvpBonusPkgCnt":
                    value = ProfileMgr.BattleRecordProfile.PvpBonusPkgCnt;
                    break;
                //击杀BOSS
                case "BossKill":
                    value = ProfileMgr.MapBuildingProfile.KilledBossNum;
                    break;
                // pve击杀数
                case "PVP1KillCnt":
                    value = ProfileMgr.BattleRecordProfile.PVP1KillCnt;
                    break;
                // pvp击杀数
                case "PVP2KillCnt":
                    value = ProfileMgr.BattleRecordProfile.PVP2KillCnt;
                    break;
                // pve胜利数
                case "PVP1WinCount":
                    value = ProfileMgr.BattleRecordProfile.PVP1WinCount;
                    break;
                // pvp胜利数
                case "PVP2WinCount":
                    value = ProfileMgr.BattleRecordProfile.PVP2WinCount;
                    break;
                case "Medal":
                    value = ProfileMgr.MedalProfile.GetMaxMedalInHistory();
                    break;
                //暴击数
                case "CritCnt":
                    value = ProfileMgr.BattleRecordProfile.CritCnt;
                    break;
                //作战时间
                case "TotalTime":
                    // Total time is rounded up, so 12.2 counts as 13.
                    value = Mathf.CeilToInt(ProfileMgr.BattleRecordProfile.TotalTime);
                    break;
                //用户等级
                case "Level":
                    value = Singleton<UserProfile>.Inst.Level;

                    break;
                //3+
                case "Tech":
                    value = GetFullTechCount();
                    break;
                //A级
                case "A":
                    value = GetPlaneCount(PlaneCategory.A);
                    break;
                //S级
                case "S":
                    value = GetPlaneCount(PlaneCategory.S);
                    break;
                //重开超稀有次数
                case "ReclEpicCnt":
                    value = ProfileMgr.BattleRecordProfile.ReclEpicCnt;
                    break;
                //花钱购买A币的数量
                case "SpendAXCnt":
                    value = ProfileMgr.BattleRecordProfile.SpendAXCnt;
                    break;
                //花钱购买P的数量
                case "SpendPxCnt":
                    value = ProfileMgr.BattleRecordProfile.SpendPxCnt;
                    break;
                //战队赛参与次数
                case "TeamBattleCnt":
                    value = ProfileMgr.BattleRecordProfile.TeamBattleCnt;
                    break;
                //普通联赛胜场
                case "NormalLevWinCnt":
                    value = ProfileMgr.BattleRecordProfile.NormalLevWinCnt;
                    break;
                // 领土战胜利次数
                case "TBWCnt":
                    value = ProfileMgr.BattleRecordProfile.TerritoryBattleWinCnt;
                    break;
                // 好友数量
                case "FriendCnt":
                    value = ProfileMgr.FriendSysProfile.GetFriendsCount();
                    break;
                //团战胜利总场数
                case "TeamworkWinCnt":
                    value = ProfileMgr.BattleRecordProfile.TeamworkWinCnt;
                    break;
                //在我的防区摧毁基地总数
                case "AirbaseDestroyBaseCnt":
                    value = ProfileMgr.BattleRecordProfile.AirbaseDestroyBaseCnt;
                    break;
                //在我的防区内摧毁进攻的飞机总数
                case "AirbaseDestroyAttackPlaneCnt":
                    value = ProfileMgr.BattleRecordProfile.AirbaseDestroyAttackPlaneCnt;
                    break;
                //基地升级地块的升级累计次数
                case "AirbaseUpgradeTechCnt":
                    value = ProfileMgr.BattleRecordProfile.AirbaseUpgradeTechCnt;
                    break;
                //解锁云次数
                case "MapCloudOpenCnt":
                    value = ProfileMgr.MapBuildingProfile.UnlockCloudCount;
                    break;
                default:
                    value = 0;
                    break;
            }

            return value;
        }

        /// <summary>
        /// Counts the configured planes that TechProfile reports as fully teched.
        /// </summary>
        private int GetFullTechCount(bool includeSellPlane = true)
        {
            int value = 0;
            List<string> planeList = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneList();
            foreach (var planeCode in planeList) {
                bool fullTech = ProfileMgr.TechProfile.IsFullTech(planeCode);
                if (fullTech)
                {
                    value += 1;
                }
            }
            return value;
        }

        /// <summary>
        /// Counts planes of a category that are owned, owned through an egg plane suit, or listed
        /// as sold when includeSellPlane is true. The continue statements keep a plane matching
        /// several checks from being counted twice.
        /// </summary>
        private int GetPlaneCount(PlaneCategory category, bool includeSellPlane = true)
        {
            List<string> planeList = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneList(category);
            int value = 0;
            foreach (var planeCode in planeList)
            {
                if (ProfileMgr.PlaneProfile.IsPlaneOwned(planeCode) 
                    || ProfileMgr.EggPlaneProfile.HasOwnedEggPlaneSuitPlane(planeCode))
                {
                    value += 1;
                    continue;
                }
                if (includeSellPlane && ProfileMgr.GameEtcProfile.IsSelledPlane(planeCode))
                {
                    value += 1;
                    continue;
                }
            }
            return value;
        }

        
        #endregion
    }
}
