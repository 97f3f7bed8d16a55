/*
 * Drives the team search page: a name or "#tag" search with optional filters for minimum medals
 * and member range, plus a recommended list of joinable teams for players without a team. Results
 * arrive as TeamLeaderboard arrays through two Messenger messages, both routed into UpdateResult,
 * which fills ResultList one row per frame in a coroutine. Filters are kept as indexes and mapped
 * to the bound MinMedal, MinMember and MaxMember by RefreshSearchOption after each change.
 * Listeners added in OnBringIn are removed in OnDismiss, which also stops any fill still running.
 */
namespace VelviVo
{
	using Dravinix;
	using UIBinding;
	using UnityEngine;
	using UnityEngine.UI;
	using System.Collections;

	public class Team_Search : AbstractPage
	{
		public InputField input_Search;
		public ScrollRect scroll;

		private readonly Collection<TeamItemContext> _privateResultList = new Collection<TeamItemContext>();
		private readonly Property<string> _privateResultTextProperty = new Property<string>();
		private readonly Property<string> _privateSearchTextProperty = new Property<string>();
		private readonly Property<string> _privateSearchResultLabelProperty = new Property<string>();

		public Collection<TeamItemContext> ResultList
		{
			get => _privateResultList;
		}

		public string ResultText
		{
			get => _privateResultTextProperty.GetValue();
			set => _privateResultTextProperty.SetValue(value, false);
		}

		public string SearchText
		{
			get => _privateSearchTextProperty.GetValue();
			set => _privateSearchTextProperty.SetValue(value, false);
		}

		public string SearchResultLabel
		{
			get => _privateSearchResultLabelProperty.GetValue();
			set => _privateSearchResultLabelProperty.SetValue(value, false);
		}

		/// <summary>
		/// Filter positions; the medal index counts in steps of 100 medals.
		/// </summary>
		private int _medalIndex;
		private int _minMemberIndex;
		private int _maxMemberIndex;
		private int _medalIndexLimit;
		private int _memberIndexLimit;

		private readonly BoolProperty _privateInSeniorProperty = new BoolProperty();
		private readonly BoolProperty _privateJoinLimitProperty = new BoolProperty();
		private readonly IntProperty _privateMinMedalProperty = new IntProperty();
		private readonly IntProperty _privateMinMemberProperty = new IntProperty();
		private readonly IntProperty _privateMaxMemberProperty = new IntProperty();

		public bool InSenior
		{
			get => ((Property<bool>)_privateInSeniorProperty).GetValue();
			set => ((Property<bool>)_privateInSeniorProperty).SetValue(value, false);
		}

		public bool JoinLimit
		{
			get => ((Property<bool>)_privateJoinLimitProperty).GetValue();
			set => ((Property<bool>)_privateJoinLimitProperty).SetValue(value, false);
		}

		public int MinMedal
		{
			get => ((Property<int>)_privateMinMedalProperty).GetValue();
			set => ((Property<int>)_privateMinMedalProperty).SetValue(value, false);
		}

		public int MinMember
		{
			get => ((Property<int>)_privateMinMemberProperty).GetValue();
			set => ((Property<int>)_privateMinMemberProperty).SetValue(value, false);
		}

		public int MaxMember
		{
			get => ((Property<int>)_privateMaxMemberProperty).GetValue();
			set => ((Property<int>)_privateMaxMemberProperty).SetValue(value, false);
		}

		public override void OnCreate()
		{
			// Medals move in 100-point steps, so a configured limit of 3000 gives medal indexes
			// 0..30; member indexes run from 0 to MaxTeamMembers, and the maximum starts at that
			// limit.
			_medalIndexLimit = CfgDataCollection.GetMiscCfgData().TeamMedalRequireLimit / 100;
			_memberIndexLimit = CfgDataCollection.GetMiscCfgData().MaxTeamMembers;
			_maxMemberIndex = _memberIndexLimit;
			RefreshSearchOption();
		}

		public override void OnBringIn()
		{
			Messenger<TeamLeaderboard[], int>.AddListener("UpdateSearchTeamResult", UpdateSearchTeamResult);
			Messenger<TeamLeaderboard[], int>.AddListener("UpdateCanJoinedTeamsResult", UpdateCanJoinedTeamsResult);
			if (input_Search != null)
			{
				input_Search.text = string.Empty;
			}
			InSenior = false;
			SearchResultLabel = string.Empty;
			if (!Singleton<UserProfile>.Inst.InTeam)
			{
				// A player already in a team gets no recommended list when the page opens.
				MonoSingletonAC<TeamSearchResultMgr>.Inst.GetCanJoinedTeams();
			}
		}

		public override void OnDismiss(bool destroyed)
		{
			// Stops any fill coroutine so rows are not written after the page is gone.
			base.StopAllCoroutines();
			SearchResultLabel = string.Empty;
			ResultText = string.Empty;
			Messenger<TeamLeaderboard[], int>.RemoveListener("UpdateSearchTeamResult", UpdateSearchTeamResult);
			Messenger<TeamLeaderboard[], int>.RemoveListener("UpdateCanJoinedTeamsResult", UpdateCanJoinedTeamsResult);
			base.OnDismiss(destroyed);
		}

		private void UpdateCanJoinedTeamsResult(TeamLeaderboard[] teams, int length)
		{
			SearchResultLabel = LanguageManager.GetValue("RecommendResultLabel");
			UpdateResult(teams, length);
		}

