/*
 * Loads map_spy JSON keyed by level number and adds AI and player plane levels, a list of AI plane
 * names and a player plane name to the shared reward fields. GetSpyData finds one record by level.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;

namespace Dravinix
{
	public class Map_SpyData: Map_BasicLevelData
	{
		public int aiPlaneLev;
		public List<string> aiPlaneList = new List<string>();
		public int playerPlaneLev;
		public string playerPlane;

		public override string ToString()
		{
			return string.Format(base.ToString() + "[Map_SpyData: aiPlaneLev={0}, aiPlaneList={1}, playerPlaneLev={2}, playerPlane={3}]", 
				aiPlaneLev, Dravinix.MiniJSON.Json.Serialize(aiPlaneList), playerPlaneLev, playerPlane);
		}
		
	}

	public class MapSpyDataMgr : TextCfgData
	{

		private List<Map_SpyData> dataList = new List<Map_SpyData>();
		private int maxLevel;
		public override string ConfigFileName { get { return "map_spy";}}
		
		protected override void Load(string txt)
		{
			dataList.Clear();
			// With no catch, a missing key or a bad integer throws out of Load, and the levels
			// read earlier are kept.
			var levels = Dravinix.MiniJSON.Json.Deserialize(txt) as Dictionary<string, object>;
			foreach (var item in levels) {
				Map_SpyData itemData = new Map_SpyData();
				var itemDic = item.Value as Dictionary<string, object>;
				itemData.level = int.Parse(item.Key);
				Map_BasicLevelData.ReadReward(itemDic, itemData);

				itemData.aiPlaneLev = int.Parse(itemDic["aiPlaneLev"].ToString());
				// The as cast yields null when ReadType returns anything other than a
				// List<string>, and that null replaces the empty list set at construction.
				itemData.aiPlaneList = DictHelper.ReadType(itemDic["aiPlane"], typeof(List<string>)) as List<string>;
				itemData.playerPlaneLev = int.Parse(itemDic["playerPlaneLev"].ToString());
				itemData.playerPlane = itemDic["playerPlane"].ToString();


				dataList.Add(itemData);
				if(itemData.level > maxLevel)
					maxLevel = itemData.level;
			}
		}
		
		public Map_SpyData GetSpyData(int level)
		{
			foreach (var item in dataList) {
				if (item.level == level)
					return item;
			}
			return null;
		}
	}
}
