/*
 * Loads gold-for-diamond exchange tiers from a JSON object whose values each carry Diamond, Gold
 * and index fields, and returns the whole map keyed by the config's own keys.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class GoldExchange
    {
        /// <summary>
        /// 对应的金币数量
        /// </summary>
        public int gold;
        /// <summary>
        /// 需要的钻石
        /// </summary>
        public int diamond;
        /// <summary>
        /// 级别
        /// </summary>
        public int index;
    }

    public class GoldExchangeCfgData : TextCfgData
    {
        public override string ConfigFileName
        {
            get
            {
                return "goldExchangeData";
            }
        }


        protected override void Load(string txt)
        {
            this.dataDict.Clear();
            Dictionary<string, object> dict = Json.Deserialize(txt) as Dictionary<string, object>;
            foreach (KeyValuePair<string, object> pair in dict)
            {
                GoldExchange config = new GoldExchange();

                Dictionary<string, object> value = pair.Value as Dictionary<string, object>;

                // Each field passes through int.Parse on its string form, so a missing field
                // throws KeyNotFoundException and a non-integer value, fractions included, throws
                // FormatException.
                config.diamond = int.Parse(value["Diamond"].ToString());
                config.gold = int.Parse(value["Gold"].ToString());
                config.index = int.Parse(value["index"].ToString());

                this.dataDict.Add(pair.Key, config);
            }
        }

        public Dictionary<string, GoldExchange> GetExchangeData()
        {
            // The live dictionary is returned; Load clears and refills it in place.
            return this.dataDict;
        }

        private Dictionary<string, GoldExchange> dataDict = new Dictionary<string, GoldExchange>(3);
    }
}
