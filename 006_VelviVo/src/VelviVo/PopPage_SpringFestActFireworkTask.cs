using System.Collections.Generic;
using System.Linq;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using GA;

namespace VelviVo
{
    /// <summary>
    /// 烟火游戏任务弹窗
    /// </summary>
    public class PopPage_SpringFestActFireworkTask : AbstractPage
    {
        private List<SpringFestActFireworkTaskItemData> _tasks;
        private SpringFestActCfgData _cfgData;

        public string Title { get => _privateTitleProperty.GetValue(); set => _privateTitleProperty.SetValue(value); }
        private readonly Property<string> _privateTitleProperty = new Property<string>();
        
        public int MyScore { get => _privateMyScoreProperty.GetValue(); set => _privateMyScoreProperty.SetValue(value); }
        private readonly Property<int> _privateMyScoreProperty = new Property<int>();

        public string Time { get => _privateTimeProperty.GetValue(); set => _privateTimeProperty.SetValue(value); }
        private readonly Property<string> _privateTimeProperty = new Property<string>();

        public Collection<SpringFestActFireworkTaskItem> TaskList => _privateTaskList;
        private readonly Collection<SpringFestActFireworkTaskItem> _privateTaskList = new Collection<SpringFestActFireworkTaskItem>();

        public override void OnCreate()
        {
            _cfgData = CfgDataCollection.GetSpringFestActCfgData();
        }

        public override void OnBringIn()
        {
            Title = LocalizeUtils.ToTitleUpper( LanguageManager.GetValue("GetMoreFireworks"));            
            Refresh();
            // Calls RefreshPerSec immediately and then every second. CancelInvoke in OnDismiss
            // stops it.
            InvokeRepeating("RefreshPerSec", 0, 1);
            Messenger.AddListener("UserProfileUpdate", Refresh);
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            CancelInvoke();
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
        }

        private void Refresh()
        {
            // Once the activity has ended nothing is updated. RefreshPerSec closes the page.
            if (!_cfgData.IsActive())
            {
                return;
            }

            // The tasks are copied and sorted only during bring-in. Later refreshes keep that
            // order so rows do not jump after a claim.
            if (!IsFinishedBringIn)
            {
                var list = _cfgData.FireworkTasks;
                // ToList copies the list, so sorting leaves the config list's order untouched.
                _tasks = list.ToList();
                _tasks.Sort(TaskCompare);

                for (int i = 0; i < _tasks.Count; i++)
                {
                    var item = _tasks[i];
                    UIBindingHelper.GetItem(i, TaskList).SetData(item);
                }
            }
            else
            {
                for (int i = 0; i < _tasks.Count; i++)
                {
                    var item = _tasks[i];
                    UIBindingHelper.GetItem(i, TaskList).SetData(item);
                }
            }

            MyScore = ProfileMgr.SpringFestActProfile.FireworkScore;
        }

        private void RefreshPerSec()
        {
            if(!CfgDataCollection.GetSpringFestActCfgData().IsActive())
            {
                // Time is still written after Hide in the same tick.
                Hide(true);
                MonoSingletonAC<TipsMgr>.Inst.Create("ActivityEnds");
            }
            // The countdown runs to the next day, when the tasks reset.
            Time = LanguageManager.GetAddColonValue("TaskReset") + TimeFormatter.FormatTime(TimeUtil.CalcSecondsToNextDay(TimeManager.Inst.ClientTrustyNowTime));
        }

        /// <summary>
        /// Finished tasks come first and received tasks last. Tasks in the same state are ordered
        /// by ascending Index.
        /// </summary>
        int TaskCompare(SpringFestActFireworkTaskItemData a, SpringFestActFireworkTaskItemData b)
        {
            var taskDataA = ProfileMgr.SpringFestActProfile.GetFireworkTaskState(a);
            var taskDataB = ProfileMgr.SpringFestActProfile.GetFireworkTaskState(b);
            if (taskDataA != taskDataB)
            {
                if (taskDataA == RewardTaskState.Received)
                {
                    return 1;
                }
                if (taskDataB == RewardTaskState.Received)
                {
                    return -1;
                }
                if (taskDataA == RewardTaskState.Finish)
                {
                    return -1;
                }
                if (taskDataB == RewardTaskState.Finish)
                {
                    return 1;
                }
            }

            return a.Index - b.Index;
        }
    }
}
