/*
 * Maps each activity mode named in commonPayActPeriod to one weekly window, given as an offset
 * from the week start plus a duration in seconds. It then answers which mode is active at a time,
 * whether a given mode is active, how long ago a mode's window last ended, and which modes open
 * over a date range. GetLatelyDayList builds on GetActiveActMode, which in turn asks CfgDataHelper
 * whether each window contains the time.
 */
using System;
using System.Collections.Generic;
using Dravinix.Base.EF5;
using Dravinix.MiniJSON;

namespace Dravinix
{
	public class CommonPayActivityCfgData : TextCfgData
	{
		private Dictionary<ActMode, WeeklyPeriodCfgInfo> _periodDic = new Dictionary<ActMode, WeeklyPeriodCfgInfo>();

		public override string ConfigFileName => "commonPayActPeriod";

		protected override void Load(string txt)
		{
			var js = txt.Deserialize() as Dictionary<string, object>;

			_periodDic.Clear();
			foreach (var item in js)
			{
				// Keys must match an ActMode name exactly; any other key is logged and skipped,
				// and the load carries on.
				if (!Enum.IsDefined(typeof(ActMode), item.Key))
				{
					Debugger.LogError("未定义活动模式 => " + item.Key);
					continue;
				}

				var actMode = (ActMode) Enum.Parse(typeof(ActMode), item.Key);
				var info = new WeeklyPeriodCfgInfo();
				// The id is always 0; modes are told apart by the dictionary key instead.
				info.id = 0;
				var itemDic = item.Value as Dictionary<string, object>;
				var eventDic = itemDic["from"] as Dictionary<string, object>;
				info.offset = TimeManager.CalcTotalSeconds(int.Parse(eventDic["days"].ToString()), int.Parse(eventDic["hours"].ToString()), int.Parse(eventDic["minutes"].ToString()));
				info.sustain =  UnityEngine.Mathf.CeilToInt(itemDic.TryGetFloat("sustain") * 60f * 60f);
				
				_periodDic[actMode] = info;
			}
		}

		public ActMode GetActiveActMode(DateTime now, out int restTime)
		{
			var result = ActMode.Null;
			restTime = 0;
			// The first mode in dictionary order whose window contains now wins. If none matches,
			// restTime keeps the value from the last mode checked, or 0 when the dictionary is
			// empty.
			foreach (var item in _periodDic)
			{
				var actMode = item.Key;
				var info = item.Value;
				var r = CfgDataHelper.CalcWeeklyPeriodStatus(now, info.offset, info.sustain, out restTime);
				if (r)
				{
					result = actMode;
					break;
				}
			}

			return result;
		}

		public bool IsActModeActive(ActMode mode, DateTime now)
		{
			var info = GetPeriod(mode);
			if (info == null) return false;
			var r = CfgDataHelper.CalcWeeklyPeriodStatus(now, info.offset, info.sustain, out var restTime);
			return r;
		}

		private WeeklyPeriodCfgInfo GetPeriod(ActMode mode)
		{
			if (!_periodDic.TryGetValue(mode, out var info))
			{
				info = null;
			}

			return info;
		}

		/// <summary>
		/// 距离比賽结束时间有多久
		/// </summary>
		public int SecondsAfterPeriodFinish(ActMode mode, DateTime now)
		{
			var secondAfterFinish = -1;
			var info = GetPeriod(mode);
			if (info == null) return secondAfterFinish;
			var weekFirstDay = TimeManager.GetWeekFirstDay(now);
			var pastSeconds = (int) (now - weekFirstDay).TotalSeconds; //从现在开始一周过了多久
			//结束时间，过了本周
			var finishTime = info.offset + info.sustain;
			// One week is 604800 seconds; a period that runs past the week end finishes at
			// finishTime minus one week in the following week.
			var weekSeconds = 604800;
			// Offset 518400 (six days) plus sustain 172800 gives 691200, so the finish falls at
			// 86400 into the following week.
			if (finishTime > weekSeconds)
			{
				finishTime -= weekSeconds;
			}
			if (pastSeconds > finishTime)
			{
				secondAfterFinish = pastSeconds - finishTime;
			}
			else
			{
				// Now is at or before this week's finish point, so the count runs from the
				// previous week's finish. A finish at 86400 with pastSeconds 50000 gives 604800 −
				// 86400 + 50000 = 568400.
				secondAfterFinish = weekSeconds - finishTime + pastSeconds;
			}

			return secondAfterFinish;
		}

		/// <summary>
		/// 获取一定时间内开启的模式
		/// 注意：尽量缩短查询时间，当前未考虑间隔时间较长无活动时，使用1天追遍历追踪开启活动，考虑到消耗过大
		/// </summary>
		public List<(ActMode, DateTime)> GetLatelyDayList(DateTime startTime, DateTime endTime, Func<ActMode, bool> isActUnlock)
		{
			var result = new List<(ActMode, DateTime)>();
			 //由于结束时间刚好是周活动结束时间时会导致漏统计，所以向后推一秒
			 var now = startTime.AddHours(-startTime.Hour)
			    .AddMinutes(-startTime.Minute)
			    .AddSeconds(-startTime.Second)
			    .AddSeconds(1);
			var interval = 86400;
			// Pushed one second later to match the one-second shift at the start.
			endTime = endTime.AddSeconds(1);
			while (now <= endTime)
			{
				var status = GetActiveActMode(now, out var restTime);
				if (status != ActMode.Null)
				{
					// isActUnlock only decides what is recorded; the window of a locked mode is
					// still stepped over.
					if (isActUnlock(status))
					{
						result.Add((status, now < startTime ? startTime : now));                        
					}

					if (restTime > 0)
					{
						// restTime + 1 moves the next sample to one second past the end of the
						// current window.
						interval = restTime + 1;
					}
					else
					{
						interval = 86400;
					}
				}

				now = now.AddSeconds(interval);
			}

			return result;
		}
	}
}
