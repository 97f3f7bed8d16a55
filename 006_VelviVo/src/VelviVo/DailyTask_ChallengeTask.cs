/*
 * Shows the championship challenge task list and a season countdown. InitTaskList builds one
 * ChallengeTaskItem per configured task, reusing items by index. It fills each row from the task
 * config and the task profile, and records the first row whose reward can be claimed. OnBringIn
 * builds the list, scrolls to that row, subscribes to profile updates and starts a once-per-second
 * countdown. OnDismiss removes the same subscriptions and stops the countdown. Selecting a row
 * sends a claim; after success, the reward tip's completion callback rebuilds the list.
 */
using System.Collections;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class DailyTask_ChallengeTask : AbstractPage
    {
        public ScrollRect scroll;
        /// <summary>
        /// Index of the first claimable row, or -1 when none is claimable; InitTaskList recomputes
        /// it on every build.
        /// </summary>
        public int firstCanRcv;

        private readonly Property<string> _privateTimeProperty = new Property<string>();
        private readonly Collection<ChallengeTaskItem> _privateItemList = new Collection<ChallengeTaskItem>();

        /// <summary>
        /// Indexed by task position, so the task list must have no more entries than this array.
        /// </summary>
        private string[] iconList = new string[]
        {
            "NumberOfAttendees", "NumberOfVictories", "AccumulatedPoint", "AccumulatedShotDown", "Top32", "Top16",
            "NumberOfWinGuess", "NumberOfWinInGuessGame"
        };

        public string Time
        {
            get { return _privateTimeProperty.GetValue(); }
            set { _privateTimeProperty.SetValue(value); }
        }

        public Collection<ChallengeTaskItem> ItemList
        {
            get { return _privateItemList; }
        }

        public override void OnCreate()
        {
        }

        public override void OnBringIn()
        {
            InitTaskList();
            if (isActiveAndEnabled)
            {
                // Max turns -1 into 0, so with nothing to claim the view scrolls to the first row.
                StartCoroutine(MoveToCanRcv(Mathf.Max(0, firstCanRcv)));
            }

            Messenger.AddListener("UserProfileUpdate", InitTaskList);
            // Starts at once and repeats every second, until RefreshLeftTime cancels it or the
            // page is dismissed.
            InvokeRepeating("RefreshLeftTime", 0, 1);
            ItemList.OnItemSelect += ReceiveItem;
        }

        private void RefreshLeftTime()
        {
            ChampionsLeagueCfgItem item = CfgDataCollection.GetChampionsLeagueCfgData().CheckActiveSeason();
            if (item == null)
            {
                CancelInvoke("RefreshLeftTime");
                return;
            }

            // Seconds until the finals end; a positive value shows the countdown, otherwise the
            // ended text is shown and the timer stops.
            double seconds = (item.FinalsCompetition.EndTime - item.NowTime).TotalSeconds;
            if (seconds > 0)
            {
                Time = LanguageManager.GetValue("EndsIn") + TimeFormatter.FormatTime(seconds, TimeFormatter.TimeUnitType.Day);
            }
            else
            {
                Time =LanguageManager.GetValue("ActivityEnds");
                CancelInvoke("RefreshLeftTime");
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            ItemList.OnItemSelect -= ReceiveItem;
            Messenger.RemoveListener("UserProfileUpdate", InitTaskList);
            CancelInvoke("RefreshLeftTime");
        }

        #region Private Method

        private void InitTaskList()
        {
            var list = CfgDataCollection.GetChampionsLeagueTaskCfgData().GetTaskList();
            firstCanRcv = -1;
            for (int i = 0; i < list.Count; i++)
            {
                ChampionsLeagueTaskCfg item = list[i];
                ChallengeTaskItem taskItem = UIBindingHelper.GetItem<ChallengeTaskItem>(i, ItemList);
                taskItem.Cfg = item;
                taskItem.TaskName = LanguageManager.GetValue("ChampionsLeagueTask_" + item.Id);
                // A value of -1 means already received; any other value is the current progress
                // toward TargetNum.
                int curValue = ProfileMgr.ChampionsLeagueTaskProfile.GetTaskState(item.Id);
                taskItem.Received = (curValue == -1);
                taskItem.CanReceive =(curValue >= item.TargetNum);
                taskItem.RewardIcon = UIDataUtils.GetRewardIcon(item.Reward, false);
                taskItem.RewardNum = item.Reward.amount;
                taskItem.Desc =LanguageManager.GetValue("ChampionsLeagueTaskDes_" + item.Id, item.TargetNum);
                // Example: current 3 and target 5 give Progress 0.6 and the text "3/5". With
                // current 7, Progress becomes 1.4 while the text is capped at "5/5".
                taskItem.Progress = (taskItem.Received ? 1 : (float)curValue / item.TargetNum);
                taskItem.ProgressTxt = (taskItem.Received ? item.TargetNum : Mathf.Min(item.TargetNum, curValue)) +
                                       "/" + item.TargetNum;
                taskItem.TaskIcon = "Icon_"+ iconList[i];
                if (taskItem.CanReceive && firstCanRcv == -1)
                {
                    firstCanRcv = i;
                }
            }
        }

        /// <summary>
        /// Waits 0.2 seconds before scrolling so the rebuilt rows exist; posId is the child index
        /// inside the scroll content.
        /// </summary>
        private IEnumerator MoveToCanRcv(int posId)
        {
            yield return new WaitForSeconds(0.2f);
            if (scroll != null)
            {
                scroll.Move2TargetPosition(scroll.content.GetChild(posId) as RectTransform, 0.3f);
            }
        }

        /// <summary>
        /// Sends a claim only for a row that is claimable and not yet received. The selection is
        /// cleared in every case.
        /// </summary>
        private void ReceiveItem(ItemContext context)
        {
            var item = context as ChallengeTaskItem;
            if (item != null && item.CanReceive && !item.Received)
            {
                ProfileMgr.ChampionsLeagueTaskProfile.RcvTaskRwd(item.Cfg.Id).OnRequestSuccess(t =>
                {
                    MonoSingletonAC<TipsMgr>.Inst.CreateRewardTip(item.RewardIcon, string.Format("x{0}", item.RewardNum),
                        item.PosInfo, 0, () => { InitTaskList(); }
                        );
                    GA.GameAnalysis.GA_ChallengeTask(item.Cfg.Id);
                });
            }

            ItemList.SelectedItem = null;
        }

        #endregion

        
    }
}
