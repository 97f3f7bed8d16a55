/*
 * Builds activity stage rewards, activity box ids and entry tickets from three config files that
 * Load reads itself through ConfigDataHelper, in the order box map, stage rewards, tickets. Each
 * loader clears its own dictionary before filling it, so running Load again replaces the earlier
 * data rather than adding to it. Lookups use activity or mode names as keys and return null, -1 or
 * an empty list when nothing matches.
 */
using System;
using System.Collections.Generic;
using Dravinix.Base.EF5;
using Dravinix.MiniJSON;

namespace Dravinix
{
public class BattleActivityEtcRwdCfgData : TextCfgData
{
    //配置文件
    private Dictionary<string, List<int>> _rewardStageDic = new Dictionary<string, List<int>>();
    private Dictionary<string, RewardContentItem> _stageRewardDetail = new Dictionary<string, RewardContentItem>();
    private Dictionary<string, GameTicketItem> _ticketDataDic = new Dictionary<string, GameTicketItem>();
    private Dictionary<string, int> _actBoxMap = new Dictionary<string, int>();

    public override string ConfigFileName
    {
        get { return ""; }
    }

    /// <summary>
    /// Names the three source files this data is built from, which is why ConfigFileName can stay
    /// empty.
    /// </summary>
    public override bool IsRelativeToFile(string fileName)
    {
        return fileName == "battleActivityStageRwd"
               || fileName == "battleActivityBoxMap"
               || fileName == "battleActivityTicket";
    }

    protected override void Load(string txt)
    {
        // The text argument is not used; all three files are read by name inside LoadConfig.
        LoadConfig();
    }

    private void LoadConfig()
    {
        LoadBoxMap();
        LoadStageReward();
        LoadTicketData();
    }

    private void LoadStageReward()
    {
        _rewardStageDic.Clear();
        _stageRewardDetail.Clear();
        var content = ConfigDataHelper.ReadFileContent("battleActivityStageRwd", true);
        var jdict = Json.Deserialize(content) as Dictionary<string, object>;
        // Expected shape is activity name, then stage number, then a reward object whose pairs are
        // joined as "key:value".
        foreach (var pair in jdict)
        {
            var key = pair.Key;
            var value = pair.Value as Dictionary<string, object>;
            
            List<int> stages = new List<int>();
            foreach (var rewardPair in value)
            {
                var stage = int.Parse(rewardPair.Key);
                stages.Add(stage);
                //加载每天奖励
                var rewards = rewardPair.Value as Dictionary<string, object>;

                RewardContentItem item = null;
                // Each pair replaces item, so when a stage has several pairs only the last one is
                // stored, and a stage with no pairs is listed without a detail entry.
                foreach (var rwd in rewards)
                {
                    //3:r401:8000
                    var content2 = String.Concat(rwd.Key, ":", rwd.Value);
                    item = new RewardContentItem(content2);
                }
                if (item != null)
                {
                    // The key takes the form "activity_stage", for example "foo_3", which
                    // GetStageRewardDetail builds the same way.
                    _stageRewardDetail[String.Concat(key, "_", stage)] = item;
                }
            }
            _rewardStageDic[key] = stages;           
        }
    }
    //获取一个活动的每日奖励列表
    public List<int> GetRewardStageList(string activityName)
    {
        List<int> results;
        _rewardStageDic.TryGetValue(activityName, out results);
        // An unknown activity gets an empty list that is also stored, so later calls return the
        // same non-null instance.
        if (results == null)
        {
            results = new List<int>();
            _rewardStageDic[activityName] = results;
        }
        return results;
    }

    public RewardContentItem GetStageRewardDetail(string activityName, int stage)
    {
        RewardContentItem results;
        var key = String.Concat(activityName, "_", stage);
        _stageRewardDetail.TryGetValue(key, out results);
        
        // Null when that activity and stage have no reward.
        return results;
    }

    private void LoadBoxMap()
    {
        var content = ConfigDataHelper.ReadFileContent("battleActivityBoxMap", true);
        var jdict = Json.Deserialize(content) as Dictionary<string, object>;
        _actBoxMap.Clear();
        foreach (var pair in jdict)
        {
            var key = pair.Key;
            // Convert.ToInt32 accepts whatever numeric type the JSON parser produced for the
            // value.
            _actBoxMap[key] = Convert.ToInt32(pair.Value);
        }
    }

    public int GetActivityBoxId(string activityName)
    {
        int boxid = 0;
        // TryGetValue writes 0 on a miss, so -1 is set to tell a missing activity apart from one
        // mapped to box 0.
        if (!_actBoxMap.TryGetValue(activityName, out boxid))
        {
            boxid = -1;
        }
        return boxid;
    }

    private void LoadTicketData()
    {
        // 挑战入场券
        _ticketDataDic.Clear();
        var content = ConfigDataHelper.ReadFileContent("battleActivityTicket", true);
        var jdict = Json.Deserialize(content) as Dictionary<string, object>;
        foreach (var pair in jdict)
        {
            var item = new GameTicketItem();
            item.oriParam = pair.Value as Dictionary<string, object>;
            // Only an "ff" value of 1 marks the first entry as free; a missing key counts as 0.
            item.firstFree = DataUtil.TryGetInt(item.oriParam, "ff", 0) == 1;
            // "pri" is required and must be a string: a missing key throws KeyNotFoundException
            // and another type throws InvalidCastException.
            item.price = CfgDataUtils.ParseResCost((string)item.oriParam["pri"], ':');
            _ticketDataDic[pair.Key] = item;
        }
    }

    /// <summary>
    /// The enum member name is the lookup key, so ticket keys must match those names exactly.
    /// </summary>
    public GameTicketItem GetTicketByActMode(ActMode mode)
    {
        return GetGameTicketItem(mode.ToString());
    }

    public GameTicketItem GetTicketByGameMode(GameMode mode)
    {
        return GetGameTicketItem(mode.ToString());
    }
    /// <summary>
    /// 获取不同的门票
    /// </summary>
    public GameTicketItem GetGameTicketItem(string modeName)
    {
        GameTicketItem results = null;
        _ticketDataDic.TryGetValue(modeName, out results);
        // Null when no ticket is configured for that name.
        return results;
    }
}
}
