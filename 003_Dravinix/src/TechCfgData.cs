/*
 * Combines five JSON files (techMaxLev, techPath, techExp, techPrice, techEtc) into tech tables,
 * most of them split by plane nature. Load ignores its argument and rereads all five through
 * ConfigDataHelper in a fixed order, and each loader clears its own tables first. Price and exp
 * tables are keyed by nature, then by "pos_level". GetTechPrice and GetTechExp look up a plane's
 * nature and price scale in the plane etc config, derive a value, and cache it under
 * "planeCode_pos_level". Path data lists prerequisite positions and the highest position, and etc
 * data gives the icon and name for each position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix.MiniJSON;

namespace Dravinix
{
    /// <summary>
    /// 价格 
    /// </summary>
    public class TechPrice
    {
        /// <summary>
        /// Each entry is one resource cost parsed by ResCost.FromString; ToString serializes this
        /// list with MiniJSON.
        /// </summary>
        public List<ResCost> costList = new List<ResCost>();

        public override string ToString () {
            return string.Format ("[TechPrice: costList={0}]", Json.Serialize (costList));
        }
    }

    public class TechCfgData : TextCfgData
    {
        /// <summary>
        /// cfgDataContent is not used; all data comes from the five files listed in
        /// IsRelativeToFile, each read directly.
        /// </summary>
        protected override void Load(string cfgDataContent) {
            LoadConfig();
        }
        //key: nature
        private Dictionary<PlaneNature, Dictionary<string, TechPrice>> priceDataDic = new Dictionary<PlaneNature, Dictionary<string, TechPrice>>();

        /// <summary>
        /// Cache of plane-scaled prices keyed "planeCode_pos_level", filled lazily by GetTechPrice.
        /// LoadPrice empties it, so a reload drops scaled values built from old data.
        /// </summary>
        private Dictionary<string, TechPrice> planeTechPriceDic = new Dictionary<string, TechPrice>();
        /// <summary>
        /// Unscaled exp per nature, keyed "pos_level" as GetOriginalTechExp builds it.
        /// </summary>
        private Dictionary<PlaneNature, Dictionary<string, int>> expDataDic = new Dictionary<PlaneNature, Dictionary<string, int>>();
        /// <summary>
        /// Cache of exp per plane keyed "planeCode_pos_level"; LoadExp empties it.
        /// </summary>
        private Dictionary<string, int> planeTechExpDic = new Dictionary<string, int>();

        /// <summary>
        /// Maximum level for each tech position, from techMaxLev.
        /// </summary>
        private Dictionary<int, int> maxLevelDataDic = new Dictionary<int, int>();
        /// <summary>
        /// Prerequisite positions for each tech position, from techPath.
        /// </summary>
        private Dictionary<int, List<int>> techPosTree = new Dictionary<int, List<int>>();
        /// <summary>
        /// The highest position key seen in techPath, not a count of entries.
        /// </summary>
        private int totalTechNum;
        private Dictionary<PlaneNature, List<TechEtc>> techEtcDataDic = new Dictionary<PlaneNature, List<TechEtc>>();

        /// <summary>
        /// There is no single file name here; the five source files are listed in IsRelativeToFile.
        /// </summary>
        public override string ConfigFileName {
            get { return ""; }
        }

        public override bool IsRelativeToFile(string fileName)
        {
            return fileName == "techMaxLev" || fileName == "techPath" || fileName == "techExp" || fileName == "techPrice" || fileName == "techEtc";
        }
        /// <summary>
        /// Each loader reads its own file and clears only its own tables, so the loaders do not
        /// depend on one another's results.
        /// </summary>
        private void LoadConfig() {
            LoadMaxLev();
            LoadPath();
            LoadExp();
            LoadPrice();
            LoadTechIcon();
        }

        protected void LoadPrice() {
            priceDataDic.Clear();
            planeTechPriceDic.Clear();
            var content = ConfigDataHelper.ReadFileContent("techPrice", true);
            var pricesByNature = Json.Deserialize(content) as Dictionary<string, object>;
            foreach(KeyValuePair<string, object> pair in pricesByNature) {
                // Enum.Parse is case-sensitive here and throws on a key that is not a PlaneNature
                // name.
                PlaneNature planeNature = (PlaneNature)Enum.Parse(typeof(PlaneNature), pair.Key);
                Dictionary<string, object> priceByPos = pair.Value as Dictionary<string, object>;
                Dictionary<string, TechPrice> techPriceDic = GetOrNewPriceDic(planeNature);
                foreach(KeyValuePair<string, object> dictPair in priceByPos) {
                    // GetOriginalTechPrice looks this key up as "techPos_techLevel", for example
                    // "3_2".
                    string columnPos_techPos = dictPair.Key;
                    // The value is a comma-separated list, and each part becomes one ResCost.
                    string[] strCostList = dictPair.Value.ToString().Split(',');
                    TechPrice techPrice = new TechPrice();
                    for (int i = 0; i < strCostList.Length; i++){
                        var resCost = ResCost.FromString(strCostList[i]);
                        techPrice.costList.Add (resCost);
                    }
                    // The indexer lets a later entry replace an earlier one with the same key.
                    techPriceDic[columnPos_techPos] = techPrice;
                }
            }
        }

        /// <summary>
        /// Creates and stores an empty table for a nature not yet seen, so a query for an unknown
        /// nature leaves an empty entry behind.
        /// </summary>
        private Dictionary<string, TechPrice> GetOrNewPriceDic(PlaneNature planeNature) {
            Dictionary<string, TechPrice> techPriceDic = null;
            if (priceDataDic.ContainsKey(planeNature)) {
                techPriceDic = priceDataDic[planeNature];
            }
            else {
                techPriceDic = new Dictionary<string, TechPrice>();
                priceDataDic[planeNature] = techPriceDic;
            }
            return techPriceDic;
        }

        private TechPrice GetOriginalTechPrice(PlaneNature nature, int techPos, int techLevel) {
            var priceDic = GetOrNewPriceDic(nature);
            var key = string.Format("{0}_{1}", techPos, techLevel);
            TechPrice result = null;
            // A missing key logs an error and returns null.
            if (!priceDic.TryGetValue(key, out result)) {
                Debug.LogError("Data error");
            }
            return result;
        }

        public TechPrice GetTechPrice(string planeCode, int techPos, int techLevel) {
            // The plane code is part of the cache key because the scale differs per plane even
            // within one nature.
            string key = planeCode + "_" + techPos + "_" + techLevel;
            TechPrice techPrice = null;
            if (!planeTechPriceDic.TryGetValue(key, out techPrice)) {
                var planeEtcInfoCfgData = CfgDataCollection.GetPlaneEtcInfoCfgData ();
                var planeEtcInfo = planeEtcInfoCfgData.GetPlaneEtcInfo (planeCode);
                var nature = planeEtcInfo.Nature;
                var originalPrice = GetOriginalTechPrice (nature, techPos, techLevel);
                techPrice = new TechPrice ();
                for (int i = 0; i < originalPrice.costList.Count; i++) {
                    var resCost = originalPrice.costList[i];
                    // Each cost is scaled by the plane's TechPriceScale and rounded up. For
                    // example, 100 × 1.25 gives 125, and 101 × 1.5 = 151.5 gives 152.
                    var cost = Mathf.CeilToInt (resCost.CostValue * planeEtcInfo.TechPriceScale);
                    var actResCost = new ResCost (resCost.CostType, cost);
                    techPrice.costList.Add (actResCost);
                }
                // Once cached, a result keeps its scale until LoadPrice clears the cache.
                planeTechPriceDic[key] = techPrice;
            }
            return techPrice;
        }

        protected void LoadExp() {
            expDataDic.Clear();
            planeTechExpDic.Clear();
            var content = ConfigDataHelper.ReadFileContent("techExp", true);
            var expsByNature = Json.Deserialize(content) as Dictionary<string, object>;
            foreach(KeyValuePair<string, object> entry in expsByNature) {
                PlaneNature planeNature = (PlaneNature)Enum.Parse(typeof(PlaneNature), entry.Key);
                Dictionary<string, object> expByPos = entry.Value as Dictionary<string, object>;
                Dictionary<string, int> techExpDic = GetOrNewExpDic(planeNature);
                foreach(KeyValuePair<string, object> dictPair in expByPos) {
                    string columnPos_techPos = dictPair.Key;
                    // Convert.ToInt32 handles whichever numeric type the JSON parser produced for
                    // the value.
                    int exp = Convert.ToInt32(dictPair.Value);
                    techExpDic[columnPos_techPos] = exp;
                }
            }
        }

        private Dictionary<string, int> GetOrNewExpDic(PlaneNature planeNature) {
            Dictionary<string, int> techExpDic = null;
            if (this.expDataDic.ContainsKey(planeNature)) {
                techExpDic = this.expDataDic[planeNature];
            }
            else {
                techExpDic = new Dictionary<string, int>();
                this.expDataDic[planeNature] = techExpDic;
            }
            return techExpDic;
        }

        private int GetOriginalTechExp(PlaneNature nature, int techPos, int techLevel) {
            var expDic = GetOrNewExpDic(nature);
            var key = string.Format("{0}_{1}", techPos, techLevel);
            int result = 0;
            // On a miss, TryGetValue leaves result at 0, so an unknown position or level costs 0
            // exp.
            expDic.TryGetValue(key, out result);
            return result;
        }

        public int GetTechExp(string planeCode, int techPos, int techLevel) {
            string key = planeCode + "_" + techPos + "_" + techLevel;
            int techExp = 0;
            if (!planeTechExpDic.TryGetValue (key, out techExp)) {
                var planeEtcInfoCfgData = CfgDataCollection.GetPlaneEtcInfoCfgData ();
                var planeEtcInfo = planeEtcInfoCfgData.GetPlaneEtcInfo (planeCode);
                var nature = planeEtcInfo.Nature;
                techExp = GetOriginalTechExp (nature, techPos, techLevel);
                // A 0 from a missing entry is cached as well, so a later query skips the plane
                // lookup.
                planeTechExpDic[key] = techExp;
            }
            return techExp;
        }

        private void LoadMaxLev() {
            maxLevelDataDic.Clear();
            var content = ConfigDataHelper.ReadFileContent("techMaxLev", true);
            // Keys are tech positions and values are max levels; both are parsed as ints.
            var maxLevByPos = Json.Deserialize(content) as Dictionary<string, object>;
            foreach(KeyValuePair<string, object> entry in maxLevByPos) {
                int techPos = int.Parse(entry.Key);
                int maxLevel = int.Parse(entry.Value.ToString());
                maxLevelDataDic.Add(techPos, maxLevel);
            }
        }

        /// <summary>
        /// Returns the live dictionary, so changes made by a caller affect later lookups.
        /// </summary>
        public Dictionary<int, int> GetMaxDataDic() {
            return maxLevelDataDic;
        }

        /// <summary>
        /// An unknown position reports a max level of 0.
        /// </summary>
        public int GetTechMaxLev(int techPos) {
            int maxLev = 0;
            if (!maxLevelDataDic.TryGetValue(techPos, out maxLev)) {
                maxLev = 0;
            }
            return maxLev;
        }

        public int TotalTechNum {
            get { return totalTechNum; }
        }

        private void LoadPath() {
            techPosTree.Clear();
            var content = ConfigDataHelper.ReadFileContent("techPath", true);
            var prePosByPos = Json.Deserialize(content) as Dictionary<string, object>;
            totalTechNum = 0;
            foreach(KeyValuePair<string, object> entry in prePosByPos) {
                int pos = int.Parse(entry.Key);
                // The value must be a JSON string; a bare number fails this cast. Each comma part
                // must be an int, so "1,2" gives [1, 2].
                string[] strPrePosList = ((string)entry.Value).Split(',');
                List<int> prePosList = new List<int>();
                foreach(string strPrePos in strPrePosList) {
                    prePosList.Add(int.Parse(strPrePos));
                }
                techPosTree.Add(pos, prePosList);
                // Keeps the running maximum, so keys 1, 5 and 3 give TotalTechNum 5.
                if (pos > totalTechNum) {
                    totalTechNum = pos;
                }
            }
        }

        /// <summary>
        /// Callers always get a list. An unknown position yields a new list holding only that
        /// position, and an error is logged.
        /// </summary>
        public List<int> GetPrePos(int _curPos) {
            List<int> result = null;
            if (techPosTree.ContainsKey(_curPos)) {
                result = techPosTree[_curPos];
            }
            else {
                result = new List<int> ();
                result.Add (_curPos);
                Debug.LogError (_curPos + " invalid");
            }
            return result;
        }

        private void LoadTechIcon() {
            techEtcDataDic.Clear();
            var content = ConfigDataHelper.ReadFileContent("techEtc", true);
            var etcByNature = Json.Deserialize(content) as Dictionary<string, object>;
            foreach(KeyValuePair<string, object> entry in etcByNature) {
                PlaneNature planeNature = (PlaneNature)Enum.Parse(typeof(PlaneNature), entry.Key);
                List<TechEtc> techEtcList = GetTechOrNewEtcList(planeNature);
                techEtcDataDic[planeNature] = techEtcList;
                Dictionary<string, object> natureEtc = entry.Value as Dictionary<string, object>;
                // Every nature object must have both "icon" and "name"; the indexer throws if
                // either is absent.
                Dictionary<string, object> iconDict = natureEtc["icon"] as Dictionary<string, object>;
                foreach(KeyValuePair<string, object> pair in iconDict) {
                    string icon = pair.Value.ToString();
                    int pos = int.Parse(pair.Key);
                    // The icon and the name for the same position land on one shared TechEtc
                    // record.
                    var techEtc = FindOrNewTechEtc(techEtcList, pos);
                    techEtc.TechIcon = icon;
                }
                Dictionary<string, object> nameDict = natureEtc["name"] as Dictionary<string, object>;
                foreach(KeyValuePair<string, object> pair in nameDict) {
                    int pos = int.Parse(pair.Key);
                    string name = pair.Value.ToString();
                    var techEtc = FindOrNewTechEtc(techEtcList, pos);
                    techEtc.TechName = name;
                }
            }
        }

        private List<TechEtc> GetTechOrNewEtcList(PlaneNature planeNature) {
            List<TechEtc> techEtcList = null;
            if (techEtcDataDic.ContainsKey(planeNature)) {
                techEtcList = techEtcDataDic[planeNature];
            }
            else {
                techEtcList = new List<TechEtc>();
                techEtcDataDic[planeNature] = techEtcList;
            }
            return techEtcList;
        }

        /// <summary>
        /// Searches from the end of the list and, on a miss, appends a new record with only TechPos
        /// set, so a caller never gets null.
        /// </summary>
        private TechEtc FindOrNewTechEtc(List<TechEtc> etcList, int techPos) {
            TechEtc result = null;
            for(int i = etcList.Count - 1; i >= 0; i--) {
                TechEtc techEtc = etcList[i];
                if (techEtc.TechPos == techPos) {
                    result = techEtc;
                    break;
                }
            }
            if (result == null) {
                result = new TechEtc {
                    TechPos = techPos
                };
                etcList.Add(result);
            }
            return result;
        }

        /// <summary>
        /// A query for an unknown nature or position creates and stores empty entries, and later
        /// calls reuse them.
        /// </summary>
        public TechEtc GetTechEtc(PlaneNature planeNature, int techPos) {
            List<TechEtc> techEtcList = GetTechOrNewEtcList(planeNature);
            return FindOrNewTechEtc(techEtcList, techPos);
        }
    }
}
