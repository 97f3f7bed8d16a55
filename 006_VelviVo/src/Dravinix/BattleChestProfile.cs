/*
 * Keeps the in-battle chest slots and the counters that drive chest rewards, rebuilt from a JSON
 * save string by Load. Each slot id maps to a BattleChest. Fixed slots s1–s4 are created on demand
 * by GetBattleChest, while s5 and s6 exist only when the save lists them. Actions that change
 * chests on the server (unlocking a slot, queueing, timing, opening) go through
 * Client.BlockedRequest and hand back the RPC task without touching local state here. The Simulate
 * methods fill the first empty slot locally and advance _nextChestOrdId, which also feeds the next
 * CalcBattleChestId call.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using Dravinix.MiniJSON;

namespace Dravinix
{
    /// <summary>
    /// 局内宝箱
    /// 只在局内环节使用，保存会话中最后的状态
    /// </summary>
    [CreateOrderCls(11)]
    public class BattleChestProfile : JsonProfile, IProfile
    {
        #region 宝箱Id定义
        /// <summary>
        /// 首次局内青铜宝箱_初始值，值为201
        /// </summary>
        public const int FIRST_WOODEN_CHEST = 201;
        /// <summary>
        /// 局内青铜宝箱， 值为202
        /// </summary>
        public const int WOODEN_CHEST = 202;
        #endregion

        /// <summary>
        /// 宝箱字典
        /// </summary>
        private Dictionary<string, BattleChest> _chestDic = new Dictionary<string, BattleChest>();

        /// <summary>
        /// 开箱保底机制：标识值，数量为宝箱数量（见Consts.BATTLE_CHEST_XXX），  使用说明见：CfgDataCollection.GetChestCfgData().CalcBattleChestId(...)
        /// </summary>
        private Dictionary<int, int> _extraAddUpProbDic = new Dictionary<int, int>();

        /// <summary>
        /// Read from "nd"; zero makes NeverGainChest true. Each simulated chest adds one, and the
        /// value is passed to CalcBattleChestId as the chest order.
        /// </summary>
        private int _nextChestOrdId;
        /// <summary>
        /// Read from "fwc"; zero makes FirstWoodChest true, which selects FIRST_WOODEN_CHEST in the
        /// mission-1 "other" branch. Only Load assigns it here.
        /// </summary>
        private int _firstWoodChest;
        /// <summary>
        /// Read from "kc" and only returned by GetOwnKeyAmt. Load does not reset it, so a save that
        /// is not a JSON object leaves the earlier value.
        /// </summary>
        private int _ownKeyAmt;

        /// <summary>
        /// GetBattleChest creates these slots on first lookup, so they can always be found by id.
        /// </summary>
        private static List<string> FIXED_SLOTS = new List<string>(new[] {"s1", "s2", "s3", "s4"});
        /// <summary>
        /// These slots count only when _chestDic already holds them, that is when the save's
        /// "slots" object listed them.
        /// </summary>
        private static List<string> EXTRA_SLOTS = new List<string>(new[] {"s5", "s6"});


        public bool NeverGainChest {
            get { return _nextChestOrdId == 0; }
        }

        public bool FirstWoodChest {
            get { return _firstWoodChest == 0; }
        }

        protected override void Load(string content)
        {
            // Everything except _ownKeyAmt is cleared first, so keys missing from the save fall
            // back to empty or zero instead of keeping values from an earlier load.
            _chestDic.Clear();
            _extraAddUpProbDic.Clear();

            _nextChestOrdId = 0;
            _firstWoodChest = 0;
            // Any exception, such as a non-integer "ep" key, is logged along with the raw content.
            // Entries parsed before the failure stay, and the fixed-slot flag loop below is
            // skipped.
            try
            {
                var root = Json.Deserialize(content) as Dictionary<string, object>;
                List<string> slotIds = new List<string>();
                if (root != null) {
                    _nextChestOrdId = DataUtil.TryGetInt(root, "nd", 0);
                    _firstWoodChest = DataUtil.TryGetInt(root, "fwc", 0);
                    _ownKeyAmt = DataUtil.TryGetInt(root, "kc", 0);
                    
                    
                    var epDic = DataUtil.TryGetDictionary(root, "ep");
                    if (epDic != null)
                        foreach (var kv in epDic)
                        {
                            // Each "ep" key must parse as an integer chest id, or int.Parse throws
                            // into the catch below.
                            var key = int.Parse(kv.Key);
                            // For example, a stored 2.6 becomes 3.
                            var value = Mathf.RoundToInt(Convert.ToSingle(kv.Value)); // 有可能是个float, 这里做下整型处理
                            _extraAddUpProbDic[key] = value;
                        }
                    var slotsDic = DataUtil.TryGetDictionary(root, "slots");
                    if (slotsDic != null)
                        foreach (var kv in slotsDic)
                        {
                            //slot 存在
                            var chest = new BattleChest(kv.Key);
                            var chestValueObj = kv.Value as Dictionary<string, object>;
                            // Collects the slot ids that are present in the save, so the loop
                            // after parsing can tell which fixed slots were missing.
                            slotIds.Add(kv.Key);

                            // An empty state (0) sets the btSt_ flag for this slot to 0 in game
                            // scope. For other states, if a scene-scope flag exists, the
                            // game-scope flag is popped.
                            var chestSt = DataUtil.TryGetInt(chestValueObj, "st", 0);
                            var btStKey = "btSt_" + chest.slotId;
                            if (chestSt == 0)
                            {
                                SGData.Put(btStKey, 0, SGData.DataScope.Game);
                            }
                            else if (SGData.HasKey(btStKey, SGData.DataScope.Scene))
                            {
                                SGData.Pop(btStKey, SGData.DataScope.Game);
                            }
                            // Short save keys map as follows: "st" state, "lg" league, "q" chest
                            // id, "tm" start time, "sn" sustain, "wt" wait time, "ml" mission
                            // level; each defaults to 0.
                            chest.SetState((BattleChestState) chestSt);
                            chest.league = DataUtil.TryGetInt(chestValueObj, "lg", 0);
                            chest.chestId = DataUtil.TryGetInt(chestValueObj, "q", 0);
                            chest.startTime = DataUtil.TryGetDouble(chestValueObj, "tm", 0);
                            chest.sustain = DataUtil.TryGetInt(chestValueObj, "sn", 0);
                            chest.waitTime = DataUtil.TryGetInt(chestValueObj, "wt", 0);
                            chest.missionLev = DataUtil.TryGetInt(chestValueObj, "ml", 0);
                            _chestDic[chest.slotId] = chest;
                        }
                }

                
                // For fixed slots absent from the save, a game-scope btSt_ flag of 0 is added only
                // when none exists yet, so existing values are never overwritten.
                for (int i = 0; i < FIXED_SLOTS.Count; i++)
                {
                    var key = FIXED_SLOTS[i];
                    if (slotIds.Contains(key))
                        continue;
                    var stKey = "btSt_" + key;
                    if (!SGData.HasKey(stKey, SGData.DataScope.Game)) SGData.Put(stKey, 0, SGData.DataScope.Game);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("战斗宝箱存档出错 :" + content);
                Debug.LogException(e);
            }
        }

        public int SlotCount {
            get {
                // Only s5 is checked: 4 + 2 = 6 when s5 was loaded, otherwise 4 + 1 = 5.
                return _chestDic.ContainsKey(EXTRA_SLOTS[0])
                    ? FIXED_SLOTS.Count + 2
                    : FIXED_SLOTS.Count + 1;
            }
        }

        /// <summary>
        /// 获取是否有宝箱正在开启计时中
        /// </summary>
        /// <returns></returns>
        public bool IsAnyOneCountingDown() {
            // Only chests already in _chestDic are checked, meaning loaded ones plus fixed slots
            // created by earlier lookups.
            foreach (var pair in _chestDic) {
                if (pair.Value.IsCountingDown) {
                    return true;
                }
            }

            return false;
        }
        
        public int GetOwnKeyAmt() {
            return _ownKeyAmt;
        }

        /// <summary>
        /// 获取指定Id的战斗宝箱
        /// </summary>
        /// <param name="slotId"></param>
        /// <returns></returns>
        public BattleChest GetBattleChest(string slotId) {

            // A lookup has a side effect: a missing fixed slot gets a new BattleChest stored in
            // _chestDic. An unloaded s5/s6 or an unknown id returns null.
            _chestDic.TryGetValue(slotId, out var chest);
            if (chest == null && FIXED_SLOTS.Contains(slotId)) {
                chest = new BattleChest(slotId);
                _chestDic.Add(slotId, chest);
            }

            return chest;
        }


        /// <summary>
        /// 解锁插槽
        /// </summary>
        /// <param name="slotId"></param>
        public void UnlockSlot(string slotId) {
            // The returned task is dropped, so callers get no result from this request.
            Client.BlockedRequest("BattleChestLogic:PurchaseBattleChestSlot", slotId);
        }

        /// <summary>
        /// 加入开箱队列
        /// </summary>
        /// <param name="slotId"></param>
        public UniTask<JsonRPCResult> JoinUnlockQueue(string slotId) {
            return Client.BlockedRequest("BattleChestLogic:JoinUnlockQueue", slotId);
        }

        /// <summary>
        /// 取消队列
        /// </summary>
        /// <param name="slotId"></param>
        public UniTask<JsonRPCResult> CancelQueue(string slotId) {
            return Client.BlockedRequest("BattleChestLogic:CancelQueue", slotId);
        }

        /// <summary>
        /// 开始开启宝箱倒计时
        /// </summary>
        /// <param name="slotId"></param>
        public UniTask<JsonRPCResult> UnlockChest(string slotId) {
            return Client.BlockedRequest("BattleChestLogic:UnlockBattleChest", slotId);
        }

        /// <summary>
        /// The order is s1–s4 followed by any loaded s5, s6. GetEmptyChest relies on this order to
        /// pick the lowest empty slot.
        /// </summary>
        private List<string> GetAllSlots() {
            var _all = new List<string>(FIXED_SLOTS);
            foreach (var s in EXTRA_SLOTS) {
                if (_chestDic.ContainsKey(s)) {
                    _all.Add(s);
                }
            }

            return _all;
        }

        /// <summary>
        /// 开启宝箱,领取奖励
        /// </summary>
        /// <param name="slotId"></param>
        public UniTask<JsonRPCResult> OpenChest(string slotId, bool useKey = false)
        {
            // While the "BlockOpenChestRequest" key is active, the tutorial variant of the RPC is
            // sent with the same arguments.
            if (KVRepLite.IsKeyActive("BlockOpenChestRequest"))
                return Client.BlockedRequest("BattleChestLogic:OpenBattleChestInTutorial", slotId, useKey);
            
            return Client.BlockedRequest("BattleChestLogic:OpenBattleChest", slotId, useKey);
        }


        /// <summary>
        /// 获取启用倒计时需要钻石
        /// </summary>
        /// <param name="slotId"></param>
        /// <returns></returns>
        public int GetNeedDiamond(string slotId, int useKeyNum = 0) {
            // The cost is one diamond per started 600 seconds after key reductions. Example with
            // Time2Finish 1500, one key and KeyDecreaseTime 300: 1200 → 2 diamonds; at 1201 the
            // result is ceil(2.0017) = 3. A missing chest or no time left gives 0.
            var chest = GetBattleChest(slotId);
            if (chest != null) {
                var remainSecond = chest.Time2Finish - useKeyNum * CfgDataCollection.GetChestCfgData().KeyDecreaseTime;
                if (remainSecond > 0) {
                    return Mathf.CeilToInt((float) remainSecond / 600f);
                }
            }

            return 0;
        }

        #region 客户端模拟生成宝箱

        /// <summary>
        /// 生成一个局内宝箱，后台会在玩家收到"LeoBattleChest:OnBattleChestProduced"协议后再次生成相应类型的宝箱
        /// </summary>
        /// <param name="leagueLevel"></param>
        /// <returns></returns>
        public BattleChest SimulateGenerateBattleChest(int leagueLevel, int randomValue, string battleTag, int missionId = 0) {
            // The profile is marked dirty even when no slot is empty and null is returned.
            SetDirty();
            var chest = GetEmptyChest();
            if (chest == null) {
                return null;
            }

            // For battleTag "other" with missionId 1, the config roll is skipped. The result is
            // chest 201 while no chest was ever gained or fwc is 0, and 202 otherwise.
            if (battleTag.Equals("other") && missionId == 1)
            {
                if (_nextChestOrdId == 0 || FirstWoodChest) //首次青铜宝箱
                    return SimulateGenerateBattleChest(chest, FIRST_WOODEN_CHEST, leagueLevel);
                return SimulateGenerateBattleChest(chest, WOODEN_CHEST, leagueLevel); // 干员雾火战的宝箱奖励一定是青铜宝箱
            }
            
            var cfg = CfgDataCollection.GetChestCfgData();
            // _extraAddUpProbDic, filled from "ep" in Load, is passed by ref so the config call
            // can change or replace it.
            var rewardChestId = cfg.CalcBattleChestId(_nextChestOrdId, randomValue, ref _extraAddUpProbDic, battleTag);
            return SimulateGenerateBattleChest(chest, rewardChestId, leagueLevel);
        }

        /// <summary>
        /// Gives the first empty slot a fixed chest id with league 0, without SetDirty. Returns
        /// null when every slot is full.
        /// </summary>
        public BattleChest GetDesignatedBattleChest(int chestId) {
            var chest = GetEmptyChest();
            if (chest != null) {
                return SimulateGenerateBattleChest(chest, chestId);
            }

            return chest;
        }

        /// <summary>
        /// Resets the slot to a freshly won chest: state Unlocked, no start or wait time, and
        /// sustain taken from config for the chest id. The order counter moves only when a chest
        /// was given.
        /// </summary>
        private BattleChest SimulateGenerateBattleChest(BattleChest chest, int rewardChestId, int leagueLevel = 0) {
            if (chest != null) {
                chest.SetState(BattleChestState.Unlocked);
                chest.chestId = rewardChestId;
                chest.league = leagueLevel;
                chest.startTime = 0;
                chest.sustain = CfgDataCollection.GetChestCfgData().GetUnlockSustain(rewardChestId);
                chest.waitTime = 0;
                _nextChestOrdId++;
            }

            return chest;
        }

        #endregion

        /// <summary>
        /// Walking the slots through GetBattleChest may add fixed-slot entries to _chestDic as a
        /// side effect.
        /// </summary>
        private BattleChest GetEmptyChest() {
            BattleChest rst = null;
            foreach (var slot in GetAllSlots()) {
                var chest = GetBattleChest(slot);
                if (chest != null && chest.RealtimeState == BattleChestState.Empty) {
                    //空宝箱
                    rst = chest;
                    break;
                }
            }

            return rst;
        }

        /// <summary>
        /// 队列中是否有正在排队的宝箱
        /// </summary>
        /// <returns></returns>
        public bool IsAnyOneInWaitingQueue() {
            foreach (var pair in _chestDic) {
                if (pair.Value.IsWaiting) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 是否有宝箱（局内结算用的），未激活，未领取的宝箱
        /// </summary>
        /// <returns></returns>
        public bool HasChest() {
            // Any state other than Empty counts, across all fixed slots and any loaded extra
            // slots.
            foreach (var slot in GetAllSlots()) {
                var chest = GetBattleChest(slot);
                if (chest != null && chest.RealtimeState != BattleChestState.Empty)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Chest ids at or above this value are skipped by GetHighestLevelBox.
        /// </summary>
        private const int BLUE_CHEST_MAX_ID = 24;

        /// <summary>
        /// 获得最高开局宝箱等级（局内）
        /// </summary>
        /// <returns></returns>
        public int GetHighestLevelBox() {
            // Gives the largest chestId below 24 among non-empty slots, or 0 if none qualify.
            // Example with ids 5, 12 and 30: the result is 12.
            int lvl = 0;
            foreach (var slot in GetAllSlots()) {
                var chest = GetBattleChest(slot);
                if (chest != null && chest.RealtimeState != BattleChestState.Empty && chest.chestId < BLUE_CHEST_MAX_ID) {
                    lvl = Mathf.Max(lvl, chest.chestId);
                }
            }

            return lvl;
        }

        /// <summary>
        /// 获得第一个可领宝箱的位置（从0开始
        /// </summary>
        /// <returns></returns>
        public int GetFirstOpenableChestIndex() {
            if (!HasChest()) return -1;

            var slotCount = ProfileMgr.BattleChestProfile.SlotCount;
            // Slots are named s1..sN and the result is zero-based, so a Got chest found first in
            // s3 returns 2. A slot lookup that returns null yields a null state, which never
            // equals Got.
            for (int i = 1; i <= slotCount; i++)
            { 
                var st = ProfileMgr.BattleChestProfile.GetBattleChest($"s{i}")?.RealtimeState;
                if (st == BattleChestState.Got)
                    return i-1;
            }
            
            return -1;
        }
    }
}
