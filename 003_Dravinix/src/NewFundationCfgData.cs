/*
 * Reads the newFundation JSON object into three lists: task targets, normal rewards and advanced
 * rewards. Each reward is built by RewardContentItem from its string form. The lookups index
 * straight into these lists, so an out-of-range index throws. IAP and Bonus are fixed values and
 * are not read from the config.
 */
using System.Collections.Generic;
using System.Linq;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class NewFundationCfgData : TextCfgData
    {
        public override string ConfigFileName
        {
            get { return "newFundation"; }
        }

        protected override void Load(string cfgDataContent)
        {
            var root = Json.Deserialize(cfgDataContent) as Dictionary<string, object>;
            if (root != null)
            {
                _taskList = root.TryGetIntList("task");

                // The casts expect rwd and advRwd to be JSON arrays. Each element is turned into a
                // string before it is parsed.
                _rwdList = ((List<object>) root.TryGetList("rwd")).Select(o => new RewardContentItem(o.ToString()))
                    .ToList();
                _advRwdList = ((List<object>) root.TryGetList("advRwd")).Select(o => new RewardContentItem(o.ToString()))
                    .ToList();
            }
        }

        public RewardContentItem GetRwd(int index, bool isAdv)
        {
            return isAdv ? _advRwdList[index] : _rwdList[index];
        }

        public int GetTaskTarget(int index)
        {
            return _taskList[index];
        }

        List<int> _taskList;

        List<RewardContentItem> _rwdList;

        List<RewardContentItem> _advRwdList;

        /// <summary>
        /// Requires a Load that found a root object, because before that _taskList is null.
        /// </summary>
        public int TaskCnt
        {
            get => _taskList.Count;
        }

        public int IAP
        {
            get => 809;
        }

        public float Bonus
        {
            get => 3f;
        }
    }
}
