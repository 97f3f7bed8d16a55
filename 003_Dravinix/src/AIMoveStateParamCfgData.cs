/*
 * Loads AI movement-state settings from three named JSON files, then picks a movement state at
 * random for a given situation. Load reads all three files itself: the per-state parameters, the
 * per-state weights indexed by grade, and three tables keyed by AI level. GetParamFrom filters the
 * loaded parameters by an optional allow list and deny list, and by height, distance and area. It
 * then draws one survivor with probability proportional to its grade weight. Straight is the
 * fallback when nothing is drawn. The public getters read only this loaded state, so Load must run
 * before any of them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class AIMoveStateParamCfgData : TextCfgData
    {
        /// <summary>
        /// Maps each state to its weight list; the list is indexed by grade minus one, so grade 1
        /// reads element 0.
        /// </summary>
        private Dictionary<AIMoveStateType, List<float>> _stateWeightDic
            = new Dictionary<AIMoveStateType, List<float>>(new AIMoveStateTypeComparer());
        /// <summary>
        /// Per-AI-level tables filled by LoadAiEtcParam; their getters substitute a default for any
        /// level that is absent.
        /// </summary>
        private Dictionary<int, float> _aiKeepSameDirProb = new Dictionary<int, float>();
        private Dictionary<int, float> _aiSustainScaleDic = new Dictionary<int, float>();
        private Dictionary<int, float> _aiAdaptiveDiffDic = new Dictionary<int, float>();
        /// <summary>
        /// Filled in parallel by LoadMoveStateParam, so the entry at index i of
        /// _allMoveStateTypeList is the msType of _moveParamList[i].
        /// </summary>
        private AIMoveStateParam[] _moveParamList;
        private AIMoveStateType[] _allMoveStateTypeList;

        public override string ConfigFileName => "";

        /// <summary>
        /// Claims the three files that Load reads by name.
        /// </summary>
        public override bool IsRelativeToFile(string fileName)
        {
            return fileName == "aiMoveStateWeight"
                   || fileName == "aiMoveStateParam"
                   || fileName == "aiEtcParam";
        }

        /// <summary>
        /// The txt argument is unused; each step reads and parses its own file.
        /// </summary>
        protected override void Load(string txt)
        {
            LoadMoveStateParam();
            LoadMoveStateWeight();
            LoadAiEtcParam();
        }

        private void LoadMoveStateWeight()
        {
            // Cleared first so that states removed from the file do not survive a reload.
            _stateWeightDic.Clear();

            string json = ConfigDataHelper.ReadFileContent("aiMoveStateWeight", true);
            var dic = Json.Deserialize(json) as Dictionary<string, object>;
            foreach (var keyValue in dic)
            {
                var stateType = (AIMoveStateType)Enum.Parse(typeof(AIMoveStateType), keyValue.Key);
                string valuestr = keyValue.Value.ToString();
                List<float> valueList = new List<float>();
                // A value such as "10_20_30" becomes [10, 20, 30], so grade 2 gets weight 20.
                foreach (var value in valuestr.Split('_'))
                {
                    // There is no try here, so a bad number or unknown state name throws out of
                    // Load.
                    valueList.Add(float.Parse(value, CultureInfo.InvariantCulture));
                }
                _stateWeightDic[stateType] = valueList;
            }
        }

        private void LoadMoveStateParam()
        {
            #region 读取原数据

            string json = ConfigDataHelper.ReadFileContent("aiMoveStateParam", true);
            var dic = Json.Deserialize(json) as Dictionary<string, object>;
            // Both arrays are sized to the number of top-level entries, and i fills them in
            // dictionary enumeration order.
            _moveParamList = CfgDataUtils.NewArrayIfNullOrLengthNotEqual(_moveParamList, dic.Count);
            _allMoveStateTypeList = CfgDataUtils.NewArrayIfNullOrLengthNotEqual(_allMoveStateTypeList, dic.Count);

            int i = 0;
            foreach (var keyValue in dic)
            {
                var stateType = (AIMoveStateType)Enum.Parse(typeof(AIMoveStateType), keyValue.Key);
                var dic2 = keyValue.Value as Dictionary<string, object>;
                var moveParam = new AIMoveStateParam();
                moveParam.msType = stateType;

                foreach (var keyValue2 in dic2)
                {
                    var childKey = keyValue2.Key;
                    var childValueStr = keyValue2.Value.ToString();
                    string[] childValueStrArray = null;
                    switch (childKey)
                    {
                        case "minHeight"://int|float||MinValue
                            // Through ParseFloat, text that is neither a number nor "max"/"min"
                            // sets lower bounds to float.MinValue and upper bounds to
                            // float.MaxValue, which leaves that side of the range open.
                            moveParam.minHeight = ParseFloat(childValueStr, float.MinValue);
                            break;
                        case "maxHeight":
                            moveParam.maxHeight = ParseFloat(childValueStr, float.MaxValue);
                            break;
                        case "minDis":
                            moveParam.minDis = ParseFloat(childValueStr, float.MinValue);
                            break;
                        case "maxDis":
                            moveParam.maxDis = ParseFloat(childValueStr, float.MaxValue);
                            break;
                        case "area":
                            // A comma list such as "1,3" becomes [1, 3]; a part that is not an
                            // integer throws.
                            childValueStrArray = childValueStr.Split(',');
                            moveParam.area = new int[childValueStrArray.Length];
                            for (int j = 0; j < childValueStrArray.Length; j++)
                            {
                                moveParam.area[j] = int.Parse(childValueStrArray[j]);
                            }
                            break;
                        case "rotFlag":
                            moveParam.rotFlag = int.Parse(childValueStr);
                            break;
                        case "relFlag":
                            moveParam.relFlag = int.Parse(childValueStr);
                            break;
                        case "rotAtFwd":
                            moveParam.rotAtFwd = DataUtil.ParseVector3(childValueStr); ;
                            break;
                        case "rotAtBak":
                            moveParam.rotAtBak = DataUtil.ParseVector3(childValueStr); ;
                            break;
                        case "speedScale":
                            // Unparseable scale text falls back to 1.
                            moveParam.speedScale = ParseFloat(childValueStr, 1);
                            break;
                        case "agilityScale":
                            moveParam.agilityScale = ParseFloat(childValueStr, 1);
                            break;
                        case "sustain":
                            childValueStrArray = childValueStr.Split(',');
                            moveParam.sustains = new float[childValueStrArray.Length];
                            for (int j = 0; j < childValueStrArray.Length; j++)
                            {
                                moveParam.sustains[j] = float.Parse(childValueStrArray[j], CultureInfo.InvariantCulture);
                            }
                            break;
                        case "disFlag":
                            moveParam.disFlag = int.Parse(childValueStr);
                            break;
                        case "trend":
                            moveParam.trend = int.Parse(childValueStr);
                            break;
                        case "symState":
                            // A name that is not an AIMoveStateType member falls back to the
                            // enum's default value instead of throwing.
                            if (Enum.IsDefined(typeof(AIMoveStateType), childValueStr))
                            {
                                moveParam.symStateType = (AIMoveStateType)Enum.Parse(typeof(AIMoveStateType), childValueStr);
                            }
                            else
                            {
                                moveParam.symStateType = default(AIMoveStateType);
                            }
                            break;
                        case "keepTrend":
                            // Only the integer 1 gives true; any other integer gives false, and
                            // non-integer text throws.
                            moveParam.keepTrend = int.Parse(childValueStr) == 1;
                            break;
                        case "dirFlag":
                            moveParam.dirFlag = int.Parse(childValueStr);
                            break;
                        // Unknown keys are ignored, so the matching fields keep whatever
                        // AIMoveStateParam starts with.
                        default:
                            break;
                    }
                }

                _moveParamList[i] = moveParam;
                _allMoveStateTypeList[i] = stateType;
                i++;
            }
            #endregion
        }

        private void LoadAiEtcParam()
        {
            _aiKeepSameDirProb.Clear();
            _aiSustainScaleDic.Clear();
            _aiAdaptiveDiffDic.Clear();

            // Any failure, including a missing section name or a bad number, is logged, and all
            // three tables are emptied so every getter returns its default.
            try
            {
                string json = ConfigDataHelper.ReadFileContent("aiEtcParam", true);
                var dic = Json.Deserialize(json) as Dictionary<string, object>;
                if (dic != null)
                {
                    // Indexing by a section name throws KeyNotFoundException when the section is
                    // absent, which the catch below handles.
                    var sameDirProbDic = dic["keepDirProb"] as Dictionary<string, object>;

                    foreach (var keyValue in sameDirProbDic)
                    {
                        _aiKeepSameDirProb[int.Parse(keyValue.Key)] = float.Parse(keyValue.Value.ToString());
                    }

                    var sustainScaleDic = dic["sustainScale"] as Dictionary<string, object>;
                    foreach (var keyValue in sustainScaleDic)
                    {
                        _aiSustainScaleDic[int.Parse(keyValue.Key)] = float.Parse(keyValue.Value.ToString());
                    }

                    var adaptiveDiffDic = dic["adaptiveDiff"] as Dictionary<string, object>;
                    foreach (var keyValue in adaptiveDiffDic)
                    {
                        _aiAdaptiveDiffDic[int.Parse(keyValue.Key)] = float.Parse(keyValue.Value.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);

                _aiKeepSameDirProb.Clear();
                _aiSustainScaleDic.Clear();
                _aiAdaptiveDiffDic.Clear();
            }
        }

        /// <summary>
        /// Draws from every loaded state.
        /// </summary>
        public AIMoveStateParam GetParam(int grade, float sqrtDis, int area, float height)
        {
            return GetParamFrom(this._allMoveStateTypeList, null, grade, sqrtDis, area, height);
        }

        /// <summary>
        /// Draws only from states named in fromList.
        /// </summary>
        public AIMoveStateParam GetParamWithin(List<AIMoveStateType> fromList,
            int grade, float sqrtDis, int area, float height)
        {
            return GetParamFrom(fromList, null, grade, sqrtDis, area, height);
        }

        /// <summary>
        /// Draws from every loaded state except those in ignoreList.
        /// </summary>
        public AIMoveStateParam GetParamWithout(List<AIMoveStateType> ignoreList,
            int grade, float sqrtDis, int area, float height)
        {
            return GetParamFrom(this._allMoveStateTypeList, ignoreList, grade, sqrtDis, area, height);
        }

        /// <summary>
        /// Builds parallel lists of candidates and weights, then makes one weighted draw. An empty
        /// candidate list, or an all-zero total weight where Random.Range(0, 0) &lt; 0 is false,
        /// leads to the Straight fallback.
        /// </summary>
        private AIMoveStateParam GetParamFrom(IList<AIMoveStateType> fromList, List<AIMoveStateType> ignoreList,
            int grade, float sqrtDis, int area, float height)
        {
            AIMoveStateParam param = null;
            float totalWight = 0f;
            var weightList = new List<float>();
            var itemList = new List<AIMoveStateParam>();

            for (int i = 0; i < _moveParamList.Length; i++)
            {
                var pararm = _moveParamList[i];
                // A null fromList means no allow-list restriction, and a null ignoreList excludes
                // nothing.
                if (fromList == null || IsContains(fromList, pararm.msType))
                {
                    if (ignoreList == null || !IsContains(ignoreList, pararm.msType))
                    {
                        if (pararm.IsInValidHeight(height)
                            && pararm.IsInValidDis(sqrtDis)
                            && pararm.IsInValidArea(area))
                        {
                            itemList.Add(pararm);
                            // A candidate whose weight is 0 for this grade is listed but can never
                            // win the draw.
                            float weight = GetWeightValue(pararm.msType, grade);
                            totalWight += weight;
                            weightList.Add(weight);
                        }
                    }
                }
            }

            // Each step rolls within the weight still left. With weights [2, 3, 5], the first item
            // wins when Range(0, 10) < 2, which is 20%. Otherwise the total drops to 8, and the
            // second wins 80% × 3/8 = 30%.
            for (int i = 0; i < itemList.Count; i++)
            {
                var w = weightList[i];
                if (UnityEngine.Random.Range(0, totalWight) < w)
                {
                    param = itemList[i];
                    break;
                }
                else
                {
                    totalWight -= w;
                }
            }

            // If Straight was not loaded either, the result is null.
            if (param == null)
            {
                param = GetParam(AIMoveStateType.Straight);
            }

            return param;
        }

        /// <summary>
        /// Linear search that returns the first parameter with this type in load order, or null
        /// when there is none.
        /// </summary>
        public AIMoveStateParam GetParam(AIMoveStateType stateType)
        {
            AIMoveStateParam param = null;

            int len = _moveParamList.Length;
            for (int i = 0; i < len; i++)
            {
                var pararm = _moveParamList[i];
                if (pararm.msType == stateType)
                {
                    param = pararm;

                    break;
                }
            }

            return param;
        }

        /// <summary>
        /// Linear membership test; a null list contains nothing.
        /// </summary>
        private static bool IsContains(IList<AIMoveStateType> list, AIMoveStateType value)
        {
            if (list == null)
            {
                return false;
            }

            foreach (var p in list)
            {
                if (value == p)
                {
                    return true;
                }
            }

            return false;
        }

        private List<float> GetWeightList(AIMoveStateType moveStateType)
        {
            List<float> weightList = null;
            _stateWeightDic.TryGetValue(moveStateType, out weightList);

            return weightList;
        }

        /// <summary>
        /// grade counts from 1. A list shorter than grade gives weight 0; for example, 3 weights
        /// with grade 4 gives 0.
        /// </summary>
        private float GetWeightValue(List<float> wightList, int grade)
        {
            if (wightList == null || wightList.Count < grade)
            {
                return 0f;
            }

            return wightList[grade - 1];
        }

        private float GetWeightValue(AIMoveStateType moveStateType, int grade)
        {
            var wightList = GetWeightList(moveStateType);

            return GetWeightValue(wightList, grade);
        }

        public float GetAiKeepDirProb(int aiLevel)
        {
            // Levels missing from aiEtcParam get 0.5.
            float res = 0.5f;
            if (!_aiKeepSameDirProb.TryGetValue(aiLevel, out res))
            {
                res = 0.5f;
            }

            return res;
        }

        public float GetAiSustainScale(int aiLevel)
        {
            // Levels missing from aiEtcParam get a scale of 1.
            float res = 1.0f;
            if (!_aiSustainScaleDic.TryGetValue(aiLevel, out res))
            {
                res = 1;
            }
            return res;
        }

        public float GetAiAdaptiveDiff(int aiLevel)
        {
            // Levels missing from aiEtcParam get 0.
            float res;
            if (!_aiAdaptiveDiffDic.TryGetValue(aiLevel, out res))
            {
                return 0;
            }

            return res;
        }

        /// <summary>
        /// Parses with the invariant culture, so "2.5" gives 2.5. "MAX" or "min", in any case, give
        /// float.MaxValue or float.MinValue, and any other text such as "abc" gives defaultVal.
        /// </summary>
        private float ParseFloat(string valueStr, float defaultVal)
        {
            float res = 0;
            if (!float.TryParse(valueStr, NumberStyles.Float, CultureInfo.InvariantCulture, out res))
            {
                if (String.Compare(valueStr, "max", true) == 0)
                {
                    res = float.MaxValue;
                }
                else if (String.Compare(valueStr, "min", true) == 0)
                {
                    res = float.MinValue;
                }
                else
                {
                    res = defaultVal;
                }
            }
            return res;
        }
    }
}
