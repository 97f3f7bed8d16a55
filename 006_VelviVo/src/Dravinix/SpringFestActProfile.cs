/*
 * Holds one player's state for a spring festival event with four sections: login rewards, a
 * turntable with tasks, a firework score track with free and advanced rewards plus tasks, and an
 * exchange shop. LoadProfile fills the state from a server dictionary. The query methods combine
 * that state with the event config from CfgDataCollection and sort each reward into REACHED (its
 * received bit or limit is hit), NOT_REACH, or LEFT (claimable). The per-section counters tally
 * LEFT entries, return 0 while the config is inactive, and GetRewardNum adds them up. Until
 * LoadProfile runs, the lists are null and the counters are 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Dravinix.Base;

namespace Dravinix
{
	public class SpringFestActProfile : IProfile
	{
		private int _loginCnt;
		private int _loginRcv;
		private int _turntablePos;
		private List<int> _turntableTaskRecord;
		private int _turntableTaskRcv;
		private int _turntableStepCnt;
		private int _fireworkScore;
		private int _fireworkFreeRcv;
		private int _fireworkAdvRcv;
		private int _fireworkIsAdv;
		private List<int> _fireworkTaskRecord;
		private int _fireworkTaskRcv;
		private List<int> _exchangeRecord;

		public List<int> LootList { get; private set; }

		/// <summary>
		/// Only sections whose key is present are overwritten; absent keys and non-dictionary
		/// section values keep whatever an earlier load stored.
		/// </summary>
		public void LoadProfile(Dictionary<string, object> dict)
		{
			if (dict == null)
				return;

			if (dict.ContainsKey("login"))
			{
				var loginDict = DataUtil.TryGetDictionary(dict, "login");
				if (loginDict != null)
				{
					_loginCnt = DataUtil.TryGetInt(loginDict, "cnt", 0);
					_loginRcv = DataUtil.TryGetInt(loginDict, "rcv", 0);
				}
			}
			if (dict.ContainsKey("turntable"))
			{
				var turntableDict = DataUtil.TryGetDictionary(dict, "turntable");
				if (turntableDict != null)
				{
					_turntablePos = DataUtil.TryGetInt(turntableDict, "pos", 0);
					_turntableTaskRecord = DataUtil.TryGetIntList(turntableDict, "tsk");
					_turntableTaskRcv = DataUtil.TryGetInt(turntableDict, "tskRcv", 0);
					_turntableStepCnt = DataUtil.TryGetInt(turntableDict, "stepCnt", 0);
				}
			}
			if (dict.ContainsKey("firework"))
			{
				var fireworkDict = DataUtil.TryGetDictionary(dict, "firework");
				if (fireworkDict != null)
				{
					_fireworkScore = DataUtil.TryGetInt(fireworkDict, "pt", 0);
					_fireworkFreeRcv = DataUtil.TryGetInt(fireworkDict, "freeRcv", 0);
					_fireworkAdvRcv = DataUtil.TryGetInt(fireworkDict, "advRcv", 0);
					_fireworkIsAdv = DataUtil.TryGetInt(fireworkDict, "adv", 0);
					_fireworkTaskRecord = DataUtil.TryGetIntList(fireworkDict, "tsk");
					_fireworkTaskRcv = DataUtil.TryGetInt(fireworkDict, "tskRcv", 0);
				}
			}
			if (dict.ContainsKey("exchange"))
			{
				// Entry i is the number of times exchange item i has been used; GetExchangeTimes
				// reads it with a bounds check.
				_exchangeRecord = DataUtil.TryGetIntList(dict, "exchange");
			}
			if (dict.ContainsKey("loot"))
			{
				LootList = DataUtil.TryGetIntList(dict, "loot");
			}
		}

		public int GetRewardNum()
		{
			// The badge total sums four independent counters, each of which already returns 0 when
			// the event config is inactive.
			return GetLoginRewardNum() + GetTurntableRewardNum() + GetFireworkRewardNum() + GetExchangeRewardNum();
		}

		public int GetLoginRewardNum()
		{
			var cfg = CfgDataCollection.GetSpringFestActCfgData();
			if (!cfg.IsActive())
				return 0;

			var rewards = cfg.LoginRwds;
			var rewardCount = 0;
			for (int i = 0; i < rewards.Count; ++i)
			{
				if (GetLoginTaskState(i) == RewardTaskState.LEFT)
				{
					++rewardCount;
				}
			}

			return rewardCount;
		}

		/// <summary>
		/// Bit index of _loginRcv marks the login reward as received. Example: _loginRcv=5 (binary
		/// 101) and _loginCnt=3 give index 0 and 2 REACHED, index 1 LEFT, and index 3 NOT_REACH.
		/// </summary>
		public RewardTaskState GetLoginTaskState(int index)
		{
			// The received bit is tested before the login count, so a claimed reward stays REACHED
			// whatever the count is.
			if ((_loginRcv & (1 << index)) > 0)
			{
				return RewardTaskState.REACHED;
			}
			if (_loginCnt <= index)
			{
				return RewardTaskState.NOT_REACH;
			}
			return RewardTaskState.LEFT;
		}

		public int TurntablePos => _turntablePos;

		/// <summary>
		/// Uses the same order as the login check: the received bit first, then progress in
		/// _turntableTaskRecord at data.Index against data.Amount. A null record means no progress.
		/// </summary>
		public RewardTaskState GetTurntableTaskState(SpringFestActTurntableTaskItemData data)
		{
			if (BitMaskUtils.IsBitTrue(_turntableTaskRcv, data.Index))
			{
				return RewardTaskState.REACHED;
			}

			if (_turntableTaskRecord == null)
			{
				return RewardTaskState.NOT_REACH;
			}

			if (_turntableTaskRecord[data.Index] < data.Amount)
			{
				return RewardTaskState.NOT_REACH;
			}

			return RewardTaskState.LEFT;
		}

		public int GetTurntableTaskAmount(int idx)
		{
			if (_turntableTaskRecord == null)
			{
				return 0;
			}
			return _turntableTaskRecord[idx];
		}

		/// <summary>
		/// Unspent turntable moves: steps earned minus current position, clamped at 0. Example:
		/// stepCnt=10 and pos=4 give 6. Returns 0 once the position reaches MaxPos or the event is
		/// inactive.
		/// </summary>
		public int GetTurntableLeftStep()
		{
			var cfg = CfgDataCollection.GetSpringFestActCfgData();
			if (!cfg.IsActive())
				return 0;

			if (_turntablePos >= MaxPos)
				return 0;

			return Mathf.Max(_turntableStepCnt - _turntablePos, 0);
		}

		/// <summary>
		/// At or above this position, IsAllTurntableTaskCompleted is true and both turntable
		/// counters return 0.
		/// </summary>
		private const int MaxPos = 17;
		public bool IsAllTurntableTaskCompleted()
		{
			return _turntablePos >= MaxPos;
		}

		public int GetTurntableTaskRewardNum()
		{
			var cfg = CfgDataCollection.GetSpringFestActCfgData();
			if (!cfg.IsActive())
				return 0;

			if (_turntablePos >= MaxPos)
				return 0;

			var taskData = cfg.TurntableTasks;
			var rewardCount = 0;
			foreach (var item in taskData)
			{
				if (GetTurntableTaskState(item) == RewardTaskState.LEFT)
				{
					++rewardCount;
				}
			}

			return rewardCount;
		}

		public int GetTurntableRewardNum()
		{
			// Each remaining step counts as one pending reward alongside the claimable tasks.
			return GetTurntableLeftStep() + GetTurntableTaskRewardNum();
		}

		public int FireworkScore => _fireworkScore;

		public bool FireworkIsAdv => _fireworkIsAdv == 1;

		/// <summary>
		/// The advanced track is NOT_REACH whenever _fireworkIsAdv is 0, even with enough score.
		/// Both tracks check their own received mask before the score threshold from config.
		/// Example: score 120 against a requirement of 100 with the bit unset gives LEFT.
		/// </summary>
		public RewardTaskState GetFireworkRewardState(int idx, bool isAdv)
		{
			if (isAdv)
			{
				if (_fireworkIsAdv == 0)
				{
					return RewardTaskState.NOT_REACH;
				}
				if (BitMaskUtils.IsBitTrue(_fireworkAdvRcv, idx))
				{
					return RewardTaskState.REACHED;
				}
			}
			else
			{
				if (BitMaskUtils.IsBitTrue(_fireworkFreeRcv, idx))
				{
					return RewardTaskState.REACHED;
				}
			}

			if (_fireworkScore < CfgDataCollection.GetSpringFestActCfgData().GetFireworkRewardRequireScore(idx))
			{
				return RewardTaskState.NOT_REACH;
			}

			return RewardTaskState.LEFT;
		}

		public RewardTaskState GetFireworkTaskState(SpringFestActFireworkTaskItemData data)
		{
			if (BitMaskUtils.IsBitTrue(_fireworkTaskRcv, data.Index))
			{
				return RewardTaskState.REACHED;
			}

			if (_fireworkTaskRecord == null)
			{
				return RewardTaskState.NOT_REACH;
			}

			if (_fireworkTaskRecord[data.Index] < data.Amount)
			{
				return RewardTaskState.NOT_REACH;
			}

			return RewardTaskState.LEFT;
		}

		public int GetFireworkTaskAmount(int idx)
		{
			if (_fireworkTaskRecord == null)
			{
				return 0;
			}
			return _fireworkTaskRecord[idx];
		}

		public int GetFireworkTaskRewardNum()
		{
			var cfg = CfgDataCollection.GetSpringFestActCfgData();
			if (!cfg.IsActive())
				return 0;

			var items = cfg.FireworkTasks;
			var rewardCount = 0;
			foreach (var item in items)
			{
				if (GetFireworkTaskState(item) == RewardTaskState.LEFT)
				{
					++rewardCount;
				}
			}

			return rewardCount;
		}

		public int GetFireworkRewardNum()
		{
			var cfg = CfgDataCollection.GetSpringFestActCfgData();
			if (!cfg.IsActive())
				return 0;

			var rewards = cfg.FireworkRewardData;
			var rewardCount = 0;
			foreach (var item in rewards)
			{
				if (GetFireworkRewardState(item.Index, false) == RewardTaskState.LEFT)
				{
					++rewardCount;
				}

				// The free and advanced tracks are counted separately, so one firework tier can
				// add up to 2.
				if (GetFireworkRewardState(item.Index, true) == RewardTaskState.LEFT)
				{
					++rewardCount;
				}
			}

			return rewardCount + GetFireworkTaskRewardNum();
		}

		public int GetExchangeTimes(int idx)
		{
			if (_exchangeRecord == null)
				return 0;
			// Negative or out-of-range indexes count as zero exchanges.
			if (idx < 0 || idx >= _exchangeRecord.Count)
				return 0;
			return _exchangeRecord[idx];
		}

		/// <summary>
		/// Returns REACHED once usage hits data.Limit. Otherwise each cost is checked against
		/// MiscResProfile, and the first shortfall gives NOT_REACH. An empty Cost list gives LEFT.
		/// </summary>
		public RewardTaskState GetExchangeState(SpringFestActExchangeItemData data)
		{
			if (GetExchangeTimes(data.Index) >= data.Limit)
			{
				return RewardTaskState.REACHED;
			}

			bool enough = true;
			foreach (var rewardContentItem in data.Cost)
			{
				if (ProfileMgr.MiscResProfile.GetResAmount(rewardContentItem.resId) < rewardContentItem.amount)
				{
					enough = false;
					break;
				}
			}

			if (!enough)
			{
				return RewardTaskState.NOT_REACH;
			}

			return RewardTaskState.LEFT;
		}

		public int GetExchangeRewardNum()
		{
			var cfg = CfgDataCollection.GetSpringFestActCfgData();
			if (!cfg.IsActive())
				return 0;

			var data = cfg.Exchanges;
			var rewardCount = 0;
			foreach (var item in data)
			{
				if (GetExchangeState(item) == RewardTaskState.LEFT)
				{
					++rewardCount;
				}
			}

			return rewardCount;
		}
	}
}
