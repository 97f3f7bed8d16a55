/*
 * Turns the "chestLeagueData" JSON, an object keyed by league level, into lookup tables. Each
 * league's cpl/cph pair becomes a checkpoint range mapped back to the level, and its LT, gold, XP
 * and DJ sections give per-box blueprint counts and min–max ranges. Per-box tables use the string
 * key "level_boxType", so the getters rebuild that key from their arguments. Every per-box getter
 * first asks SpecialChestDataCfgData whether the box is special and, if so, returns that table's
 * value, ignoring the league level. Load clears all five tables first, so a reload replaces data
 * rather than merging it.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    //联赛宝箱配置数据
    public class ChestLeagueCfgData : TextCfgData
    {
        /// <summary>
        /// For example, league 3 with box 12 gives the key "3_12". The value is that box's
        /// blueprint count from LT.
        /// </summary>
        private Dictionary<string, int> _blueprintDic = new Dictionary<string, int>();
        private Dictionary<string, IntValueRange> _goldDic = new Dictionary<string, IntValueRange>();
        /// <summary>
        /// Looked up only by a linear scan in GetLeagueLevelByCheckpoint, so overlapping ranges
        /// resolve by enumeration order.
        /// </summary>
        private Dictionary<IntValueRange, int> _checkpointDic = new Dictionary<IntValueRange, int>();

        private Dictionary<string, IntValueRange> _chipDic = new Dictionary<string, IntValueRange>();
        private Dictionary<string, IntValueRange> _partDic = new Dictionary<string, IntValueRange>();
        
        public override string ConfigFileName
        {
            get
            {
                return "chestLeagueData";
            }
        }

        protected override void Load(string txt)
        {
            _blueprintDic.Clear();
            _goldDic.Clear();
            _checkpointDic.Clear();
            _chipDic.Clear();
            _partDic.Clear();

            var leagues = Json.Deserialize(txt) as Dictionary<string, object>;
            foreach (var pair in leagues)
            {
                // int.Parse throws on a non-numeric league key. cpl and cph are read by indexer
                // and must exist, while LT, gold, XP and DJ may be absent and are then skipped.
                int leagueLevel = int.Parse(pair.Key);    //联赛等级
                var leagueData = pair.Value as Dictionary<string, object>;

                //关卡信息
                Parse_Checkpoint(leagueLevel, leagueData["cpl"].ToString(), leagueData["cph"].ToString());

                //蓝图数量
                Parse_Blueprint(leagueLevel, leagueData.ContainsKey("LT") ? leagueData["LT"] as Dictionary<string, object> : null);

                //奖励金币数量
                Parse_RangeData(_goldDic, leagueLevel, leagueData.ContainsKey("gold") ? leagueData["gold"] as Dictionary<string, object> : null);
                
                //芯片
                Parse_RangeData(_chipDic, leagueLevel, leagueData.ContainsKey("XP") ? leagueData["XP"] as Dictionary<string, object> : null);

                //大电机
                Parse_RangeData(_partDic, leagueLevel, leagueData.ContainsKey("DJ") ? leagueData["DJ"] as Dictionary<string, object> : null);
            }
        }

        /// <summary>
        /// Shared by the gold, chip and part tables. Each entry maps a box type to a text range.
        /// </summary>
        private void Parse_RangeData(Dictionary<string, IntValueRange> dataDic, int leagueLevel, Dictionary<string, object> valueDic)
        {
            if (valueDic == null)
            {
                return;
            }
        
            foreach (var pair in valueDic)
            {
                int boxType = System.Convert.ToInt32(pair.Key);
                /*解析想要的数值范围*/
                var valueList = DataUtil.ParseIntList(pair.Value.ToString(), ',');
                var rangeValue = new IntValueRange();
                // "10,20" gives min 10 and max 20, "15" gives 15 for both, and any values after
                // the second are ignored. An empty list yields 0..0.
                if (valueList.Count > 0)
                {
                    rangeValue.min = valueList[0];
                    rangeValue.max = valueList.Count > 1 ? valueList[1] : rangeValue.min;    //如只有一个数值，则max就等于min

                }
                else
                {
                    rangeValue.min = rangeValue.max = 0;
                }
                var itemKey = leagueLevel + "_" + boxType;
                // A repeated key keeps the last value. This can happen when two league keys parse
                // to the same level, such as "3" and "03".
                if (dataDic.ContainsKey(itemKey))
                {
                    dataDic[itemKey] = rangeValue;
                }
                else
                {
                    dataDic.Add(itemKey, rangeValue);
                }
            }
        }

        private void Parse_Blueprint(int leagueLevel, Dictionary<string, object> valueDic)
        {
            if (valueDic == null)
            {
                return;
            }

            foreach (var pair in valueDic)
            {
                // Box-type keys must convert to integers; Convert.ToInt32 throws otherwise.
                int boxType = System.Convert.ToInt32(pair.Key);
                int blueprintAmount = System.Convert.ToInt32(pair.Value);
                var key = leagueLevel + "_" + boxType;
                if (_blueprintDic.ContainsKey(key))
                {
                    _blueprintDic[key] = blueprintAmount;
                }
                else
                {
                    _blueprintDic.Add(key, blueprintAmount);
                }
            }
        }

        private void Parse_Checkpoint(int leagueLevel, string cpl, string cph)
        {
            int cpl_value = 0;
            int cph_value = 0;
            // TryParse leaves 0 when the text is not an integer, so a malformed bound becomes 0.
            int.TryParse(cpl, out cpl_value);
            int.TryParse(cph, out cph_value);

            IntValueRange range = new IntValueRange(cpl_value, cph_value);
            // Ranges that compare equal under IntValueRange's equality map to whichever league was
            // parsed last.
            if (_checkpointDic.ContainsKey(range))
            {
                _checkpointDic[range] = leagueLevel;
            }
            else
            {
                _checkpointDic.Add(range, leagueLevel);
            }
        }
        //获取联赛宝箱蓝图
        public int GetRewardBlueprintAmountByLeague(int leagueLevel, int boxId)
        {
            // Special chests take their count from the special-chest table regardless of
            // leagueLevel.
            if (CfgDataCollection.GetSpecialChestDataCfgData().IsSpecialChest(boxId))
                return CfgDataCollection.GetSpecialChestDataCfgData().GetTotalRewardBlueprintAmount(boxId);

            int boxBlueprintAmount = 0;
            string k = leagueLevel + "_" + boxId;
            // A league/box pair absent from LT yields 0 blueprints.
            if (!_blueprintDic.TryGetValue(k, out boxBlueprintAmount))
            {
                boxBlueprintAmount = 0;
            }

            return boxBlueprintAmount;
        }

        public IntValueRange GetRewardGoldAmountRangeByLeague(int leagueLevel, int boxId)
        {
            if (CfgDataCollection.GetSpecialChestDataCfgData().IsSpecialChest(boxId))
                return CfgDataCollection.GetSpecialChestDataCfgData().GetGoldAmountRange(boxId);

            IntValueRange rewardGoldRange;
            string k = leagueLevel + "_" + boxId;
            // When the key is missing, TryGetValue leaves IntValueRange's default value, and that
            // default is what the caller receives.
            _goldDic.TryGetValue(k, out rewardGoldRange);
            return rewardGoldRange;
        }

        //获取联赛宝箱芯片
        public IntValueRange GetRewardChipAmountRangeByLeague(int leagueLevel, int boxId)
        {
            if (CfgDataCollection.GetSpecialChestDataCfgData().IsSpecialChest(boxId))
                return CfgDataCollection.GetSpecialChestDataCfgData().GetChipAmountRange(boxId);

            IntValueRange range;
            string k = leagueLevel + "_" + boxId;
            _chipDic.TryGetValue(k, out range);
            return range;
        }

        //获取联赛宝箱大电机
        public IntValueRange GetRewardPartValueRangeByLeague(int leagueLevel, int boxId)
        {
            if (CfgDataCollection.GetSpecialChestDataCfgData().IsSpecialChest(boxId))
                return CfgDataCollection.GetSpecialChestDataCfgData().GetPartValueRange(boxId);

            IntValueRange range;
            string k = leagueLevel + "_" + boxId;
            _partDic.TryGetValue(k, out range);
            return range;
        }

        //获取联赛等级与关卡映射关系
        public int GetLeagueLevelByCheckpoint(int checkpoint)
        {
            int leagueLevel = 0;
            // Returns the first range, in dictionary enumeration order, with min <= checkpoint <=
            // max. Both ends are inclusive, so cpl 1 and cph 10 match checkpoint 10. Returns 0
            // when no range matches.
            foreach (var pair in _checkpointDic)
            {
                var range = pair.Key;
                if (checkpoint >= range.min && checkpoint <= range.max)
                {
                    leagueLevel = pair.Value;
                    break;
                }
            }
            return leagueLevel;
        }
    }
}
