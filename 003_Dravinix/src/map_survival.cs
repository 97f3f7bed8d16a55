/*
 * Loads survival levels from a JSON table of pipe-separated rows and finds them by level. Each row
 * is level|waves|time|rewardScale|reward, and the "id" header row is skipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix;

namespace Dravinix
{
	public class Map_SurvivalData: Map_BasicLevelData
	{
		public List<AiWave> waveList = new List<AiWave>();
		/// <summary>
		/// Equals the number of '&amp;'-separated wave entries in the row.
		/// </summary>
		public int MaxWave { get { return waveList.Count; } }

		public override string ToString()
		{
			return base.ToString() + string.Format("[Map_SurvivalData: waveList={0}, MaxWave={1}]", Dravinix.MiniJSON.Json.Serialize(waveList), MaxWave);
		}
	}

	public class MapSurvivalDataMgr : TextCfgData
	{
		private List<Map_SurvivalData> dataList = new List<Map_SurvivalData>();
		private int maxLevel;
		public override string ConfigFileName { get { return "map_survival";}}
		
		protected override void Load(string txt)
		{
			dataList.Clear();

			foreach (var it in Dravinix.MiniJSON.Json.Deserialize(txt) as Dictionary<string, object>)
			{
				if(it.Key == "id") continue;
				Map_SurvivalData itemData = new Map_SurvivalData();
				var parts = it.Value.ToString().Split('|');
				itemData.level = CfgDataUtils.TryParseInt(parts[0], 0);
				// Waves are '&'-separated and each one holds a single unit: "3x5&4" gives two
				// waves, the first with level 3 amount 5 and the second with level 4 amount 1.
				var waves = parts[1].Split('&');
				foreach (var item in waves)
				{
					AiWave wave = new AiWave();
					var unitParam = item.Split('x');
					int level = CfgDataUtils.TryParseInt(unitParam[0], 0);
					// A wave with no 'x' gets amount 1; numbers that do not parse fall back to 0.
					int amount = unitParam.Length > 1 ? CfgDataUtils.TryParseInt(unitParam[1], 0) : 1;
					AiWaveUnit unit = new AiWaveUnit()
					{
						level = level,
						amount = amount
					};
					wave.unitList.Add(unit);
					itemData.waveList.Add(wave);
				}
				itemData.time = CfgDataUtils.TryParseInt(parts[2], 0);
				itemData.rewardScale = CfgDataUtils.TryParseInt(parts[3], 0);
				itemData.reward = CfgDataUtils.ParseResCostList(parts[4], ',');

				dataList.Add(itemData);
				if(itemData.level > maxLevel)
					maxLevel = itemData.level;
			}
		}


		public Map_SurvivalData GetSurvivalData(int level)
		{
			foreach (var item in dataList) {
				// Returns the first match, or null.
				if (item.level == level)
					return item;
			}
			return null;
		}

	}
}
