/*
 * Loads a flat JSON object of analytics event texts into a string map and looks entries up by key,
 * returning the key itself and logging an error when no entry exists.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;
using Dravinix;
using UnityEngine;

namespace Dravinix
{
	/// <summary> 游戏数据分析埋点配置 </summary>
	public class GameAnalysisCfgData : TextCfgData
	{
        public override string ConfigFileName
		{
			get { return "gameAnalysisData"; }
		}

		private Dictionary<string , string> gameDic;

		protected override void Load(string txt)
		{
			Dictionary<string, object> dict = Json.Deserialize(txt) as Dictionary<string, object>;
			// Each load builds a fresh map, and a null parse result leaves it empty; until the
			// first Load the map is null.
			gameDic = new Dictionary<string, string> ();
			if (dict != null)
			{
				foreach (KeyValuePair<string, object> pair in dict)
					gameDic.Add (pair.Key , pair.Value.ToString());
			}
		}
			
		public bool ContainsKey(string key){
			if(gameDic.ContainsKey(key)){
				return true;
			}else{
				return false;
			}	
		}

		public string GetKeyForValue(string key){
			string _value;
			if (!gameDic.TryGetValue (key, out _value)) {
				Debug.LogError("埋点文字 "+ key +" 未配置");
				return key;
			}
			return _value;
		}
	}
}
