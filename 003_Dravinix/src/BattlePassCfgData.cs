/*
 * Reads the "task" array as a list of lists: the outer index is the activity type and the inner
 * index the task, each with an amount and two reward strings. _iaps holds three fixed purchase
 * ids, read by position through GetIAP.
 */
using System.Collections.Generic;

namespace Dravinix
{
public class BattlePassCfgItem
{
    public int Amt;
    public RewardContentItem Rwd;
    public RewardContentItem AdvRwd;
}

public class BattlePassCfgData : TextCfgData
{
    readonly List<List<BattlePassCfgItem>> _taskList = new List<List<BattlePassCfgItem>>();
    readonly int[] _iaps = new [] { 810, 811, 812 };

    public override string ConfigFileName
    {
        get
        {
            return "battlePass";
        }
    }

    protected override void Load(string cfgDataContent)
    {
        var json = Dravinix.MiniJSON.Json.Deserialize(cfgDataContent) as Dictionary<string, object>;
        // If the text is not a JSON object, the earlier task list is left as it was.
        if (json != null)
        {
            _taskList.Clear();
            var activityL = json.TryGetList("task");
            foreach (var activityT in activityL)
            {
                var taskL = activityT as List<object>;
                var taskLO = new List<BattlePassCfgItem>();
                foreach (var taskT in taskL)
                {
                    var taskJ = taskT as Dictionary<string, object>;
                    // Missing reward strings are passed to RewardContentItem as "" and a missing
                    // amount becomes 0.
                    taskLO.Add(new BattlePassCfgItem
                    {
                        Amt = taskJ.TryGetInt("amt", 0),
                        Rwd = new RewardContentItem(taskJ.TryGetString("rwd", "")),
                        AdvRwd = new RewardContentItem(taskJ.TryGetString("advRwd", ""))
                    });
                }
                _taskList.Add(taskLO);
            }
        }
    }

    public List<BattlePassCfgItem> GetTaskList(int actType)
    {
        // An out-of-range actType throws ArgumentOutOfRangeException, as does an out-of-range idx
        // in GetTaskData.
        return _taskList[actType];
    }

    public BattlePassCfgItem GetTaskData(int actType, int idx)
    {
        return _taskList[actType][idx];
    }

    public int GetIAP(int idx)
    {
        // Only idx 0 to 2 is valid; GetIAP(1) returns 811, and other values throw
        // IndexOutOfRangeException.
        return _iaps[idx];
    }


}
}
