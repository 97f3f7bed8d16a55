/*
 * Loads the planeScore JSON into lookup tables for plane scoring: a value range with a fix for
 * each score type, the attribute ranges and factors for each score type, character factors by
 * level, and character limits by category. Each Load clears and refills the tables, parsing keys
 * as enum names and range values as comma-separated floats. The getters index the tables directly,
 * except for the character limit, which is reached by plane code through the plane info config.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class PlaneScoreItem
    {
        public PlaneScoreType ScoreType { get; set; }
        public float LowerLimit { get; set; }
        public float UpperLimit { get; set; }
        public float ScoreFix { get; set; }
    }

    public class PlaneScoreAttrItem
    {
        public PlaneAttrType AttrType { get; set; }
        public bool IsCore { get; set; }
        public float LowerLimit { get; set; }
        public float UpperLimit { get; set; }
        public float Factor { get; set; }
    }

    public class PlaneScoreCfgData : TextCfgData
    {
        private readonly Dictionary<PlaneScoreType, PlaneScoreItem> _scoreItemDic = new Dictionary<PlaneScoreType, PlaneScoreItem>();
        private readonly Dictionary<PlaneScoreType, PlaneScoreAttrItem[]> _attrDataDic = new Dictionary<PlaneScoreType, PlaneScoreAttrItem[]>();
        private readonly Dictionary<int, float> _characterDic = new Dictionary<int, float>();
        private readonly Dictionary<PlaneCategory, float> _characterLimitDic = new Dictionary<PlaneCategory, float>();
        /// <summary>
        /// Attributes in this array get IsCore set when the attr table is parsed.
        /// </summary>
        private readonly PlaneAttrType[] _coreAttrs = { PlaneAttrType.SPEED, PlaneAttrType.RESISTANCE, PlaneAttrType.FIREPOWER, PlaneAttrType.HIT_RATE };



        public override string ConfigFileName { get { return "planeScore"; } }
        protected override void Load(string json)
        {
            Dictionary<string, object> data = (Dictionary<string, object>)Json.Deserialize(json);

            _scoreItemDic.Clear();
            foreach (KeyValuePair<string, object> pair in (Dictionary<string, object>)DataUtil.TryGetDictionary(data, "score"))
            {
                // float.Parse uses the invariant culture, so a locale with a comma decimal separator
                // does not break these comma-separated ranges.
                var rangeData = ((string)pair.Value).Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                var type = (PlaneScoreType)Enum.Parse(typeof(PlaneScoreType), pair.Key);
                // A value "a,b,c" becomes LowerLimit a, UpperLimit b and ScoreFix c.
                _scoreItemDic[type] = new PlaneScoreItem { LowerLimit = rangeData[0], UpperLimit = rangeData[1], ScoreFix = rangeData[2] };
            }

            _attrDataDic.Clear();
            foreach (KeyValuePair<string, object> pair in (Dictionary<string, object>)DataUtil.TryGetDictionary(data, "attr"))
            {
                var type = (PlaneScoreType)Enum.Parse(typeof(PlaneScoreType), pair.Key);
                var tmpDic = (Dictionary<string, object>)pair.Value;
                // One item per attribute entry, in the order the JSON object enumerates them.
                var attrDataArr = new PlaneScoreAttrItem[tmpDic.Count];
                int index = 0;
                foreach (KeyValuePair<string, object> tmpPair in tmpDic)
                {
                    var attrType = (PlaneAttrType)Enum.Parse(typeof(PlaneAttrType), tmpPair.Key);
                    var rangeData = ((string)tmpPair.Value).Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                    attrDataArr[index] = new PlaneScoreAttrItem { AttrType = attrType, IsCore = IsCoreAttr(attrType), LowerLimit = rangeData[0], UpperLimit = rangeData[1], Factor = rangeData[2] };
                    index++;
                }
                _attrDataDic[type] = attrDataArr;
            }

            _characterLimitDic.Clear();
            foreach (KeyValuePair<string, object> pair in (Dictionary<string, object>)DataUtil.TryGetDictionary(data, "characterLimit"))
            {
                // Stored as four times the configured value, e.g. 25 becomes 100.
                _characterLimitDic[(PlaneCategory)Enum.Parse(typeof(PlaneCategory), pair.Key)] = 4f * Convert.ToSingle(pair.Value);
            }

            _characterDic.Clear();
            foreach (KeyValuePair<string, object> pair in (Dictionary<string, object>)DataUtil.TryGetDictionary(data, "character"))
            {
                // Keys are character levels written as integer strings.
                _characterDic[int.Parse(pair.Key)] = Convert.ToSingle(pair.Value);
            }
        }

        /// <summary>
        /// The indexer lookups here and in GetCharacterFactor and GetScoreItem throw
        /// KeyNotFoundException for types or levels that are not in the data.
        /// </summary>
        public PlaneScoreAttrItem[] GetAttrDataArr(PlaneScoreType scoreType)
        {
            return _attrDataDic[scoreType];
        }

        private bool IsCoreAttr(PlaneAttrType attrType)
        {
            return _coreAttrs.Contains(attrType);
        }

        public float GetCharacterFactor(int characterLevel)
        {
            return _characterDic[characterLevel];
        }

        /// <summary>
        /// 返回飞机的角色评分区间的最高得分（用作计算百分比）
        /// </summary>
        /// <param name="planeCode"></param>
        /// <returns></returns>
        public float GetMaxCharacterScoreRatio(string planeCode)
        {
            var category = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(planeCode);
            float ratio;
            // TryGetValue leaves ratio at 0 when the category has no entry, e.g. for an unknown
            // plane code whose cast category -1 has no entry.
            _characterLimitDic.TryGetValue(category, out ratio);
            return ratio;
        }

        public PlaneScoreItem GetScoreItem(PlaneScoreType type)
        {
            return _scoreItemDic[type];
        }
    }
}
