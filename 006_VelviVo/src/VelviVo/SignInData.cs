using Dravinix;

namespace VelviVo
{
    public class SignInData
    {
        public int SchemeId { get; private set; }
        public int Day { get; private set; }
        public RewardContentItem reward{ get;private set; }
        public RewardContentItem anotherReward { get; private set; }

        /// <summary>
        /// An empty anotherRewardStr makes a single-reward day, which SignInItem tests through
        /// anotherReward.k1.
        /// </summary>
        public SignInData(int schemeId,string rewardStr,int day,string anotherRewardStr = "")
        {
            SchemeId = schemeId;
            Day = day;
            reward = new RewardContentItem(rewardStr);
            anotherReward = new RewardContentItem(anotherRewardStr);
        }
  
    }

}
