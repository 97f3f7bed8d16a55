/*
 * Holds one entry of a reward list. SetUp stores the reward id, looks up its icon, turns the
 * amount into display text and clears the check mark.
 */
using Dravinix;
using VelviVo;

namespace VelviVo
{
    public class NewbieTaskItem : UIBinding.ItemContext
    {
        public string Rwd;

        [DatabindingProperty]
        public bool CheckMark { get; set; }

        [DatabindingProperty]
        public string Icon { get; set; }

        [DatabindingProperty]
        public string Amount { get; set; }

        public void SetUp(string rwd , int amount)
        {
            Rwd = rwd;
            Icon = UIDataUtils.GetRewardIcon(rwd);
            Amount = amount.ToString();
            CheckMark = false;
        }
    }
}
