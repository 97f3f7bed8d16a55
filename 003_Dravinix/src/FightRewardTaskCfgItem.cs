/*
 * Reward task item that adds two limit strings, filled from the lt and lv keys by the fight
 * activity loader.
 */
using UnityEngine;

namespace Dravinix
{
    public class FightRewardTaskCfgItem : RewardTaskCfgItem
    {
        public string limitType;
        public string limitValue;


        public override string ToString()
        {
            return string.Format("[FightTaskCfgItem: targetType={0}, targetAmount={1}, limitType={2}, limitValue={3}, reward={4}]", targetType, targetAmount, limitType, limitValue, reward);
        }
    }
}
