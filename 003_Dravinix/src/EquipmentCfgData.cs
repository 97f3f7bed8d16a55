/*
 * Loads two equipment tables from one JSON text. "limitSlot" is flattened into slot counts keyed
 * "code_level". "natureProb" is kept as per-key dictionaries mapping EquipmentNature to integer
 * values. GetLimitSlotCnt turns an EquipmentType into its code through EquipmentUtils and returns
 * 0 for combinations that are not configured.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    /// <summary>
    /// 装备基础配置
    /// </summary>
    public class EquipmentCfgData : TextCfgData
    {
        private Dictionary<string, int> _limitSlotDic = new Dictionary<string, int>();

        /// <summary>
        /// Inner keys are parsed as int and cast, so numbers that name no EquipmentNature member
        /// are still stored. The inner dictionaries use EquipmentNatureComparer for lookups.
        /// </summary>
        private Dictionary<string, Dictionary<EquipmentNature,int>> _equipNatureProbDic = new Dictionary<string, Dictionary<EquipmentNature, int>>();

        public override string ConfigFileName
        {
            get
            {
                return "equipmentData_svr";
            }
        }

        protected override void Load(string txt)
        {
            LoadEtc(txt);
        }

        private void LoadEtc(string txt)
        {
            Dictionary<string, object> dictData = Json.Deserialize(txt) as Dictionary<string, object>;
            LoadLimitSlot(dictData);
            LoadNatureProb(dictData);
        }

        private void LoadNatureProb(Dictionary<string, object> dict) {
            _equipNatureProbDic.Clear();
            // The table is cleared before the try block, so on an exception the entries already
            // added stay. LoadLimitSlot instead empties its table when it fails.
            try {
                var totalDict = dict["natureProb"] as Dictionary<string, object>;
                foreach (var item in totalDict) {
                    var iDict = item.Value as Dictionary<string, object>;
                    Dictionary<EquipmentNature, int> tDict = new Dictionary<EquipmentNature, int>(new EquipmentNatureComparer());
                    foreach (var item1 in iDict) {
                        EquipmentNature key = (EquipmentNature)int.Parse(item1.Key);
                        int val = int.Parse(item1.Value.ToString());
                        tDict[key] = val;
                    }
                    _equipNatureProbDic.Add(item.Key, tDict);
                }
            }
            catch (Exception e) {
                UnityEngine.Debug.LogError(e);
            }
        }

        private void LoadLimitSlot(Dictionary<string, object> dict)
        {
            try
            {
                _limitSlotDic.Clear();
                Dictionary<string, object> totalDict = dict["limitSlot"] as Dictionary<string, object>;
                foreach (var item in totalDict)
                {
                    foreach (var item1 in item.Value as Dictionary<string, object>)
                    {
                        // For example, section "X" with entry "3": 2 is stored as "X_3" → 2, and
                        // GetLimitSlotCnt returns it for the type whose code is "X" at level 3.
                        string key = item.Key + "_" + item1.Key;
                        int val = int.Parse(item1.Value.ToString());
                        _limitSlotDic[key] = val;
                    }
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(e);
                _limitSlotDic.Clear();
            }
        }

        public int GetLimitSlotCnt(EquipmentType eType, int level)
        {
            string typeCode = EquipmentUtils.GetEquipmentCode(eType);
            string key = typeCode + "_" + level.ToString();
            int slot = 0;
            // Unknown type or level combinations return 0 slots.
            if (!_limitSlotDic.TryGetValue(key, out slot))
            {
                slot = 0;
            }
            return slot;
        }
    }
}
