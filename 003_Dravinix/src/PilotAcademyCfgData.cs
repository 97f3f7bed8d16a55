/*
 * Defines the pilot academy entry types and the config that fills them. Load parses the
 * "benefits", "checkpoint" and "task" sections into lists of per-day entries, the "consumption"
 * section into per-day purchase entries, and a second file into cumulative sum tasks. Lookups
 * select a list by PilotAcademyType index and then filter it by day or major id, while
 * GetPilotAcademy splits a combined id to find one entry. The returned lists are the stored ones,
 * not copies.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class PilotAcademyInfo
    {
        public int majorId;

        public int dayIdx;

        public int targetAmount;

        public string reward;
        
        public RewardTaskState state;
        
        public int taskType;
        
        
        /// <summary>
        /// Packs both ids into one number, e.g. majorId 3 and dayIdx 2 give 3002; dayIdx must stay
        /// below 1000 for the split in GetPilotAcademy to work.
        /// </summary>
        public int CombineId => majorId * 1000 + dayIdx;
    }
    public class ConsumptionInfo
    {
        public int dayIdx;
        public int needDiamond;
        public int originDiamond;
        public int count;
        public string reward;
    }

    public class PilotAcademySumInfo
    {
        public int id;
        public int targetAmount;
        public string reward;
        public int rewardnum;
    }
    public class PilotAcademyCfgData : TextCfgData
    {
        private List<PilotAcademyInfo> benefitsList = new List<PilotAcademyInfo>();

        private List<PilotAcademyInfo> checkpointList = new List<PilotAcademyInfo>();

        private List<PilotAcademyInfo> taskList = new List<PilotAcademyInfo>();

        private List<ConsumptionInfo> consumptionList = new List<ConsumptionInfo>();

        private List<PilotAcademySumInfo> sumTask = new List<PilotAcademySumInfo>();

        public float Duration { get; private set; }
        public override string ConfigFileName => "pilotAcademyData";

        protected override void Load(string txt)
        {
            var pilotAcademy = Json.Deserialize(txt) as Dictionary<string, object>;

            // Fixed at 864000 seconds (ten days) rather than read from the JSON.
            Duration = 86400 * 10;
            ParseInfo(benefitsList, DataUtil.TryGetDictionary(pilotAcademy, "benefits"));
            ParseInfo(checkpointList, DataUtil.TryGetDictionary(pilotAcademy, "checkpoint"));
            ParseInfo(taskList, DataUtil.TryGetDictionary(pilotAcademy, "task"));
            ParseConsum(consumptionList, DataUtil.TryGetDictionary(pilotAcademy, "consumption"));

            // The sum tasks come from a separate "pilotAcademySumData" file, so they are reloaded
            // each time this config loads.
            var p = Json.Deserialize(ConfigDataHelper.ReadFileContent("pilotAcademySumData", true)) as Dictionary<string, object>;

            ParseSumTask(p);
        }

        private void ParseInfo(List<PilotAcademyInfo> infoList, Dictionary<string, object> tDict)
        {
            // A missing section returns before Clear, so that list keeps whatever it held from an
            // earlier load.
            if (tDict == null)
            {
                return;
            }
            
            infoList.Clear();
            foreach (var kv in tDict)
            {
                var item = kv.Value as Dictionary<string, object>;
                // Slash-separated targets make one entry per day; e.g. "5/10/20" yields dayIdx 1,
                // 2 and 3, all sharing this majorId.
                var targetAmounts = DataUtil.TryGetString(item, "targetAmount").Split('/');
                for (int i = 0; i < targetAmounts.Length; i++)
                {
                    var info = new PilotAcademyInfo();
                    var dayIdx = i + 1;
                    info.majorId = int.Parse(kv.Key);
                    info.dayIdx = dayIdx;
                    info.targetAmount = int.Parse(targetAmounts[i]);
                    info.taskType = DataUtil.TryGetInt(item, "tt");
                    // "reward" and "rewardNum" hold one comma-separated group per day, and each
                    // group holds slash-separated items; both need at least as many groups as
                    // there are targets.
                    var rewardItemIds = DataUtil.TryGetString(item, "reward").Split(',');
                    var rewardItemCounts = DataUtil.TryGetString(item, "rewardNum").Split(',');
                    List<string[]> allRewardCounts = new List<string[]>(rewardItemIds.Length);
                    List<string[]> allRewardIds = new List<string[]>(rewardItemIds.Length);
                    for (int j = 0; j < targetAmounts.Length; j++)
                    {
                        allRewardCounts.Add(rewardItemCounts[j].Split('/'));
                        allRewardIds.Add(rewardItemIds[j].Split('/'));
                    }

                    string rewardStr = string.Empty;
                    // Pairs day i's ids with its counts; e.g. reward "a/b,c" and rewardNum "1/2,3"
                    // give day 1 "a:1,b:2" and day 2 "c:3". The number of items follows the counts
                    // group.
                    for (int j = 0; j < allRewardCounts[i].Length; j++)
                    {
                        rewardStr += $"{allRewardIds[i][j]}:{allRewardCounts[i][j]},";
                    }

                    info.reward = rewardStr.TrimEnd(',');

                    infoList.Add(info);
                }
            }
        }

        private void ParseConsum(List<ConsumptionInfo> infoList, Dictionary<string, object> tDict)
        {
            if (tDict == null)
            {
                return;
            }
            
            infoList.Clear();

            foreach (var kv in tDict)
            {
                var item = kv.Value as Dictionary<string, object>;
                var info = new ConsumptionInfo();
                // The key is the day number, and each consumption entry stands for one day.
                info.dayIdx = int.Parse(kv.Key);
                info.needDiamond = DataUtil.TryGetInt(item, "needDiamond");
                info.originDiamond = DataUtil.TryGetInt(item, "originDiamond");
                info.count = DataUtil.TryGetInt(item, "count");
                info.reward = DataUtil.TryGetString(item, "reward");

                infoList.Add(info);
            }
        }

        private void ParseSumTask(Dictionary<string, object> mdict)
        {
            sumTask.Clear();
            foreach (var kv in mdict)
            {
                var item = new PilotAcademySumInfo();
                var dict = kv.Value as Dictionary<string, object>;
                // Sum task ids come from the JSON keys.
                item.id = int.Parse(kv.Key);
                item.targetAmount = DataUtil.TryGetInt(dict, "targetAmount");
                item.reward = DataUtil.TryGetString(dict, "reward");
                item.rewardnum = DataUtil.TryGetInt(dict, "rewardNum");
                sumTask.Add(item);
            }
        }

        public List<PilotAcademyInfo> GetAllPilotAcademyInfos(int typeIdx)
        {
            // Consumption and any unknown index return null here; consumption entries are reached
            // through GetConsumptionInfos instead.
            var type = (PilotAcademyType) typeIdx;
            switch (type)
            {
                case PilotAcademyType.Benefits:
                    return benefitsList;
                case PilotAcademyType.Checkpoint:
                    return checkpointList;
                case PilotAcademyType.Task:
                    return taskList;
                default:
                    return null;
            }
        }

        public List<ConsumptionInfo> GetConsumptionInfos()
        {
            return consumptionList;
        }

        /// <summary>
        /// 依据typeId和DayId找出一類任務
        /// </summary>
        /// <param name="typeIdx"></param>
        /// <param name="dayIdx">1~10</param>
        /// <returns></returns>
        public List<PilotAcademyInfo> GetPilotAcademyInfos(int typeIdx, int dayIdx)
        {
            var allData = GetAllPilotAcademyInfos(typeIdx);
            if (allData == null)
            {
                return null;
            }

            var wantInfoList = new List<PilotAcademyInfo>();

            // For Benefits the second argument is matched against dayIdx, but for Checkpoint and
            // Task it is matched against majorId.
            PilotAcademyType type = (PilotAcademyType)typeIdx;
            for (int i = 0; i < allData.Count; i++)
            {
                switch (type)
                {
                    case PilotAcademyType.Benefits:
                        if (allData[i].dayIdx == dayIdx)
                        {
                            wantInfoList.Add(allData[i]);
                        }

                        break;
                    case PilotAcademyType.Checkpoint:
                    case PilotAcademyType.Task:
                        if (allData[i].majorId == dayIdx)
                        {
                            wantInfoList.Add(allData[i]);
                        }
                        break;
                }

               
            }

            return wantInfoList;
        }

        public ConsumptionInfo GetConsumptionInfo(int dayIdx)
        {
            // Returns null when no entry has that day.
            return consumptionList.Find(x => x.dayIdx == dayIdx);
        }

        public PilotAcademyInfo GetPilotAcademy(int conbineTaskId, int typeIdx)
        {
            var type = (PilotAcademyType)typeIdx;
            //可能傳入可能傳出CombineId, taskId, taskType, 例: UI送出CombineID, comm送出taskId, type
            int curDayIdx = (type == PilotAcademyType.Benefits || type == PilotAcademyType.Consumption)
                ? conbineTaskId % 1000
                : conbineTaskId / 1000;

            var infoList = GetPilotAcademyInfos(typeIdx, curDayIdx);
            if (infoList == null)
            {
                // For Consumption the list lookup yields null, so this returns null.
                return null;
            }

            for (int i = 0; i < infoList.Count; i++)
            {
                // The filter can return several entries, so the full combined id picks the exact
                // one.
                if (infoList[i].CombineId == conbineTaskId)
                {
                    return infoList[i];
                }
            }

            return null;
        }

        public List<PilotAcademySumInfo> GetPilotAcademySumInfos()
        {
            return sumTask;
        }

        public PilotAcademySumInfo GetPilotAcademySumInfo(int taskId)
        {
            // Null when no sum task has this id.
            return sumTask.Find(s => s.id == taskId);
        }
    }
}
