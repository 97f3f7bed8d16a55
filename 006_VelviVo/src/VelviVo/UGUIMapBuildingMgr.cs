/*
 * Builds the world-map building objects and keeps them in step with the profile's building list.
 * RefreshBuildings runs at Start, on the "LoadMapRecord" message and on every level change. Each
 * run walks the list and skips positions whose cloud is still locked, and an InfiniteBattle entry
 * whose open check fails. For every other entry it finds or creates one instance per position id,
 * hands it the data and collects its UGUIMapBuilding script in Buildings. Instances are cached per
 * position id with the prefab they came from, so an entry is rebuilt only when its position is new
 * or its data now maps to a different prefab; each refresh also picks the non-empty enemy airbase
 * with the lowest numeric position suffix for the tutorial.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;
using Dravinix.Effect;

namespace VelviVo
{
   /// <summary>
   /// Pairs a spawned building instance with the prefab it was made from, so a later refresh can
   /// tell whether the current data still maps to the same prefab.
   /// </summary>
   public class BuildingObjRecord
    {
  public GameObject Obj;
  public GameObject Prefab;
    }
    public class UGUIMapBuildingMgr : MonoSingleton<UGUIMapBuildingMgr>
    {
        /// <summary>
        /// Rebuilt on each refresh, in profile list order; holds only entries that got both an
        /// instance and a UGUIMapBuilding script.
        /// </summary>
        public List<UGUIMapBuilding> Buildings { get; } = new List<UGUIMapBuilding>();
        /// <summary>
        /// Static, so it outlives this instance; set to true at the end of each refresh and back to
        /// false in Release.
        /// </summary>
        public static bool LoadMapRecord = false;

        public const string BUILDING_POS_Endless = "v1";
        public const string BUILDING_POS_Dare = "v2";
        public const string BUILDING_POS_DrGhost = "v3";
        public const string BUILDING_POS_ColSato = "v4";
        public const string BUILDING_POS_LtGenVictor = "v5";
        public const string BUILDING_POS_CommonPayActivity = "v6";
        public const string BUILDING_POS_LimitedTimeActivity = "v7";
        public const string BUILDING_POS_InfiniteBattle = "v8";
        public const string BUILDING_POS_Airbase = "v9";

        /// <summary>
        /// Each prefab property calls the loader on every read and keeps no field;
        /// GetBuildingPrefab reads one of them per call.
        /// </summary>
        public GameObject buildingPrefab_boss => global::Loader.UIPrefabLoader("UIMapBuilding_Boss");
        public GameObject buildingPrefab_common => global::Loader.UIPrefabLoader("UIMapBuilding_Common");
        public GameObject buildingPrefab_resGold => global::Loader.UIPrefabLoader("UIMapBuilding_ResGold");
        public GameObject buildingPrefab_resChip => global::Loader.UIPrefabLoader("UIMapBuilding_ResChip");
        public GameObject buildingPrefab_resParts => global::Loader.UIPrefabLoader("UIMapBuilding_ResParts");
        public GameObject buildingPrefab_resPM => global::Loader.UIPrefabLoader("UIMapBuilding_ResPM");
        public GameObject buildingPrefab_drGhost => global::Loader.UIPrefabLoader("UIMapBuilding_DrGhost");
        public GameObject buildingPrefab_colSato => global::Loader.UIPrefabLoader("UIMapBuilding_ColSato");
        public GameObject buildingPrefab_ltGenVictor => global::Loader.UIPrefabLoader("UIMapBuilding_LtGenVictor");
        public GameObject buildingPrefab_commonPayActivity => global::Loader.UIPrefabLoader("UIMapBuilding_CPA");
        public GameObject buildingPrefab_limitedTimeActivity => global::Loader.UIPrefabLoader("UIMapBuilding_LTA");
        public GameObject buildingPrefab_infiniteBattle => global::Loader.UIPrefabLoader("UIMapBuilding_InfiniteBattle");
        GameObject buildingPrefab_airbaseEnemy => global::Loader.UIPrefabLoader("UIMapBuilding_AirbaseEnemy");

        /// <summary>
        /// Chosen anew by each RefreshBuildings; stays null when no non-empty enemy airbase is
        /// shown.
        /// </summary>
        public MapBuilding AirBaseEnemyForTutorial;

        /// <summary>
        /// Keyed by position id and kept across refreshes, so existing instances are reused rather
        /// than created again.
        /// </summary>
        Dictionary<string, BuildingObjRecord> buildingDic = new Dictionary<string, BuildingObjRecord>();
        protected override void Release()
        {
            RemoveListener();
            LoadMapRecord = false;
        }

        protected override void Construct()
        {
            AddListener();
        }

        void Start()
        {
            RefreshBuildings();
        }

        /// <summary>
        /// RefreshBuildings is the single rebuild path, reached from Start, OnLoadMapRecord and
        /// OnLevelChanged.
        /// </summary>
        [InspectorButton]
        void RefreshBuildings()
        {
            // Reset first, so a choice from an earlier refresh does not survive when no enemy base
            // qualifies this time.
            AirBaseEnemyForTutorial = null;
            List<MapBuilding> buildingList = ProfileMgr.MapBuildingProfile.BuildingList;
            // Only the script list is cleared; the instances stay cached in buildingDic and are
            // looked up again below.
            Buildings.Clear();
            foreach (var data in buildingList)
            {
                if (!ProfileMgr.MapBuildingProfile.IsCloudUnlock(data.PosId))
                {
                    continue;
                }

                if (data.BuildingType == MapBuildingType.InfiniteBattle)
                {
                    if (!CheckInfiniteBattleOpen())
                    {
                        continue;
                    }
                }

                // Null when the position has no map point, or when no prefab was found for the
                // data.
                var go = FindOrCreateItem(data);
                if (go == null)
                {
                    Debug.LogError("数据错误." + data);
                    continue;
                }

                UGUIMapBuilding script = go.GetComponent<UGUIMapBuilding>();
                if (script == null)
                {
                    Debug.LogError(string.Format("缺少脚本 {0} {1}", data, go));
                    continue;
                }

                // SetBuildingData must run before the IsEmpty check below, because the
                // AirbaseEnemy script copies IsEmpty from the data inside it.
                script.SetBuildingData(data);
                Buildings.Add(script);
                if (data.BuildingType == MapBuildingType.AirbaseEnemy)
                {
                    if (script is UGUIMapBuilding_AirbaseEnemy airbaseEnemyBuildScript)
                    {
                        if (!airbaseEnemyBuildScript.IsEmpty)
                        {
                            // Keeps the entry with the smallest number after the first character:
                            // Remove(0, 1) drops one character and int.Parse reads the rest, so
                            // "x7" gives 7 and beats "x12", which gives 12. int.Parse throws on a
                            // remainder that is not a whole number.
                            if (AirBaseEnemyForTutorial == null)
                            {
                                AirBaseEnemyForTutorial = data;
                            }
                            else if (int.Parse(data.PosId.Remove(0, 1)) < int.Parse(AirBaseEnemyForTutorial.PosId.Remove(0, 1)))
                            {
                                AirBaseEnemyForTutorial = data;
                            }

                        }
                    }
                }
            }
            // Set after the loop, so it turns true only once a full pass has finished.
            LoadMapRecord = true;
        }
        /// <summary>
        /// True when the function is open and either a season is active, or no season is active but
        /// the next season has a next battle whose start-time value, measured against the config's
        /// NowTime, is at most 1209600. In every other case it is false, including whenever the
        /// function is closed.
        /// </summary>
        bool CheckInfiniteBattleOpen()
        {
            var nowSeason = CfgDataCollection.GetInfiniteBattleCfgData().CheckActiveSeason();
            if (nowSeason != null)
            {
                if (GameFuncMgr.IsInfiniteBattleOpen())
                {
                    return true;
                }
            }
            else
            {
                if (GameFuncMgr.IsInfiniteBattleOpen())
                {
                    var nextSeason = CfgDataCollection.GetInfiniteBattleCfgData().CheckNextSeason();
                    if (nextSeason != null)
                    {
                        var nextBattle = nextSeason.CheckNextBattleCfgItem();
                        if (nextBattle != null)
                        {
                            // The bound is inclusive: a value of 1209600 passes, 1209601 does not.
                            if (nextBattle.GetTime2StartMathLeftTime(CfgDataCollection.GetInfiniteBattleCfgData().NowTime) <= 1209600)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reuses the cached instance when its prefab still matches. Otherwise it destroys the old
        /// instance, looks up the map point, instantiates, places and caches the new one.
        /// </summary>
        GameObject FindOrCreateItem(MapBuilding buildingData)
        {
            string posId = buildingData.PosId;
            BuildingObjRecord itemObj = null;
            // The prefab is loaded again for the current data to compare. For example, a Boss
            // entry that becomes captured switches from the boss prefab to a resource prefab, so
            // its instance is replaced.
            if (!buildingDic.TryGetValue(posId, out itemObj)|| itemObj.Prefab!=GetBuildingPrefab(buildingData) )
            {
                if (itemObj != null)
                { 
                    // The old instance is destroyed before the map point lookup, so it is gone
                    // even if that lookup fails.
                    Destroy(itemObj.Obj); 
                }

                Vector3 vec = Vector3.zero;
                // When the position id has no map point, nothing is instantiated and null goes
                // back to the caller, which logs and skips the entry.
                var success = MonoSingleton<MapBuildingPosMgr>.Inst.TryGetPos(posId, out vec);
                if (!success)
                {
                    Debug.LogError(posId + " 位置不存在");
                    return null;
                }

                itemObj = CreateItemObj(buildingData);
                // With no prefab, Obj is null: it is neither placed nor cached, and the null
                // return makes the caller skip the entry.
                if (itemObj.Obj != null)
                {
                    itemObj.Obj.name = posId;
                    // The instance is parented under this manager first; its world position is
                    // then set to the map point and its scale reset to one.
                    itemObj.Obj.transform.SetParent(transform, false);
                    itemObj.Obj.transform.position = vec;
                    itemObj.Obj.transform.localScale = Vector3.one;
                    buildingDic[posId] = itemObj;
                }
            }
            else
            {
             
                return buildingDic[posId].Obj;
            }

            return itemObj.Obj;
        }
        /// <summary>
        /// The returned record keeps the prefab even when it is null, and Obj is then null too.
        /// </summary>
        BuildingObjRecord  CreateItemObj(MapBuilding buildingData)
        {
            GameObject buildingObj = null;
            GameObject prefab=GetBuildingPrefab(buildingData);
            if (prefab != null)
            {
                buildingObj = Instantiate(prefab);
            }

            return new BuildingObjRecord() {Obj= buildingObj, Prefab=prefab };
        }
        /// <summary>
        /// Maps building data to a prefab. A captured Boss picks a resource prefab by its fixed
        /// position id, and any type not listed loads "UIMapBuilding_" plus the enum name; for
        /// example, a type X loads "UIMapBuilding_X".
        /// </summary>
        GameObject GetBuildingPrefab(MapBuilding buildingData)
        {
            GameObject prefab=null;
            switch (buildingData.BuildingType)
            {
                case MapBuildingType.Mission:
                    prefab = buildingPrefab_common;
                    break;
                case MapBuildingType.Boss:
                    // Boss data must be a MapBuilding_Boss; any other object makes this cast throw
                    // InvalidCastException.
                    if (((MapBuilding_Boss)buildingData).IsCaptured)
                    {
                        // Only the ids "bx1", "bx2" and "bx3" get the chip, PM and parts prefabs;
                        // every other captured boss gets the gold prefab.
                        if (buildingData.PosId=="bx1")
                        {
                            prefab = buildingPrefab_resChip;
                        }
                        else if (buildingData.PosId == "bx2")
                        {
                            prefab = buildingPrefab_resPM;
                        }
                        else if (buildingData.PosId == "bx3")
                        {
                            prefab = buildingPrefab_resParts;
                        }else
                        {
                            prefab = buildingPrefab_resGold;
                        }
                        
                    }
                    else
                    {
                        prefab = buildingPrefab_boss;
                    }
                    break;
                case MapBuildingType.DrGhost:
                    prefab = buildingPrefab_drGhost;
                    break;
                case MapBuildingType.ColSato:
                    prefab = buildingPrefab_colSato;
                    break;
                case MapBuildingType.LtGenVictor:
                    prefab = buildingPrefab_ltGenVictor;
                    break;
                case MapBuildingType.CommonPayActivity:
                    prefab = buildingPrefab_commonPayActivity;
                    break;
                case MapBuildingType.LimitedTimeActivity:
                    prefab = buildingPrefab_limitedTimeActivity;
                    break;
                case MapBuildingType.InfiniteBattle:
                    prefab = buildingPrefab_infiniteBattle;
                    break;
                case MapBuildingType.AirbaseEnemy:
                    prefab=buildingPrefab_airbaseEnemy;
                    break;
                default:
                    prefab = global::Loader.UIPrefabLoader($"UIMapBuilding_{buildingData.BuildingType}");
                    break;
            }
            return prefab;
        }
        /// <summary>
        /// Subscribed in Construct and undone in RemoveListener from Release, so both handlers live
        /// for the singleton's lifetime.
        /// </summary>
        void AddListener()
        {
            Messenger.AddListener("LoadMapRecord", OnLoadMapRecord);
            UserProfile.OnLevelChanged += OnLevelChanged;
        }

        void RemoveListener()
        {
            Messenger.RemoveListener("LoadMapRecord", OnLoadMapRecord);
            UserProfile.OnLevelChanged -= OnLevelChanged;
        }

        void OnLoadMapRecord()
        {
            RefreshBuildings();
        }

        /// <summary>
        /// The new level value is not used; any level change triggers a full refresh.
        /// </summary>
        void OnLevelChanged(int level)
        {
            RefreshBuildings();
        }
    }
}
