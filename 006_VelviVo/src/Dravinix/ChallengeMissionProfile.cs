/*
 * Holds the player's state for the active challenge-mission activity: score, progress counts per
 * task, claimed task levels, a bitmask of claimed score boxes, and the box purchase count.
 * LoadProfile replaces all of this after calling Reset. GetTaskState and GetBoxState combine that
 * state with the activity config to produce reward states, and GetReceiveRwdCount adds up the
 * claimable ones. After a successful task reward claim or box purchase, the team leaderboard is
 * fetched again. GetTopTeamsChallengeMission limits how often that fetch happens and always ends
 * in leaderboard broadcasts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Dravinix
{
	public class ChallengeMissionProfile : IProfile
	{
		private int _buyBoxCount;

		/// <summary>
		/// bit is index
		/// </summary>
		private int _boxReceive;

		private Dictionary<string, int> _personMissionCountDict = new Dictionary<string, int>();

		/// <summary>
		/// Maps a task id to the highest reward level already claimed. Ids that are not present
		/// read as 0 in IsReceive.
		/// </summary>
		private Dictionary<string, int> _taskReceive = new Dictionary<string, int>();

		/// <summary>
		/// Count of valid leading entries in _topTeams. Slots past it may still hold older objects
		/// that are kept for reuse.
		/// </summary>
		private int _topTeamsLength;

		public int Id;

		public int Score { get; private set; }

		public int TeamScore { get; private set; }

		public int MyTeamRanking { get; private set; }

		private TeamLeaderboard[] _topTeams = new TeamLeaderboard[100];
		public TeamLeaderboard[] TopTeams { get { return _topTeams; } }

		private Dictionary<int, int> _teamMemberCount = new Dictionary<int, int>();

		#region Load
		public static float GetTopTeamsInterval = 30f;

		/// <summary>
		/// Because this starts below zero, the first call fetches at once: -120 + 30 is less than
		/// any realtimeSinceStartup.
		/// </summary>
		private float _lastGetTopTeamsTime = -120f;

		public void LoadProfile(Dictionary<string, object> dict)
		{
			Reset();

			try
			{
				if (dict != null)
				{
					Score = dict.TryGetInt("sc", 0);
					_buyBoxCount = dict.TryGetInt("buy", 0);

					//taskId : level
					var trcvNode = dict.TryGetDictionary("trcv");
					if (trcvNode != null)
					{
						trcvNode.ForEach(x => _taskReceive.Add(x.Key, Convert.ToInt32(x.Value)));
					}
					_boxReceive = dict.TryGetInt("brcv", 0);

					var pmcDict = dict.TryGetDictionary("pmc");
					if (pmcDict != null)
					{
						pmcDict.ForEach(x => _personMissionCountDict.Add(x.Key, Convert.ToInt32(x.Value)));
					}

					Id = dict.TryGetInt("id", 0);
				}
			}
			catch (Exception)
			{
				return;
			}
		}
		#endregion

		#region Events
		public int GetReceiveRwdCount()
		{
			int count = 0;
			var curAct = CfgDataCollection.GetChallengeMissionCfgData().GetActiveActivity(MonoSingleton<TimeManager>.Inst.ServerNowTime);
			if (curAct == null)
			{
				return count;
			}

			foreach (var data in curAct._personMission)
			{
				int useless;
				if (RewardTaskState.Receivable == GetTaskState(data, out useless))
				{
					count++;
				}
			}

			int boxResult = 0;
			// The box index is the grade's position in _personRwdIndex. A grade missing there
			// gives -1, which GetBoxState reports as Max, so it is not counted.
			curAct._personRwd.Keys.ForEach(grade =>
			{
				var i = curAct._personRwdIndex.FindIndex(x => x == grade);
				if (RewardTaskState.Receivable == GetBoxState(grade, i))
				{
					boxResult++;
				}
			});

			return count + boxResult;
		}
		#endregion

		#region Task State
		public RewardTaskState GetTaskState(PersonMissionData task, out int level)
		{
			int curCount = GetPersonMissionCount(task.TaskId);

			level = 0;
			// Count holds slash-separated thresholds, and level becomes how many of them are met.
			// For example, "10/20/30" with 25 done gives 2.
			var reqList = task.Count.Split("/", StringSplitOptions.None);
			for (int i = 0; i < reqList.Length; i++)
			{
				if (curCount >= Int32.Parse(reqList[i]))
				{
					level++;
				}
			}

			// Returns the first met level that is not yet claimed. If level 1 is claimed and level
			// 2 is met but unclaimed, level becomes 2 and the task is Receivable.
			for (int i = 1; i <= level; i++)
			{
				if (IsReceive(task.TaskId, i) == false)
				{
					level = i;

					return RewardTaskState.Receivable;
				}
			}

			//已达成的阶段全部领取
			{
				// Every met level is claimed, so level moves to the next stage. With 2 met and
				// claimed it becomes 3 and the task is InProgress. With all 3 claimed it becomes
				// 4, gives Received, and is then clamped to 3.
				level++;
				var ret = level > 3 ? RewardTaskState.Received : RewardTaskState.InProgress;
				level = Mathf.Min(3, level);
				return ret;
			}
		}

		public RewardTaskState GetBoxState(int grade, int index)
		{
			if (Score < grade)
			{
				return RewardTaskState.InProgress;
			}

			if (index == -1)
			{
				return RewardTaskState.Max;
			}

			// Each bit of _boxReceive marks a claimed box. With mask 0b101, index 2 is Received
			// and index 1 is Receivable.
			if (((_boxReceive >> index) & 1) != 1)
			{
				return RewardTaskState.Receivable;
			}

			return RewardTaskState.Received;
		}

		private bool IsReceive(string id, int level)
		{
			int curLevel;
			_taskReceive.TryGetValue(id, out curLevel);
			return curLevel >= level;
		}
		#endregion

		#region Box Count
		public Dictionary<int, int> TeamMemberCount()
		{
			return _teamMemberCount;
		}

		public int GetBuyBoxCount()
		{
			return _buyBoxCount;
		}
		#endregion

		#region Person Mission
		public int GetPersonMissionCount(string id)
		{
			int count;
			_personMissionCountDict.TryGetValue(id, out count);
			return count;
		}

		public void ReceivePersonMissionRwd(string taskId, int level, System.Action receiveRwd)
		{
			Client.BlockedRequest("OALogic:ReceivePersonMissionRwd", taskId, level).OnRequestSuccess(_ =>
			{
				receiveRwd?.Invoke();
				GetTopTeamsChallengeMission(true, false);
				// 打点
				GA.GameAnalysis.GA_ChallengeMission(taskId, level);
			});
		}

		public void ReceivePersonReward(int grade)
		{
			Client.BlockedRequest("OALogic:ReceivePersonReward", grade).OnRequestSuccess(t =>
			{
				GA.GameAnalysis.GA_ChallengePointReward(grade);
			});
		}

		public void BuyScoreBox()
		{
			Client.BlockedRequest("OALogic:BuyScoreBox").OnRequestSuccess(t =>
			{
				GetTopTeamsChallengeMission(true, false);
				GA.GameAnalysis.GA_BuyChallengeBox(_buyBoxCount);
			});
		}
		#endregion

		#region Leaderboard
		public void GetTopTeamsChallengeMission(bool forceRefreshData = false, bool forceRefreshPage = false)
		{
			// Fetches again when forced or when GetTopTeamsInterval seconds of real time have
			// passed. Otherwise it only broadcasts the cached data again.
			if (forceRefreshData || _lastGetTopTeamsTime + GetTopTeamsInterval < Time.realtimeSinceStartup)
			{
				// The timestamp is set before the request, so calls made during the round trip are
				// throttled as well.
				_lastGetTopTeamsTime = Time.realtimeSinceStartup;

				AsyncJsonRPC.Request("OALogic:GetTopTeamsChallengeMission").OnRequestSuccess(t =>
				{
					MyTeamRanking = t.TryGetInt("rank", -1);
					TeamScore = t.TryGetInt("score", 0);
					if (t.ContainsKey("TopTeams"))
					{
						UpdateTeamInfo(t["TopTeams"] as List<object>);
					}
				});
			}
			else
			{
				BroadcastUpdateMsg(forceRefreshPage);
			}
		}
		#endregion

		#region MemberInfo
		public void GetTeamMemberData(Action action = null)
		{
			_teamMemberCount.Clear();
			// Without a team the map stays empty, but the callback still runs so the caller can
			// continue.
			if (ProfileMgr.TeamProfile.TEAMID_NULL == Singleton<UserProfile>.Inst.TeamId)
			{
				action?.Invoke();
				return;
			}

			AsyncJsonRPC.Request("OALogic:GetTeamMemberData").OnRequestSuccess(r =>
			{
				if (r.ContainsKey("content"))
				{
					var countDict = r.TryGetDictionary("content");
					if (countDict != null)
					{
						countDict.ForEach(x => _teamMemberCount.Add(Int32.Parse(x.Key), Convert.ToInt32(x.Value)));
					}
				}

				action?.Invoke();
			});
		}
		#endregion

		#region Private
		private void Reset()
		{
			_buyBoxCount = 0;
			_personMissionCountDict.Clear();
			_taskReceive.Clear();
			_teamMemberCount.Clear();
			Score = 0;
			TeamScore = 0;
			MyTeamRanking = 0;
		}

		private void UpdateTeamInfo(List<object> list)
		{
			_topTeamsLength = 0;
			if (list != null)
			{
				for (int i = 0; i < list.Count; i++)
				{
					var item = list[i] as List<object>;
					//老的对象可以复用
					if (_topTeams[i] == null)
					{
						_topTeams[i] = new TeamLeaderboard(item);
					}
					else
					{
						_topTeams[i].UpdateFrom(item);
					}
				}
				_topTeamsLength = list.Count;
			}
			// Broadcasts even when list is null; in that case it reports zero entries and forces a
			// page refresh.
			BroadcastUpdateMsg(true);
		}

		private void BroadcastUpdateMsg(bool needRefresh)
		{
			Messenger<int, int, bool>.Broadcast("MSG_UpdateChallengeMissionTeamLeaderboard", _topTeamsLength, MyTeamRanking, needRefresh);
			Messenger.Broadcast("MSG_UpdateChallengeMissionMyTeamData");
		}
		#endregion
	}
}
