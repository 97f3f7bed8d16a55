/*
 * Loads sign-in reward schemes as a JSON array of string arrays, and returns a whole scheme or one
 * day's reward from it by index.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class SignInCfgData : TextCfgData
    {
        public override string ConfigFileName => "signInReward";
        
        private List<List<string>> rewardList = new List<List<string>>();

        protected override void Load(string txt)
        {
            rewardList.Clear();

            var tmpList = Json.Deserialize(txt) as List<object>;
            foreach (var obj in tmpList)
            {
                var tmpRwdList = obj as List<object>;
                var rwdList = new List<string>();
                foreach (var objStr in tmpRwdList)
                {
                    // Each entry is cast to string, so a non-string element throws during load.
                    rwdList.Add((string)objStr);
                }
                rewardList.Add(rwdList);
            }
        }

        public List<string> GetWeeklyRewardScheme(int schemeIdx)
        {
            if (rewardList.Count > 0)
            {
                // Out-of-range indexes clamp to the nearest scheme: with three schemes, 5 gives
                // scheme 2 and -1 gives scheme 0.
                schemeIdx = UnityEngine.Mathf.Clamp(schemeIdx, 0, rewardList.Count - 1);
                return rewardList[schemeIdx];
            }
            return new List<string>();
        }
        
        public string GetDailyReward(int schemeIdx, int rewardIdx)
        {
            if (rewardIdx < 0)
            {
                return string.Empty;
            }
            
            var weeklyRewardList = GetWeeklyRewardScheme(schemeIdx);
            if (weeklyRewardList == null)
            {
                return string.Empty;
            }

            // Empty string when the day index is past the end of the scheme.
            if (rewardIdx < weeklyRewardList.Count)
            {
                return weeklyRewardList[rewardIdx];
            }
            return string.Empty;
        }
    }
}
