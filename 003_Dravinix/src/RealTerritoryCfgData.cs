/*
 * Loads the territory map and offers lookups by id and level, plus neighbour and plane-category
 * queries. Each territory carries an area tag, a level, links to neighbouring territories, a
 * reward string, score values for defence, offence, occupation and output, robot ids and a type.
 * The text comes from either the current-season or the previous-season file, chosen by the static
 * IsNewSeason flag at load time. Rows are '/'-separated cells whose positions are named by the
 * special "id" row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dravinix
{
    public class RealTerritoryCfgData : TextCfgData
    {
        private Dictionary<int, TerritoryCfgItem> territoryDic = new Dictionary<int, TerritoryCfgItem>();

        public List<int> AllArea { private set; get; }

        public override string ConfigFileName => "territory";

        public static bool IsNewSeason;

        protected override void Load(string txt)
        {
            // The text passed in is ignored and replaced by the file chosen from IsNewSeason, so
            // the flag must be set before the config loads.
            txt = ConfigDataHelper.ReadFileContent(IsNewSeason ? "territory" : "territoryOld", true);
            LoadConfig(txt);
        }
        public void LoadConfig(string txt)
        {
            territoryDic.Clear();
            AllArea = new List<int>();
            var territoryJson = MiniJSON.Json.Deserialize(txt) as Dictionary<string, object>;
            if (territoryJson != null)
            {
                var title = "id"; //字段索引
                // The "id" entry is a header naming each column; e.g. a header "tag/lv/..." means
                // cell 0 of every row is the tag. A column name absent from the header gives index
                // -1, and the row lookup then throws.
                var fieldList = DataUtil.ParseStringList(territoryJson[title].ToString(), '/');

                //内容行
                foreach (var territory in territoryJson)
                {
                    // Skips the header row itself; every other key is a territory id.
                    if (title != territory.Key)
                    {
                        var data = new TerritoryCfgItem();
                        var cellList = DataUtil.ParseStringList(territory.Value.ToString(), '/');

                        data.id = int.Parse(territory.Key);
                        data.tag = int.Parse(cellList[fieldList.IndexOf("tag")]);
                        data.level = int.Parse(cellList[fieldList.IndexOf("lv")]);
                        data.linkOthers = DataUtil.ParseIntList(cellList[fieldList.IndexOf("lnk")], ',');
                        data.rwd = cellList[fieldList.IndexOf("rwd")];
                        data.score_DefenceSucces = int.Parse(cellList[fieldList.IndexOf("c_ds")]);
                        data.score_DefenceFailure = int.Parse(cellList[fieldList.IndexOf("c_df")]);
                        data.score_OffensiveSuccess = int.Parse(cellList[fieldList.IndexOf("c_os")]);
                        data.score_OffensiveFailure = int.Parse(cellList[fieldList.IndexOf("c_of")]);
                        data.score_Occupy = int.Parse(cellList[fieldList.IndexOf("c_ocySc")]);
                        data.score_Output = int.Parse(cellList[fieldList.IndexOf("c_sc")]);
                        data.robotId = DataUtil.ParseIntList(cellList[fieldList.IndexOf("robot")], ',');
                        data.type = (TerritoryType)int.Parse(cellList[fieldList.IndexOf("type")]);
                        
                        territoryDic[data.id] = data;

                        // AllArea keeps each distinct tag once, in first-seen order.
                        if (!AllArea.Contains(data.tag))
                        {
                            AllArea.Add(data.tag);
                        }
                    } 
                }
            }
        }

        public TerritoryCfgItem GetTerritoryCfgItem(int id)
        {
            // Unknown ids give null.
            territoryDic.TryGetValue(id, out TerritoryCfgItem data);
            return data;
        }

        public Dictionary<int, TerritoryCfgItem> GetAllTerritoryCfg()
        {
            // Returns the live dictionary, so changes made by callers alter the loaded data.
            return territoryDic;
        }
        public Dictionary<int, TerritoryCfgItem>.KeyCollection GetAllTerritoryId()
        {
            return territoryDic.Keys;
        }

        public List<int> GetAllTerritoryIdByLev(int regionLev)
        {
            // 60 is only a starting capacity; the list grows as needed.
            var territoryIds = new List<int>(60);
            foreach (var kv in territoryDic.Values)
            {
                if (regionLev == kv.level) territoryIds.Add(kv.id);
            }

            return territoryIds;
        }

        public List<int> GetAllAdjacentId(List<int> territoryId)
        {
            List<int> adjacentAry = new List<int>();

            // Every id must exist, since a missing one gives null and AddRange then throws.
            // Example: links 1→[2,3] and 2→[1,3,4] with input [1,2] yield [3,4].
            foreach (var value in territoryId)
            {
                var territory = GetTerritoryCfgItem(value);
                adjacentAry.AddRange(territory.linkOthers);
            }
            //去重，去被占领的id
            return adjacentAry.Distinct().Except(territoryId).ToList();
        }

        /// <summary>
        /// 根据区域Id获取对应机型
        /// </summary>
        /// <returns></returns>
        public PlaneCategory GetTerritoryPlaneCategory(int regionId)
        {
            // Levels 1 to 3 map to one category each, 4 and 5 share Plane, and any other level
            // gives FarPlane. An unknown id throws here.
            var level = GetTerritoryCfgItem(regionId).level;
            switch (level) 
            {
                case 1:
                    return PlaneCategory.Fighter;
                case 2:
                    return PlaneCategory.Attacker;
                case 3:
                    return PlaneCategory.Bomber;
                case 4:
                case 5:
                    return PlaneCategory.Plane;
                default:
                    break;
            }
            return PlaneCategory.FarPlane;
        }

        public Dictionary<int, int> GetAllTerritoryLev()
        {
            // Builds a new id-to-level dictionary, so callers can change it without touching
            // territoryDic.
            return territoryDic.ToDictionary(k => k.Key, v => v.Value.level);
        }
    }

    public class TerritoryCfgItem
    {
        public int id;
        public int tag;
        public int level;
        public IList<int> linkOthers;
        public string rwd;
        public int score_DefenceSucces;
        public int score_DefenceFailure;
        public int score_OffensiveSuccess;
        public int score_OffensiveFailure;
        public int score_Occupy;
        public int score_Output;
        public IList<int> robotId;
        public TerritoryType type;
        public override string ToString()
        {
            // Labels use the short config column names, e.g. c_ds for score_DefenceSucces, to
            // match the file.
            return "id = " + id + ",tag = " + tag + ",level = " + level + ",linkOthers = " + MiniJSON.Json.Serialize(linkOthers)
                + ",rwd = " + rwd + ", c_ds = " + score_DefenceSucces + ", c_df = " + score_DefenceFailure +
                ", c_os = " + score_OffensiveSuccess + ", c_of = " + score_OffensiveFailure +
                ", c_ocySc = " + score_Occupy + ", c_sc = " + score_Output + ", robotId = " + MiniJSON.Json.Serialize(robotId)
                + ", type = " + type;
        }
    }
}
