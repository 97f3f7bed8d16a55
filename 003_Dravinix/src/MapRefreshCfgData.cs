/*
 * Maps player levels to boss levels from the "boss" object of the mapRefresh JSON and answers
 * lookups by exact level. Keys and values go through Convert.ToInt32, so every key must be numeric
 * text.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix 
{
    public class MapRefreshCfgData : TextCfgData
    {
        private Dictionary<int, int> unlockBossDic = new Dictionary<int, int>();

        public override string ConfigFileName { get { return "mapRefresh"; } }

        protected override void Load(string txt)
        {
            var rootObj = Json.Deserialize(txt) as Dictionary<string, object>;
            var bossDataObj = rootObj["boss"] as Dictionary<string, object>;
            unlockBossDic.Clear();
            foreach (var item in bossDataObj)
            {
                int playerLevel = System.Convert.ToInt32(item.Key);
                int bossLevel = System.Convert.ToInt32(item.Value);
                unlockBossDic[playerLevel] = bossLevel;
            }
        }

        public int GetUnlockBossAtPlayerLevel(int playerLevel)
        {
            int retVal = 0;
            // Only exact player levels match, and a level with no entry returns 0.
            unlockBossDic.TryGetValue(playerLevel, out retVal);
            return retVal;
        }
    }
}
