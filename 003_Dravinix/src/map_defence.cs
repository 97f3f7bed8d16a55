/*
 * Loads map_defence JSON keyed by level number and adds AI level, maximum AI amount and target AI
 * amount to the shared reward fields. GetDefenceData finds one record by level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix;

namespace Dravinix
{
	public class Map_DefenceData: Map_BasicLevelData
	{
		public int aiLev;
		public int maxAiAmt;
		public int tgtAiAmt;

		
		
		public override string ToString()
		{
			return base.ToString() + string.Format("[Map_DefenceData: aiLev={0}, maxAiAmt={1}, tgtAiAmt={2}]", aiLev, maxAiAmt, tgtAiAmt);
		}
	}
	public class MapDefenceDataMgr : TextCfgData
	{
		private List<Map_DefenceData> dataList = new List<Map_DefenceData>();
		private int maxLevel;
		public override string ConfigFileName { get { return "map_defence";}}
		
		protected override void Load(string txt)
		{
			dataList.Clear();
			// Clear sits before the try, so when the catch logs a parse error, the levels read
			// before it stay loaded.
			try {
				var levels = Dravinix.MiniJSON.Json.Deserialize(txt) as Dictionary<string, object>;
				foreach (var item in levels) {
					Map_DefenceData itemData = new Map_DefenceData();
					var itemDic = item.Value as Dictionary<string, object>;
					itemData.level = int.Parse(item.Key);

					Map_BasicLevelData.ReadReward(itemDic, itemData);

					itemData.aiLev = int.Parse(itemDic["aiLev"].ToString());
					itemData.maxAiAmt = int.Parse(itemDic["maxAiAmt"].ToString());
					itemData.tgtAiAmt = int.Parse(itemDic["tgtAiAmt"].ToString());

					dataList.Add(itemData);
					if(itemData.level > maxLevel)
						maxLevel = itemData.level;
				}
			}

			catch (Exception e) {
				Debug.LogError("大地图-防卫 数据解析错误");
				Debug.LogError(e);
			}


		}
		
		public Map_DefenceData GetDefenceData(int level)
		{
			// Returns the first record with that level, or null when none matches.
			foreach (var item in dataList) {
				if (item.level == level)
					return item;
			}
			return null;
		}
	}
}
