/*
 * Loads per-scene unit positions and angles from JSON into a flat dictionary keyed "scene_key".
 * Each value string holds two Vector3 texts separated by '&'. GetUnitCoord builds the key from a
 * TerrainName, a SpecificType and an index. When that key is absent, it logs an error and returns
 * a coordinate 1000 units above the origin with a zero angle.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;
using UnityEngine;

namespace Dravinix
{
    /// <summary>
    /// 其他单位坐标参数配置数据
    /// </summary>
    public class EtcUnitCoordCfgData : TextCfgData
    {

        private Dictionary<string, Coord> coordDic = new Dictionary<string, Coord>();

        /// <summary>
        /// Returns the live dictionary, not a copy, so changes made by callers alter later lookups.
        /// </summary>
        public Dictionary<string, Coord> CoordDic
        {
            get 
            { 
                return coordDic; 
            }
        }

        public override string ConfigFileName
        {
            get
            {
                return "etcUnitCoord";
            }
        }

        protected override void Load(string txt)
        {
            try
            {
                // Cleared first; an exception partway through is only logged and leaves the
                // entries read so far.
                coordDic.Clear();

                Dictionary<string, object> dictData = Json.Deserialize(txt) as Dictionary<string, object>;
                foreach (var item in dictData)
                {
                    string scene = item.Key;
                    var dict1 = item.Value as Dictionary<string, object>;
                    foreach (var item1 in dict1)
                    {
                        string keyPair = item1.Key;
                        // The first part is the position and the second the angle; a value without
                        // '&' throws IndexOutOfRangeException and stops the load.
                        string[] valueStrings = item1.Value.ToString().Split('&');
                        Coord data = default(Coord);
                        data.Position = DataUtil.ParseVector3(valueStrings[0]);
                        data.Angle = DataUtil.ParseVector3(valueStrings[1]);
                        // For example, scene "S" with key "T_2" is stored as "S_T_2", which
                        // matches GetUnitCoord for enum values named S and T with index 2, since
                        // enum ToString gives member names.
                        coordDic[scene + "_" + keyPair] = data;
                    }
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(e);
            }
        }

        public Coord GetUnitCoord(TerrainName scene, SpecificType specType, int idx)
        {
            string key = scene.ToString() + "_" + specType.ToString() + "_" + idx.ToString();
            Coord tempCoord;
            if (!coordDic.TryGetValue(key, out tempCoord))
            {
                tempCoord.Position = Vector3.up * 1000;
                tempCoord.Angle = Vector3.zero;
                Debug.LogError(key + "   未配置.");
            }
            return tempCoord;
        }
    }
}
