/*
 * Holds one rank-act task's id, target amount, reward and UI value.
 */
namespace Dravinix
{
    public class AnniversaryRankTaskConfig
    {
        public int Id { get; set; }
        public int Amount { get; set; }
        public RewardContentItem RewardItem { get; set; }
        public int UI { get; set; }
    }
}
