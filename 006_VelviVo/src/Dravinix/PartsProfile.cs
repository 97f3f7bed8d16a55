/*
 * Parses the parts repository JSON into a repository level and a map of part counts, and answers
 * capacity and stock queries from them. Load resets both first, so a payload that is not a JSON
 * object leaves an empty repository at level 0.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class PartsProfile : JsonProfile, IProfile
    {
        protected override void Load(string json)
        {
            _partsDic.Clear();
            _repositoryLevel = 0;
            var repositoryDic = Json.Deserialize(json) as Dictionary<string, object>;
            if (repositoryDic != null)
            {
                var level = DataUtil.TryGetInt(repositoryDic, "Level");
                // Clamped to 0 through MaxRepositoryLevel before it is used to look up the volume.
                level = UnityEngine.Mathf.Clamp(level, 0, CfgDataCollection.GetPartsCfgData().MaxRepositoryLevel);
                _repositoryLevel = level;
                // Removed so the loop treats every remaining key as a part type; values that do
                // not parse as an int are skipped.
                repositoryDic.Remove("Level");
                foreach (var kv in repositoryDic)
                {
                    int partNum;
                    if (int.TryParse(kv.Value.ToString(), out partNum))
                        _partsDic[kv.Key] = partNum;
                }
            }
        }

        public int GetRepositoryMaxVolume()
        {
            return CfgDataCollection.GetPartsCfgData().GetRepositoryVolume(_repositoryLevel);
        }
        
        public int GetRepositoryCurrentVolume()
        {
            // The current volume is the plain sum of all part counts, e.g. counts 3 and 4 give 7.
            int total = 0;
            foreach (var kv in _partsDic)
            {
                total += kv.Value;
            }
            return total;
        }

        public int GetPartNum(string costType)
        {
            int partNum;
            // Unknown part types count as 0.
            if (!_partsDic.TryGetValue(costType, out partNum))
                return 0;
            return partNum;
        }

        private Dictionary<string, int> _partsDic = new Dictionary<string, int>();
        private int _repositoryLevel;
    }
}
