/*
 * Shows the contribution tab of the Christmas activity: a task list filtered by the selected top
 * tab, the player's score, a team-reward flag and a countdown to the period end. Refresh
 * recomputes all three and is triggered on bring-in and on profile updates. Each task row calls
 * back into RefreshTeamRewardNum after a claim. After every list rebuild the scroll view animates
 * to the first claimable task.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Messegers;
using UIBinding;
using UIBinding.Attr;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class ChristmasAct_Contribution : AbstractPage
    {
        [PropertyGen("0")] public int TopTabIndex { get; set; }
        [PropertyGen("")] public string Time { get; set; }
        public Collection<ChristmasActContributionTaskItem> TaskList { get; } = new Collection<ChristmasActContributionTaskItem>();
        [PropertyGen("0")] public int MyScore { get; set; }
        /// <summary>
        /// True when at least one team reward is waiting, as reported by the contribution profile.
        /// </summary>
        [PropertyGen("")] public bool HasTeamReward { get; set; }
        [PropertyGen] public string TaskMarkKey { get; set; }

        private ScrollRect _scrollRect;
        private ChristmasActCfgData _cfgData;
        private float _lastRefreshTime;

        public override void OnCreate()
        {
            _scrollRect = GetComponentInChildren<ScrollRect>(); 
        }

        public override void OnBringIn()
        {
            Messenger.AddListener("UserProfileUpdate" , Refresh);
            InvokeRepeating(nameof(RefreshPerSec) , 0 , 1f);
            _cfgData = CfgDataCollection.GetChristmasActCfgData();
            // A fresh open starts on tab 1, while returning keeps the last selected tab.
            if (!IsReturning)
            {
                TopTabIndex = 1;
            }
            // Without an active period no data is filled in, and RefreshPerSec also leaves the
            // countdown blank.
            if (_cfgData.GetActivePeriod() != null)
            {
                Refresh();
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate" , Refresh);
            CancelInvoke();
        }

        private void RefreshTaskList(int taskType)
        {
            var cfg = _cfgData.ContributionTasks;
            var idx = 0;
            for (int i = 0; i < cfg.Count; i++)
            {
                var cfgItem = cfg[i];
                if (cfgItem.Type == taskType)
                {
                    // idx counts only matching tasks, so rows are packed in config order without
                    // gaps for other types.
                    TaskList.GetOrAddItem(idx++).SetUp(cfgItem, RefreshTeamRewardNum);
                }
                PageHepler.RemoveMoreoutItem(idx, TaskList);
            }
            // Runs without being awaited; the scroll starts on a later frame.
            FocusOnFirstCanReceiveTask().Forget();
        }

        private void Refresh()
        {
            RefreshTeamRewardNum();
            RefreshTaskList(TopTabIndex);
            MyScore = ProfileMgr.ChristmasActProfile.ContributionScore;
        }

        //滚动到有奖励领取的任务上
        private async UniTaskVoid FocusOnFirstCanReceiveTask()
        {
            // Waits for the frame to end so the rebuilt rows exist as children of the scroll
            // content before one is measured.
            await UniTask.WaitForEndOfFrame(this);
            // Falls back to the first row when no task is claimable.
            int firstCanReceiveIdx = 0;
            for (int i = 0; i < TaskList.Count; i++)
            {
                if (TaskList.GetItem(i).TaskState == RewardTaskState.可领取)
                {
                    firstCanReceiveIdx = i;
                    break;
                }
            }

            var itemTransform = _scrollRect.content.GetChild(firstCanReceiveIdx).transform as RectTransform;
            // Centres the target row in the viewport with a 20-unit margin. For example, a
            // viewport of 800 and a row of 200 give an offset of (0, 290).
            var offset = new Vector2(0f , _scrollRect.viewport.Height() - itemTransform.Height() - 20f) * 0.5f;
            _scrollRect.Move2TargetPosition(itemTransform , 0.5f , offset , Ease.Linear);
        }

        private void RefreshTeamRewardNum()
        {
            HasTeamReward = ProfileMgr.ChristmasActProfile.GetContributionTeamRewardNum() > 0;
        }

        private void RefreshPerSec()
        {
            var periodCfgData = CfgDataCollection.GetChristmasActCfgData().GetActivePeriod();
            if (periodCfgData == null) return;
            // Seconds left until the period's end time by the server clock, formatted after the
            // localized "LeftIn" prefix.
            var t = (periodCfgData.endTime - TimeManager.Inst.ServerNowTime).TotalSeconds;
            Time = LanguageManager.GetValue("LeftIn") + TimeFormatter.FormatTime(t);
        }

        public void OnTapTopTab(params object[] @params)
        {
            // Expects the tab index as a boxed int in the first argument.
            TopTabIndex = (int) @params[0];
            RefreshTaskList(TopTabIndex);
        }

        public void OnTapTeamReward()
        {
            PageMgr.ShowPopPage<PopPage_ChristmasActContributionTeamReward>();
        }

        public void OnTapRank()
        {
            PageMgr.ShowPopPage<PopPage_ChristmasActContributionRank>();
        }

        void OnTapScore()
        {
            // Shows the reward of the first configured contribution task as the score bubble.
            ActivityManager.Inst.ShowOARewardBubble(_cfgData.ContributionTasks[0].Reward, BubbleDirection.Up);
        }
    }
}
