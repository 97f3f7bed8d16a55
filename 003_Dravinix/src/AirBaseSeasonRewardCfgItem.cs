/*
 * Holds the reward settings of one season level, read by key from one parsed config dictionary
 * with DataUtil helpers. The caller supplies the level id and whether it is the first or last
 * level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravinix;

namespace Dravinix
{
    /// <summary>
    /// 机场竞赛段位对应奖励表数据结构
    /// </summary>
    public class AirBaseSeasonRewardCfgItem
    {
        public bool IsFirstLevelId;
        public bool IsLastLevelId;
        public int SeasonLevelId;
        public AirBaseSeasonBigLevel SeasonBigLevel;
        public int RequireScore;
        public string StageReward;
        public string StageReward2;
        public List<string> StageProbReward;
        public string SeasonReward;

        public AirBaseSeasonRewardCfgItem(int id, Dictionary<string, object> dict, bool beFirst, bool beLast)
        {
            SeasonLevelId = id;
            SeasonBigLevel = (AirBaseSeasonBigLevel) DataUtil.TryGetInt(dict, "bigId");
            RequireScore = DataUtil.TryGetInt(dict, "star");
            StageReward = DataUtil.TryGetString(dict, "stageReward");
            StageReward2 = DataUtil.TryGetString(dict, "stageReward2");
            SeasonReward = DataUtil.TryGetString(dict, "seasonReward");

            // extReward is split on '/', so "a/b" yields two entries and an empty string yields
            // one empty entry.
            StageProbReward = DataUtil.TryGetString(dict, "extReward").Split("/").ToList();

            IsFirstLevelId = beFirst;
            IsLastLevelId = beLast;
        }
    }
}
