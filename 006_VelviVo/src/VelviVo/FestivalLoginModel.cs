/*
 * Holds the bound data for one festival login reward day: tip, state and reward list, with the day
 * index used in the claim request. Tapping claims that day's reward only when State is 1; any
 * other state ignores the tap.
 */
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class FestivalLoginModel : ItemContext
    {
        public int DayIdx;
        private readonly Property<string> _privateTipProperty = new Property<string>();

        [Binding("FestivalLoginModel", "tip")]
        public string Tip
        {
            get { return _privateTipProperty.GetValue(); }
            set { _privateTipProperty.SetValue(value); }
        }

        private readonly IntProperty _privateStateProperty = new IntProperty();

        [Binding("FestivalLoginModel", "state")]
        public int State
        {
            get { return _privateStateProperty.GetValue(); }
            set { _privateStateProperty.SetValue(value); }
        }

        private readonly Collection<ActivityRewardModel> _privateRewardList = new Collection<ActivityRewardModel>();

        [Binding("FestivalLoginModel", "rewardList")]
        public Collection<ActivityRewardModel> RewardList
        {
            get { return _privateRewardList; }
        }

        public void OnTapBtn()
        {
            if (State == 1)
            {
                ProfileMgr.FestivalLoginRwdProfile.ReceiveFestivalLoginRwd(DayIdx);
            }
        }
    }
}
