/*
 * Parses the seven-day rebate config, a JSON object with a tag, a rebate rate, a duration value
 * and two task lists, and serves tasks, rewards and totals from it. The isRegisterAfter270 flag
 * chooses the "newTask" list over the older "task" list wherever it is taken, and a task id is
 * simply a position in the chosen list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using Dravinix;
using Dravinix.GameFramework;
using Dravinix.MiniJSON;

namespace Dravinix
{
	/// <summary> 7日返利配置 </summary>
	public class FundationCfgData : TextCfgData
	{
		private List<RewardTaskCfgItem> taskList = new List<RewardTaskCfgItem>();
		private List<RewardTaskCfgItem> newTaskList = new List<RewardTaskCfgItem>();	//订阅7日礼之后(2.7.0)的任务列表
		/// <summary>
		/// Filled lazily by GetRewardStr and keyed by task id alone.
		/// </summary>
		private Dictionary<int, string[]> rewardDic = new Dictionary<int, string[]>();	//taskid对应的reward分割好

		private float rebat;
		private string tag;
		private int sustain;
		public override string ConfigFileName
		{
			get { return "fundation"; }
		}

        protected override void Load (string jsonTxt)
		{
			taskList.Clear();
			Dictionary<string, object> dict = Json.Deserialize(jsonTxt) as Dictionary<string, object>;
			tag = DataUtil.TryGetString (dict, "tag", "");
			rebat = DataUtil.TryGetFloat (dict, "rb", 0);
			sustain = DataUtil.TryGetInt (dict, "t", 0);

			List<object> dataList = DataUtil.TryGetList (dict, "task");
			int len = dataList.Count;
			for (int index = 0; index < len; index++) 
			{
				string txt = dataList [index].ToString ();
				RewardTaskCfgItem item = new RewardTaskCfgItem ();
				if (!string.IsNullOrEmpty (txt)) 
				{
					// An entry like "a_12:40" gives targetType "a", targetAmount 12 from the
					// characters after the first two, and reward "R-ZS:40"; a non-numeric amount
					// leaves 0.
					string[] items = txt.Split (':');
					item.reward = "R-ZS:" + items [1];
					item.targetType = txt.Substring (0, 1);
					int targetAmout = 0;
					int.TryParse (items [0].Substring (2), out targetAmout);
					item.targetAmount = targetAmout;
					taskList.Add (item);
				}
			}

			newTaskList.Clear();
			dataList = DataUtil.TryGetList(dict, "newTask");

			for(int index = 0; index < dataList.Count; index++)
			{
				string txt = dataList[index].ToString();
				RewardTaskCfgItem item = new RewardTaskCfgItem();
				if(!string.IsNullOrEmpty(txt))
				{
					string[] items = txt.Split(':');
					// New-list entries are "amount:reward", with the reward kept unprefixed and
					// every target type "l"; int.Parse throws on a non-numeric amount.
					item.reward = items[1];

					item.targetType = "l";

					item.targetAmount = int.Parse(items[0]);
					newTaskList.Add(item);
				}
			}
		}

		public List<RewardTaskCfgItem> GetTaskList(bool isRegisterAfter270)
		{
			if (!isRegisterAfter270)
			{
				return taskList;
			}
			return newTaskList;
		}

		public RewardTaskCfgItem GetTask (int taskId, bool isRegisterAfter270)
		{
			List<RewardTaskCfgItem> taskList = GetTaskList(isRegisterAfter270);
			if (taskId >= 0 && taskId < taskList.Count) 
			{
				return taskList [taskId];
			}
			return null;
		}

		/// <summary>七天累计获得的钻石 </summary>
		public int GetFinalEarnDiamondAmount(){
			// Sums the number after the colon of each reward in the older list only, so "R-ZS:40"
			// adds 40 and a reward without a numeric count adds 0.
			var totalCnt = taskList.Count;
			var amount = 0;
			for (var i = 0; i < totalCnt; ++i) {
				var kvs = taskList[i].reward.Split(':');
				var cnt = 0;
				if (kvs.Length > 1) {
					int.TryParse(kvs[1], out cnt);
				}
				amount += cnt;
			}
			return amount;
		}

		public int GetSustain(){
			return sustain;
		}

		public string GetTag(){
			if(GameConfig.Region == ServerRegion.Global)
				return tag+"Global";
			else
				return tag;
		}

		public string GetRebatPercent()
		{
			// Formats the rate as a whole percentage, so 0.15 becomes 15% before it is handed to
			// the "Profit" entry.
			return LanguageManager.GetValue("Profit", string.Format("{0:P0}", rebat));
		}

		public string GetRewardStr(int taskId, int idx, bool isRegisterAfter270)
		{
			string rewardStr = "";
			if(rewardDic.ContainsKey(taskId))
			{
				rewardStr = rewardDic[taskId][idx];
			}
			else
			{
				// A reward "10/20" asked for with idx 1 yields "R-ZS:20".
				string[] saveRewards = GetTask(taskId, isRegisterAfter270).reward.Split('/');
				rewardStr =  saveRewards[idx];
				rewardDic[taskId] = saveRewards;
			}
			return "R-ZS:" + rewardStr;
		}
	}
}
