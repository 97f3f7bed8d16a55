/*
 * Holds the bindable state of one task row on the Ace plane task page. Each bindable value lives
 * in a private Property object and is reached only through its GetValue and SetValue. The plain
 * auto-properties at the end carry data that is not bound. The page's RefreshData fills both
 * kinds, and the tap handlers read PhaseCfg, TaskId, Reward and RewardExp to build their bubbles.
 */
namespace VelviVo
{
    using UnityEngine;
    using UnityEngine.UI;
    using System;
    using UIBinding;

    [EnumGenerator]
    [BindClass("AcePlaneTaskItem")]
    public partial class AcePlaneTaskItem : ItemContext
    {
        /// <summary>
        /// Holds a PopPage_AcePlaneTask.TaskState cast to int; Click compares it against Locked and
        /// the page's tap handler against CanReceive.
        /// </summary>
        public int State
        {
            get => _privateStateProperty.GetValue();
            set => _privateStateProperty.SetValue(value);
        }
        /// <summary>
        /// Index 0 to 2 of the phase the row shows. RefreshData clamps it to 2 once all three
        /// phases are claimed, and the page copies it as the phase sent in a claim request.
        /// </summary>
        public int Phase
        {
            get => _privatePhaseProperty.GetValue();
            set => _privatePhaseProperty.SetValue(value);
        }
        public bool ShowPhase
        {
            get => _privateShowPhaseProperty.GetValue();
            set => _privateShowPhaseProperty.SetValue(value);
        }
        public string TaskName
        {
            get => _privateTaskNameProperty.GetValue();
            set => _privateTaskNameProperty.SetValue(value);
        }
        public string ProgressDesc
        {
            get => _privateProgressDescProperty.GetValue();
            set => _privateProgressDescProperty.SetValue(value);
        }
        /// <summary>
        /// Fraction of amount over TargetAmount, for example 3 of 10 gives 0.3. It is written only
        /// while the target is not reached, so for a positive target it stays below 1.
        /// </summary>
        public float Progress
        {
            get => _privateProgressProperty.GetValue();
            set => _privateProgressProperty.SetValue(value);
        }
        public string LockTip
        {
            get => _privateLockTipProperty.GetValue();
            set => _privateLockTipProperty.SetValue(value);
        }
        public string IconReward
        {
            get => _privateIconRewardProperty.GetValue();
            set => _privateIconRewardProperty.SetValue(value);
        }
        public int RewardVal
        {
            get => _privateRewardValProperty.GetValue();
            set => _privateRewardValProperty.SetValue(value);
        }
        public int Exp
        {
            get => _privateExpProperty.GetValue();
            set => _privateExpProperty.SetValue(value);
        }
        /// <summary>
        /// RefreshData sets this false for locked rows, receivable rows and rows with every phase
        /// claimed, and Click opens the progress bubble only when it is true.
        /// </summary>
        public bool ShowProgress
        {
            get => _privateShowProgressProperty.GetValue();
            set => _privateShowProgressProperty.SetValue(value);
        }
        public bool ShowReward
        {
            get => _privateShowRewardProperty.GetValue();
            set => _privateShowRewardProperty.SetValue(value);
        }
        public string IconBg
        {
            // Set to "Ace_Task_Gold01" for a receivable row and "Ace_Task_Grey01" for every other
            // state.
            get => _privateIconBgProperty.GetValue();
            set => _privateIconBgProperty.SetValue(value);
        }
        public string IconStar
        {
            get => _privateIconStarProperty.GetValue();
            set => _privateIconStarProperty.SetValue(value);
        }


        private readonly IntProperty _privateStateProperty = new IntProperty();
        private readonly IntProperty _privatePhaseProperty = new IntProperty();
        private readonly BoolProperty _privateShowPhaseProperty = new BoolProperty();
        private readonly Property<string> _privateTaskNameProperty = new Property<string>();
        private readonly Property<string> _privateProgressDescProperty = new Property<string>();
        private readonly FloatProperty _privateProgressProperty = new FloatProperty();
        private readonly Property<string> _privateLockTipProperty = new Property<string>();
        private readonly Property<string> _privateIconRewardProperty = new Property<string>();
        private readonly IntProperty _privateRewardValProperty = new IntProperty();
        private readonly IntProperty _privateExpProperty = new IntProperty();
        private readonly BoolProperty _privateShowProgressProperty = new BoolProperty();
        private readonly BoolProperty _privateShowRewardProperty = new BoolProperty();
        private readonly Property<string> _privateIconBgProperty = new Property<string>();
        private readonly Property<string> _privateIconStarProperty = new Property<string>();


        /// <summary>
        /// Phase configuration taken from the task's PhaseList at Phase; the locked branch of
        /// RefreshData leaves it unchanged.
        /// </summary>
        public Dravinix.AcePlaneCfgPhase PhaseCfg { get; set; }
        public int TargetAmount { get; set; }
        public int TaskId { get; set; }
        public Dravinix.RewardContentItem Reward { get; set; }
        public Dravinix.RewardContentItem RewardExp { get; set; }
    }
}
