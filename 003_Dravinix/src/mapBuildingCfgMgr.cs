/*
 * Builds a table from position id to terrain scene out of JSON strings and answers lookups by id,
 * falling back to terrain 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix;

namespace Dravinix
{
	public class MapBuildingCfgMgr : TextCfgData
	{
		private Dictionary<string, TerrainName> sceneDic = new Dictionary<string, TerrainName>();
		public override string ConfigFileName { get { return "mapPosCfg";}}
		
		protected override void Load(string txt)
		{
			sceneDic.Clear();
			try {
				foreach (var item in Dravinix.MiniJSON.Json.Deserialize(txt) as Dictionary<string, object>) {
					var key = item.Key;
					var val = item.Value.ToString();
					// A value such as "5,..." gives terrain 5; with no comma, Substring gets -1
					// and throws, and the catch ends the load.
					TerrainName tName = (TerrainName)int.Parse(val.Substring(0, val.IndexOf(',')));
					// Terrain numbers that are not defined are skipped.
					if (TerrainNameHelper.IsDefinedTerrain((int)tName)) {
						sceneDic[key] = TerrainNameHelper.GetTerrain((int)tName);
					}
				}
			}
			catch (Exception e) {
				Debug.LogError(e);
			}
		}
		
		public TerrainName GetScene(string posId)
		{
			TerrainName scene = 0;
			if (!sceneDic.TryGetValue(posId, out scene)) {
				Debug.LogError("位置为定义场景: "+posId);
				scene = 0;
			}
			
			return scene;
		}
	}
}
