/*
 * Loads level records from a JSON table of pipe-separated strings into a fixed array and finds a
 * level by scanning it. Every row except the "id" header becomes one Map_PilotlessData, with its
 * fields taken by position.
 */
using System;
using System.Collections.Generic;
using Dravinix;

namespace Dravinix {
	public class Map_PilotlessData: Map_BasicLevelData
	{
		public int aiPlaneLev;
		public int aiPlaneAmt;
		public int pilotlessPlaneLev; // 敌方
		public int pilotlessPlaneAmt; // 敌方

		public int targetPlaneAmt;
		public int targetPilotlessAmt;

		public int aiTgtPlaneInitAmt;  //敌方
		public int aiTgtPlaneMaxAmt;   //敌方
		public int pilotlessTgtInitAmt;    //敌方
		public int pilotlessTgtMaxAmt;	//敌方
		
		public override string ToString()
		{
			return string.Format(base.ToString() + 
				"[Map_PilotlessData: aiPlaneLev={0}, aiPlaneAmt={1}, pilotlessPlaneLev={2}, pilotlessPlaneAmt={3}, targetPlaneAmt={4}, targetPilotlessAmt={5}, aiTgtPlaneInitAmt={6}, aiTgtPlaneMaxAmt={7}, pilotlessTgtInitAmt={8}, pilotlessTgtMaxAmt={9}]", 
				aiPlaneLev, aiPlaneAmt, pilotlessPlaneLev, pilotlessPlaneAmt, targetPlaneAmt, targetPilotlessAmt, aiTgtPlaneInitAmt, 
				aiTgtPlaneMaxAmt, pilotlessTgtInitAmt, pilotlessTgtMaxAmt);
		}
	}
	
	public class MapPilotlessDataMgr : TextCfgData {
		public override string ConfigFileName { get { return "map_pilotless";}}
		
		private Map_PilotlessData[] _dataList;
		private int maxLevel;
		
		protected override void Load(string txt) {
			var rows = Dravinix.MiniJSON.Json.Deserialize(txt) as Dictionary<string, object>;
			// The array is sized rows.Count - 1 because the "id" row is skipped, so exactly one
			// such row is expected for every slot to be filled.
			_dataList = CfgDataUtils.NewArrayIfNullOrLengthNotEqual(_dataList, rows.Count - 1);
			
			int idx = 0;
			foreach (var item in rows) {
				if (item.Key == "id") continue;
				
				// Field order: 0 level; 1-2 AI plane level and amount; 3-4 AI target initial and
				// max; 5-6 pilotless level and amount; 7-8 pilotless target initial and max; 9-10
				// target plane and target pilotless amounts; 11 time; 12 reward scale; 13 reward.
				// A row with fewer than 14 parts throws.
				var parts = item.Value.ToString().Split('|');
				// Each numeric field passes 0 to TryParseInt as its fallback.
				var lv = CfgDataUtils.TryParseInt(parts[0], 0);
				var itemData = new Map_PilotlessData();
				itemData.level = lv;
				itemData.aiPlaneLev = CfgDataUtils.TryParseInt(parts[1], 0);
				itemData.aiPlaneAmt = CfgDataUtils.TryParseInt(parts[2], 0);
				itemData.aiTgtPlaneInitAmt = CfgDataUtils.TryParseInt(parts[3], 0);
				itemData.aiTgtPlaneMaxAmt = CfgDataUtils.TryParseInt(parts[4], 0);
				itemData.pilotlessPlaneLev = CfgDataUtils.TryParseInt(parts[5], 0);
				itemData.pilotlessPlaneAmt = CfgDataUtils.TryParseInt(parts[6], 0);
				itemData.pilotlessTgtInitAmt = CfgDataUtils.TryParseInt(parts[7], 0);
				itemData.pilotlessTgtMaxAmt = CfgDataUtils.TryParseInt(parts[8], 0);
				itemData.targetPlaneAmt = CfgDataUtils.TryParseInt(parts[9], 0);
				itemData.targetPilotlessAmt = CfgDataUtils.TryParseInt(parts[10], 0);
				itemData.time = CfgDataUtils.TryParseInt(parts[11], 0);
				itemData.rewardScale = CfgDataUtils.TryParseInt(parts[12], 0);
				itemData.reward = CfgDataUtils.ParseResCostList(parts[13], ',');
				
				_dataList[ idx ++ ] = itemData;
				if(itemData.level > maxLevel)
					maxLevel = itemData.level;
			}
		}

		public Map_PilotlessData GetPilotlessData(int level) {
			// Scans in table order and returns the first record with that level, or null.
			foreach (var item in _dataList) {
				if (item.level == level)
					return item;
			}
			return null;
		}
	}	
}
