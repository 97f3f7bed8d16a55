/*
 * Holds a player's pilot academy state, parsed from a server profile dictionary, and answers the
 * academy UI's questions about what can be claimed. LoadProfile fills the receive records, cached
 * amounts and medal count, computes the deadline, then runs Check, which may ask the server to
 * disable or freeze the academy. Progress queries go through GetTaskProgress, which returns -1 for
 * claimed entries and otherwise returns cached or live statistics depending on the frozen flag.
 * The counting methods combine progress with config targets and the current day since
 * registration, and the claim methods only send blocking requests.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;
using UnityEngine;
using Cysharp.Threading.Tasks;

namespace Dravinix
{

	public class PilotAcademyProfile : IProfile
	{
		private List<int> benefitsList;
		private List<int> checkpointList;
		private List<int> taskList;
		private Dictionary<int, int> consumptionDic;
		private List<int> sumList;
		/// <summary>
		/// When set, task progress comes only from the server cache and live player statistics are
		/// ignored.
		/// </summary>
		private bool _frozen;
		private int medalNum;
		/// <summary>
		/// Server-cached progress per task type; stays null until a Cache entry is loaded.
		/// </summary>
		private Dictionary<int, int> _cacheAmount;

		public double RegisterTime { get; private set; }
		public double OutDateTime { get; private set; }
		public bool PilotAcademyEnable { get; private set; }

		// 是否需要教程引导（是否领取了第一个任务的奖励）
		public bool NeedTutorialGuide => PilotAcademyEnable && !IsReceived((int)PilotAcademyType.Checkpoint, 1001);

		// 是否数据被获取
		private bool isGotData = false;

		public void LoadProfile(IDictionary<string, object> content)
		{
			try
			{
				// Once any data has been loaded, a payload without the PilotAcademy key keeps the
				// earlier state. Only before the first load does a missing key disable the
				// academy.
				var gotPilotAcademy = content.ContainsKey("PilotAcademy");
				if (gotPilotAcademy)
				{
					this.isGotData = true;
				}
				else if (this.isGotData)
				{
					return;
				}

				this.PilotAcademyEnable = gotPilotAcademy;
				if (!this.PilotAcademyEnable) { return; }

				var pilotAcademyDic = content["PilotAcademy"] as Dictionary<string, object>;
				if (pilotAcademyDic != null)
				{
					if (pilotAcademyDic.ContainsKey("Valid"))
						this.PilotAcademyEnable = DataUtil.TryGetInt(pilotAcademyDic, "Valid", 0) != 0;
					if (pilotAcademyDic.ContainsKey("Time"))
						this.RegisterTime = DataUtil.TryGetDouble(pilotAcademyDic, "Time", 0);
					if (pilotAcademyDic.ContainsKey("Frozen"))
						this._frozen = DataUtil.TryGetInt(pilotAcademyDic, "Frozen", 0) > 0;
					if (pilotAcademyDic.ContainsKey("Medal"))
						this.medalNum = DataUtil.TryGetInt(pilotAcademyDic, "Medal", 0);
					if (pilotAcademyDic.ContainsKey("Cache"))
					{
						// Cache and each record list below arrive as JSON text inside the
						// dictionary, so the value is cast to string and decoded a second time.
						var cacheAmount = Json.Deserialize((string)pilotAcademyDic["Cache"]) as Dictionary<string, object>;
						if (cacheAmount != null)
						{
							this._cacheAmount = new Dictionary<int, int>(cacheAmount.Count);
							foreach (var item in cacheAmount)
							{
								this._cacheAmount[int.Parse(item.Key)] = Convert.ToInt32(item.Value);
							}
						}
					}

					if (pilotAcademyDic.ContainsKey("Benefits"))
					{
						this.benefitsList = new List<int>();
						this.ParseRecievedRecord(this.benefitsList, pilotAcademyDic["Benefits"]);
					}

					if (pilotAcademyDic.ContainsKey("Checkpoint"))
					{
						this.checkpointList = new List<int>();
						this.ParseRecievedRecord(this.checkpointList, pilotAcademyDic["Checkpoint"]);
					}

					if (pilotAcademyDic.ContainsKey("Task"))
					{
						this.taskList = new List<int>();
						this.ParseRecievedRecord(this.taskList, pilotAcademyDic["Task"]);
					}

					if (pilotAcademyDic.ContainsKey("Consumption"))
					{
						// The dictionary must exist before the single-argument overload runs,
						// because that overload adds into it.
						this.consumptionDic = new Dictionary<int, int>();
						this.ParseRecievedRecord(pilotAcademyDic["Consumption"]);
					}

					if (pilotAcademyDic.ContainsKey("SumTask"))
					{
						this.sumList = new List<int>();
						this.ParseRecievedRecord(this.sumList, pilotAcademyDic["SumTask"]);
					}
				}
				else
				{
					this.PilotAcademyEnable = false;
					return;
				}
			}
			catch (Exception ex)
			{
				// Parse errors are logged and loading goes on, so the deadline and Check still run
				// with whatever fields were read.
				Debug.LogException(ex);
			}

			var startDate = TimeManager.UNIX_START;
			var time = startDate.AddSeconds(RegisterTime + Singleton<UserProfile>.Inst.Zoom);
			var duration = CfgDataCollection.GetPilotAcademyCfgData().Duration;
			// 86400 minus the seconds to the next day is the time already elapsed on the
			// registration day, so the deadline is that day's midnight plus Duration. For a
			// registration at 10:00, 50400 seconds remain, 36000 are subtracted, and the deadline
			// falls at 00:00 plus Duration.
			this.OutDateTime = this.RegisterTime + duration - (86400 - TimeManager.CalcSecondsToNextDay(time)); // 取新手成长注册时间，对齐服务端，增加时长
			this.Check();
		}

		public int GetDaysAfterRegister()
		{
			var nowTs = TimeManager.Inst.ClientTrustyNowTime;
			// Registration is rounded down to midnight, so this returns 0 on the registration day
			// and 1 from the next midnight.
			var regTs = TimeManager.GetOclock00(TimeManager.Inst.TimestampToClientTrustyTime(this.RegisterTime));

			return (nowTs - regTs).Days;
		}

		private void ParseRecievedRecord(List<int> recievedList, object info)
		{
			// A value that does not decode to a JSON array leaves the list empty instead of
			// failing.
			var infoList = Json.Deserialize((string)info) as List<object>;
			if (infoList == null) { return; }

			foreach (var id in infoList)
			{
				recievedList.Add(Convert.ToInt32(id));
			}
		}

		private void ParseRecievedRecord(object info)
		{
			var infoDic = Json.Deserialize((string)info) as Dictionary<string, object>;
			if (infoDic == null) { return; }

			foreach (var item in infoDic)
			{
				// Keys are consumption ids and values are the stored counts that
				// CheckConsumptionState compares with the configured count.
				consumptionDic.Add(Int32.Parse(item.Key), Convert.ToInt32(item.Value));
			}
		}

		public bool IsOutOfDate()
		{
			return TimeManager.Inst.ServerTimestamp > OutDateTime;        // 超过截止时间后，无法在见习士官学校界面领取后续的奖励
		}

		private void Check()
		{
			if (!this.isGotData) { return; }              // 没有数据，无需操作

			if (!this.PilotAcademyEnable) { return; }     // 不是见习士官生，无需操作

			if (this.IsOutOfDate() && !this.HasAnyReward())     // 已经过期 && 没有剩余奖励 -> 通知服务端，打上“未注册”的标签
			{
				this.PilotAcademyEnable = false;
				Client.Request("PilotAcademyLogic:DisablePilotAcademy");
				return;
			}

			// The expired-with-nothing-left case returns first, so freezing happens only while
			// some reward can still be claimed.
			if (!this._frozen && this.IsOutOfDate())    // 未被冻结 && 已经过期（发现时已经过期） -> 通知服务端打上“冻结”的标签
			{
				this._frozen = true;
				Client.Request("PilotAcademyLogic:FreezePilotAcademy");
			}
		}

		public bool HasAnyReward()
		{
			// Consumption is skipped, so unclaimed consumption rewards alone never stop Check from
			// disabling the academy or ShowPilotAcademy from hiding it.
			for (var typeIdx = 0; typeIdx < (int)PilotAcademyType.Max; typeIdx++)
			{
				if (typeIdx == (int)PilotAcademyType.Consumption) continue;
				if (this.CheckReward(typeIdx)) { return true; }
			}

			foreach (var sumInfo in CfgDataCollection.GetPilotAcademyCfgData().GetPilotAcademySumInfos())
			{
				if (this.GetSumRwdTaskState(sumInfo.id) == RewardTaskState.ReceivAble) { return true; }
			}

			return false;
		}

		private bool CheckReward(int typeIdx)
		{
			var daysAfterRegister = this.GetDaysAfterRegister();

			if (typeIdx == (int)PilotAcademyType.Consumption)
			{
				foreach (var info in CfgDataCollection.GetPilotAcademyCfgData().GetConsumptionInfos())
				{
					if (this.GetTaskProgress(typeIdx, info.dayIdx) >= info.needDiamond && daysAfterRegister >= info.dayIdx) { return true; }
				}
			}

			var infoList = CfgDataCollection.GetPilotAcademyCfgData().GetAllPilotAcademyInfos(typeIdx);
			if (infoList == null) { return false; }

			foreach (var info in infoList)
			{
				// Claimed entries report -1, so they fall below any non-negative target.
				if (this.GetTaskProgress(typeIdx, info.CombineId) >= info.targetAmount) { return true; }
			}

			return false;
		}

		public int GetTaskProgress(int typeIdx, int taskCombineId)
		{
			if (this.IsReceived(typeIdx, taskCombineId))
			{
				// -1 marks a claimed entry, so every progress >= target test in this class fails
				// for it when the target is non-negative.
				return -1;
			}
			else
			{
				var result = 0;
				var info = CfgDataCollection.GetPilotAcademyCfgData().GetPilotAcademy(taskCombineId, typeIdx);
				if (info == null) { return 0; }
				var taskType = info.taskType;
				// With no cache the result stays 0, and a task type missing from the cache also
				// gives 0 from TryGetValue.
				if (this._cacheAmount != null && !this._cacheAmount.TryGetValue(taskType, out result))
				{
					result = 0;
				}

				// Once frozen, the cached server value is final.
				if (!this._frozen)
				{
					result = this.GetTaskCurrentNum(taskType, result);
				}

				return result;
			}
		}

		public bool IsReceived(int typeIdx, int pId)
		{
			// 消费领取记录是一个词典。
			if (typeIdx == (int)PilotAcademyType.Consumption)
			{
				// Consumption records are counts, so an entry counts as received once its stored
				// count reaches the configured count.
				return this.CheckConsumptionState(pId);
			}

			var infoList = this.GetRecieveRecordList(typeIdx);
			return infoList != null && infoList.Contains(pId);
		}

		// 是否已经领取教程引导时的奖励
		public bool IsTutorialRewardReceived()
		{
			// Uses the first Benefits entry configured for day 1.
			var pId = CfgDataCollection.GetPilotAcademyCfgData().GetPilotAcademyInfos((int)PilotAcademyType.Benefits, 1)[0].CombineId;
			return this.IsReceived((int)PilotAcademyType.Benefits, pId);
		}

		// 是否显示见习士官入口
		public bool ShowPilotAcademy()
		{
			// Profiles registered on version 3.2.0 or later never see the entry.
			if (ProfileMgr.GameEtcProfile.IsRegVerNotLess("3.2.0"))
			{
				return false;
			}
			// After the deadline the entry stays visible only while a non-consumption or sum
			// reward can still be claimed.
			return ProfileMgr.PilotAcademyProfile.PilotAcademyEnable && (!ProfileMgr.PilotAcademyProfile.IsOutOfDate() || ProfileMgr.PilotAcademyProfile.HasAnyReward());
		}

		private bool CheckConsumptionState(int pId)
		{
			var curCnt = this.GetCheckConsumptionStateCnt(pId);

			var cfg = CfgDataCollection.GetPilotAcademyCfgData().GetConsumptionInfo(pId);
			return curCnt >= cfg.count;
		}

		public int GetCheckConsumptionStateCnt(int pId)
		{
			if (this.consumptionDic == null || !this.consumptionDic.ContainsKey(pId)) { return 0; }
			return this.consumptionDic[pId];
		}

		private IList<int> GetRecieveRecordList(int typeIdx)
		{
			return (PilotAcademyType)typeIdx switch
			{
				PilotAcademyType.Benefits => this.benefitsList,
				PilotAcademyType.Checkpoint => this.checkpointList,
				PilotAcademyType.Task => this.taskList,
				_ => null,
			};
		}

		private int GetTaskCurrentNum(int taskType, int defaultResult)
		{
			// Task types without a live source return the cached amount passed in, so they reflect
			// only the loaded cache.
			return taskType switch
			{
				102 => Singleton<UserProfile>.Inst.Level,       // 军衔等级（个人军衔升级）
				103 => Mathf.FloorToInt(ProfileMgr.BattleRecordProfile.TotalTime / 60f),       // 游戏总时长（分钟）
				201 => ProfileMgr.BattleRecordProfile.NormalLevWinCnt,                         // 完成普通关卡的获胜次数
				202 => ProfileMgr.GM_DrGhostProfile.MaxWave,                                   // 无尽模式最高难度波数
				203 => ProfileMgr.BattleRecordProfile.PVP1KillCnt,                             // 在1v1模式中击落机体总数
				204 => ProfileMgr.BattleRecordProfile.PVP2KillCnt,                             // 在2v2模式中击落机体总数
				205 => ProfileMgr.BattleRecordProfile.PVP4KillCnt,                             // 在4v4模式中击落机体总数
				206 => ProfileMgr.BattleRecordProfile.TZSucCnt,                                // 成功通过机动战场任务模式次数
				207 => ProfileMgr.BattleRecordProfile.TotalDamage,                             // 累计造成伤害总值
				302 => ProfileMgr.MedalProfile.GetMaxMedalInHistory(),                         // 获得的最高的勋章品阶数
				_ => defaultResult,
			};
		}

		public RewardTaskState GetSumRwdTaskState(int taskId)
		{
			var cfg = CfgDataCollection.GetPilotAcademyCfgData().GetPilotAcademySumInfo(taskId);
			if (cfg == null)
			{
				return RewardTaskState.CannotReceive;
			}

			if (this.IsSumRwdTaskReceived(taskId))
			{
				return RewardTaskState.Received;
			}

			// Sum tasks compare the loaded medal count, not a count of completed entries, with the
			// target.
			if (this.GetCompleteTaskNum() < cfg.targetAmount)
			{
				return RewardTaskState.CannotReceive;
			}

			return RewardTaskState.ReceivAble;
		}

		public int GetCompleteTaskNum()
		{
			return this.medalNum;
		}

		private bool IsSumRwdTaskReceived(int taskId)
		{
			return this.sumList != null && this.sumList.Contains(taskId);
		}

		public void ReceiveReward(int typeIdx, int id)
		{
			// Type indices other than these three send no request.
			switch ((PilotAcademyType)typeIdx)
			{
				case PilotAcademyType.Benefits: Client.BlockedRequest("PilotAcademyLogic:ReceiveBenefits", id); break;
				case PilotAcademyType.Checkpoint: Client.BlockedRequest("PilotAcademyLogic:ReceiveCheckpoint", id); break;
				case PilotAcademyType.Task: Client.BlockedRequest("PilotAcademyLogic:ReceiveTask", id); break;
			}
		}

		public UniTask<JsonRPCResult> ExchangeReward(int dayIdx)
		{
			return Client.BlockedRequest("PilotAcademyLogic:ReceiveConsumption", dayIdx);
		}

		public UniTask<JsonRPCResult> ReceiveSumReward(int id)
		{
			return Client.BlockedRequest("PilotAcademyLogic:ReceiveSumTask", id);
		}

		public int CanReceiveSumCount()
		{
			var count = 0;
			foreach (var info in CfgDataCollection.GetPilotAcademyCfgData().GetPilotAcademySumInfos())
			{
				if (this.GetSumRwdTaskState(info.id) == RewardTaskState.ReceivAble) { count += 1; }
			}

			return count;
		}

		public int CanReceiveCount(int typIdx = -1, int day = 0)
		{
			var count = 0;
			// With the default of -1 the scan starts at type 0 and ends after Benefits; any other
			// value scans only that one type.
			var min = Math.Max(typIdx, 0);
			typIdx = typIdx == -1 ? (int)PilotAcademyType.Benefits : typIdx;

			var max = Math.Min(typIdx + 1, (int)PilotAcademyType.Max);
			// nowDay is 1-based: the registration day is day 1.
			var nowDay = ProfileMgr.PilotAcademyProfile.GetDaysAfterRegister() + 1;
			for (; min < max; min++)
			{
				if ((PilotAcademyType)min == PilotAcademyType.Consumption)
				{
					count += GetPilotAcademyExchange(day);
				}
				else
				{
					var taskList = day == 0 ? CfgDataCollection.GetPilotAcademyCfgData().GetAllPilotAcademyInfos(min) : CfgDataCollection.GetPilotAcademyCfgData().GetPilotAcademyInfos(min, day);
					if (taskList is null) continue;
					foreach (var info in taskList)
					{
						var progress = this.GetTaskProgress(min, info.CombineId);
						// Benefits entries carry an explicit day, while other types store the day
						// in the thousands of CombineId, so 3002 belongs to day 3. Only days
						// already reached are counted.
						var binDay = (PilotAcademyType)min == PilotAcademyType.Benefits ? info.dayIdx : info.CombineId / 1000;
						if (progress >= info.targetAmount && binDay <= nowDay)
						{
							count += 1;
						}
					}
				}
			}

			return count;
		}

		private int GetPilotAcademyExchange(int day)
		{
			int count = 0;
			int daysAfterRegister = GetDaysAfterRegister();
			// With day 0 all seven consumption days are checked; with day d only day d is checked.
			// For day 3 the index runs from 2 to 3, so only consumption info 3 is read, and it
			// unlocks once daysAfterRegister is at least 2. A day of 8 or more gives an empty
			// range.
			int startIdx = Math.Max(day - 1, 0);
			int endIdx = Math.Min((day == 0) ? 7 : day, 7);
			for (int i = startIdx; i < endIdx; i++)
			{
				int needDiamond = CfgDataCollection.GetPilotAcademyCfgData().GetConsumptionInfo(i + 1).needDiamond;
				if (daysAfterRegister >= i && !ProfileMgr.PilotAcademyProfile.IsReceived(3, i + 1) && !ProfileMgr.PilotAcademyProfile.IsOutOfDate()
					&& ResHelper.GetResAmount("diamond") >= needDiamond && MonoSingletonAC<UIMark.MarkStorage>.Inst.NeedCheckPilotExchangePage(i))
				{
					count++;
				}
			}

			return count;
		}

		public int[] GetBtnCanReceiveIndex(int day = 0)
		{
			// Returns the 0-based day index and type index of the first claimable entry, scanning
			// days in order and types 0 to 3 within each day. If nothing is found, both stay 0.
			var result = new int[2];
			var nowDay = ProfileMgr.PilotAcademyProfile.GetDaysAfterRegister() + 1;
			int start = 0;
			int end = 0;
			if (day == 0)
			{
				end = 7;
			}
			else
			{
				// Here day is 0-based, so day 2 scans config day 3, unlike the 1-based day in
				// GetPilotAcademyExchange.
				start = day;
				end = day + 1;
			}
			for (int i = start; i < end; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					var dayInfos = CfgDataCollection.GetPilotAcademyCfgData().GetPilotAcademyInfos(j, i + 1);
					if (dayInfos != null)
					{
						foreach (var taskInfo in dayInfos)
						{
							var progress = this.GetTaskProgress(j, taskInfo.CombineId);
							var binDay = j == 0 ? taskInfo.dayIdx : taskInfo.CombineId / 1000;
							if (progress >= taskInfo.targetAmount && binDay <= nowDay)
							{
								result[0] = i;
								result[1] = j;
								return result;
							}
						}
					}
				}
			}
			return result;
		}
	}

}
