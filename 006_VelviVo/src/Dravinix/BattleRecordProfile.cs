/*
 * Holds a player's lifetime battle statistics read from a JSON save: per-mode counts, wins, kills
 * and times for the PVP1, PVP2 and PVP4 modes, campaign and misc counters, a per-plane PVP win map
 * and a list of trialed planes. Load reads each value by key with 0 as the default. When the
 * content is not a JSON object, nothing is assigned and earlier values stay. The other methods
 * only sum or look up the loaded values, apart from SetPlaneTrialed_Local, which changes the
 * in-memory trial list.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    /// <summary>
    /// 玩家战斗记录
    /// </summary>
    [CreateOrderCls(10)] 
    public class BattleRecordProfile :JsonProfile, IProfile
    {
        /// <summary>
        /// 总游戏时长
        /// </summary>
        public float TotalTime { get; set; }

        /// <summary>
        /// 玩家对战模式_现代秘密 总粗盘数
        /// </summary>
        public int PVP1Count { get; private set; }

        /// <summary>
        /// 玩家对战模式_现代秘密 胜利数
        /// </summary>
        public int PVP1WinCount { get; private set; }

        /// <summary>
        /// 玩家对战模式_现代秘密 击杀数
        /// </summary>
        public int PVP1KillCnt { get; private set; }

        /// <summary>
        /// 玩家对战模式_现代秘密 总战斗时长
        /// </summary>
        public float PVP1TotalTime { get; private set; }

        /// <summary>
        /// 玩家对战模式_至高领空 总粗盘数
        /// </summary>
        public int PVP2Count { get; private set; }

        /// <summary>
        /// 总伤害
        /// </summary>
        public int TotalDamage { get; private set; }

        /// <summary>
        /// 玩家对战模式_至高领空 胜利数
        /// </summary>
        public int PVP2WinCount { get; private set; }

        /// <summary>
        /// 玩家对战模式_至高领空 击杀数
        /// </summary>
        public int PVP2KillCnt { get; private set; }

        /// <summary>
        /// 玩家对战模式_至高领空 总战斗时长
        /// </summary>
        public float PVP2TotalTime { get; private set; }

        /// <summary>
        /// 玩家对战模式_生存竞技场 总粗盘数
        /// </summary>
        public int PVP4Count { get; private set; }

        /// <summary>
        /// 玩家对战模式_生存竞技场 胜利数
        /// </summary>
        public int PVP4WinCount { get; private set; }

        /// <summary>
        /// 玩家对战模式_生存竞技场 击杀数
        /// </summary>
        public int PVP4KillCnt { get; private set; }

        /// <summary>
        /// 玩家对战模式_生存竞技场 总战斗时长
        /// </summary>
        public float PVP4TotalTime { get; private set; }

        /// <summary>
        /// 征途模式-燕过留声
        /// </summary>
        public int TZSucCnt { get; private set; }

        /// <summary>
        /// 组队总局数
        /// </summary>
        public int TeamBattleCnt { get; set; }

        /// <summary>
        /// 野怪击杀数(生存竞技场模式），蓝灰色玩家胜利
        /// </summary>
        public int GenKillCnt { get; set; }
        
        /// <summary>
        /// 免费宝箱开启数
        /// </summary>
        public int FreeBonusPkgCnt { get; set; }
        
        /// <summary>
        /// 对战宝箱开启数
        /// </summary>
        public int PvpBonusPkgCnt { get; set; }
        
        /// <summary>
        /// 暴击次数
        /// </summary>
        public int CritCnt { get; set; }
        
        /// <summary>
        /// 回收黄装备数
        /// </summary>
        public int ReclEpicCnt { get; set; }
        
        /// <summary>
        /// 用战斗资源兑换装备增幅次数
        /// </summary>
        public int SpendAXCnt { get; set; }
        
        /// <summary>
        /// 用精炼结晶兑换装备增幅次数
        /// </summary>
        public int SpendPxCnt { get; set; }
        
        /// <summary>
        /// 经典征途胜场数
        /// </summary>
        public int NormalLevWinCnt { get; set; }
        
        /// <summary>
        /// 日战
        /// </summary>
        public int DailyWinPvpCnt { get; set; }

        /// <summary>
        ///  王牌征途
        /// </summary>
        public int TZCnt{ get; set; }
        /// <summary>
        ///  王牌征途获取战令次数
        /// </summary>
        public int TZGotBp { get; set; }
        /// <summary>
        ///  王牌征途胜利场次数
        /// </summary>
        public int TZWinCnt { get; set; }

        /// <summary>
        ///  海岛征途
        /// </summary>
        public int HDCnt{ get; set; }
        /// <summary>
        ///  海岛征途获取战令次数
        /// </summary>
        public int HDGotBp { get; set; }
        /// <summary>
        ///  海岛征途胜利场次数
        /// </summary>
        public int HDWinCnt { get; set; }
        /// <summary>
        /// 领土战总局数
        /// </summary>
        public int TerritoryBattleCnt { get; private set; }
        /// <summary>
        /// 领土战获取胜利次数
        /// </summary>
        public int TerritoryBattleWinCnt { get; private set; }
        
        /// <summary>
        /// 组队标签模式胜场数(各国家合并统计）
        /// </summary>
        public int TeamworkWinCnt { get; private set; }
        
        /// <summary>
        /// 主基地区建筑 摧毁基地累计
        /// </summary>
        public int AirbaseDestroyBaseCnt { get; private set; }
        
        /// <summary>
        /// 主基地区建筑 摧毁机场累计
        /// </summary>
        public int AirbaseDestroyAttackPlaneCnt { get; private set; }
        
        /// <summary>
        /// 主基地区建筑 升级科技累计
        /// </summary>
        public int AirbaseUpgradeTechCnt { get; private set; }

        /// <summary>
        /// Filled from the "PlaneTrial" list and null when the key is absent. SetPlaneTrialed_Local
        /// can create it later.
        /// </summary>
        public List<string> TrialedPlanes { get; private set; }

        /// <summary>
        /// The raw "PvpPlaneWin" object, keyed by plane code. Its values are read as long in
        /// GetPvpPlaneWinCnt.
        /// </summary>
        private Dictionary<string, object> PvpPlaneWin { get; set; }

        /// <summary>
        /// Nothing is reset before parsing. Every property is assigned from its key, so a key
        /// missing from an object save sets that value to 0 (or to whatever TryGetDictionary or
        /// TryGetList returns).
        /// </summary>
        protected override void Load(string content) {
            var root = Json.Deserialize(content) as Dictionary<string, object>;
            if (root != null) {
                // Time totals are read as floats, while every other counter is read as an int.
                TotalTime = DataUtil.TryGetFloat(root, "TotalTime", 0);
                PVP1Count = DataUtil.TryGetInt(root, "PVP1Count", 0);
                PVP1WinCount = DataUtil.TryGetInt(root, "PVP1WinCount", 0);
                PVP1KillCnt = DataUtil.TryGetInt(root, "PVP1KillCnt", 0);
                PVP1TotalTime = DataUtil.TryGetFloat(root, "PVP1TotalTime", 0);

                PVP2Count = DataUtil.TryGetInt(root, "PVP2Count", 0);
                PVP2WinCount = DataUtil.TryGetInt(root, "PVP2WinCount", 0);
                PVP2KillCnt = DataUtil.TryGetInt(root, "PVP2KillCnt", 0);
                PVP2TotalTime = DataUtil.TryGetFloat(root, "PVP2TotalTime", 0);

                PVP4Count = DataUtil.TryGetInt(root, "PVP4Count", 0);
                PVP4WinCount = DataUtil.TryGetInt(root, "PVP4WinCount", 0);
                PVP4KillCnt = DataUtil.TryGetInt(root, "PVP4KillCnt", 0);
                PVP4TotalTime = DataUtil.TryGetFloat(root, "PVP4TotalTime", 0);
                
                GenKillCnt = DataUtil.TryGetInt(root, "GenKillCnt", 0);
                FreeBonusPkgCnt = DataUtil.TryGetInt(root, "FreeBonusPkgCnt", 0);
                PvpBonusPkgCnt = DataUtil.TryGetInt(root, "PvpBonusPkgCnt", 0);
                CritCnt = DataUtil.TryGetInt(root, "CritCnt", 0);
                ReclEpicCnt = DataUtil.TryGetInt(root, "ReclEpicCnt", 0);
                SpendAXCnt = DataUtil.TryGetInt(root, "SpendAXCnt", 0);
                SpendPxCnt = DataUtil.TryGetInt(root, "SpendPxCnt", 0);
                TeamBattleCnt = DataUtil.TryGetInt(root, "TeamBattleCnt", 0);
                NormalLevWinCnt = DataUtil.TryGetInt(root, "NormalLevWinCnt", 0);
                // The save key here is the short "DWPvp", not the property name.
                DailyWinPvpCnt = DataUtil.TryGetInt(root, "DWPvp", 0);

                TZCnt = DataUtil.TryGetInt(root, "TZCnt", 0);
                TZGotBp = DataUtil.TryGetInt(root, "TZGotBp", 0);
                TZWinCnt = DataUtil.TryGetInt(root, "TZWinCnt", 0);

                HDCnt = DataUtil.TryGetInt(root, "HDCnt", 0);
                HDGotBp = DataUtil.TryGetInt(root, "HDGotBp", 0);
                HDWinCnt = DataUtil.TryGetInt(root, "HDWinCnt", 0);
                
                
                TZSucCnt = DataUtil.TryGetInt(root, "TZSucCnt", 0);
                TotalDamage = DataUtil.TryGetInt(root, "TotalDamage", 0);
                // Territory battle counts use the short keys "TBCnt" and "TBWCnt".
                TerritoryBattleCnt = DataUtil.TryGetInt(root, "TBCnt", 0);
                TerritoryBattleWinCnt = DataUtil.TryGetInt(root, "TBWCnt", 0);
                TeamworkWinCnt = DataUtil.TryGetInt(root, "TeamworkWinCnt", 0);

                PvpPlaneWin = DataUtil.TryGetDictionary(root, "PvpPlaneWin");

                AirbaseDestroyBaseCnt = DataUtil.TryGetInt(root, "AirbaseDestroyBaseCnt", 0);
                AirbaseUpgradeTechCnt = DataUtil.TryGetInt(root, "AirbaseUpgradeTechCnt", 0);
                AirbaseDestroyAttackPlaneCnt = DataUtil.TryGetInt(root, "AirbaseDestroyAttackPlaneCnt", 0);
                
                // Each list item is converted to a string by TryGetStringList below.
                TrialedPlanes = TryGetStringList(root, "PlaneTrial");
            }
        }

        /// <summary>
        /// Returns 0 when the map or the plane code is missing. The (long) cast is an unboxing
        /// cast, so it succeeds only for a boxed long value.
        /// </summary>
        public long GetPvpPlaneWinCnt(string planeCode) {
            if (PvpPlaneWin == null) return 0;

            if (PvpPlaneWin.TryGetValue(planeCode, out var cnt)) return (long) cnt;

            return 0;
        }

        public int GetPVPBattleCnt() {
            // Adds only the three per-mode totals; team, campaign and territory counts are kept
            // separately.
            return PVP1Count + PVP2Count + PVP4Count;
        }

        /// <summary>
        /// Returns null rather than an empty list when the key is absent, and uses ToString on each
        /// element, so numbers become their text form.
        /// </summary>
        private List<string> TryGetStringList(Dictionary<string, object> dict, string key)
        {
            var list = DataUtil.TryGetList(dict, key);
            if (list != null)
            {
                var retList = new List<string>(list.Count);
                foreach (var item in list)
                    retList.Add(item.ToString());
                return retList;
            }

            return null;
        }

        public bool IsPlaneTrialed(string planeCode) {
            // A null list counts as not trialed.
            return TrialedPlanes?.Contains(planeCode) ?? false;
        }

        public void SetPlaneTrialed_Local(string planeCode) {
            // Creates the list on first use and skips duplicates. This marks the plane only in
            // memory: the method neither writes the list back nor calls SetDirty.
            TrialedPlanes ??= new List<string>(2);
            if (!TrialedPlanes.Contains(planeCode)) TrialedPlanes.Add(planeCode);
        }
    }
}
