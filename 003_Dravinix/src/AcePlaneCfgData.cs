/*
 * Builds, per plane code, an opening reward and a list of tasks from a JSON object, then returns
 * that bundle by code. Each task is a single string "taskId|needLevel|phase|phase…", and each
 * phase is "target1[@target2],reward,rewardExp", so the three nested classes mirror these levels
 * of splitting.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class AcePlaneCfgItem
    {
        public string OpenReward { get; set; }
        public List<AcePlaneCfgTask> TaskList { get; set; }
    }

    public class AcePlaneCfgTask
    {
        public int TaskId { get; set; }
        public int NeedLevel { get; set; }
        public List<AcePlaneCfgPhase> PhaseList { get; set; }
    }

    public class AcePlaneCfgPhase
    {
        public int Target1 { get; set; }
        public int Target2 { get; set; }
        public string Reward { get; set; }
        public string RewardExp { get; set; }
    }

    public class AcePlaneCfgData : TextCfgData
    {
        public const int OpenWinCount = 5;
        private readonly Dictionary<string, AcePlaneCfgItem> _dataDic = new Dictionary<string, AcePlaneCfgItem>();

        public override string ConfigFileName
        {
            get { return "acePlane"; }
        }

        protected override void Load(string data)
        {
            // The dictionary is not cleared here, so reloading overwrites codes present in the new
            // text and keeps any others.
            foreach (var plane in Json.Deserialize<Dictionary<string,object>>(data))
            {
                var planeCode = plane.Key;
                var planeValue = (Dictionary<string,object>) plane.Value;
                var taskArray = DataUtil.TryGetList(planeValue, "task");
                var taskList = new List<AcePlaneCfgTask>();

                for (int i = 0; i < taskArray.Count; i++)
                {
                    // Task entries must be strings; another JSON type makes this cast throw
                    // InvalidCastException.
                    var taskString = (string) taskArray[i];
                    var taskArr = taskString.Split('|');
                    var taskConfig = new AcePlaneCfgTask
                    {
                        TaskId = int.Parse(taskArr[0]),
                        NeedLevel = int.Parse(taskArr[1]),
                        PhaseList = new List<AcePlaneCfgPhase>()
                    };
                    // Parts from index 2 on are phases; e.g. "3|10|5@2,r1,e1|8,r2,e2" gives TaskId
                    // 3, NeedLevel 10 and phases with targets (5, 2) and (8, 0).
                    for (int j = 2; j < taskArr.Length; j++)
                    {
                        var phaeseString = taskArr[j];
                        var phaeseArr = phaeseString.Split(',');
                        var targetArr = phaeseArr[0].Split('@');
                        // Target2 is 0 when no '@' is present; since phases split on ',', a reward
                        // containing a comma would shift what lands in RewardExp.
                        var phaeseConfig = new AcePlaneCfgPhase
                        {
                            Target1 = int.Parse(targetArr[0]),
                            Target2 = targetArr.Length > 1 ? int.Parse(targetArr[1]) : 0,
                            Reward = phaeseArr[1],
                            RewardExp = phaeseArr[2]
                        };
                        taskConfig.PhaseList.Add(phaeseConfig);
                    }
                    taskList.Add(taskConfig);
                }

                _dataDic[planeCode] = new AcePlaneCfgItem
                {
                    OpenReward = DataUtil.TryGetString(planeValue, "openReward"),
                    TaskList = taskList
                };
            }
        }

        public AcePlaneCfgItem GetConfig(string planeCode)
        {
            // Uses the indexer, so an unknown code throws KeyNotFoundException instead of
            // returning null.
            return _dataDic[planeCode];
        }
    }
}
