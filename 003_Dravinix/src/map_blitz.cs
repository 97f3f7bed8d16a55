/*
 * Defines the level record shared by the map level managers (level, reward scale, time, reward
 * list) and its blitz variant, and loads map_blitz JSON into the variant. Each key is a level
 * number. ReadReward fills the shared fields from rScale, time and rwd, then Load reads the three
 * AI fields. GetBlitzData returns the first record with the requested level, or null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix;


namespace Dravinix
{
	public class Map_BasicLevelData
	{
		public int level;
		public float rewardScale;
		public int time;

		public List<ResCost> reward = new List<ResCost>();

		public override string ToString()
		{
			return string.Format("[Map_BasicLevelData: level={0}, rewardScale={1}, time={2}, reward={3}]", level, rewardScale, time, Dravinix.MiniJSON.Json.Serialize(reward));
		}

		/// <summary>
		/// Every level manager that reads keyed dictionaries calls this; rScale goes through
		/// int.Parse, so a fractional scale such as "1.5" throws even though the field is a float.
		/// </summary>
		public static void ReadReward(Dictionary<string, object> itemDic, Map_BasicLevelData itemData)
		{
			itemData.rewardScale = int.Parse(itemDic["rScale"].ToString());
			itemData.time = int.Parse(itemDic["time"].ToString());
			itemData.reward = CfgDataUtils.ParseResCostList(itemDic["rwd"].ToString(), ',');
		}
	}

	public class Map_BlitzData: Map_BasicLevelData
	{
		public int aiLev;
		public int maxAiAmt;
		public int tgtAiAmt;


		public override string ToString()
		{
			return base.ToString() + string.Format("[Map_BlitzData: aiLev={0}, maxAiAmt={1}, tgtAiAmt={2}]", aiLev, maxAiAmt, tgtAiAmt);
		}
	}
	public class MapBlitzDataMgr : TextCfgData
	{
		private List<Map_BlitzData> dataList = new List<Map_BlitzData>();
		private int maxLevel;
		public override string ConfigFileName { get { return "map_blitz";}}
		
		protected override void Load(string txt)
		{
			try {
				// On a parse error the catch logs and stops, leaving the levels read so far in
				// dataList.
				dataList.Clear();
				var levels = Dravinix.MiniJSON.Json.Deserialize(txt) as Dictionary<string, object>;
				foreach (var item in levels) {
					Map_BlitzData itemData = new Map_BlitzData();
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
				Debug.LogError("大地图-闪击 数据解析错误");
				Debug.LogError(e);
			}


		}


		public Map_BlitzData GetBlitzData(int level)
		{
			foreach (var item in dataList) {
				if (item.level == level)
					return item;
			}
			return null;
		}
	}
}
