/*
 * Holds the bindable display state for one challenge task row. Each property forwards to a private
 * Property<T> that the UI binding reads. DailyTask_ChallengeTask fills every property except
 * PosInfo from the task config and the task profile. It reads PosInfo as the screen position for
 * the reward tip, and reads Cfg to know which task to claim.
 */
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class ChallengeTaskItem : ItemContext
    {
        public string TaskIcon
        {
            get { return _privateTaskIconProperty.GetValue(); }
            set { _privateTaskIconProperty.SetValue(value); }
        }

        public string TaskName
        {
            get { return _privateTaskNameProperty.GetValue(); }
            set { _privateTaskNameProperty.SetValue(value); }
        }

        /// <summary>
        /// True once the profile value reaches the task's TargetNum; the page only sends a claim
        /// when this is true and Received is false.
        /// </summary>
        public bool CanReceive
        {
            get { return _privateCanReceiveProperty.GetValue(); }
            set { _privateCanReceiveProperty.SetValue(value); }
        }

        public string Desc
        {
            get { return _privateDescProperty.GetValue(); }
            set { _privateDescProperty.SetValue(value); }
        }

        public int RewardNum
        {
            get { return _privateRewardNumProperty.GetValue(); }
            set { _privateRewardNumProperty.SetValue(value); }
        }

        public string ProgressTxt
        {
            get { return _privateProgressTxtProperty.GetValue(); }
            set { _privateProgressTxtProperty.SetValue(value); }
        }

        public float Progress
        {
            get { return _privateProgressProperty.GetValue(); }
            set { _privateProgressProperty.SetValue(value); }
        }

        /// <summary>
        /// True when the profile reports -1 for the task, meaning its reward has already been
        /// taken.
        /// </summary>
        public bool Received
        {
            get { return _privateReceivedProperty.GetValue(); }
            set { _privateReceivedProperty.SetValue(value); }
        }

        public string RewardIcon
        {
            get { return _privateRewardIconProperty.GetValue(); }
            set { _privateRewardIconProperty.SetValue(value); }
        }

        /// <summary>
        /// Read by the page as the position where the reward tip appears.
        /// </summary>
        public Vector3 PosInfo
        {
            get { return _privatePosInfoProperty.GetValue(); }
            set { _privatePosInfoProperty.SetValue(value); }
        }

        private readonly Property<string> _privateTaskIconProperty = new Property<string>();
        private readonly Property<string> _privateTaskNameProperty = new Property<string>();
        private readonly Property<bool> _privateCanReceiveProperty = new Property<bool>();
        private readonly Property<string> _privateDescProperty = new Property<string>();
        private readonly Property<int> _privateRewardNumProperty = new Property<int>();
        private readonly Property<string> _privateProgressTxtProperty = new Property<string>();
        private readonly Property<float> _privateProgressProperty = new Property<float>();
        private readonly Property<bool> _privateReceivedProperty = new Property<bool>();
        private readonly Property<string> _privateRewardIconProperty = new Property<string>();
        private readonly Property<Vector3> _privatePosInfoProperty = new Property<Vector3>();

        /// <summary>
        /// A plain field, not bound to the UI; it holds the config entry whose Id is used to claim
        /// the reward and to log it.
        /// </summary>
        public ChampionsLeagueTaskCfg Cfg;
    }
}
