/*
 * Base task record holding the tgt, amt and rwd values the activity loaders read, which subclasses
 * extend with further fields.
 */
using UnityEngine;

namespace Dravinix
{
    public class RewardTaskCfgItem
    {
        public string targetType; // 目标类型
        public int targetAmount; // 目标值
        public string reward; // 奖励

        public override string ToString()
        {
            return string.Format("[RewardTaskCfgItem: targetType={0}, targetAmount={1}, reward={2}]",
                                 targetType, targetAmount, reward);
        }
    }
}
