/*
 * Loads per-prop gold exchange amounts and level-based carry limits from a JSON text and answers
 * lookups on them. Load rebuilds both tables. GetLimitAmount picks the row for the highest
 * configured level not above the player's. IsBpProp counts any prop with a positive exchange
 * amount as one of these props.
 */
using System;
using System.Collections.Generic;
namespace Dravinix
{
    public class BpPropMiscCfgData : TextCfgData
    {
        #region Private Fields

        private Dictionary<string, int> exchangeDic = new Dictionary<string, int>();//<道具id，兑换为金币数量>

        private Dictionary<int, Dictionary<string, int>> limitDic = new Dictionary<int, Dictionary<string, int>>();//<等级，<道具id，可携带数量>>

        #endregion Private Fields

        #region Public Properties

        public override string ConfigFileName
        {
            get
            {
                return "bpPropMisc";
            }
        }

        #endregion Public Properties

        #region Protected Methods

        protected override void Load(string txt)
        {
            var content = MiniJSON.Json.Deserialize(txt) as Dictionary<string, object>;

            {
                exchangeDic.Clear();
                // Each value under "exc" is converted with Convert.ToInt32.
                Dictionary<string, object> exchangeJson = DataUtil.TryGetDictionary(content, "exc");
                foreach (KeyValuePair<string, object> current in exchangeJson)
                {
                    this.exchangeDic[current.Key] = Convert.ToInt32(current.Value);
                }
            }
            {
                limitDic.Clear();
                var limitJson = DataUtil.TryGetDictionary(content, "limit");
                // The head row lists resource ids separated by '/', giving each column its id.
                var heads = limitJson["head"].ToString().Split('/');
                var headDic = new Dictionary<int, string>();
                for (int i = 0; i < heads.Length; i++)
                {
                    headDic[i] = heads[i];
                }
                // Every other key is a level, and its value holds the counts per column. Head
                // "a/b" with "10": "2/5" gives level 10 a=2 and b=5. A row with more columns than
                // the head throws.
                foreach (var dataPair in limitJson)
                {
                    if (dataPair.Key != "head")
                    {
                        int level = int.Parse(dataPair.Key);
                        string[] dataArr = dataPair.Value.ToString().Split('/');
                        Dictionary<string, int> data = new Dictionary<string, int>();
                        for (int i = 0; i < dataArr.Length; i++)
                        {
                            string resId = headDic[i];
                            int carryCount = int.Parse(dataArr[i]);
                            data[resId] = carryCount;
                        }
                        limitDic[level] = data;
                    }
                }
            }
        }

        #endregion Protected Methods

        /// <summary>
        /// An unknown id leaves the out value at 0.
        /// </summary>
        public int GetExchangeGoldAmount(string resId)
        {
            int goldAmount;
            exchangeDic.TryGetValue(resId, out goldAmount);
            return goldAmount;
        }

        /// <summary>
        /// Example: with levels 1, 10 and 20 and playerLevel 15, the level 10 row is used. Levels
        /// of 0 or below are never chosen because bestLevel starts at 0. No matching row or id
        /// returns 0.
        /// </summary>
        public int GetLimitAmount(string resId, int playerLevel)
        {
            int limitAmount = 0;
            Dictionary<string, int> levelLimits = null;
            int bestLevel = 0;
            foreach (var limitPair in limitDic)
            {
                var key = limitPair.Key;
                if (bestLevel < key && playerLevel >= key) //这种写法可以显示较小但小于玩家等级的配置信息
                {
                    bestLevel = key;
                    levelLimits = limitPair.Value;
                }
            }
            if (levelLimits != null)
            {
                levelLimits.TryGetValue(resId, out limitAmount);
            }
            return limitAmount;
        }

        public bool IsBpProp(string resId)
        {
            return GetExchangeGoldAmount(resId) > 0;
        }

    }
}
