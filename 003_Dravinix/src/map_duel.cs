/*
 * Loads map_duel JSON keyed by level number and adds an AI level, an AI id kept as text and a
 * revival count to the shared reward fields. GetDuelData finds one record by level.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;

namespace Dravinix
{
	public class Map_DuelData: Map_BasicLevelData
	{

		public int aiLev;
		public string aiID;
		public int revivalTimes;



		
		public override string ToString()
		{
			return string.Format(base.ToString() + " [Map_DuelData: aiLev={0}, aiID={1}, revivalTimes={2}]", aiLev, aiID, revivalTimes);
		}
	}

	public class MapDuelDataMgr : TextCfgData
	{


		private List<Map_DuelData> dataList = new List<Map_DuelData>();
		private int maxLevel;
		public override string ConfigFileName { get { return "map_duel";}}
		
		protected override void Load(string txt)
		{
			dataList.Clear();
			var levels = Dravinix.MiniJSON.Json.Deserialize(txt) as Dictionary<string, object>;
			foreach (var item in levels) {
				Map_DuelData itemData = new Map_DuelData();
				var itemDic = item.Value as Dictionary<string, object>;
				itemData.level = int.Parse(item.Key);
				Map_BasicLevelData.ReadReward(itemDic, itemData);

				itemData.aiLev = int.Parse(itemDic["aiLev"].ToString());
				itemData.aiID = itemDic["aiID"].ToString();
				// The revival count comes from "rvl"; a missing key or a non-integer value throws
				// out of Load, which has no catch.
				itemData.revivalTimes = int.Parse(itemDic["rvl"].ToString());


				dataList.Add(itemData);
				if(itemData.level > maxLevel)
					maxLevel = itemData.level;
			}
		}
		
		public Map_DuelData GetDuelData(int level)
		{
			// The first match wins; the method returns null if there is none.
			foreach (var item in dataList) {
				if (item.level == level)
					return item;
			}
			return null;
		}
	}
}
