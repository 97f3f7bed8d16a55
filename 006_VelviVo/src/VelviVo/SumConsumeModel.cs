/*
 * Row model for one cumulative-consumption task, filled by Activity_SumConsume. Its button
 * branches on State: 0 opens the lab page for this row's ConsumeType and closes the activity page
 * with false, 1 claims the reward at PositionIndex through SumConsumeRwdProfile, and other states
 * do nothing.
 */
using UIBinding;
using UnityEngine;
using Dravinix;
using Dravinix.BW;

namespace VelviVo
{
    [Continent(GameContinent.Prefeture)]
    public class SumConsumeModel : ItemContext
    {
        /// <summary>
        /// Set by Activity_SumConsume.GetState from the task's targetType and passed to ToLabPage
        /// when the player taps Go.
        /// </summary>
        public string ConsumeType;

        public string Tip
        {
            get
            {
                return _privateTipProperty.GetValue();
            }
            set
            {
                _privateTipProperty.SetValue(value, false);
            }
        }

        public int State
        {
            get
            {
                return _privateStateProperty.GetValue();
            }
            set
            {
                _privateStateProperty.SetValue(value, false);
            }
        }

        public float Progress
        {
            get
            {
                return _privateProgressProperty.GetValue();
            }
            set
            {
                _privateProgressProperty.SetValue(value, false);
            }
        }

        public string ProgressStr
        {
            get
            {
                return _privateProgressStrProperty.GetValue();
            }
            set
            {
                _privateProgressStrProperty.SetValue(value, false);
            }
        }

        public Collection<ActivityRewardModel> RewardList
        {
            get
            {
                return _privateRewardList;
            }
        }

        private readonly Property<string> _privateTipProperty = new Property<string>();
        private readonly IntProperty _privateStateProperty = new IntProperty();
        private readonly FloatProperty _privateProgressProperty = new FloatProperty();
        private readonly Property<string> _privateProgressStrProperty = new Property<string>();
        private readonly Collection<ActivityRewardModel> _privateRewardList = new Collection<ActivityRewardModel>();

        /// <summary>
        /// The claim is identified by PositionIndex, which is the task's index in the active
        /// consume period.
        /// </summary>
        public void OnTapBtn()
        {
            if (State == 0)
            {
                // Go
                PageHepler.ToLabPage(ConsumeType);
                MonoSingletonAC<ActivityManager>.Inst.CloseOAPage(false);
            }
            else if (State == 1)
            {
                // Get
                ProfileMgr.SumConsumeRwdProfile.ReceiveActivePeriodReward(PositionIndex);
            }
        }
    }
}
