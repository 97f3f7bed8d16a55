/*
 * Builds a task id to detail table from two files read together: commonTask supplies the numeric
 * fields, and commonTaskDisplay supplies name and desc by matching key. Load ignores its argument
 * and rereads both files, and IsRelativeToFile ties both names to this class.
 */
using System.Collections.Generic;
using Dravinix.Base.EF5;
using Dravinix.MiniJSON;

namespace Dravinix
{
	public class CommonTaskCfgDetail
	{
		public int slot;

		public int typeId;

		public int cond;

		public int prob;

		public int tgtNum;

		public int score;

		public string name;

		public string desc;

		public override string ToString()
		{
			return $"[CommonTaskCfgDetail: slot={slot}, typeId={typeId}, cond={cond}, prob={prob}, tgtNum={tgtNum}, score={score}, name={name}, desc={desc}]";
		}
	}

	public class CommonTaskCfgData : TextCfgData
	{
		private Dictionary<int, CommonTaskCfgDetail> _taskDic = new Dictionary<int, CommonTaskCfgDetail>();

		/// <summary>
		/// No single file name is given; IsRelativeToFile lists the two files instead.
		/// </summary>
		public override string ConfigFileName => "";

		protected override void Load(string txt)
		{
			LoadConfig();
		}

		public override bool IsRelativeToFile(string fileName)
		{
			return fileName == "commonTask" || fileName == "commonTaskDisplay";
		}

		private void LoadConfig()
		{
			_taskDic.Clear();
			var js = ConfigDataHelper.ReadFileContent("commonTask", true).Deserialize() as Dictionary<string, object>;
			var jsDisplay = ConfigDataHelper.ReadFileContent("commonTaskDisplay", true).Deserialize() as Dictionary<string, object>;
			if (js != null)
			{
				foreach (var item in js)
				{
					// Keys must be integer text, or int.Parse throws.
					var id = int.Parse(item.Key);
					var itemDic = item.Value as Dictionary<string, object>;
					var data = new CommonTaskCfgDetail();
					data.slot = itemDic.TryGetInt("slot");
					data.typeId = itemDic.TryGetInt("typeId");
					data.cond = itemDic.TryGetInt("cond");
					data.prob = itemDic.TryGetInt("prob");
					data.tgtNum = itemDic.TryGetInt("tgtNum");
					data.score = itemDic.TryGetInt("score");
					// The reward value is read and then discarded. The indexer throws if the key
					// is absent, and the cast throws if the value is not a string.
					_ = (string)itemDic["reward"];
					var aloneTaskDic = jsDisplay.TryGetDictionary(item.Key);
					// With no display entry for this key, name and desc stay null.
					if (aloneTaskDic != null)
					{
						data.name = aloneTaskDic.TryGetString("name");
						data.desc = aloneTaskDic.TryGetString("desc");
					}

					_taskDic[id] = data;
				}
			}
		}

		public CommonTaskCfgDetail GetCommonTaskCfgDetail(int taskId)
		{
			// An unknown id gives null.
			if (!_taskDic.TryGetValue(taskId, out var data))
			{
				return null;
			}

			return data;
		}
	}
}
