/*
 * Drives one row of the Christmas contribution task list. It exposes bindable properties for
 * amount, icons, description, progress, state and claimable count. SetUp fills them from a task
 * config and the player's contribution profile, and keeps the config and a callback for later
 * taps. Tapping the button either claims the reward through a blocking server request or jumps to
 * the task. After a successful claim it updates the team score and invokes the callback.
 */
using System;
using Cysharp.Threading.Tasks;
using UIBinding;
using UIBinding.Attr;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class ChristmasActContributionTaskItem : ItemContext
    {
        protected readonly Property<int> _privateAmountProperty = new Property<int>();
        protected readonly Property<string> _privateResIconProperty = new Property<string>();
        protected readonly Property<string> _privateDesProperty = new Property<string>();
        protected readonly Property<string> _privateBtnTextProperty = new Property<string>();
        protected readonly Property<double> _privateProgressNumProperty = new Property<double>();
        protected readonly Property<string> _privateProgressStrProperty = new Property<string>();
        /// <summary>
        /// Raw integer behind TaskState, which casts it to and from RewardTaskState.
        /// </summary>
        protected readonly IntProperty _privateStateProperty = new IntProperty();
        protected readonly Property<string> _privateIconScoreProperty = new Property<string>();
        private readonly Property<int> _privateCanRcvCntProperty = new Property<int>();

        private ChristmasActContributionTaskItemData _cfgItem { get; set; }
        private System.Action _callback;

        public int Amount
        {
            get => _privateAmountProperty.GetValue();
            set => _privateAmountProperty.SetValue(value);
        }

        public string ResIcon
        {
            get => _privateResIconProperty.GetValue();
            set => _privateResIconProperty.SetValue(value);
        }

        public string Des
        {
            get => _privateDesProperty.GetValue();
            set => _privateDesProperty.SetValue(value);
        }

        public string BtnText
        {
            get => _privateBtnTextProperty.GetValue();
            set => _privateBtnTextProperty.SetValue(value);
        }

        public double ProgressNum
        {
            get => _privateProgressNumProperty.GetValue();
            set => _privateProgressNumProperty.SetValue(value);
        }

        public string ProgressStr
        {
            get => _privateProgressStrProperty.GetValue();
            set => _privateProgressStrProperty.SetValue(value);
        }

        public int State
        {
            get => _privateStateProperty.GetValue();
            set => _privateStateProperty.SetValue(value);
        }

        public string IconScore
        {
            get => _privateIconScoreProperty.GetValue();
            set => _privateIconScoreProperty.SetValue(value);
        }

        public int CanRcvCnt
        {
            get => _privateCanRcvCntProperty.GetValue();
            set => _privateCanRcvCntProperty.SetValue(value);
        }

        public RewardTaskState TaskState
        {
            get => (RewardTaskState) State;
            set => State = (int) value;
        }

        /// <summary>
        /// The progress shown depends on the task's Limit, and amount ends up between 0 and
        /// cfgItem.Amount when it started non-negative.
        /// </summary>
        public void SetUp(ChristmasActContributionTaskItemData cfgItem, System.Action callback)
        {
            Amount = cfgItem.Reward.amount;
            IconScore = UIDataUtils.GetRewardIcon(cfgItem.Reward.resId, false);

            var amount = ProfileMgr.ChristmasActProfile.GetContributionTaskAmount(cfgItem.Index);
            var rcv = ProfileMgr.ChristmasActProfile.GetContributionTaskRcvCnt(cfgItem.Index);
            CanRcvCnt = ProfileMgr.ChristmasActProfile.GetContributionTaskCanRcvCnt(cfgItem);

            // A single-claim task just caps progress. For example, 7 contributed toward a target
            // of 5 shows 5/5.
            if (cfgItem.Limit == 1)
            {
                amount = Mathf.Min(amount, cfgItem.Amount);
            }
            else if (cfgItem.Limit > 0 && CanRcvCnt + rcv >= cfgItem.Limit)
            {
                amount = cfgItem.Amount;
            }
            else if (amount > 0)
            {
                // Repeatable tasks show progress inside the current cycle. For example, target 5
                // with 12 contributed shows 2/5, and 10 contributed shows 5/5 instead of 0/5.
                amount %= cfgItem.Amount;
                if (amount == 0)
                    amount = cfgItem.Amount;
            }

            // The 1f factor forces floating-point division. Integer division would give 0 for any
            // partial progress.
            ProgressNum = 1f * amount / cfgItem.Amount;
            ProgressStr = $"{amount}/{cfgItem.Amount}";
            Des = LocalizeUtils.GetTaskDesc(cfgItem.Id, cfgItem.Amount, "#3E5289");
            if (cfgItem.Limit > 0)
            {
                // Appends the claimed count against the limit, for example "(1/3)". Unlimited
                // tasks (Limit 0) get no suffix.
                Des += $"({rcv}/{cfgItem.Limit})";
            }

            _cfgItem = cfgItem;

            TaskState = ProfileMgr.ChristmasActProfile.GetContributionTaskState(cfgItem);

            _callback = callback;
        }

        private void Receive()
        {
            // Captured before the request, so the analytics event reports the claimable count as
            // it was when the tap happened.
            var cnt = CanRcvCnt;

            Client.BlockedRequest("ChristmasActLogic:ReceiveContributionTaskReward", _cfgItem.Index)
                .OnRequestSuccess(result =>
                {
                    // Parses the server's "teamScore" field into the team profile before the
                    // callback runs, so the callback's refresh sees the new score.
                    ProfileMgr.TeamProfile.ChristmasScore = Int32.Parse(result["teamScore"].ToString());
                    _callback?.Invoke();
                    GA.GameAnalysis.GA_ChristmasTask_Task(_cfgItem , cnt);
                }); 
        }

        public void OnTapBtn()
        {
            // Only the 可领取 and 进行中 states react to taps; any other state does nothing.
            if (TaskState == RewardTaskState.可领取)
            {
                Receive();
            }
            else if (TaskState == RewardTaskState.进行中)
            {
                PageHepler.TaskJumpTo(_cfgItem.Id);
            }
        }

        public void OnTapReward()
        {
            ActivityManager.Inst.ShowOARewardBubble(_cfgItem.Reward , BubbleDirection.Up);
        }
    }
}
