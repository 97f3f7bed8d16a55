/*
 * Loads sweep levels from a JSON table of pipe-separated rows and finds them by level. Apart from
 * the "id" header row, each row becomes one Map_SweepData, with fields read by position and the
 * reward parsed last.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix;

namespace Dravinix
{
	public class Map_SweepData: Map_BasicLevelData
	{
		public int aiPlaneLev;
		public int aiPlaneAmt1;
		public int aiPlaneAmt2;
		public SpecificType tgtType;
		public int tgtLev;
		public int tgtAmt1;
		public int tgtAmt2;
		public float tgtProb;
		public int killTgtAmt;

		public override string ToString()
		{
			return base.ToString() + string.Format("[Map_SweepData: level={0}, aiPlaneLev={1}, aiPlaneAmt1={2}, aiPlaneAmt2={3}, tgtType={4}, tgtLev={5}, tgtAmt1={6}, tgtAmt2={7}, tgtProb={8}, killTgtAmt={9}]", 
				level, aiPlaneLev, aiPlaneAmt1, aiPlaneAmt2, 
				tgtType, tgtLev, tgtAmt1, tgtAmt2, tgtProb, killTgtAmt);
		}
	}

	public class MapSweepDataMgr : TextCfgData
	{
		private List<Map_SweepData> dataList = new List<Map_SweepData>();
		private int maxLevel;
		public override string ConfigFileName { get { return "map_sweep";}}

		protected override void Load(string txt)
		{
			dataList.Clear();
			foreach (var item in Dravinix.MiniJSON.Json.Deserialize(txt) as Dictionary<string, object>) {
				if(item.Key == "id") continue;
				var objString = item.Value.ToString();
				Map_SweepData itemData = new Map_SweepData();
				var parts = objString.ToString().Split('|');
				// Field order: 0 level; 1 AI plane level; 2-3 AI plane amounts; 4 target type; 5
				// target level; 6-7 target amounts; 8 target probability; 9 kill target amount; 10
				// reward scale; 11 time; 12 reward. Parts 10 and 11 come in the reverse order of
				// the pilotless table.
				itemData.level = CfgDataUtils.TryParseInt(parts[0], 0);
				itemData.aiPlaneLev = CfgDataUtils.TryParseInt(parts[1], 0);
				itemData.aiPlaneAmt1 = CfgDataUtils.TryParseInt(parts[2], 0);
				itemData.aiPlaneAmt2 = CfgDataUtils.TryParseInt(parts[3], 0);
				// Enum.Parse accepts a member name or numeric text; an unknown name throws and
				// stops Load, which has no catch.
				itemData.tgtType = (SpecificType)Enum.Parse(typeof(SpecificType), parts[4]);
				itemData.tgtLev = CfgDataUtils.TryParseInt(parts[5], 0);
				itemData.tgtAmt1 = CfgDataUtils.TryParseInt(parts[6], 0);
				itemData.tgtAmt2 = CfgDataUtils.TryParseInt(parts[7], 0);
				itemData.tgtProb = CfgDataUtils.TryParseFloat(parts[8], 0f);
				itemData.killTgtAmt = CfgDataUtils.TryParseInt(parts[9], 0);
				itemData.rewardScale = CfgDataUtils.TryParseInt(parts[10], 0);
				itemData.time = CfgDataUtils.TryParseInt(parts[11], 0);
				itemData.reward = CfgDataUtils.ParseResCostList(parts[12], ',');


				dataList.Add(itemData);
				if(itemData.level > maxLevel)
					maxLevel = itemData.level;
			}
		}
		
		public Map_SweepData GetSweepData(int level)
		{
			// Returns the first record with that level, or null.
			foreach (var item in dataList) {
				if (item.level == level)
					return item;
			}
			return null;
		}
	}
}
