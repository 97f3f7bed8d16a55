/*
 * Loads unit packs from JSON and returns the ones that match a given match level. Load turns each
 * "level_pack" key and its dictionary value into an EtcUnitPack. Each pack holds a unit type, a
 * unit level and coordinate lists per terrain. GetEtcUnitPackList filters the flat list, and each
 * pack looks up its own coordinates by terrain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dravinix;

namespace Dravinix
{
	public class MapAirRaidUnitCoordMgr : TextCfgData
	{
		private List<EtcUnitPack> unitPackList = new List<EtcUnitPack>();
		
		public override string ConfigFileName { get { return "map_airRaidCoord";}}
		
		protected override void Load(string txt)
		{
			try {
				// If any entry throws, the catch only logs it, so packs parsed before it stay and
				// later ones are skipped.
				unitPackList.Clear();
				foreach (var item in Dravinix.MiniJSON.Json.Deserialize(txt) as Dictionary<string, object>) {
					var itemDic = item.Value as Dictionary<string, object>;
					if (itemDic == null)
						continue;
					EtcUnitPack itemData = new EtcUnitPack();
					// Key "3_2" gives mactchLevel 3 and packIdx 2; a key with no underscore throws
					// on keyParts[1].
					var keyParts = item.Key.Split('_'); 
					itemData.mactchLevel = int.Parse(keyParts[0]);
					itemData.packIdx = int.Parse(keyParts[1]);	

					itemData.unitType = (SpecificType)Enum.Parse(typeof(SpecificType), itemDic["ut"].ToString());
					itemData.unitLev = int.Parse(itemDic["ul"].ToString());
					var coordString = itemDic["p"].ToString();
					// "p" holds '#'-separated segments of the form terrain name, ':', comma list;
					// a terrain that appears twice keeps only its last list.
					var parts = coordString.Split('#');
					foreach (var itPos in parts)
					{
						var posSplit = itPos.Split(':');
						TerrainName scene =  (TerrainName)Enum.Parse(typeof(TerrainName), posSplit[0]);
						var coordList = DataUtil.ParseIntList(posSplit[1], ',');
						itemData.coordDic[scene] = coordList;
					}
					
					unitPackList.Add(itemData);
				}
			}
			catch (Exception e) {
				Debug.LogError(e);
			}
		}
		
		public List<EtcUnitPack> GetEtcUnitPackList(int mactchLevel)
		{
			List<EtcUnitPack> retUnitPackList = new List<EtcUnitPack>();
			for (int index = 0; index < unitPackList.Count; index++)
			{
				var item = unitPackList[index];
				if(item.mactchLevel == mactchLevel)
					retUnitPackList.Add(item);
			}

			return retUnitPackList;
		}
		
		public class EtcUnitPack
		{
			public int mactchLevel;  //匹配等级
			public int packIdx;

			public SpecificType unitType;
			public int unitLev;
			public Dictionary<TerrainName, IList<int>> coordDic = new Dictionary<TerrainName, IList<int>>();

			public IList<int> GetCoordIdxList(TerrainName scene)
			{
				IList<int> coordIdx;
				coordDic.TryGetValue(scene, out coordIdx);
				// A missing terrain yields a new empty list that is not stored in coordDic.
				if (coordIdx == null)
				{
					coordIdx = new List<int>();
					return coordIdx;
				}
				return coordIdx;
			}

			public override string ToString()
			{
				return string.Format("[EtcUnitPack: mactchLevel={0}, packIdx={1}, unitType={2}, unitLev={3}]", mactchLevel, packIdx, unitType, unitLev);
			}
		}
	}		
}
