/*
 * Loads weekly open windows for the ColSato mode and a max stage, then tells whether the mode is
 * open at a given time and on which days in a range it opens. Each window is an offset into the
 * week plus a duration in seconds, and CfgDataHelper decides the open status from them.
 */
using System;
using System.Collections.Generic;
using Dravinix.Base.EF5;

namespace Dravinix
{
	public class ColSatoCfgData : TextCfgData
	{
		private WeeklyPeriodCfgInfo[] _periodList;

		public int MaxStage { get; private set; }

		public override string ConfigFileName => "colSatoPeriod";

		protected override void Load(string txt)
		{
			var js = Dravinix.MiniJSON.Json.Deserialize(txt) as Dictionary<string, object>;
			MaxStage = js.TryGetInt("maxStage");
			var pinfos = js["period"] as List<object>;
			_periodList = CfgDataUtils.NewArrayIfNullOrLengthNotEqual(_periodList, pinfos.Count);
			var i = 0;
			foreach (var o in pinfos)
			{
				var jdata = o as Dictionary<string, object>;
				var info = new WeeklyPeriodCfgInfo();
				info.id = jdata.TryGetInt("id");
				var js_from = jdata["from"] as Dictionary<string, object>;
				info.offset = TimeManager.CalcTotalSeconds(int.Parse(js_from["days"].ToString()), int.Parse(js_from["hours"].ToString()), int.Parse(js_from["minutes"].ToString()));
				// sustain is given in hours and rounded up to whole seconds, so 1.5 becomes 5400.
				info.sustain = UnityEngine.Mathf.CeilToInt(jdata.TryGetFloat("sustain") * 60f * 60f);
				_periodList[i++] = info;
			}
		}

		public int CalcOpenStatus(DateTime now, out int restTime)
		{
			return CfgDataHelper.CalcOpenStatus(_periodList, now, out restTime);
		}

		public WeeklyPeriodCfgInfo GetPeriod(int periodId)
		{
			foreach (var p in _periodList)
			{
				if (p.id == periodId)
				{
					return p;
				}
			}

			return null;
		}

		public List<(GameMode, DateTime)> GetLatelyDayList(DateTime startTime, DateTime endTime)
		{
			var result = new List<(GameMode, DateTime)>();
			// Removes hours, minutes and seconds but not milliseconds, so samples fall at midnight
			// of startTime's day.
			var now = startTime.AddHours(-startTime.Hour).AddMinutes(-startTime.Minute).AddSeconds(-startTime.Second);
			while (now <= endTime)
			{
				var interval = 86400;
				var status = CalcOpenStatus(now, out var restTime);
				// A positive status is treated as open here.
				if (status > 0)
				{
					// A window that was already open before startTime is recorded at startTime
					// rather than at the earlier midnight.
					result.Add((GameMode.ColSato, now < startTime ? startTime : now));
					// Scanning resumes at the first midnight sample at or after the open period
					// ends.
					interval = Math.Max(1, (int)Math.Ceiling(restTime / 86400.0)) * 86400;
				}
				now = now.AddSeconds(interval);
			}

			return result;
		}
	}
}
