/*
 * Row model for one cumulative-recharge task, filled by Activity_SumCharge with tip, state,
 * progress and rewards. Its button branches on State: 0 opens the diamond store and closes the
 * activity page with false, 1 claims the reward at this row's PositionIndex through
 * SumRechargeRwdProfile, and other states do nothing.
 */
using UIBinding;
using UnityEngine;
using Dravinix;
using Dravinix.BW;

namespace VelviVo
{
    [Continent(GameContinent.Prefeture)]
    public class SumChargeModel : ItemContext
    {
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
        /// State values come from SumRechargeRwdProfile through Activity_SumCharge.GetState. The
        /// reward is identified by PositionIndex, which must match the task's index in the active
        /// period.
        /// </summary>
        public void OnTapBtn()
        {
            if (State == 0)
            {
                // Go
                PageHepler.ToStore(PageHepler.StoreType.Diamond);
                // The store is requested before the activity page is closed.
                MonoSingletonAC<ActivityManager>.Inst.CloseOAPage(false);
            }
            else if (State == 1)
            {
                // Get
                ProfileMgr.SumRechargeRwdProfile.ReceiveActivePeriodReward(PositionIndex);
            }
        }
    }
}
