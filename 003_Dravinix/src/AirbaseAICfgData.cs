/*
 * Holds per-AI airbase opponents. Load reads two files by name: a template file that maps template
 * ids to slot lists, then a player file listing AI records. Each record becomes an AirbaseAIConfig
 * holding level, score, names, attack and defense plane ids, facility levels, and the slot list
 * from its template. Configs are stored by AiId, and an unknown id yields an empty default config.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Dravinix.MiniJSON;

namespace Dravinix
{
    public struct AirbaseAIConfig
    {
        public int Level { get; set; }
        public int Score { get; set; }
        public List<string> DefensePlaneIds { get; set; }
        public List<string> AttackPlanes { get; set; }

        /// <summary>
        /// Picks CName or GName depending on GameConfigExtensions.IsChinaRegion.
        /// </summary>
        public string AIName => Dravinix.GameConfigExtensions.IsChinaRegion() ? CName : GName;

        public string CName { get; set; }

        public string GName { get; set; }

        public Dictionary<int, int> Facility;

        public List<int> SlotData;

        public int GetLevel(int facilityId)
        {
            int value = 0;

            // A facility absent from the record has level 0.
            if (!Facility.TryGetValue(facilityId, out value))
            {
                return 0;
            }
            return value;
        }

        public int GetCenterLevel()
        {
            return GetLevel(1010101);
        }

        public int GetSlot(ref int index)
        {
            if (SlotData == null)
            {
                return 0;
            }

            // Clamps index into range and writes it back through ref. For example, with 3 slots an
            // index of 5 becomes 2 and returns the last slot.
            index = Mathf.Clamp(index, 0, SlotData.Count - 1);
            return SlotData[index];
        }

        /// <summary>
        /// Turns each defense id into the PlaneCode of its row in the full-attribute config.
        /// </summary>
        public List<string> GetDefensePlanes()
        {
            var list = new List<string>();
            var defensePlaneIds = DefensePlaneIds;
            if (defensePlaneIds != null && defensePlaneIds.Count > 0)
            {
                foreach (var defensePlaneId in DefensePlaneIds)
                {
                    var attr = CfgDataCollection.GetAIPlaneFullAttrCfgData().GetAttr(defensePlaneId);
                    list.Add(attr.PlaneCode);
                }
            }
            return list;
        }
    }

    public class AirbaseAICfgData : TextCfgData
    {
        private string airBaseAIPlayerContext = "";

        private readonly Dictionary<int, AirbaseAIConfig> Configs = new Dictionary<int, AirbaseAIConfig>();

        public override string ConfigFileName => "airBaseAIPlayer";

        public override bool IsRelativeToFile(string fileName)
        {
            return fileName == "airBaseAIPlayer" || fileName == "airbaseAITemplate";
        }

        /// <summary>
        /// The content argument is unused; both files are read by name.
        /// </summary>
        protected override void Load(string cfgDataContent)
        {
            LoadConfigs();
        }

        private void LoadConfigs()
        {
            Configs.Clear();

            // Templates are loaded first so that BaseTmpId can be resolved while the records are
            // read.
            var listTmp = new Dictionary<int, List<int>>();
            var tmpJson = ConfigDataHelper.ReadFileContent("airbaseAITemplate", true);
            LoadTemplateData(tmpJson, listTmp);
            var json = ConfigDataHelper.ReadFileContent("airBaseAIPlayer", true);
            var list = Json.Deserialize<List<object>>(json);
            foreach (var d in list)
            {
                var data = d as Dictionary<string, object>;
                if (data != null)
                {
                    var config = new AirbaseAIConfig();
                    config.Facility = new Dictionary<int, int>();

                    int aiId = 0;
                    foreach (var kv_data in data)
                    {
                        switch (kv_data.Key)
                        {
                            case "AiId":
                                int.TryParse(kv_data.Value.ToString(), out aiId);
                                break;
                            case "AttackPlanes":
                                var id_list = kv_data.Value as List<object>;
                                config.AttackPlanes = id_list?.ConvertAll(x => x.ToString());
                                break;
                            case "DefenseAiIds":
                                var defense_id_list = kv_data.Value as List<object>;
                                config.DefensePlaneIds = defense_id_list?.ConvertAll(x => x.ToString());
                                break;
                            case "BaseTmpId":
                                int tmpId = int.Parse(kv_data.Value.ToString());
                                List<int> slot;
                                // An unknown template id leaves SlotData null, and GetSlot then
                                // returns 0.
                                if (!listTmp.TryGetValue(tmpId, out slot))
                                {
                                    break;
                                }
                                config.SlotData = slot;
                                break;
                            case "Level":
                                config.Level = int.Parse(kv_data.Value.ToString());
                                break;
                            case "Score":
                                config.Score = int.Parse(kv_data.Value.ToString());
                                break;
                            case "CName":
                                config.CName = kv_data.Value.ToString();
                                break;
                            case "GName":
                                config.GName = kv_data.Value.ToString();
                                break;
                            default:
                                int key;
                                // Any other key that is an integer is a facility id. Only positive
                                // levels are stored, so a 0 value reads back as 0 through GetLevel
                                // anyway.
                                if (int.TryParse(kv_data.Key, out key))
                                {
                                    int value = Convert.ToInt32(kv_data.Value);
                                    if (value > 0)
                                    {
                                        config.Facility[key] = value;
                                    }
                                }
                                break;
                        }

                        // AirbaseAIConfig is a struct, so this stores a copy after every key. The
                        // copy stored after the record's last key is the complete one.
                        Configs[aiId] = config;
                    }
                }
            }
        }

        /// <summary>
        /// Each key is parsed as an integer template id. An entry whose value is not a list is
        /// skipped, and a non-numeric key throws.
        /// </summary>
        private void LoadTemplateData(string json, Dictionary<int, List<int>> fillData)
        {
            var dic = Json.Deserialize<Dictionary<string, object>>(json);
            if (dic != null)
            {
                var dic_tmp = dic;
                foreach (var d in dic_tmp)
                {
                    var key = int.Parse(d.Key);
                    var value = new List<int>();
                    var list = d.Value as List<object>;
                    if (list != null)
                    {
                        foreach (var o in list)
                        {
                            var v = Convert.ToInt32(o);
                            value.Add(v);
                        }
                        fillData[key] = value;
                    }
                }
            }
        }

        /// <summary>
        /// Unknown ids get a default struct with zero level and score and null lists.
        /// </summary>
        public AirbaseAIConfig GetAirbaseAIConfig(int aiId)
        {
            AirbaseAIConfig config;

            if (!Configs.TryGetValue(aiId, out config))
            {
                return new AirbaseAIConfig();
            }

            return config;
        }
    }
}
