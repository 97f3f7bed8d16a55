/*
 * Holds two configs. One is a set of scalar activity settings: attack times, cooldown interval and
 * max wave. The other parses mission waves keyed by wave number, where each wave's units come from
 * a comma-separated "level x amount" string. The wave array is scanned in the JSON object's
 * enumeration order, to find a wave by number, sum NPC amounts up to a wave, and derive the wave
 * range of a box level. Load must run first, since the array starts null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dravinix.MiniJSON;

namespace Dravinix
{
    /// <summary>  
    /// 博士的幽灵活动配置数据
    /// </summary>  
    public class DrGhostCfgData : TextCfgData
    {
        public override string ConfigFileName => "drGhostPeriod";
        
        public int CoolingInterval { get; private set; }
        public int AttackTimes { get; private set; }
        public int MaxWave { get; private set; }

        protected override void Load(string txt)
        {
            var dataDic = Json.Deserialize(txt) as Dictionary<string, object>;

            AttackTimes = DataUtil.TryGetInt(dataDic, "times");
            CoolingInterval = DataUtil.TryGetInt(dataDic, "interval");
            MaxWave = DataUtil.TryGetInt(dataDic, "maxWave");
        }
    }
    
    /// <summary>  
    /// 博士的幽灵活动配置数据
    /// </summary>  
    public class DrGhostMissionWave
    {
        public int waveIndex = 1;
        public AiWave wave = new AiWave();
        public int bossID;
        public int boxLevel;
        public int npcAmount;
        
        public override string ToString()
        {
            return $"[DrGhostMissionWave: waveIndex={waveIndex}, bossID={bossID}, boxLevel={boxLevel}, wave={Json.Serialize(wave)}, npcAmount={npcAmount}]";
        }
    }

    public class DrGhostMissionCfgData : TextCfgData
    {
        private DrGhostMissionWave[] _dataList = null;

        public int MaxWave { get; private set; }

        public override string ConfigFileName => "drGhostMission";

        protected override void Load(string txt)
        {
            // Reset so that a reload recomputes the maximum from the new data only.
            MaxWave = 0;

            var dataDic = Json.Deserialize(txt) as Dictionary<string, object>;
            var wavesDic = dataDic["waves"] as Dictionary<string, object>;
            
            // The array is reused when its length already matches and replaced otherwise; the loop
            // then overwrites every slot.
            _dataList = CfgDataUtils.NewArrayIfNullOrLengthNotEqual(_dataList, wavesDic.Count);

            int i = 0;
            foreach (var item in wavesDic)
            {
                var dataItem = new DrGhostMissionWave();
                var dataDictionary = item.Value as Dictionary<string, object>;
                // Wave keys must be integer strings, or int.Parse throws.
                dataItem.waveIndex = int.Parse(item.Key);
                dataItem.bossID = DataUtil.TryGetInt(dataDictionary, "bsID");
                dataItem.boxLevel = DataUtil.TryGetInt(dataDictionary, "box");
                dataItem.npcAmount = DataUtil.TryGetInt(dataDictionary, "amt");

                //It is must clear before foreach add item.
                var wave = dataItem.wave;
                wave.unitList.Clear();
                // "3x2,5" gives two units: level 3 with amount 2, and level 5 with the default
                // amount 1.
                foreach (var str in dataDictionary["wave"].ToString().Split(','))
                {
                    var strs = str.Split('x');
                    var level = int.Parse(strs[0]);
                    var amount = strs.Length > 1 ? int.Parse(strs[1]) : 1;
                    var unit = new AiWaveUnit();
                    unit.level = level;
                    unit.amount = amount;
                    wave.unitList.Add(unit);
                }

                _dataList[i++] = dataItem;

                // MaxWave is the largest wave key, not the number of waves.
                if (dataItem.waveIndex > MaxWave)
                    MaxWave = dataItem.waveIndex;
            }
        }

        public DrGhostMissionWave GetWaveData(int waveID)
        {
            for (int i = 0; i < _dataList.Length; i++)
            {
                if (_dataList[i].waveIndex == waveID)
                    return _dataList[i];
            }

            return null;
        }

        /// <summary>
        /// Global 博士的幽灵，玩家组队怪物数量奖励配置
        /// </summary>
        public int GetMaxNpcAmount(int maxWave)
        {
            // Sums npcAmount over every wave whose index is at most maxWave + 1; for example,
            // maxWave 2 counts waves 1 to 3.
            var tempWave = maxWave + 1;
            var npcAmount = 0;
            for (int i = 0; i < _dataList.Length; i++)
            {
                if (tempWave >= _dataList[i].waveIndex)
                {
                    npcAmount += _dataList[i].npcAmount;
                }
            }

            return npcAmount;
        }
        
        public (int startWave, int endWave) GetWave(int boxLevel)
        {
            // Both ends default to 1 when no matching box wave is found.
            var startWave = 1;
            var endWave = 1;
            for (var i = 0; i < _dataList.Length; i++)
            {
                var cfgItem = _dataList[i];
                // Waves with box level 0 or below never bound a range. For box level 1, the
                // previous level 0 is therefore never matched, and startWave stays 1.
                if (cfgItem.boxLevel > 0)
                {
                    if (cfgItem.boxLevel == boxLevel - 1)
                    {
                        startWave = cfgItem.waveIndex + 1;
                    }
                    else if (cfgItem.boxLevel == boxLevel)
                    {
                        endWave = cfgItem.waveIndex;
                        // The scan stops at the wave carrying this box level. A previous-level
                        // wave listed after it is not seen. For example, wave 5 with box 1 and
                        // wave 10 with box 2 make GetWave(2) return (6, 10).
                        break;
                    }    
                }
            }

            return (startWave, endWave);
        }
    }
}
