/*
 * Loads the newbieTask JSON array into a list of task entries and looks them up by id. A separate
 * static table maps task target ids to tutorial steps, and 0 comes back for any target without a
 * step.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class NewbieTaskCfgItem
    {
        public int Id;
        public int Chapter;
        public int TargetId;
        public int TargetCnt;
        public string Reward;
    }

    public class NewbieTaskCfgData : TextCfgData
    {
        public override string ConfigFileName
        {
            get { return "newbieTask"; }
        }

        private List<NewbieTaskCfgItem> taskList = new List<NewbieTaskCfgItem>();

        private static readonly Dictionary<int, TutorialStage> TargetTutorialStageMap =
            new Dictionary<int, TutorialStage>()
            {
                {5106, TutorialStage.X5106}, //技能校验
            };

        /// <summary>
        /// Keyed by the task's TargetId value.
        /// </summary>
        private static readonly Dictionary<int, TutorialStep> TargetTutorialStepMap =
            new Dictionary<int, TutorialStep>()
            {
                {5106, TutorialStep.X603}, //技能校验
            };

        protected override void Load(string txt)
        {
            // A root that is not a JSON array returns early and leaves the previous task list
            // untouched.
            List<object> list = Json.Deserialize(txt) as List<object>;
            if (list == null)
            {
                return;
            }

            // Clearing first makes a reload replace the old tasks instead of appending to them.
            taskList.Clear();
            foreach (var item in list)
            {
                // Elements that are not JSON objects are skipped without logging.
                Dictionary<string, object> jsonDic = item as Dictionary<string, object>;
                if (jsonDic != null)
                {
                    NewbieTaskCfgItem cfgItem = new NewbieTaskCfgItem();
                    // The keys are read exactly as written, mixing lowercase id and reward with
                    // capitalised Chapter, TargetId and TargetCnt. Missing keys default to 0 or to
                    // an empty string.
                    cfgItem.Id = jsonDic.TryGetInt("id", 0);
                    cfgItem.Chapter = jsonDic.TryGetInt("Chapter", 0);
                    cfgItem.TargetId = jsonDic.TryGetInt("TargetId", 0);
                    cfgItem.TargetCnt = jsonDic.TryGetInt("TargetCnt", 0);
                    cfgItem.Reward = jsonDic.TryGetString("reward", "");

                    taskList.Add(cfgItem);
                }
            }
        }

        public NewbieTaskCfgItem GetNewbieTaskCfgItem(int curId)
        {
            // Searches the list linearly and returns the first match, or null when no task has
            // that id.
            return taskList.Find(it => it.Id == curId);
        }

        /// <summary>
        /// Reads TargetTutorialStepMap rather than the stage map. An unmapped target returns 0, the
        /// enum's zero value.
        /// </summary>
        public TutorialStep GetNewbieTaskTutorialStage(int targetId)
        {
            if (TargetTutorialStepMap.ContainsKey(targetId))
            {
                return TargetTutorialStepMap[targetId];
            }

            return 0;
        }
    }
}
