/*
 * Same row format as the plain AI action table, but read from the aiFullAttrActionPara config: a
 * header row followed by comma-separated strings of at least nine fields, extras ignored, each
 * turned into an AIActionPara kept in an array for lookup by aiID.
 */
using System.Collections.Generic;
using System.Globalization;
using Dravinix.MiniJSON;
using System.Linq;

namespace Dravinix
{
	public class AIFullAttrActionParaCfgData : TextCfgData
	{
		private AIActionPara[] _paramList;

		public AIActionPara GetAIActionPara (int aiID)
		{
			var para = _paramList.FirstOrDefault (item => item.aiID == aiID);

			if (para == null) {	// 如果查找为空（等价于id=1），则用默认值
				// An unknown aiID returns the first data row rather than null; an empty table
				// makes this index throw.
				para = _paramList [0];
			}

			return para;
		}

		public override string ConfigFileName { get { return "aiFullAttrActionPara"; } }

		protected override void Load(string txt)
		{
			IList<object> data = MiniJSON.Json.Deserialize (txt) as IList<object>;
			_paramList = _paramList.NewArrayIfNullOrLengthNotEqual (data.Count - 1);	// 减去表头
			for (int i = 1; i < data.Count; i++) {
				// Fields are taken by position, so a row with fewer than nine entries throws
				// IndexOutOfRangeException.
				string[] prop = data[i].ToString().Split(',');
				AIActionPara param = new AIActionPara ();
				param.aiID = int.Parse (prop [0]);
				param.actionLev = int.Parse (prop [1]);
				param.searchDuration = float.Parse (prop [2], CultureInfo.InvariantCulture);

				string[] searchInterval = prop [3].Split ('|');
				// The interval array length follows the number of '|' parts, e.g. "2|4|6" gives
				// three values.
				param.searchInterval = new float[searchInterval.Length];
				for (int j = 0; j < searchInterval.Length; j++) {
					param.searchInterval [j] = float.Parse (searchInterval [j], CultureInfo.InvariantCulture);
				}

				param.fireProb = float.Parse (prop [4], CultureInfo.InvariantCulture);
				param.reactDelay = float.Parse (prop [5], CultureInfo.InvariantCulture);
				param.enterSpecialProb = float.Parse (prop [6], CultureInfo.InvariantCulture);
				param.doubleMissileProb = float.Parse(prop [7], CultureInfo.InvariantCulture);
				param.dynamicAgility = (prop [8] == "1");

				_paramList [i - 1] = param; // 这里要减去表头那一行
			}
		}
	}
}
