/*
 * Loads VIP tiers from a JSON object keyed by numeric id. Each entry gives a price "p", parsed by
 * ResCost.FromString, and a length "t" in days, which is stored as seconds. GetVipCfgInfo and
 * ValidateId both scan the list from the start.
 */
using System.Collections.Generic;
using Dravinix;

namespace Dravinix
{
    public class VipCfgInfo
    {
        public int id;
        public ResCost price;
        public double sustain;
    }

    public class VipCfgData : TextCfgData
    {
        private List<VipCfgInfo> vipCfgInfos = new List<VipCfgInfo>();
        public override string ConfigFileName
        {
            get
            {
                return "vipData";
            }
        }

        protected override void Load(string text)
        {
            var dic = MiniJSON.Json.Deserialize(text) as Dictionary<string, object>;

            foreach (var pair in dic)
            {
                // Keys must be integer text, or int.Parse throws.
                var id = int.Parse(pair.Key);
                var propDic = pair.Value as Dictionary<string, object>;

                var price = ResCost.FromString(propDic["p"].ToString());
                // "t" counts days and is multiplied into seconds, e.g. 30 becomes 30 * 86400 =
                // 2,592,000. The product is computed as an int before it is stored in the double
                // field.
                var sustain = int.Parse(propDic["t"].ToString())*86400;

                var info = new VipCfgInfo();
                info.id = id;
                info.price = price;
                info.sustain = sustain;

                vipCfgInfos.Add(info);
            }
        }

        public List<VipCfgInfo> GetAll()
        {
            return vipCfgInfos;
        }

        /// <summary>
        /// Returns the first entry whose id matches, or null when none does.
        /// </summary>
        public VipCfgInfo GetVipCfgInfo(int id)
        {
            foreach(var info in vipCfgInfos)
            {
                if (info.id == id)
                {
                    return info;
                }
            }
            return null;
        }


        /// <summary>
        /// Uses the same linear match as GetVipCfgInfo but reports only whether an entry was found.
        /// </summary>
        public bool ValidateId(int id)
        {
            foreach(var info in vipCfgInfos)
            {
                if (info.id == id)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
