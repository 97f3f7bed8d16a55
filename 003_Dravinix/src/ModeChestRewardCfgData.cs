/*
 * Loads modeChestReward JSON shaped as chestId → level → reward counts into a list of per-level
 * entries for each chest. It answers four lookups: the totals for one chest level, the change from
 * one level to the next, and the lowest and highest configured levels. The lookups never throw on
 * an unknown chest or level. Instead they give zero rewards or the sentinel levels 99 and 0.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class ModeChestRewardCfgData : TextCfgData
    {
        public override string ConfigFileName
        {
            get { return "modeChestReward"; }
        }

        private Dictionary<int, List<ModeChestRewardCfgItem>> dataDic =
            new Dictionary<int, List<ModeChestRewardCfgItem>>();

        /// <summary>
        /// The root must be a JSON object, and both chest and level keys must be integer strings,
        /// because int.Parse throws otherwise.
        /// </summary>
        protected override void Load(string txt)
        {
            Dictionary<string, object> jsonDic = Json.Deserialize(txt) as Dictionary<string, object>;

            foreach (var item in jsonDic)
            {
                int chestId = int.Parse(item.Key);
                Dictionary<string, object> levelDic = item.Value as Dictionary<string, object>;
                List<ModeChestRewardCfgItem> rewardCfgItemList = new List<ModeChestRewardCfgItem>();
                foreach (var levelPair in levelDic)
                {
                    int chestLevel = int.Parse(levelPair.Key);
                    Dictionary<string, object> rewardDic = levelPair.Value as Dictionary<string, object>;
                    ModeChestRewardCfgItem cfgItem;
                    cfgItem = new ModeChestRewardCfgItem();
                    cfgItem.chestLevel = chestLevel;
                    // LT_Num, JB_Num and XP_Num fill the blueprint, gold and chip counts, each
                    // defaulting to 0 when absent.
                    cfgItem.content.blueprintNum =
                        rewardDic.TryGetInt("LT_Num", 0);
                    cfgItem.content.goldNum =
                        rewardDic.TryGetInt("JB_Num", 0);
                    cfgItem.content.chipNum =
                        rewardDic.TryGetInt("XP_Num", 0);
                    // ModeChestRewardCfgItem is a struct, so it must be fully filled before Add
                    // copies it into the list.
                    rewardCfgItemList.Add(cfgItem);
                }

                // Assigning through the indexer replaces any list already stored for this chest,
                // so running Load again does not throw on existing keys.
                dataDic[chestId] = rewardCfgItemList;
            }
        }

        /// <summary>
        /// Returns the counts of the first entry whose level matches. An unknown chest or level
        /// gives all zeros.
        /// </summary>
        public ModeChestCfgContent GetModeChestTotalReward(int chestId, int chestLevel)
        {
            ModeChestCfgContent cfgContent = new ModeChestCfgContent();
            List<ModeChestRewardCfgItem> list = null;
            dataDic.TryGetValue(chestId, out list);
            if (list != null)
            {
                foreach (var item in list)
                {
                    var cfg = item;
                    if (cfg.chestLevel == chestLevel)
                    {
                        cfgContent.goldNum = cfg.content.goldNum;
                        cfgContent.blueprintNum = cfg.content.blueprintNum;
                        cfgContent.chipNum = cfg.content.chipNum;

                        break;
                    }
                }
            }

            return cfgContent;
        }

        /// <summary>
        /// For example, gold of 100 at level 2 and 150 at level 3 gives +50. At the top level the
        /// next lookup returns all zeros, so each difference comes out as the negative of the
        /// current count.
        /// </summary>
        public ModeChestCfgContent GetChestUpgradeRewardDiff(int chestId, int chestLevel)
        {
            ModeChestCfgContent cfgContent = new ModeChestCfgContent();
            ModeChestCfgContent curContent = GetModeChestTotalReward(chestId, chestLevel);
            ModeChestCfgContent nextContent = GetModeChestTotalReward(chestId, chestLevel + 1);
            cfgContent.goldNum = nextContent.goldNum - curContent.goldNum;
            cfgContent.blueprintNum = nextContent.blueprintNum - curContent.blueprintNum;
            cfgContent.chipNum = nextContent.chipNum - curContent.chipNum;
            return cfgContent;
        }

        /// <summary>
        /// Because the search starts from 99, an unknown chest returns 99, and so does a chest
        /// whose levels are all 99 or higher.
        /// </summary>
        public int GetMinChestLevel(int chestId)
        {
            int level = 99;
            if (dataDic.ContainsKey(chestId))
            {
                List<ModeChestRewardCfgItem> list = dataDic[chestId];
                for (int i = 0; i < list.Count; i++)
                {
                    int chestLevel = list[i].chestLevel;
                    if (chestLevel < level)
                    {
                        level = chestLevel;
                    }
                }
            }

            return level;
        }
        /// <summary>
        /// Because the search starts from 0, an unknown chest returns 0, and so does a chest with
        /// only zero or negative levels.
        /// </summary>
        public int GetMaxChestLevel(int chestId)
        {
            int level = 0;
            if (dataDic.ContainsKey(chestId))
            {
                List<ModeChestRewardCfgItem> list = dataDic[chestId];
                for (int i = 0; i < list.Count; i++)
                {
                    int chestLevel = list[i].chestLevel;
                    if (chestLevel > level)
                    {
                        level = chestLevel;
                    }
                }
            }

            return level;
        }
    }

    /// <summary>
    /// 当前宝箱最总可获得的道具奖励
    /// </summary>
    public struct ModeChestRewardCfgItem
    {
        public int chestLevel;
        public ModeChestCfgContent content;

        public override string ToString()
        {
            return
                $"[{GetType().Name}: chestLevel={chestLevel}, content={content}]";
        }
    }

    /// <summary>
    /// As a value type, each copy returned by a lookup is independent of the entries stored in
    /// dataDic.
    /// </summary>
    public struct ModeChestCfgContent
    {
        //获得兰图纸
        public int blueprintNum;

        //获得金币
        public int goldNum;

        //获得芯片
        public int chipNum;

        public override string ToString()
        {
            return
                $"[{GetType().Name}: blueprintNum={blueprintNum}, goldNum={goldNum}, chipNum={chipNum}]";
        }
    }
}
