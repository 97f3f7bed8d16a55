/*
 * Loads map_boss JSON into Map_BossData records and looks them up by level. Each record gets the
 * shared reward fields from ReadReward, plus a boss id, a display level, an optional box and a
 * second reward list from rwd2. It also gets a list of AI waves, whose count is MaxWave.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix;

namespace Dravinix
{
	public class Map_BossData: Map_BasicLevelData
	{
		public List<AiWave> waveList = new List<AiWave>();
		
		public int bossID;
		public int displayLev;
		public List<ResCost> bossReward = new List<ResCost>();
		public int box;
		
		public int MaxWave { get { return waveList.Count; } }

		public override string ToString()
		{
			return string.Format("[Map_BossData: waveList={0}, bossID={1}, displayLev={2}, bossReward={3}, boxId={4}, MaxWave={5}]", 
				Dravinix.MiniJSON.Json.Serialize(waveList), bossID, displayLev, Dravinix.MiniJSON.Json.Serialize(bossReward), box, MaxWave);
		}
	}

	public class MapBossDataMgr : TextCfgData
	{
		private List<Map_BossData> dataList = new List<Map_BossData>();
		private int maxLevel;
		public override string ConfigFileName { get { return "map_boss";}}
		
		protected override void Load(string txt)
		{
			dataList.Clear();
			// Load has no catch, so a malformed entry throws out of it and leaves the levels added
			// so far.
			var levels = Dravinix.MiniJSON.Json.Deserialize(txt) as Dictionary<string, object>;
			foreach (var item in levels) {
				Map_BossData itemData = new Map_BossData();
				var itemDic = item.Value as Dictionary<string, object>;
				itemData.level = int.Parse(item.Key);
				Map_BasicLevelData.ReadReward(itemDic, itemData);
				itemData.bossID = int.Parse(itemDic["bsID"].ToString());
				itemData.displayLev = int.Parse(itemDic["lv"].ToString());
				itemData.box = DataUtil.TryGetInt(itemDic, "box");
				
				
				itemData.waveList.Clear();
				var waveTables = DataUtil.TryGetList(itemDic, "wave");
				// Each wave element must be a string such as "5x3,7", which gives a unit of level
				// 5 amount 3 and a unit of level 7 amount 1; an element that is not a string fails
				// the cast.
				foreach (string table in waveTables) {
					
					AiWave wave = new AiWave();
					wave.unitList.Clear();
					foreach (var unitText in table.Split(','))
					{
						var unitParam = unitText.Split('x');
						int level = int.Parse(unitParam[0]);
						int amount = unitParam.Length > 1 ? int.Parse(unitParam[1]) : 1;
						AiWaveUnit unit = new AiWaveUnit();
						unit.level = level;
						unit.amount = amount;

						wave.unitList.Add(unit);
					}
					itemData.waveList.Add(wave);
				}
				
				
				itemData.bossReward = CfgDataUtils.ParseResCostList(itemDic["rwd2"].ToString(), ',');

				dataList.Add(itemData);
				if(itemData.level > maxLevel)
					maxLevel = itemData.level;
			}
		}
		
		/// <summary>
		/// This is a linear scan that returns the first record with that level, or null.
		/// </summary>
		public Map_BossData GetBossData(int level)
		{
			foreach (var item in dataList) {
				if (item.level == level)
					return item;
			}
			return null;
		}
	}
}
