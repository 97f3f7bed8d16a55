/*
 * Holds equipment effect data parsed from one JSON text with three sections. "attr" maps an
 * equipment code and effect index to an EquipmentEffect. "attrValue" gives values per code, level,
 * index in level and effect index. "strengthen" gives per-level bonus lists. LoadAttrEffect runs
 * before LoadEquipmentAttrValue because the latter resolves effects through GetEquipmentEffect to
 * record each effect's maximum value. Each section loads in its own try block, so a broken section
 * is logged without stopping the others. CalcTotalEffect combines these lookups to sum the values,
 * plus strengthen bonuses, per effect across a list of equipment keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravinix.MiniJSON;
using UnityEngine;

namespace Dravinix
{
    /// <summary>
    /// 装备属性效果配置数据
    /// </summary>
    public class EquipmentAttrCfgData : TextCfgData
    {

        /// <summary>
        /// Keys take the form "code_level_idxInLevel_effectIdx", joined from the outer "attrValue"
        /// key and its inner key.
        /// </summary>
        private Dictionary<string, float> _attrValueDic = new Dictionary<string, float>();
        /// <summary>
        /// Keys take the form "code_effectIdx".
        /// </summary>
        private Dictionary<string, EquipmentEffect> _effectTypeDic = new Dictionary<string, EquipmentEffect>();

        /// <summary>
        /// Keys take the form "code_level"; each list is read by a 1-based effect index in
        /// GetStrengthenModulus.
        /// </summary>
        private Dictionary<string, List<float>> _strengthenDic = new Dictionary<string, List<float>>();
        /// <summary>
        /// 装备属性效果最大值字典
        /// </summary>
        public readonly Dictionary<EquipmentEffect, float> MaxEffectValueDic = new Dictionary<EquipmentEffect, float>();

        /// <summary>
        /// Maps "code_level_effectIdx" to the highest index in level seen for that effect.
        /// </summary>
        private Dictionary<string, int> maxEffectLevel = new Dictionary<string, int>();

        public override string ConfigFileName
        {
            get
            {
                return "equipmentAttr";
            }
        }

        protected override void Load(string txt)
        {
            LoadAttr(txt);
        }

        private void LoadAttr(string txt)
        {
            Dictionary<string, object> dictData = Json.Deserialize(txt) as Dictionary<string, object>;
            LoadAttrEffect(dictData);
            LoadEquipmentAttrValue(dictData);
            LoadStrengthen(dictData);
        }

        private void LoadStrengthen(Dictionary<string, object> dict)
        {
            try
            {
                _strengthenDic.Clear();
                Dictionary<string, object> totalDict = dict["strengthen"] as Dictionary<string, object>;
                foreach (var item in totalDict)
                {
                    // Each element goes through Convert.ToSingle. A value that is not a list gives
                    // null here and throws, and the catch then empties the whole strengthen table.
                    List<float> listData = (item.Value as List<object>).ConvertAll(Convert.ToSingle).ToList();
                    _strengthenDic[item.Key] = listData;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                _strengthenDic.Clear();
            }
        }

        private void LoadEquipmentAttrValue(Dictionary<string, object> dict)
        {
            try
            {
                maxEffectLevel.Clear();
                _attrValueDic.Clear();
                MaxEffectValueDic.Clear();
                Dictionary<string, object> totalDict = dict["attrValue"] as Dictionary<string, object>;
                foreach (var item in totalDict)
                {
                    // For example, outer key "X_3" with inner entry "2_1" stores its value under
                    // "X_3_2_1" and raises maxEffectLevel["X_3_1"] to at least 2.
                    string[] tempArr = item.Key.Split('_');
                    string code = tempArr[0];
                    int equipLevel = int.Parse(tempArr[1]);
                    foreach (var item1 in item.Value as Dictionary<string, object>)
                    {
                        string key = item.Key + "_" + item1.Key;
                        float value = float.Parse(item1.Value.ToString());
                        string[] tmp1 = item1.Key.Split('_');

                        _attrValueDic[key] = value;

                        int tmpLevel = int.Parse(tmp1[0]);
                        int effectIdx = int.Parse(tmp1[1]);
                        string key1 = code + "_" + equipLevel.ToString() + "_" + effectIdx.ToString();
                        int tmpLevel1;
                        maxEffectLevel.TryGetValue(key1, out tmpLevel1);
                        // TryGetValue yields 0 for a new key, so the first entry always sets it.
                        maxEffectLevel[key1] = Mathf.Max(tmpLevel, tmpLevel1);

                        // An effect index missing from "attr" resolves to EquipmentEffect.Empty
                        // with a logged error, so its value is still counted under Empty.
                        EquipmentEffect efe = GetEquipmentEffect(code, effectIdx);
                        float tempEffectV;
                        MaxEffectValueDic.TryGetValue(efe, out tempEffectV);
                        // The comparison starts from 0 for an unseen effect, so only positive
                        // values are recorded, and an effect whose values are all zero or below
                        // gets no entry.
                        if (value > tempEffectV)
                        {
                            MaxEffectValueDic[efe] = value;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Only the value table is cleared here; maxEffectLevel and MaxEffectValueDic keep
                // whatever was parsed before the exception.
                Debug.LogError(e);
                _attrValueDic.Clear();
            }
        }

        private void LoadAttrEffect(Dictionary<string, object> dict)
        {
            try
            {
                _effectTypeDic.Clear();

                Dictionary<string, object> effectDict = dict["attr"] as Dictionary<string, object>;
                foreach (var item in effectDict)
                {
                    foreach (var item1 in item.Value as Dictionary<string, object>)
                    {
                        string key = item.Key + "_" + item1.Key;
                        // Enum.Parse accepts an enum member name or a numeric string. Any other
                        // text throws, and the catch empties the whole effect table.
                        EquipmentEffect ef = (EquipmentEffect)Enum.Parse(typeof(EquipmentEffect), item1.Value.ToString());
                        _effectTypeDic[key] = ef;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                _effectTypeDic.Clear();
            }
        }

        public float GetEquipmentAttrValue(string code, int level, int idxInLevel, int effectIdx)
        {
            float result;
            // Missing combinations return 0.
            string key = code + "_" + level.ToString() + "_" + idxInLevel.ToString() + "_" + effectIdx.ToString();
            if (!_attrValueDic.TryGetValue(key, out result))
            {
                result = 0;
            }
            return result;
        }

        public EquipmentEffect GetEquipmentEffect(EquipmentType equipType, int equipEffectIdx)
        {
            string equipCode = EquipmentUtils.GetEquipmentCode(equipType);
            return GetEquipmentEffect(equipCode, equipEffectIdx);
        }

        public EquipmentEffect GetEquipmentEffect(string code, int equipEffectIdx)
        {
            string key = code + "_" + equipEffectIdx.ToString();
            EquipmentEffect ef;
            if (!_effectTypeDic.TryGetValue(key, out ef))
            {
                ef = EquipmentEffect.Empty;
                Debug.LogError("无效参数" + key);
            }
            return ef;
        }

        public int GetEquipmentMaxEffectLevel(string code, int equipLevel, int equipEffectIdx)
        {
            int maxLevel;
            string key1 = code + "_" + equipLevel.ToString() + "_" + equipEffectIdx.ToString();
            maxEffectLevel.TryGetValue(key1, out maxLevel);
            // A missing or non-positive entry returns 1, so callers always get at least 1.
            if (maxLevel <= 0)
            {
                return 1;
            }
            return maxLevel;
        }

        public Dictionary<EquipmentEffect, float> CalcTotalEffect(IEnumerable<string> equipmentList, IList<string> strengthenList)
        {
            // A new dictionary is built on every call using EquipmentEffectComparer, so results
            // are never shared between callers.
            Dictionary<EquipmentEffect, float> _totalEffectDic = new Dictionary<EquipmentEffect, float>(new EquipmentEffectComparer());
            if (equipmentList != null)
            {
                foreach (var item in equipmentList)
                {
                    var equipmentRecordIndexDetail = EquipmentRecordIndexDetail.DissectToDetail(item);
                    var effectTypeKey = GetEquipmentEffect(equipmentRecordIndexDetail.code, equipmentRecordIndexDetail.effectIdx);
                    float finalValueV = GetEquipmentAttrValue(equipmentRecordIndexDetail.code, equipmentRecordIndexDetail.level, equipmentRecordIndexDetail.idxInLevel, equipmentRecordIndexDetail.effectIdx);
                    var strengthenValue = GetStrengthenModulus(equipmentRecordIndexDetail.code
                        , equipmentRecordIndexDetail.level, equipmentRecordIndexDetail.effectIdx);
                    // The strengthen bonus applies only to keys also present in strengthenList. A
                    // key listed twice in equipmentList is counted twice.
                    if (strengthenList != null && strengthenList.Contains(item))
                    {
                        finalValueV += strengthenValue;
                    }
                    float totalValue;
                    if (_totalEffectDic.TryGetValue(effectTypeKey, out totalValue))
                    {
                        // For example, two entries with the same effect and values 5 and 3, where
                        // the second is strengthened by 2, total 10.
                        _totalEffectDic[effectTypeKey] = finalValueV + totalValue;
                    }
                    else
                    {
                        _totalEffectDic[effectTypeKey] = finalValueV;
                    }
                }
            }
            return _totalEffectDic;
        }


        public float GetStrengthenModulus(string code, int level, int effectIdx)
        {
            string key = code + "_" + level.ToString();
            if (!_strengthenDic.ContainsKey(key))
            {
                return 0f;
            }
            List<float> listData = _strengthenDic[key];
            // effectIdx is 1-based, so 1 reads listData[0]. A value above the list length returns
            // 0, while 0 or a negative value throws ArgumentOutOfRangeException.
            if (effectIdx > listData.Count)
            {
                return 0f;
            }
            return listData[effectIdx - 1];
        }
    }
}
