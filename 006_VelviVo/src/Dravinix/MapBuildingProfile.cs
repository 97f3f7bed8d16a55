/*
 * Holds the client-side state of the campaign map: parsed level and boss buildings, fixed entry
 * buildings, unlocked clouds, enemy airbases, reward boxes and daily wipe-out counts. Load
 * rebuilds all of it from a server JSON dictionary. It runs the section loaders so that the cloud
 * set is filled before enemy airbases are built from it, then appends fixed buildings and sorts by
 * position id. Queries scan the shared _buildingList linearly, while attacked and popup-shown
 * markers live in local prefs and are re-read on each Load. Server calls unlock clouds, scout
 * airbases, receive boxes and wipe out positions.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Dravinix.MiniJSON;
using VelviVo;
using Dravinix.Base.EF5;

namespace Dravinix
{
    public class MapBuildingProfile : JsonProfile
    {
        /// <summary>
        /// Rebuilt by every Load: LoadBuilding adds level and boss buildings, LoadAirbaseEnemy adds
        /// enemy airbases, then fixed buildings are appended and the whole list is sorted.
        /// </summary>
        private List<MapBuilding> _buildingList = new List<MapBuilding>();
        /// <summary>
        /// Level numbers read from "boss"; LoadOpenedBoss reassigns it and falls back to an empty
        /// list when the value cannot be read as List&lt;int&gt;.
        /// </summary>
        private List<int> _openedBossList = new List<int>();
        /// <summary>
        /// Level numbers from "killedBoss"; IsKilledBoss checks this list before looking at
        /// captured boss buildings.
        /// </summary>
        private List<int> _killedBossList = new List<int>();

        public List<MapBuilding> BuildingList => _buildingList;

        // 新打开的boss关卡：posId
        public string NewOpenedBoss { get; set; }

        public int KilledBossNum => _killedBossList.Count;

        /// <summary>
        /// Server time of the last map refresh, compared with RefreshMapInterval in
        /// TryRequestRefresh to throttle RefreshMap requests.
        /// </summary>
        private double _lastRefreshTime;

        // 可以提取奖励的地图关卡
        // Key:posId
        Dictionary<string, MapGainExtraBox> _extraBoxDic = new Dictionary<string, MapGainExtraBox>();
        /// <summary>
        /// Entries are only added with a BoxId above 0; receiving a box sets BoxId to 0 but leaves
        /// the entry in place.
        /// </summary>
        public Dictionary<string, MapGainExtraBox> ExtraBoxDic => _extraBoxDic;

        public int AirbaseEnemyCount { get; set; }

        /// <summary>
        /// Server timestamp in whole seconds; GetAirbaseAttackCountdown subtracts the current
        /// server timestamp from it.
        /// </summary>
        public int AirbaseNextRefreshTimestamp { get; set; }

        // 未被攻占的普通关卡和boss关卡数量
        public int LevelCount => _buildingList.Count(building =>
        {
            // Captured bosses are dropped, and fixed or airbase buildings never count; two normal
            // levels and three bosses with one captured give 4.
            if (building is MapBuilding_Boss boss && boss.IsCaptured)
                return false;
            return building.BuildingType == MapBuildingType.NormalLevel || building.BuildingType == MapBuildingType.BossLevel;
        });

        /// <summary>
        /// @attention 注意 只对直接返回数据的接口有效
        /// </summary>
        /// <param name="json"></param>
        protected override void Load(string json)
        {
            _buildingList.Clear();
            // Default used when the JSON cannot be parsed or has no "refreshTime" entry.
            _lastRefreshTime = MonoSingleton<TimeManager>.Inst.ServerTime;
            Dictionary<string, object> dataDict = Json.Deserialize(json) as Dictionary<string, object>;
            if (dataDict != null)
            {
                _lastRefreshTime = dataDict.TryGetDouble("refreshTime", _lastRefreshTime);
                // 解析基地数据
                LoadBuilding(dataDict);
                LoadOpenedBoss(dataDict);
                LoadKilledBoss(dataDict);
                LoadExtraBox(dataDict);
                // LoadCloud must run before LoadAirbaseEnemy, which creates one enemy airbase per
                // unlocked cloud whose id starts with 'k'.
                LoadCloud(dataDict);
                LoadAirbaseEnemy(dataDict);
                LoadWipeOutData(dataDict);

                // 从服务器重新获取日志数据
                ProfileMgr.MapLogProfile.Sync2Server();
            }

            // 添加固定显示存在的关卡基地
            InsertFixedBuilding(MapBuildingType.DrGhost, "v3");
            // Fixed entry buildings are added even when the JSON could not be parsed, so they are
            // always present; they carry only a type and a position id.
            InsertFixedBuilding(MapBuildingType.ColSato, "v4");
            InsertFixedBuilding(MapBuildingType.LtGenVictor, "v5");
            InsertFixedBuilding(MapBuildingType.CommonPayActivity, "v6");
            InsertFixedBuilding(MapBuildingType.LimitedTimeActivity, "v7");

            // 解析被攻击建筑标记
            AnalyzeAttackedBuilding();
            // 解析新出现建筑标记
            AnalyzeNewAppearBuilding();

            // 解锁情报机构
            InsertFixedBuilding(MapBuildingType.InfiniteBattle, "v8");

            InsertFixedBuilding(MapBuildingType.AirBase, "v9");

            // 排序
            _buildingList.Sort((x, y) =>
            {
                // Orders by position id length first, then by string comparison within equal
                // lengths, so "v9" comes before "v10" and "v3" before "v4".
                int lenA = x.PosId.Length;
                int lenB = y.PosId.Length;
                if (lenA == lenB)
                {
                    return x.PosId.CompareTo(y.PosId);
                }
                else
                {
                    return lenA - lenB;
                }
            });


            // Broadcast only after the list is complete and sorted, so listeners read the final
            // state.
            Messenger.Broadcast("LoadMapRecord");
        }

        /// <summary>
        /// 解析Building相关数据
        /// </summary>
        /// <param name="dic">Data dictionary from json</param>
        void LoadBuilding(Dictionary<string, object> dic)
        {
            // Each entry under "pos" is keyed by position id; entries that are not dictionaries,
            // have an undefined "bt" value, or have a type other than NormalLevel or BossLevel are
            // skipped.
            if (dic.ContainsKey("pos"))
            {
                var posDic = dic["pos"] as Dictionary<string, object>;
                if (posDic == null)
                    return;

                foreach (KeyValuePair<string, object> kv in posDic)
                {
                    var posId = kv.Key;
                    var valDic = kv.Value as Dictionary<string, object>;
                    if (valDic == null)
                        continue;

                    // A missing "bt" reads as 0, which is kept only if 0 is a defined
                    // MapBuildingType matching one of the two cases below.
                    var buildingTypeIndex = valDic.TryGetInt("bt", 0);
                    if (Enum.IsDefined(typeof(MapBuildingType), buildingTypeIndex))
                    {
                        var buildingType = (MapBuildingType)buildingTypeIndex;
                        switch (buildingType)
                        {
                            case MapBuildingType.NormalLevel:
                                var building1 = new MapBuilding_Common();
                                ParseNormalLevelBuilding(building1, posId, valDic);
                                building1.BuildingType = buildingType;
                                _buildingList.Add(building1);
                                break;
                            case MapBuildingType.BossLevel:
                                var building2 = new MapBuilding_Boss();
                                building2.BuildingType = buildingType;
                                ParseBossLevelBuilding(building2, posId, valDic);
                                _buildingList.Add(building2);
                                break;
                        }
                    }
                }
            }
        }

        #region Boss
        void LoadOpenedBoss(Dictionary<string, object> dic)
        {
            _openedBossList.Clear();
            if (dic.ContainsKey("boss"))
            {
                // With the key absent the list stays cleared; with the key present but unreadable,
                // the null from ReadType is replaced by an empty list, so later Contains and Count
                // calls never see null.
                _openedBossList = DictHelper.ReadType(dic["boss"], typeof(List<int>)) as List<int>;
                if (_openedBossList == null)
                {
                    _openedBossList = new List<int>();
                }
            }
        }
        void LoadKilledBoss(Dictionary<string, object> dic)
        {
            _killedBossList.Clear();
            if (dic.ContainsKey("killedBoss"))
            {
                _killedBossList = DictHelper.ReadType(dic["killedBoss"], typeof(List<int>)) as List<int>;
                if (_killedBossList == null)
                {
                    _killedBossList = new List<int>();
                }
            }
        }
        #endregion

        #region ExtraBox
        void LoadExtraBox(Dictionary<string, object> dic)
        {
            // Clearing first removes every box that this JSON does not list, including ones added
            // locally by Temporary_GenerateBossBox.
            _extraBoxDic.Clear();
            // key:posId
            if (dic.ContainsKey("box"))
            {
                var extraBoxDic = dic["box"] as Dictionary<string, object>;
                if (extraBoxDic != null)
                {
                    foreach (var kv in extraBoxDic)
                    {
                        var valDict = kv.Value as Dictionary<string, object>;
                        if (valDict != null)
                        {
                            var posId = kv.Key;
                            // A missing or zero "box" id skips the position, so every stored entry
                            // starts with a positive BoxId; "lg" defaults to 0.
                            var boxId = valDict.TryGetInt("box", 0);
                            if (boxId > 0)
                            {
                                var eb = new MapGainExtraBox()
                                {
                                    BoxId = boxId,
                                    BoxLeagueLevel = valDict.TryGetInt("lg", 0),
                                };
                                _extraBoxDic[posId] = eb;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region unlock cloud

        /// <summary>
        /// Counts unlocked clouds that are not free in the cloud config, as computed by LoadCloud.
        /// </summary>
        public int UnlockCloudCount => _unlockPayClouds.Count;
        /// <summary>
        /// Re-runs the airbase loader on the dictionary kept from the last Load, appending enemy
        /// airbase buildings for the current 'k' clouds to _buildingList.
        /// </summary>
        public void LoadAirbaseEnemy() => LoadAirbaseEnemy(_dataDic);
        void LoadCloud(Dictionary<string, object> dic)
        {
            // Only _unlockClouds is cleared here; the paid and airbase-enemy subsets are
            // recomputed only when a "cloud" key exists.
            _unlockClouds.Clear();
            if (dic.TryGetValue("cloud", out var cloudArray))
            {
                if (cloudArray is List<object> clouds)
                {
                    // Each value is converted with ToString, so numeric ids are stored as their
                    // text form.
                    _unlockClouds = clouds.Select(obj2 => obj2.ToString()).ToHashSet();
                }
                // Free clouds are those with a configured cost of 0 or less; removing them leaves
                // the paid unlocks, e.g. unlocked {p1,p2,k1} with p1 free gives {p2,k1}.
                var freeCloudIds = CfgDataCollection.GetMapCloudCfgData().CloudConfigs.Where(kv => kv.Value.Price.CostValue <= 0)
                    .Select(kv1 => kv1.Key).ToHashSet();
                _unlockPayClouds = _unlockClouds.Except(freeCloudIds).ToHashSet();
                // Ids starting with 'k' are the airbase-enemy clouds; GetAirbaseAttackCountdown
                // uses this set's size as a cap.
                _unlockAirbaseEnemyClouds = _unlockClouds.Where(cloud => cloud[0] == 'k').ToHashSet();
            }
        }

        public bool IsCloudUnlock(string posId)
        {
            // A position counts as unlocked when it has no cloud config, when its cloud is free
            // and the player level reaches UnlockLevel, or when the server listed it under
            // "cloud".
            CfgDataCollection.GetMapCloudCfgData().CloudConfigs.TryGetValue(posId, out MapPosConfig cfg);
            // 配置空  表示解锁
            if (cfg == null)
            {
                return true;
            }
            // 免费云 并且 玩家等级达到解锁条件
            if (cfg.Price.CostValue <= 0 && Singleton<UserProfile>.Inst.Level >= cfg.UnlockLevel)
            {
                return true;
            }
            return _unlockClouds.Contains(posId);
        }

        public bool IsRndCloudUnlock(string rndIdx)
        {
            // The first config whose RndPosId matches decides the result; an index with no
            // matching config counts as unlocked.
            foreach (var config in CfgDataCollection.GetMapCloudCfgData().GetAllCloudConfigs())
            {
                if (config.RndPosId == rndIdx)
                {
                    return IsCloudUnlock(config.PosId);
                }
            }
            return true;
        }

        public async UniTask UnlockCloud(string posId)
        {
            // Already-unlocked positions return without a request, so free clouds that meet the
            // level requirement never reach the server.
            if (IsCloudUnlock(posId))
            {
                return;
            }

            var resultJson = await Client.BlockedRequest("MapLogic:UnlockCloud", posId);
            // This method does not add posId to _unlockClouds, so for "p" ids the tutorial check
            // compares the count from the last Load with the free normal cloud count plus one.
            if (posId.StartsWith("p"))
            {
                //当前解锁数量 和解锁这个云之前的数量 相等
                if (_unlockClouds.Count(o => o.StartsWith("p")) == 1 + CfgDataCollection.GetMapCloudCfgData().GetNormalFreeCloudCnt())
                {
                    // 引导：点击天空库
                    MonoSingletonAC<TutorialMgr>.Inst.StartWork(TutorialStage.CloudUnlock);
                }
            }
            // The reward animation plays only if the animation manager exists and the position has
            // a known UI position; the analytics event is sent whenever the reward key is present.
            if (resultJson.Success && resultJson.ContainsKey("__UnLockCloudRwd"))
            {
                ResCost rewardItem = new ResCost(resultJson["__UnLockCloudRwd"].ToString());
                if (MonoSingleton<VelviVo.UGUICollectionResAnimMgr>.Exist() &&
                    MonoSingleton<MapBuildingPosMgr>.Inst.TryGetPos(posId, out var uiPos))
                {
                    MonoSingleton<VelviVo.UGUICollectionResAnimMgr>.Inst.CollectAt(rewardItem.CostType, rewardItem.CostValue, uiPos);
                }
                //解锁云 上报log
                GA.GameAnalysis.GA_UnlockCloud(posId);
            }
        }
        #endregion

        /// <summary>
        /// Set by LoadAirbaseEnemy when more than one enemy airbase is non-empty.
        /// </summary>
        public bool HasMultiAirbaseEnemy { get; private set; }

        private HashSet<string> _unlockClouds = new HashSet<string>();
        private HashSet<string> _unlockPayClouds = new HashSet<string>();
        private HashSet<string> _unlockAirbaseEnemyClouds = new HashSet<string>();
        /// <summary>
        /// Last dictionary passed to LoadAirbaseEnemy, kept so the parameterless overload can
        /// rebuild from it.
        /// </summary>
        private Dictionary<string, object> _dataDic = new Dictionary<string, object>();
        void LoadAirbaseEnemy(Dictionary<string, object> dic)
        {
            _dataDic = dic;
            // A missing "airbase" section becomes an empty dictionary, so "tm" reads as its
            // default and no per-position data is found.
            var airbaseEnemyData = (Dictionary<string, object>)_dataDic.TryGetDictionary("airbase") ?? new Dictionary<string, object>();
            var airbaseEnemyPosData = airbaseEnemyData.TryGetDictionary("pos");
            AirbaseNextRefreshTimestamp = airbaseEnemyData.TryGetInt("tm");
            var needFillPlayerIds = new List<int>();
            AirbaseEnemyCount = 0;
            // No enemy airbases are created unless the server season id is positive;
            // AirbaseEnemyCount then stays 0 and HasMultiAirbaseEnemy stays false.
            if (ProfileMgr.AirbaseSeasonProfile.ServerSeasonId > 0)
            {
                foreach (var posId in _unlockClouds)
                {
                    if (posId[0] == 'k')
                    {
                        // A 'k' cloud with no server entry still gets a building, built from null
                        // data; only non-empty buildings add to AirbaseEnemyCount.
                        var enemyData = airbaseEnemyPosData == null ? null : (Dictionary<string, object>)airbaseEnemyPosData.TryGetDictionary(posId);
                        var building = new MapBuilding_AirbaseEnemy(posId, enemyData)
                        {
                            PosId = posId,
                            BuildingType = MapBuildingType.PVPEnemyAirbase
                        };
                        _buildingList.Add(building);
                        if (!building.IsEmpty)
                        {
                            AirbaseEnemyCount += 1;
                        }

                        // Only real players with a positive id are collected, and their names are
                        // requested in one batch after the loop.
                        if (!building.IsAI && building.PlayerId > 0)
                        {
                            needFillPlayerIds.Add(building.PlayerId);
                        }
                    }
                }
            }

            HasMultiAirbaseEnemy = AirbaseEnemyCount > 1;
            // Not awaited, so names reach the cache some time after Load returns.
            UserNameCacheUtils.GetPlayerNameListAsync(needFillPlayerIds);
        }

        void UpdateEnemyAirbaseFacility(string posId,JsonRPCResult jsonResult)
        {
            // Does nothing unless the position holds an enemy airbase; each of the four response
            // fields is applied only when present with the expected type, so a partial response
            // gives a partial update.
            if (GetMapBuilding(posId) is MapBuilding_AirbaseEnemy building)
            {
                if (jsonResult.TryGetValue("ViewFacility", out var facility))
                {
                    if(facility is Dictionary<string,object> facilityValues) 
                        building.FillFacility(facilityValues);
                }
                if (jsonResult.TryGetValue("ViewBuff", out var buffVal))
                {
                    if(buffVal is Dictionary<string,object> buffValues) 
                        building.FillBuff(buffValues);
                }
                if (jsonResult.TryGetValue("ViewAttackPlanes", out var attacks))
                {
                    if(attacks is List<object> attackPlanes) 
                        building.AirbaseData.AttackPlanes = attackPlanes.ConvertAll<string>(o=>o.ToString());
                }
                if (jsonResult.TryGetValue("ViewDefensePlanes", out var defences))
                {
                    if(defences is List<object> defencePlanes) 
                        building.AirbaseData.DefensePlanes = defencePlanes.ConvertAll<string>(o=>o.ToString());
                }
            }
        }
        public async UniTask<JsonRPCResult> ScoutEnemyAirbase(string posId)
        {
            // Returns the raw response after its facility, buff and plane data have been copied
            // into the building.
            var resultJson = await Client.BlockedRequest("MapLogic:ViewAirbaseEnemy", posId);
            UpdateEnemyAirbaseFacility(posId,resultJson);
            return resultJson;
        }


        public void ClearBuildingAtPosition(string posId)
        {
            // Removes only the first building with this id, the one GetMapBuilding returns.
            MapBuilding building = GetMapBuilding(posId);
            if (building != null)
                _buildingList.Remove(building);
        }

        public string WinBoss(string posId, int level)
        {
            var resourcesType = string.Empty;
            // A missing id gives null and an empty resource type; a non-boss building at this id
            // fails the cast.
            MapBuilding_Boss building = (MapBuilding_Boss)GetMapBuilding(posId);
            if (building != null)
            {
                Map_ResourcesProduceData produceData = CfgDataCollection.GetMapResourceProduceMgr().
                        GetResourcesProduceData(level);

                // Marks the boss captured at the current server time and later picks a random
                // resource type from the level's production data.
                building.IsCaptured = true;
                building.updateStateTime = MonoSingleton<TimeManager>.Inst.ServerTime;
                // At level 1 the collect time comes from GetLastCollectTimeForTargetAmount with a
                // target of 10; other levels start collecting from now.
                building.LastCollectTime = level == 1 ?
                GetLastCollectTimeForTargetAmount(produceData, 10) :
                    MonoSingleton<TimeManager>.Inst.ServerTime;
                resourcesType = produceData.GetRandomResources();
                building.ResourceType = resourcesType;
            }
            return resourcesType;
        }

        double GetLastCollectTimeForTargetAmount(
            Map_ResourcesProduceData produceData, int targetAmount)
        {
            // Passes the current server timestamp and the level's production interval and amount;
            // ProgressAccProfile returns the start timestamp used for reaching targetAmount.
            var timestamp = ProfileMgr.ProgressAccProfile.CalcFromTimestampForAmount(
                MonoSingleton<TimeManager>.Inst.ServerTimestamp,
                produceData.interval, produceData.amount, targetAmount
            );
            return timestamp;
        }

        public MapBuilding GetMapBuilding(string posId)
        {
            // Linear scan that returns the first match or null; with duplicated ids only the first
            // building is reachable.
            for (int i = 0; i < _buildingList.Count; ++i)
            {
                if (_buildingList[i].PosId == posId)
                {
                    return _buildingList[i];
                }
            }
            return null;
        }

        // 引导地图只是一个普通地图，没有状态
        public MapBuilding GetTutorialGuideBuilding()
        {
            // Prefers the first common normal level in TutoNormal mode, otherwise the first common
            // normal level seen, or null when there is none.
            MapBuilding buildingNormal = null, buildingGuide = null;
            foreach (MapBuilding building in _buildingList)
            {
                if (building.BuildingType != MapBuildingType.NormalLevel)
                    continue;
                if (building is MapBuilding_Common b)
                {
                    if (buildingNormal == null)
                        buildingNormal = building;
                    if (b.GameMode == GameMode.TutoNormal)
                    {
                        buildingGuide = building;
                        break;
                    }
                }
            }
            if (buildingGuide == null) buildingGuide = buildingNormal;
            return buildingGuide;
        }

        public MapBuilding GetTutorialAirBaseBuilding()
        {
            // Returns the first AirBase building; Load always inserts one at "v9", so after a Load
            // this is not null.
            foreach (MapBuilding building in _buildingList)
            {
                if (building.BuildingType != MapBuildingType.AirBase)
                    continue;
                return building;
            }
            return null;
        }


        public void TryRequestRefresh(bool force = false)
        {
            var refreshInterval = CfgDataCollection.GetAppCfgData().RefreshMapInterval;
            // With an interval of 60 and a last refresh at 1000, a call at 1050 is skipped unless
            // force is true, while a call at 1061 sends a request.
            if (MonoSingleton<TimeManager>.Inst.ServerTime - _lastRefreshTime > refreshInterval || force)
            {
                // The time is stamped before the request is sent, so further calls within the
                // interval are ignored even while the response is pending.
                _lastRefreshTime = MonoSingleton<TimeManager>.Inst.ServerTime;
                AsyncJsonRPC.Request("MapLogic:RefreshMap");
            }
        }

        /// <summary>
        /// 添加固定显示建筑物
        /// </summary>
        void InsertFixedBuilding(MapBuildingType buildingType, string posId)
        {
            var building = new MapBuilding()
            {
                BuildingType = buildingType,
                PosId = posId
            };
            _buildingList.Add(building);
        }

        /// <summary>
        /// Parse data to common building data
        /// </summary>
        void ParseBasicBuilding(MapBuilding building, string posId, Dictionary<string, object> valDic)
        {
            building.PosId = posId;
        }

        /// <summary>
        /// Parse data to normal level building data
        /// </summary>
        void ParseNormalLevelBuilding(MapBuilding_Common building, string posId, Dictionary<string, object> valDic)
        {
            ParseBasicBuilding(building, posId, valDic);
            try
            {
                var codeStr = valDic.TryGetString("code");
                // The "code" value is split on '_': "2_15" gives (GameMode)302 and MatchLevel 15;
                // a missing or malformed code is logged and leaves both fields unset.
                var codes = codeStr.Split('_');
                var gameModeIndex = int.Parse(codes[0]);
                var level = int.Parse(codes[1]);
                building.GameMode = (GameMode)(300 + gameModeIndex);
                building.MatchLevel = level;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// Parse data to boss level building data
        /// </summary>
        void ParseBossLevelBuilding(MapBuilding_Boss building, string posId, Dictionary<string, object> valDic)
        {
            // Boss buildings first get the normal-level parse and then their own fields; a failure
            // in either block is logged, and fields after the failing one keep their defaults.
            ParseNormalLevelBuilding(building, posId, valDic);
            try
            {
                // A missing "state" reads as 1, and missing "t1"/"t2" times default to the current
                // server time.
                building.State = valDic.TryGetInt("state", 1);
                building.ResourceType = ResHelper.UnifyResId(valDic.TryGetString("res"));
                building.updateStateTime = valDic.TryGetDouble("t1", MonoSingleton<TimeManager>.Inst.ServerTime);
                building.LastCollectTime = valDic.TryGetDouble("t2", MonoSingleton<TimeManager>.Inst.ServerTime);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// 查询指定关卡是否已经解锁boss关卡
        /// </summary>
        public bool IsKilledBoss(int level)
        {
            // True if the level is in the server's killed list or any captured boss building has
            // that MatchLevel.
            if (_killedBossList.Contains(level))
            {
                return true;
            }
            for (int i = 0; i < _buildingList.Count; ++i)
            {
                if (_buildingList[i] is MapBuilding_Boss)
                {
                    var boss = (MapBuilding_Boss)_buildingList[i];
                    if (boss.IsCaptured && boss.MatchLevel == level)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 查询是否有已经解锁的石油基地（boss关卡）
        /// </summary>
        public bool IsCapturedPMResourceBase()
        {
            //遍历所有关卡，查看是否有满足条件的 boss关卡
            for (int i = 0, len = _buildingList.Count; i < len; ++i)
            {
                var b = _buildingList[i];
                // Looks for a captured boss whose resource type falls in the PM cost category;
                // AnyCaptured does the same for any given category.
                if (b is MapBuilding_Boss bossBuilding)
                {
                    var costCategory = bossBuilding.ResourceType.GetCostCategory();
                    if (bossBuilding.IsCaptured && costCategory == CostCategory.PM)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool AnyCaptured(CostCategory resTyp) {
            for (int i = 0, len = _buildingList.Count; i < len; ++i) {
                var b = _buildingList[i];
                if (b is MapBuilding_Boss bossBuilding) {
                    var costCategory = bossBuilding.ResourceType.GetCostCategory();
                    if (bossBuilding.IsCaptured && costCategory == resTyp) {
                        return true;
                    }
                }
            }
            return false;
        }

        #region attackedBuilding
        #region attributes
        private List<string> _attackedBuildingList = new List<string>();
        /// <summary>
        /// Prefs key under which the attacked list is stored as JSON.
        /// </summary>
        private static string KEY_attackedBuilding = "attackedBuilding";
        #endregion

        /// <summary>
        /// 获取被攻击的基地数量
        /// </summary>
        /// <returns></returns>
        public int GetAttackedBuildingCount()
        {
            return _attackedBuildingList.Count;
        }

        /// <summary>
        /// 检查是否已经被攻击过
        /// </summary>
        public bool IsAttackedBuilding(string buildingPos)
        {
            return _attackedBuildingList.Contains(buildingPos);
        }

        /// <summary>
        /// 设置被攻击标记
        /// </summary>
        public void FlagAttackedBuilding(string buildingPos)
        {
            // Duplicates are ignored and prefs are written only when the list changes;
            // RemoveAttackedBuilding likewise saves only after an actual removal.
            if (!_attackedBuildingList.Contains(buildingPos))
            {
                _attackedBuildingList.Add(buildingPos);
                SaveAttackedBuilding();
            }
        }

        /// <summary>
        /// 移除被击破标记
        /// </summary>
        public void RemoveAttackedBuilding(string buildingPos)
        {
            if (_attackedBuildingList.Remove(buildingPos))
            {
                SaveAttackedBuilding();
            }
        }

        /// <summary>
        /// 获取未被征服建筑物的数量
        /// </summary>
        public int GetNotAttackedBuildingNum()
        {
            // Candidates are all normal levels plus uncaptured bosses, minus those flagged as
            // attacked; three normal levels and one uncaptured boss with one flagged give 3.
            var buildings = new List<string>();
            foreach (var building in _buildingList)
            {
                if (building.BuildingType == MapBuildingType.NormalLevel)
                {
                    buildings.Add(building.PosId);
                }
                else if (building.BuildingType == MapBuildingType.BossLevel)
                {
                    if (building is MapBuilding_Boss && !((MapBuilding_Boss)building).IsCaptured)
                    {
                        buildings.Add(building.PosId);
                    }
                }
            }
            var count = 0;
            foreach (var building in buildings)
            {
                if (!IsAttackedBuilding(building))
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// 保存被攻击建筑物标志到本地
        /// </summary>
        void SaveAttackedBuilding()
        {
            var attackedBuildingString = Json.Serialize(_attackedBuildingList);
            ProfileMgr.LocalUserProfile.Prefs.SetString(KEY_attackedBuilding, attackedBuildingString);
        }

        /// <summary>
        /// 解析已经被攻击的基地
        /// </summary>
        void AnalyzeAttackedBuilding()
        {
            // Re-read from prefs on every Load; an empty string or an exception keeps the current
            // list, and a null ReadType result becomes an empty list.
            var attackedBuildingString = ProfileMgr.LocalUserProfile.Prefs.GetString(KEY_attackedBuilding, string.Empty);
            try
            {
                if (!string.IsNullOrEmpty(attackedBuildingString))
                {
                    _attackedBuildingList = DictHelper.ReadType(Json.Deserialize(attackedBuildingString), typeof(List<string>)) as List<string>;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }

            if (_attackedBuildingList == null)
            {
                _attackedBuildingList = new List<string>();
            }
        }
        #endregion

        #region new appear
        #region attributes
        /// <summary>
        /// Holds positions whose popup was already shown; a position is new exactly when it is
        /// absent here, so an empty list makes every position new.
        /// </summary>
        private List<string> showedNewAppearBuildingList = new List<string>();
        private static string KEY_showedNewAppearBuilding = "showedNewAppearBuilding";
        #endregion

        /// <summary>
        /// 检查是否是新出现的（未显示过悬浮窗）
        /// </summary>
        public bool IsNewAppearBuilding(string buildingPos)
        {
            return !showedNewAppearBuildingList.Contains(buildingPos);
        }

        /// <summary>
        /// 添加显示过悬浮窗标记(不再是新出现)
        /// </summary>
        /// <param name="buildingPos"></param>
        public void FlagShowedNewAppearBuilding(string buildingPos)
        {
            if (!showedNewAppearBuildingList.Contains(buildingPos))
            {
                showedNewAppearBuildingList.Add(buildingPos);
                SaveShowedNewAppearBuilding();
            }
        }

        /// <summary>
        /// 移除 显示过悬浮窗标记(还是新出现)
        /// </summary>
        /// <param name="buildingPos"></param>
        public void RemoveShowedNewAppearBuilding(string buildingPos)
        {
            if (showedNewAppearBuildingList.Remove(buildingPos))
            {
                SaveShowedNewAppearBuilding();
            }
        }

        /// <summary>
        /// 解析新出现的建筑物（未被显示过悬浮窗）
        /// </summary>
        void AnalyzeNewAppearBuilding()
        {
            // Same loading rules as AnalyzeAttackedBuilding, using its own prefs key.
            var showedNewAppearBuildingString = ProfileMgr.LocalUserProfile.Prefs.GetString(KEY_showedNewAppearBuilding, string.Empty);
            try
            {
                if (!string.IsNullOrEmpty(showedNewAppearBuildingString))
                {
                    showedNewAppearBuildingList = DictHelper.ReadType(Json.Deserialize(showedNewAppearBuildingString), typeof(List<string>)) as List<string>;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }

            if (showedNewAppearBuildingList == null)
            {
                showedNewAppearBuildingList = new List<string>();
            }
        }

        /// <summary>
        /// 保存本地新出现建筑物标记
        /// </summary>
        void SaveShowedNewAppearBuilding()
        {
            var attackedBuildingString = Json.Serialize(showedNewAppearBuildingList);
            ProfileMgr.LocalUserProfile.Prefs.SetString(KEY_showedNewAppearBuilding, attackedBuildingString);
        }
        #endregion

        #region receive map extraBox
        /// <summary>
        /// Blocks a second box workflow while one is open; it is cleared only by the workflow's
        /// post action.
        /// </summary>
        public bool IsReceivingExtraBox { get; private set; }
        public void TryReceiveExtraBox()
        {
            if (IsReceivingExtraBox)
                return;
            // Starts at most one box per call: the first entry in dictionary order with a positive
            // BoxId.
            foreach (var kv in _extraBoxDic)
            {
                var posId = kv.Key;
                var eb = kv.Value;
                if (eb.BoxId > 0)
                {
                    ReceiveExtraBox(posId);
                    return;
                }
            }
        }

        public bool HasReceiveExtraBox(string posId)
        {
            _extraBoxDic.TryGetValue(posId, out MapGainExtraBox eb);
            // True only while the box at posId still has a positive id; ReceiveExtraBox sets it to
            // zero.
            return eb != null && eb.BoxId > 0;
        }

        public MapGainExtraBox GetMapGainExtraBox(string posId)
        {
            _extraBoxDic.TryGetValue(posId, out MapGainExtraBox eb);
            return eb;
        }

        public void ReceiveExtraBox(string posId)
        {
            if (IsReceivingExtraBox)
                return;
            _extraBoxDic.TryGetValue(posId, out MapGainExtraBox eb);
            if (eb != null)
            {
                var boxId = eb.BoxId;
                IsReceivingExtraBox = true;
                PageHepler.Workflow_OpenChestReward(boxId, 
                            () => Client.Request("MapLogic:ReceiveMapExtraBox", posId),
                            () => { IsReceivingExtraBox = false; }  // post action
                );

                // BoxId is zeroed right after the workflow starts, without waiting for it or for
                // the server request in its callback, so HasReceiveExtraBox turns false at once.
                eb.BoxId = 0;
            }
        }

        public void Temporary_GenerateBossBox(string posId, int boxId, int boxLeagueLevel)
        {
            // Adds or replaces the box for posId locally only; the next Load clears it unless the
            // server lists it.
            var eb = new MapGainExtraBox
            {
                BoxId = boxId,
                BoxLeagueLevel = boxLeagueLevel
            };
            _extraBoxDic[posId] = eb;
        }

        public void WipeOutPos(string posId, GameMode gameMode, int level, Action cbk = null)
        {
            // Everything below runs only when the response succeeds and contains "WipeReward";
            // otherwise cbk is never invoked.
            Client.Request("MapLogic:WipeOutPos", posId).OnRequestSuccess(t =>
             {
                 if (t.Success && t.ContainsKey("WipeReward"))
                 {   
                        MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("SD_CompleteTip"));
                        var rewardItems = RewardResponseHandler.
                            ExtractGeneralRewardItems(
                                t["WipeReward"] as Dictionary<string, object>);
                        foreach (var reward in rewardItems)
                        {
                            if (reward.resId == "KeyBonusStar" && reward.amount > 1)
                            {
                                // 大星加成不走数值等于
                                reward.ExtraType = RewardExtraType.DoubleBonus;
                            }
                        }
                        // Analytics and the callback run after the reward balance page is
                        // requested.
                        PageHepler.Workflow_ShowRewardBalance(rewardItems); 
                        GA.GameAnalysis.GA_WipeOutPos(gameMode, level);
                        cbk?.Invoke();
                 }
             });
        }

        public int GetAirbaseAttackCountdown()
        {
            // Returns 0 once today's match count reaches the command center limit, -1 when enemy
            // airbases already reach the cap, otherwise the seconds until
            // AirbaseNextRefreshTimestamp, which turn negative once that time passes.
            var facility = ProfileMgr.AirbaseProfile.GetFacility(AirbaseFacilityType.CommandCenter);
            // With no Config both limits are 0, so any non-negative daily count returns 0.
            var maxEnemyCount = facility.Config?.BuffValues[0] ?? 0;
            var maxMatchTimes = facility.Config?.BuffValues[1] ?? 0;
            if (ProfileMgr.AirbaseProfile.TodayMatchDailyCount >= maxMatchTimes)
                return 0;
            // A limit of 3 enemies with 5 unlocked 'k' clouds gives a cap of 3; an
            // AirbaseEnemyCount of 3 then returns -1.
            var validUnlockAirbaseCount = Mathf.Min(maxEnemyCount, _unlockAirbaseEnemyClouds.Count);
            if (AirbaseEnemyCount >= validUnlockAirbaseCount)
                return -1;
            return AirbaseNextRefreshTimestamp - (int)MonoSingleton<TimeManager>.Inst.ServerTimestamp;
        }

        public string FindChallengerPosId(int challengerId)
        {
            // Returns the position of the first enemy airbase owned by challengerId, or an empty
            // string when none matches.
            foreach (var item in _buildingList)
            {
                if (item is MapBuilding_AirbaseEnemy building && building.PlayerId == challengerId)
                {
                    return building.PosId;
                }
            }
            return String.Empty;
        }
        #endregion

        #region 扫荡

        /// <summary>
        /// Daily cap used by GetLeftWipeOutCount.
        /// </summary>
        public static readonly int MaxWipeOutCountDaily = 3;

        private void LoadWipeOutData(Dictionary<string, object> dic)
        {
            // When "wipeOut" is missing, the previous time and count are kept rather than reset.
            var wipeOout = dic.TryGetDictionary("wipeOut");
            if (wipeOout != null)
            {
                lastWipeOutTime = wipeOout.TryGetDouble("lt");
                wipeOutCount = wipeOout.TryGetInt("cnt");
            }


        }

        /// <summary>
        /// Server timestamp of the last wipe-out and the count on that day, both read from
        /// "wipeOut".
        /// </summary>
        private double lastWipeOutTime;
        private int wipeOutCount;

        public int GetLeftWipeOutCount()
        {
            // A count from another day is treated as 0; two wipe-outs today leave 1, and a stored
            // count of 5 today is clamped to 3 and leaves 0.
            var wipeoutcnt = TimeUtil.IsSameDay(MonoSingleton<TimeManager>.Inst.ServerTimestamp, lastWipeOutTime, TimeManager.PlayerTimezone) ? wipeOutCount : 0;
            wipeoutcnt = Mathf.Clamp(wipeoutcnt, 0, MaxWipeOutCountDaily);
            return MaxWipeOutCountDaily - wipeoutcnt;
        }

        #endregion
    }
}