		private void UpdateSearchTeamResult(TeamLeaderboard[] teams, int length)
		{
			SearchResultLabel = LanguageManager.GetValue("FindResultLabel");
			UpdateResult(teams, length);
		}

		private void UpdateResult(TeamLeaderboard[] teams, int length)
		{
			if (input_Search != null)
			{
				input_Search.text = string.Empty;
			}
			if (InSenior)
			{
				InSenior = false;
			}
			if (scroll != null)
			{
				// 1.0 is the top of a vertical ScrollRect, so each new result set starts scrolled
				// up.
				scroll.verticalNormalizedPosition = 1.0f;
			}
			ResultText = length == 0 ? LanguageManager.GetValue("NoResultFound") : string.Empty;
			// Unity cannot start a coroutine on an inactive GameObject, so results that arrive
			// while the page is hidden update only the labels.
			if (gameObject.activeInHierarchy)
			{
				StartCoroutine(UpdateResult_Coroutine(teams, length));
			}
		}

		private IEnumerator UpdateResult_Coroutine(TeamLeaderboard[] teams, int length)
		{
			// Fills one row per frame, taking row i from ResultList; only the first length entries
			// of teams are read.
			for (int i = 0; i < length; i++)
			{
				var c = UIBindingHelper.GetItem<TeamItemContext>(i, ResultList);
				c.teamId = teams[i].TeamId;
				c.TeamAvatar = teams[i].TeamAvatar;
				c.TeamName = teams[i].TeamName;
				c.TeamType = LocalizeUtils.GetTeamType((int)teams[i].TeamType);
				c.TeamMemberCount = $"{teams[i].TeamMemberCount}/{teams[i].TeamCount}";
				c.TeamPoint = teams[i].TeamPoint;
				c.Active = true;
				c.Page = this;
				yield return null;
			}
			// Rows left over from a larger earlier result are hidden, e.g. 10 old rows and 4 new
			// results hide rows 4 to 9.
			for (int i = length; i < ResultList.ItemsCount; i++)
			{
				ResultList.GetItem(i).Active = false;
			}
		}

		private void RefreshSearchOption()
		{
			MinMedal = _medalIndex * 100;
			MinMember = _minMemberIndex;
			MaxMember = _maxMemberIndex;
		}

		public void OnTapSearch()
		{
			if (input_Search != null)
			{
				var text = input_Search.text;
				if (!string.IsNullOrEmpty(text))
				{
					text = text.Trim();
					if (text.Length > 0)
					{
						InSenior = false;
						var searchType = "Name";
						var realtext = text;
						// "#AB12" becomes a Tag search for "AB12"; a lone "#" stays a Name search
						// for "#".
						if (text.StartsWith("#") && text.Length > 1)
						{
							searchType = "Tag";
							realtext = realtext.Substring(1);
						}
						if (realtext.Length > 0)
						{
							// An inverted member range sends no request and gives no feedback.
							if (MinMember > MaxMember)
							{
								return;
							}
							// JoinLimit goes out as 1 or 0; on success the task is handed to
							// TeamSearchResultMgr.
							Client.BlockedRequest("TeamLogic:SearchTeam", searchType, realtext, MinMedal, MinMember, MaxMember, JoinLimit ? 1 : 0).OnRequestSuccess(task => { MonoSingletonAC<TeamSearchResultMgr>.Inst.UpdateSearchTeamResult(task); });
						}
					}
				}
			}
		}

		public void OnTapSenior()
		{
			InSenior = !InSenior;
			RefreshSearchOption();
		}

		public void OnTapMedalBtn(object[] param)
		{
			if (param.Length == 0)
			{
				return;
			}
			var delta = (int)param[0];
			_medalIndex += delta;
			// Wraps both ways within 0..limit, e.g. with limit 30: 0 minus 1 gives 30, and 30 plus
			// 1 gives 0.
			if (_medalIndex < 0)
			{
				_medalIndex = _medalIndexLimit;
			}
			if (_medalIndex > _medalIndexLimit)
			{
				_medalIndex = 0;
			}
			RefreshSearchOption();
		}

		public void OnTapMinMemberBtn(object[] param)
		{
			if (param.Length == 0)
			{
				return;
			}
			var delta = (int)param[0];
			_minMemberIndex += delta;
			if (_minMemberIndex < 0)
			{
				// The minimum wraps between 0 and the current maximum, so it cannot pass it.
				_minMemberIndex = _maxMemberIndex;
			}
			if (_minMemberIndex > _maxMemberIndex)
			{
				_minMemberIndex = 0;
			}
			RefreshSearchOption();
		}

		public void OnTapMaxMemberBtn(object[] param)
		{
			if (param.Length == 0)
			{
				return;
			}
			var delta = (int)param[0];
			_maxMemberIndex += delta;
			// The maximum wraps between the current minimum and the configured limit, e.g. with
			// limit 50 and min 10: 10 minus 1 gives 50, and 50 plus 1 gives 10.
			if (_maxMemberIndex < _minMemberIndex)
			{
				_maxMemberIndex = _memberIndexLimit;
			}
			if (_maxMemberIndex > _memberIndexLimit)
			{
				_maxMemberIndex = _minMemberIndex;
			}
			RefreshSearchOption();
		}

		public void OnTapCanJoinBtn()
		{
			// Only flips the flag; it takes effect with the next search.
			JoinLimit = !JoinLimit;
		}

		public void OnTapChange()
		{
			// Asks TeamSearchResultMgr to change the recommended list.
			MonoSingletonAC<TeamSearchResultMgr>.Inst.ChangeCanJoinedTeams();
		}
	}
}
