/*
 * Holds one medal-stage reward entry; displayIndex shifts stage 2 nodes up by one, so node 0 shows
 * as 1.
 */
namespace Dravinix
{
    public class LeagueMedalStageRewardItem
    {
        public int needMedal;
        public int stage;
        public int node;
        public string reward;
        public int displayIndex
        {
            get
            {
                return stage == 2 ? node + 1 : node;
            }
        }
    }
}
