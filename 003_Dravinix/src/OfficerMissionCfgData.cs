/*
 * Base for mission-level configs. Load reads a "levels" object into an array of level records with
 * their enemy waves, and a "terrain" object that maps each level to candidate terrain ids.
 * GetLevelData scans that array by level number, and GetTerrain picks one terrain per level from a
 * seeded pseudo-random draw. Load must run before either lookup.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    /// <summary>
    /// 排轰 / 水轰 关卡数据配置
    /// </summary>
    public abstract class OfficerMissionCfgData : TextCfgData
    {
        /// <summary>
        /// Not cleared on reload; each level key from the latest load overwrites its entry.
        /// </summary>
        protected Dictionary<int, IList<int>> _terrainDic = new Dictionary<int, IList<int>>();
        private OfficerMissionLevelData[] _dataList;

        public int MaxLevel { get; private set; }

        protected override void Load(string txt)
        {
            MaxLevel = 0;

            var mainDict = Json.Deserialize(txt) as Dictionary<string, object>;
            var levelDict = mainDict["levels"] as Dictionary<string, object>;
            // Sized to exactly one slot per entry in "levels", filled in iteration order by index.
            _dataList = CfgDataUtils.NewArrayIfNullOrLengthNotEqual(_dataList, levelDict.Count);
            int index = 0;
            foreach (var item in levelDict)
            {
                var data = new OfficerMissionLevelData();
                var dict = item.Value as Dictionary<string, object>;
                // The level number comes from the JSON key, not from iteration order, so the array
                // is not necessarily sorted by level.
                data.level = int.Parse(item.Key);
                data.bossID = DataUtil.TryGetInt(dict, "bsID");
                data.time = DataUtil.TryGetInt(dict, "time");
                data.displayLev = DataUtil.TryGetInt(dict, "lv");
                data.collaborate = DataUtil.TryGetInt(dict, "co");
                data.limitPlaneCat = DataUtil.TryGetString(dict, "pc");
                data.waveList.Clear();
                var waveList = dict["wave"] as List<object>;
                foreach (string waveStr in waveList)
                {
                    var wave = new AiWave();
                    wave.unitList.Clear();
                    // A wave is comma-separated units written as "level" or "levelxamount"; e.g.
                    // "3x2,5" gives a level-3 unit with amount 2 and a level-5 unit with amount 1.
                    string[] unitStrArr = waveStr.Split(',');
                    foreach (string unitStr in unitStrArr)
                    {
                        string[] sArr = unitStr.Split('x');
                        int level = int.Parse(sArr[0]);
                        int amount = sArr.Length > 1 ? int.Parse(sArr[1]) : 1;
                        var unit = new AiWaveUnit();
                        unit.level = level;
                        unit.amount = amount;
                        wave.unitList.Add(unit);
                    }

                    data.waveList.Add(wave);
                }

                // MaxLevel is the highest level key, which can exceed the level count if the keys
                // have gaps.
                if (data.level > MaxLevel)
                {
                    MaxLevel = data.level;
                }

                _dataList[index++] = data;
            }

            var terrainDict = mainDict["terrain"] as Dictionary<string, object>;
            foreach (var kvp in terrainDict)
            {
                int level = int.Parse(kvp.Key);
                var terrainIds = DataUtil.ParseIntList(kvp.Value.ToString(), '&');
                _terrainDic[level] = terrainIds;
            }
        }

        public OfficerMissionLevelData GetLevelData(int level)
        {
            // Linear scan; returns null when no entry has this level.
            for (int i = 0; i < _dataList.Length; i++)
            {
                if (_dataList[i].level == level)
                {
                    return _dataList[i];
                }
            }

            return null;
        }

        public TerrainName GetTerrain(int level, int randomSeed)
        {
            // 伪随机算法，这里服务器和客户端都要一致
            RandomGen random = new RandomGen(randomSeed);
            // A level with no terrain entry uses NormalLand without drawing from the generator.
            if (!_terrainDic.TryGetValue(level, out IList<int> terrainIds))
            {
                return TerrainName.NormalLand;
            }

            // An empty candidate list leaves id 0, which is passed on to TerrainNameHelper.
            int terrainId = 0;
            if (terrainIds.Count > 0)
            {
                // The first draw from the seed picks the slot; e.g. with ids [4,7,9] a draw of 10
                // gives index 1 and terrain id 7.
                int index = random.GetNext() % terrainIds.Count;
                terrainId = terrainIds[index];
            }

            return TerrainNameHelper.GetTerrain(terrainId);
        }
    }
}
