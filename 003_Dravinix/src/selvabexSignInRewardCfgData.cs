/*
 * Loads the sign-in reward config: the ints "open" and "max" into RewardDays and MaxAppearDays,
 * and the "reward" object, whose day-number keys map to reward strings kept as raw text.
 * GetRewardStr returns those strings unparsed.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;

namespace Dravinix
{
    public class SelvabexSignInRewardCfgData : TextCfgData
    {
        public override string ConfigFileName
        {
            get
            {
                return "selvabexSignInReward";
            }
        }

        public int RewardDays
        {
            get;
            private set;
        }

        public int MaxAppearDays
        {
            get;
            private set;
        }

        private Dictionary<int, string> rewardDic = new Dictionary<int, string>();

        protected override void Load(string txt)
        {
            // The dictionary is cleared so that a reload drops the days from the earlier load.
            rewardDic.Clear();
            var root = MiniJSON.Json.Deserialize(txt) as Dictionary<string, object>;
            {
                RewardDays = DataUtil.TryGetInt(root, "open");
                MaxAppearDays = DataUtil.TryGetInt(root, "max");
                var signDic = DataUtil.TryGetDictionary(root, "reward");
                {
                    foreach (var pair in signDic)
                    {
                        // Keys must be integer text such as "3", which becomes day 3; anything
                        // else makes int.Parse throw.
                        var day = int.Parse(pair.Key);
                        var valueStr = pair.Value.ToString();
                        rewardDic[day] = valueStr;
                    }
                }
            }
        }

        /// <summary>
        /// A day with no reward yields string.Empty.
        /// </summary>
        public string GetRewardStr(int dayIdx)
        {
            string result; 
            if(!rewardDic.TryGetValue(dayIdx, out result))
            {
                result = string.Empty;
            }
            return result;            
        }        
    }
}
