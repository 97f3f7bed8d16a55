/*
 * Builds challenge activities from a JSON text and finds the one running at a given time. Load
 * walks "actList" and, for each activity id, takes its mission, personal reward, team reward and
 * chest entries from the matching tables. When a table has no entry for that id, its "0" entry is
 * used. ChallengeMissionCfgItem parses those entries into lists and lookups, and PersonMissionData
 * parses each mission.
 */
namespace Dravinix
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using MiniJSON;

    public class PersonMissionData
    {
        public string TaskId {get; set;}
        public string Count {get; set;}
        public List<int> PersonRwd {get; set;}
        public List<int> TeamRwd {get; set;}
        public int LocationId {get; set;}

        /// <summary>
        /// Null or empty info leaves every property at its default: null strings and lists, and
        /// LocationId 0 rather than the -1 used when only that field is missing.
        /// </summary>
        public PersonMissionData(Dictionary<string, object> info)
        {
            if (info == null || info.Count <= 0)
            {
                return;
            }
            TaskId = DataUtil.TryGetString(info, "taskId", "");
            Count = DataUtil.TryGetString(info, "count", "");
            // Rewards are '/'-separated ints. A missing or empty field yields an empty
            // list.
            PersonRwd = Array.ConvertAll(DataUtil.TryGetString(info, "prwd", "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries), Convert.ToInt32).ToList();
            TeamRwd = Array.ConvertAll(DataUtil.TryGetString(info, "trwd", "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries), Convert.ToInt32).ToList();
            LocationId = DataUtil.TryGetInt(info, "locationId", -1);
        }
    }

    public class ChallengeMissionCfgItem
    {
        public DateTime _startTime;

        public DateTime _endTime;

        public System.DateTime DisplayEndTime
        {
            get
            {
                return _endTime;
            }
        }

        public System.DateTime DisplayStartTime
        {
            get
            {
                return _startTime;
            }
        }

        public int _id;

        public int _buyBoxLimit; // 购买箱子限制

        public int _boxScore; // 开启每个箱子需要的积分

        public int _boxPrice; // 购买一个箱子的价格 （砖石）

        public List<PersonMissionData> _personMission = new List<PersonMissionData>(); // 个人任务具体信息

        public List<int> _personRwdIndex = new List<int>(); // 领取个人进度奖励积分点

        public Dictionary<int, string> _personRwd = new Dictionary<int, string>();  // 个人进度奖励

        public List<string> _teamRwd = new List<string>();

        public string _chestStr;

        /// <summary>
        /// Requires startTime and endTime in activityDict and non-null teamRwdList and chestRwdStr;
        /// personMission and personRwd may be null.
        /// </summary>
        public ChallengeMissionCfgItem(int actId, Dictionary<string, object> activityDict, Dictionary<string, object> personMission, List<object> personRwd, List<object> teamRwdList, string chestRwdStr)
        {
            {
                _id = actId;
                _startTime = DateTime.Parse((string)activityDict["startTime"]);
                _endTime = DateTime.Parse((string)activityDict["endTime"]);
                _buyBoxLimit = DataUtil.TryGetInt(activityDict, "boxLimit", 0);
                _boxScore = DataUtil.TryGetInt(activityDict, "boxScore", 0);
                _boxPrice = DataUtil.TryGetInt(activityDict, "boxPrice", 0);
                if (personMission != null)
                {
                    foreach (KeyValuePair<string, object> pair in personMission)
                    {
                        var x = new PersonMissionData(pair.Value as Dictionary<string, object>);
                        _personMission.Add(x);
                    }
                }

                if (personRwd != null)
                {
                    personRwd.ForEach(x =>
                    {
                        // Each entry is "index|reward"; a repeated index throws from
                        // Dictionary.Add.
                        var o = x.ToString().Split("|");
                        var idx = int.Parse(o[0]);
                        _personRwdIndex.Add(idx);
                        _personRwd.Add(idx, o[1].ToString());
                    });
                    // Sorted so the score points come out ascending, whatever the config order.
                    _personRwdIndex.Sort();
                }
                teamRwdList.ForEach(x =>
                {
                    _teamRwd.Add(x.ToString());
                });
                var tempList = new List<string>(6);
                // Keeps only the part before '|' in each comma-separated entry, so "a|1,b|2"
                // becomes "a,b".
                chestRwdStr.Split(",").ForEach(x =>
                {
                    var splits = x.Split("|");
                    tempList.Add(splits[0].ToString());
                });
                _chestStr = string.Join(",", tempList);
            }
        }

        public PersonMissionData GetPersonMissionData(string taskId)
        {
            // Returns null when no mission has that taskId.
            return _personMission.Find(x =>
            {
                return x.TaskId == taskId;
            });
        }

        /// <summary>
        /// Returns the item's own list, so a caller that changes it changes this item.
        /// </summary>
        public List<int> GetScoreRwdReceivePointList()
        {
            return _personRwdIndex;
        }
    }

    public class ChallengeMissionCfgData : TextCfgData
    {
        private List<ChallengeMissionCfgItem> _activityList = new List<ChallengeMissionCfgItem>();

        public override string ConfigFileName
        {
            get
            {
                return "challengeMissionCfg";
            }
        }

        protected override void Load(string txt)
        {
            var jsonObj = Json.Deserialize(txt) as Dictionary<string, object>;
            // Empty or unparseable text returns before clearing, which keeps the previously loaded
            // activities.
            if (jsonObj == null || jsonObj.Count <= 0)
            {
                return;
            }

            _activityList.Clear();

            // All five tables are read by indexer, so each must be present in the text.
            var actsDict = jsonObj["actList"] as Dictionary<string, object>;
            var missionList = jsonObj["missionList"] as Dictionary<string, object>;
            var personRwdList = jsonObj["personRwdList"] as Dictionary<string, object>;
            var teamRwdList = jsonObj["teamRwdList"] as Dictionary<string, object>;
            var chestList = jsonObj["chestList"] as Dictionary<string, object>;

            foreach (KeyValuePair<string, object> pair in actsDict)
            {
                var actId = pair.Key;
                var activityDict = pair.Value as Dictionary<string, object>;

                // An activity without its own entry uses entry "0", which then has to exist in
                // that table.
                var personMissionCfg = (missionList.ContainsKey(actId)) ? missionList[actId] : missionList["0"];
                var personMission = personMissionCfg as Dictionary<string, object>;

                var personRwdCfg = (personRwdList.ContainsKey(actId)) ? personRwdList[actId] : personRwdList["0"];
                var personRwd = personRwdCfg as List<object>;

                var teamRwdCfg = (teamRwdList.ContainsKey(actId)) ? teamRwdList[actId] : teamRwdList["0"];
                var teamRwd = teamRwdCfg as List<object>;

                var chestRwdCfg = (chestList.ContainsKey(actId)) ? chestList[actId] : chestList["0"];
                // The chest entry is passed on as text and split later by ChallengeMissionCfgItem.
                var chestRwd = chestRwdCfg.ToString();

                _activityList.Add(new ChallengeMissionCfgItem(int.Parse(actId),
                        activityDict, personMission, personRwd, teamRwd, chestRwd));
            }

        }

        /// <summary>
        /// Returns the first activity in load order whose open time window contains now, or null
        /// when none does.
        /// </summary>
        public ChallengeMissionCfgItem GetActiveActivity(System.DateTime now)
        {
            foreach (var item in _activityList)
            {
                if (now > item._startTime && now < item._endTime)
                {
                    return item;
                }
            }
            return null;
        }

    }
}
