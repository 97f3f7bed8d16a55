/*
 * Binds one season gift task: its description, medal reward, progress text and a state read from
 * SeasonGiftProfile. SetUp stores the config entry and then calls Refresh, which can be called
 * again later to update state and progress alone. OnTapBtn refuses after the activity has ended.
 * Otherwise state 0 jumps to the task, state 1 claims the reward through a blocked server request
 * and then shows the reward, and any other state shows a received tip.
 */
using Cysharp.Threading.Tasks;
using UIBinding;
using UnityEngine;
using Dravinix;
using Dravinix.BW;

namespace VelviVo
{
    [Continent(GameContinent.Prefeture)]
    public class SeasonGiftTaskItem : ItemContext
    {
        public string Desc
        {
            get
            {
                return _privateDescProperty.GetValue();
            }
            set
            {
                _privateDescProperty.SetValue(value, false);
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

        public string TaskState
        {
            get
            {
                return _privateTaskStateProperty.GetValue();
            }
            set
            {
                _privateTaskStateProperty.SetValue(value, false);
            }
        }

        public int Amount
        {
            get
            {
                return _privateAmountProperty.GetValue();
            }
            set
            {
                _privateAmountProperty.SetValue(value, false);
            }
        }

        private readonly Property<string> _privateDescProperty = new Property<string>();
        private readonly IntProperty _privateStateProperty = new IntProperty();
        private readonly Property<string> _privateTaskStateProperty = new Property<string>();
        private readonly Property<int> _privateAmountProperty = new Property<int>();
        public string limitType;
        public string limitVal;

        private SeasonGiftTaskItemData _cfgItem;

        public void SetUp(SeasonGiftTaskItemData cfgItem)
        {
            // Must be stored first, because Refresh below and the tap handlers read _cfgItem.
            _cfgItem = cfgItem;

            Desc = LocalizeUtils.GetTaskDesc(cfgItem.Id, cfgItem.Amount);
            Amount = cfgItem.Medal;
            Refresh();
        }

        public void Refresh()
        {
            State = (int)ProfileMgr.SeasonGiftProfile.GetTaskState(_cfgItem);

            int taskAmount = ProfileMgr.SeasonGiftProfile.GetTaskAmount(_cfgItem.Index);
            // Progress is capped at the task's target. For example, 12 done out of 10 shows
            // "10/10", and 4 out of 10 shows "4/10".
            TaskState = $"{Mathf.Min(taskAmount, _cfgItem.Amount)}/{_cfgItem.Amount}";
        }

        public void OnTapBtn()
        {
            if (ProfileMgr.SeasonGiftProfile.IsActEnd())
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("ActivityEnds");
                return;
            }

            if (State == 0)
            {
                PageHepler.TaskJumpTo(_cfgItem.Id);
            }
            else if (State == 1)
            {
                // The claim request sends the task's Index. Only on success is the reward shown,
                // as a one-element list, and the task logged to analytics.
                Client.BlockedRequest("OALogic:ReceiveSeasonGiftTaskReward", _cfgItem.Index).OnRequestSuccess((result) =>
                {
                    PageHepler.Workflow_ShowRewardBalance(new() { _cfgItem.Reward });
                    GA.GameAnalysis.GA_SeasonGiftTask(_cfgItem);
                });
            }
            else
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("RewardsReceived");
            }
        }

        /// <summary>
        /// The bubble shows the medal resource from SeasonGiftCfgData rather than this task's own
        /// reward.
        /// </summary>
        private void OnTapMedal()
        {
            SeasonGiftCfgData temp = CfgDataCollection.GetSeasonGiftCfgData();
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(temp.MedalRes, BubbleDirection.LeftDown);
        }
    }
}
