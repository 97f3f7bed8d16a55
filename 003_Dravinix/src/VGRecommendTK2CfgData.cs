/*
 * Reads a JSON config text into two lists of RecommendTaskItem, a diamond cost and a channel id.
 * Load fills all four fields, and the getters then hand them out.
 */
using System.Collections.Generic;
using Dravinix;

namespace Dravinix
{
	public class VGRecommendTK2CfgData : TextCfgData
	{
		private string ChannelId;
		private int DiamondCost;

		private List<RecommendTaskItem> RecommendTask;
		private List<RecommendTaskItem> TK2Task;

		public override string ConfigFileName
		{
			get
			{
				return "vGRecommendTK2";
			}
		}

		protected override void Load(string cfgDataContent)
		{
			Dictionary<string, object> root = MiniJSON.Json.Deserialize(cfgDataContent) as Dictionary<string, object>;

			Dictionary<string, object> recommendTaskDic = root["RecommendTask"] as Dictionary<string, object>;
			// The root is read with the dictionary indexer, so a missing "RecommendTask",
			// "TK2Task" or "ChannelId" key throws KeyNotFoundException.
			DiamondCost = root.GetInt("DiamondCost");
			ChannelId = root["ChannelId"].ToString();
			RecommendTask = new List<RecommendTaskItem>();
			foreach (KeyValuePair<string, object> pair in recommendTaskDic)
			{
				Dictionary<string, object> taskDic = pair.Value as Dictionary<string, object>;
				// Items in the recommend list always get 0 as their last argument, while TK2 items
				// below read that value from "tt".
				RecommendTask.Add(new RecommendTaskItem(pair.Key, taskDic.GetInt("tNo"), taskDic.GetInt("amt"), taskDic["rwd"].ToString(), 0));
			}

			Dictionary<string, object> tk2TaskDic = root["TK2Task"] as Dictionary<string, object>;
			TK2Task = new List<RecommendTaskItem>();
			foreach (KeyValuePair<string, object> tk2Pair in tk2TaskDic)
			{
				Dictionary<string, object> tk2Dic = tk2Pair.Value as Dictionary<string, object>;
				TK2Task.Add(new RecommendTaskItem(tk2Pair.Key, tk2Dic.GetInt("tNo"), tk2Dic.GetInt("amt"), tk2Dic["rwd"].ToString(), tk2Dic.GetInt("tt")));
			}
		}

		/// <summary>
		/// Returns the stored list instance itself, not a copy, so changes a caller makes show up
		/// in later calls.
		/// </summary>
		public List<RecommendTaskItem> GetAllRecommendTask()
		{
			return RecommendTask;
		}
		public List<RecommendTaskItem> GetAllTK2Task()
		{
			return TK2Task;
		}

		public int GetDiamondCost()
		{
			return DiamondCost;
		}
	}
}
