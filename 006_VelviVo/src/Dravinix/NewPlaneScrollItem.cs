/*
 * Holds bindable state for one entry in a scroll list. Each public property reads and writes its
 * own private UIBinding Property<T> instead of a plain field, while PosIdx and Reward are ordinary
 * fields. Tapping the entry shows a reward bubble for the attached Reward through the activity
 * manager, stamped with the time manager's trusted Unix time.
 */
using UIBinding;
using UnityEngine;
using VelviVo;

namespace Dravinix
{
    public class NewPlaneScrollItem : ItemContext
    {
         private readonly Property<Vector3> _privateRewardPosProperty = new Property<Vector3>();
        public Vector3 RewardPos
        {
            get => _privateRewardPosProperty.GetValue();
            set => _privateRewardPosProperty.SetValue(value);
        }

         private readonly Property<string> _privateRewardIconProperty = new Property<string>();
        public string RewardIcon
        {
            get => _privateRewardIconProperty.GetValue();
            set => _privateRewardIconProperty.SetValue(value);
        }

         private readonly Property<int> _privateAmtProperty = new Property<int>();
        public int Amt
        {
            get => _privateAmtProperty.GetValue();
            set => _privateAmtProperty.SetValue(value);
        }

         private readonly Property<bool> _privateIsStopProperty = new Property<bool>();
        public bool IsStop
        {
            get => _privateIsStopProperty.GetValue();
            set => _privateIsStopProperty.SetValue(value);
        }

         private readonly Property<bool> _privateIsFJProperty = new Property<bool>();
        public bool IsFJ
        {
            get => _privateIsFJProperty.GetValue();
            set => _privateIsFJProperty.SetValue(value);
        }

         private readonly Property<string> _privatePlaneIconProperty = new Property<string>();
        public string PlaneIcon
        {
            get => _privatePlaneIconProperty.GetValue();
            set => _privatePlaneIconProperty.SetValue(value);
        }

        /// <summary>
        /// Plain field, unlike the members above, so assigning it goes through no Property.
        /// </summary>
        public float PosIdx;

        public RewardContentItem Reward;

        public void OnTapReward()
        {
            // An entry without a Reward ignores taps, so nothing null is passed to the bubble
            // call.
            if (Reward == null) return;
            
            // The bubble opens to the right of the item and is given the current trusted client
            // time along with the reward.
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(Reward, BubbleDirection.Right, MonoSingleton<TimeManager>.Inst.ClientTrustyNowTimeUnix, 6f);
        }
    }
}
