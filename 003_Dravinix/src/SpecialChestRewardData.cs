/*
 * Plain data holder for a special chest's reward amounts, value ranges and fixed blueprint reward.
 */
namespace Dravinix
{
    public class SpecialChestRewardData
    {
        public int blueprintAmount;
        public IntValueRange goldAmountRange;
        public IntValueRange chipAmountRange;
        public IntValueRange partValueRange;
        public string fixedBlueprintReward;
    }
}
