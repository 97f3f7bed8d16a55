/*
 * Drives the team chest page: a kill-based team reward shown through a numeric state code, plus
 * two member lists split by whether each member can take part. When the player is in a team,
 * OnBringIn schedules UpdateTeamChest every second, one member list build and a once-per-second
 * online check that rebuilds the lists when a joined member's state changes. OnDismiss cancels the
 * repeating calls and the coroutines. TeamChestMemberItem is the bound row model for both lists.
 * TryOpenTeamChest is static and reads only the profile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CustomUI;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
	/// <summary>
	/// A bound row model for one team member. Joined rows get their rank, rank icon and kill count
	/// from the page, while idle rows get Rank -1 and "-" texts.
	/// </summary>
	public class TeamChestMemberItem	: ItemContext, global::IOnlineState
	{
		public int PlayerId { get; set; }
		private readonly IntProperty _privateRankProperty = new IntProperty();
		public int Rank
		{
			get
			{
				return _privateRankProperty.GetValue();
			}
			set
			{
				_privateRankProperty.SetValue(value);
			}
		}

		private readonly Property<string> _privateRankIconProperty = new Property<string>();
		public string RankIcon
		{
			get
			{
				return _privateRankIconProperty.GetValue();
			}
			set
			{
				_privateRankIconProperty.SetValue(value);
			}
		}

		private readonly Property<string> _privateRankStrProperty = new Property<string>();
		public string RankStr
		{
			get
			{
				return _privateRankStrProperty.GetValue();
			}
			set
			{
				_privateRankStrProperty.SetValue(value);
			}
		}

		private readonly Property<string> _privateStarProperty = new Property<string>();
		public string Star
		{
			get
			{
				return _privateStarProperty.GetValue();
			}
			set
			{
				_privateStarProperty.SetValue(value);
			}
		}

		private readonly Property<string> _privateUserAliasProperty = new Property<string>();
		public string UserAlias
		{
			get
			{
				return _privateUserAliasProperty.GetValue();
			}
			set
			{
				_privateUserAliasProperty.SetValue(value);
			}
		}

		private readonly Property<string> _privateTeamTitleProperty = new Property<string>();
		public string TeamTitle
		{
			get
			{
				return _privateTeamTitleProperty.GetValue();
			}
			set
			{
				_privateTeamTitleProperty.SetValue(value);
			}
		}

		private readonly IntProperty _privateLevelProperty = new IntProperty();
		public int Level
		{
			get
			{
				return _privateLevelProperty.GetValue();
			}
			set
			{
				_privateLevelProperty.SetValue(value);
			}
		}

		protected readonly Property<string> _privateBKGSpriteProperty = new Property<string>();
		public string BKGSprite
		{
			get
			{
				return _privateBKGSpriteProperty.GetValue();
			}
			set
			{
				_privateBKGSpriteProperty.SetValue(value);
			}
		}

		private readonly IntProperty _privateIsOnlineProperty = new IntProperty();
		/// <summary>
		/// Holds the int state returned by OnlineStateMgr rather than a bool.
		/// </summary>
		public int IsOnline
		{
			get
			{
				return _privateIsOnlineProperty.GetValue();
			}
			set
			{
				_privateIsOnlineProperty.SetValue(value);
			}
		}

		private readonly IntProperty _privateAliasTypeProperty = new IntProperty();
		public int AliasType
		{
			get
			{
				return _privateAliasTypeProperty.GetValue();
			}
			set
			{
				_privateAliasTypeProperty.SetValue(value);
			}
		}

		private readonly BoolProperty _privateIsVipProperty = new BoolProperty();
		public bool IsVip
		{
			get
			{
				return _privateIsVipProperty.GetValue();
			}
			set
			{
				_privateIsVipProperty.SetValue(value);
			}
		}
	}

	public class Team_Chest : AbstractPage
	{
		private readonly BoolProperty _privateInTeamProperty = new BoolProperty();
		public bool InTeam
		{
			get
			{
				return _privateInTeamProperty.GetValue();
			}
			set
			{
				_privateInTeamProperty.SetValue(value);
			}
		}

		public GridLayoutGroup layout_Join;

		public GridLayoutGroup layout_Idle;

		public ScrollRect scroll;

		public CustomButton boxButton;

		private readonly IntProperty _privateTeamChestStateProperty = new IntProperty();
		/// <summary>
		/// View state written by UpdateTeamChest: 1 not participating while SHOWING, 2 SHOWING with
		/// no bonus, 3 SHOWING with a bonus not yet receivable, 4 receivable, 5 ended, 0 for
		/// anything else.
		/// </summary>
		public int TeamChestState
		{
			get
			{
				return _privateTeamChestStateProperty.GetValue();
			}
			set
			{
				_privateTeamChestStateProperty.SetValue(value);
			}
		}

		private readonly Property<string> _privateTeamChestLeftTimeProperty = new Property<string>();
		public string TeamChestLeftTime
		{
			get
			{
				return _privateTeamChestLeftTimeProperty.GetValue();
			}
			set
			{
				_privateTeamChestLeftTimeProperty.SetValue(value);
			}
		}

		private readonly FloatProperty _privateTeamChestProgressProperty = new FloatProperty();
		public float TeamChestProgress
		{
			get
			{
				return _privateTeamChestProgressProperty.GetValue();
			}
			set
			{
				_privateTeamChestProgressProperty.SetValue(value);
			}
		}

		private readonly Property<string> _privateTeamChestProgressStrProperty = new Property<string>();
		public string TeamChestProgressStr
		{
			get
			{
				return _privateTeamChestProgressStrProperty.GetValue();
			}
			set
			{
				_privateTeamChestProgressStrProperty.SetValue(value);
			}
		}

		private readonly Property<string> _privateTeamChestStageProperty = new Property<string>();
		public string TeamChestStage
		{
			get
			{
				return _privateTeamChestStageProperty.GetValue();
			}
			set
			{
				_privateTeamChestStageProperty.SetValue(value);
			}
		}

		private readonly IntProperty _privateTeamChestCurLevelProperty = new IntProperty();
		public int TeamChestCurLevel
		{
			get
			{
				return _privateTeamChestCurLevelProperty.GetValue();
			}
			set
			{
				_privateTeamChestCurLevelProperty.SetValue(value);
			}
		}

		private readonly IntProperty _privateTeamChestNextGoldProperty = new IntProperty();
		public int TeamChestNextGold
		{
			get
			{
				return _privateTeamChestNextGoldProperty.GetValue();
			}
			set
			{
				_privateTeamChestNextGoldProperty.SetValue(value);
			}
		}

		private readonly IntProperty _privateTeamChestNextChipProperty = new IntProperty();
		public int TeamChestNextChip
		{
			get
			{
				return _privateTeamChestNextChipProperty.GetValue();
			}
			set
			{
				_privateTeamChestNextChipProperty.SetValue(value);
			}
		}

		private readonly Property<string> _privateTeamChestTotalStarStrProperty = new Property<string>();
		public string TeamChestTotalStarStr
		{
			get
			{
				return _privateTeamChestTotalStarStrProperty.GetValue();
			}
			set
			{
				_privateTeamChestTotalStarStrProperty.SetValue(value);
			}
		}

		private readonly Vector2Property _privateJoinSizeProperty = new Vector2Property();
		public Vector2 JoinSize
		{
			get
			{
				return _privateJoinSizeProperty.GetValue();
			}
			set
			{
				_privateJoinSizeProperty.SetValue(value);
			}
		}

		private readonly Vector2Property _privateIdleSizeProperty = new Vector2Property();
		public Vector2 IdleSize
		{
			get
			{
				return _privateIdleSizeProperty.GetValue();
			}
			set
			{
				_privateIdleSizeProperty.SetValue(value);
			}
		}

		/// <summary>
		/// Both collections persist across rebuilds: rows are fetched by index and overwritten, and
		/// rows past the new count are handed to RemoveMoreoutItem.
		/// </summary>
		private readonly Collection<TeamChestMemberItem> _privateJoinList = new Collection<TeamChestMemberItem>();
		public Collection<TeamChestMemberItem> JoinList
		{
			get
			{
				return _privateJoinList;
			}
		}

		private readonly Collection<TeamChestMemberItem> _privateIdleList = new Collection<TeamChestMemberItem>();
		public Collection<TeamChestMemberItem> IdleList
		{
			get
			{
				return _privateIdleList;
			}
		}

		private readonly IntProperty _privateIdleMemberCntProperty = new IntProperty();
		public int IdleMemberCnt
		{
			get
			{
				return _privateIdleMemberCntProperty.GetValue();
			}
			set
			{
				_privateIdleMemberCntProperty.SetValue(value);
			}
		}

		private readonly Property<string> _privatePvpTeamChestLimitHintProperty = new Property<string>();
		public string PvpTeamChestLimitHint
		{
			get
			{
				return _privatePvpTeamChestLimitHintProperty.GetValue();
			}
			set
			{
				_privatePvpTeamChestLimitHintProperty.SetValue(value);
			}
		}

		public override void OnCreate()
		{
		}

		public override void OnBringIn()
		{
			// InTeam is read once per bring-in; outside a team nothing is scheduled, and the page
			// keeps its earlier values.
			InTeam = Singleton<UserProfile>.Inst.InTeam;
			if (scroll != null)
			{
				// The list is scrolled back to the top each time the page opens.
				scroll.verticalNormalizedPosition = 1f;
			}
			if (InTeam)
			{
				// The methods are invoked by name string, so renaming UpdateTeamChest or
				// RefreshPerSec stops these calls without a compile error. A zero delay makes the
				// first update run straight away.
				InvokeRepeating("UpdateTeamChest", 0, 1);
				StartCoroutine(UpdateMemberList());
				InvokeRepeating("RefreshPerSec", 0, 1);
			}
		}

		public override void OnDismiss(bool destroyed)
		{
			// Cancels both repeating calls and any list build still yielding, so none of them keep
			// writing properties after dismissal.
			StopAllCoroutines();
			CancelInvoke();
			base.OnDismiss(destroyed);
		}

		private void RefreshPerSec()
		{
			// Only JoinList is checked, so an online change among idle members does not trigger a
			// rebuild here.
			var hasOnlineStatusChanged = global::OnlineStatusHelper.HasAnyOnlineStatusChanged(JoinList);
			if (hasOnlineStatusChanged)
			{
				StartCoroutine(UpdateMemberList());
			}
		}

		/// <summary>
		/// Splits members by IsMemberCanParticipate and sorts the joined ones by kills, highest
		/// first. Joined rows are written one per frame, then idle rows in a single pass. Each
		/// grid's height is computed from its row count, and the scroll content layout is rebuilt
		/// at the end.
		/// </summary>
		IEnumerator UpdateMemberList()
		{

			var members = ProfileMgr.TeamProfile.TeamMembers;
			var joinedMembers = new List<TeamMember>();
			var notJoinedMembers = new List<TeamMember>();
			foreach (var member in members)
			{
				if (ProfileMgr.TeamPvpBonusProfile.IsMemberCanParticipate(member.Value))
				{
					joinedMembers.Add(member.Value);
				}
				else
				{
					notJoinedMembers.Add(member.Value);
				}
			}
			joinedMembers.Sort((x, y) =>
			{
				var killX = ProfileMgr.TeamPvpBonusProfile.GetTeamMemberKills(x.id);
				var killY = ProfileMgr.TeamPvpBonusProfile.GetTeamMemberKills(y.id);
				// Subtracting x from y gives descending order, so 5 kills sorts before 3.
				// List.Sort is not stable, so members with equal kills may come out in any order.
				return killY - killX;
			});
			int joinIndex = 0;
			foreach (var member in joinedMembers)
			{
				// The post-increment means the first row gets Rank 1. Ranks 1–3 show an icon with
				// empty text, and from 4 on the number is shown.
				TeamChestMemberItem item = UIBindingHelper.GetItem(joinIndex++, JoinList);
				var copyMember = member;
				item.Star = ProfileMgr.TeamPvpBonusProfile.GetTeamMemberKills(copyMember.id).ToString();
				item.Rank = joinIndex;
				item.RankStr = joinIndex < 4 ? string.Empty : joinIndex.ToString();
				item.RankIcon = UIDataUtils.GetRankIcon(joinIndex);
				SetupModel(item, copyMember);
				// Yielding after each joined row spreads the work over frames, one member per
				// frame.
				yield return null;
			}
			// joinIndex now equals the number of joined rows, which is the count used for both
			// trimming and sizing.
			PageHepler.RemoveMoreoutItem(joinIndex, JoinList);
			JoinSize = CalcLayoutRectSize(layout_Join, joinIndex);
			int idleIndex = 0;
			foreach (var member in notJoinedMembers)
			{
				TeamChestMemberItem item = UIBindingHelper.GetItem(idleIndex, IdleList);
				var copyMember = member;
				// SetupModel runs first and the rank fields are overwritten after it, so idle rows
				// show "-" instead of their kill count.
				SetupModel(item, copyMember);
				item.PlayerId = copyMember.id;
				item.Rank = -1;
				item.RankStr = "-";
				item.Star = "-";
				idleIndex++;
			}
			// The idle count comes from the filtered list, so it matches the number of idle rows
			// written.
			IdleMemberCnt = notJoinedMembers.Count;
			PageHepler.RemoveMoreoutItem(idleIndex, IdleList);
			IdleSize = CalcLayoutRectSize(layout_Idle, idleIndex);
			// transform.Find returns null if this hierarchy path is missing, and the GetComponent
			// call would then throw.
			LayoutRebuilder.ForceRebuildLayoutImmediate(transform.Find("InTeam/Scroll View/Viewport/Content").GetComponent<RectTransform>());
		}

		void SetupModel(TeamChestMemberItem model, TeamMember member)
		{
			model.PlayerId = member.id;
			model.UserAlias = member.UserAlias;
			model.TeamTitle = LocalizeUtils.GetTeamTitle((int)member.TeamTitle);
			model.Star = ProfileMgr.TeamPvpBonusProfile.GetTeamMemberKills(member.id).ToString();
			model.Level = member.Level;
			bool isMyself = member.id == Singleton<UserProfile>.Inst.id;
			// The background depends on the row's PositionIndex in its list and on whether the row
			// is the local player.
			model.BKGSprite = UIDataUtils.GetRankItemBKGIcon(model.PositionIndex, isMyself);
			model.IsOnline = Dravinix.Realtime.OnlineStateMgr.GetOnlineIntState(member.id);
			// Vip is compared to server time, so it is an expiry timestamp: the member counts as
			// VIP while it is still ahead.
			model.IsVip = member.Vip > MonoSingleton<TimeManager>.Inst.ServerTimestamp;
			model.AliasType = PageHepler.GetAliasType(model.IsVip, member.HasSeasonManualPrivilege);
		}

		/// <summary>
		/// Keeps the grid's current width and computes the height from rows of cell plus spacing,
		/// plus padding, minus the one trailing spacing. A null layout gives Vector2.zero.
		/// </summary>
		Vector2 CalcLayoutRectSize(GridLayoutGroup layout, int childCount)
		{
			if (layout != null)
			{
				var rect = layout.GetComponent<RectTransform>().rect.size;
				// Example: cell 100, spacing 10, 2 columns, 5 children, padding 20 top and 20
				// bottom: ceil(5/2) = 3 rows, so 3 × 110 + 40 − 10 = 360. With 0 children the
				// height is padding minus one spacing, here 30.
				rect.y = (layout.cellSize.y + layout.spacing.y) * Mathf.CeilToInt(childCount / (float)layout.constraintCount)
						 + layout.padding.top + layout.padding.bottom - layout.spacing.y;
				return rect;
			}
			return Vector2.zero;
		}

		/// <summary>
		/// Runs every second. It resets the button tween and progress, fills the kill total and the
		/// daily-limit hint, then picks a state from participation, bonus presence, receivability
		/// and activity state. It returns at the first match, and any combination not handled falls
		/// through to state 0.
		/// </summary>
		void UpdateTeamChest()
		{
			if (boxButton != null)
			{
				// The tween is off by default, and only the receivable state 4 turns it back on.
				boxButton.hasTween = false;
			}
			var isPlayerCanParticipate = ProfileMgr.TeamPvpBonusProfile.IsPlayerCanParticipate();
			// Reset here so that states which don't set progress show an empty bar.
			TeamChestProgress = 0;
			int killSum = ProfileMgr.TeamPvpBonusProfile.GetValidTotalKills();
			TeamChestTotalStarStr = global::LanguageManager.GetValue("StarMedalSum") + killSum;
			TeamPvpBonusCfgData.ActivityState state = TeamPvpBonusCfgData.ActivityState.NOT_START;
			double cdTime = 0;
			// Both state and cdTime are written by CheckActivityState.
			CfgDataCollection.GetTeamPvpBonusCfgData().CheckActivityState(out state, out cdTime);
			int killsLimitPerDay = CfgDataCollection.GetTeamPvpBonusCfgData().KillsLimitPerDay;
			int playerTodayKills = ProfileMgr.TeamPvpBonusProfile.GetKillsThisDay();
			int teamNumberOfPlayerKills = ProfileMgr.TeamPvpBonusProfile.GetTeamMemberKills(Singleton<UserProfile>.Inst.id);
			// Today's count is capped at the player's team kill count: 7 today with 5 team kills
			// shows 5.
			if (playerTodayKills > teamNumberOfPlayerKills)
			{
				playerTodayKills = teamNumberOfPlayerKills;
			}
			// The hint shows the daily limit, and today's kills only while the activity has not
			// ended.
			if (state == TeamPvpBonusCfgData.ActivityState.END)
			{
				PvpTeamChestLimitHint = global::LanguageManager.GetValue("PvpTeamChestLimitHint2", killsLimitPerDay);
			}
			else
			{
				PvpTeamChestLimitHint = global::LanguageManager.GetValue("PvpTeamChestLimitHint", killsLimitPerDay, playerTodayKills);
			}
			if (isPlayerCanParticipate)
			{
				bool hasTeamPvpBonus = ProfileMgr.TeamPvpBonusProfile.HasTeamPvpBonus();
				bool isPlayerCanReceive = ProfileMgr.TeamPvpBonusProfile.IsPlayerCanReceive();
				if (hasTeamPvpBonus)
				{
					// Receivability is checked before the activity state, so state 4 wins whether
					// the activity is showing or ended.
					if (isPlayerCanReceive)
					{
						TeamChestState = 4;
						if (boxButton != null)
						{
							boxButton.hasTween = true;
						}
						return;
					}
					if (state == TeamPvpBonusCfgData.ActivityState.SHOWING)
					{
						TeamChestState = 3;
						TeamChestLeftTime = TimeFormatter.FormatTime(cdTime);
						TeamChestCurLevel = CfgDataCollection.GetTeamPvpBonusCfgData().GetBonusLevel(killSum);
						var bonusMaxLevel = CfgDataCollection.GetTeamPvpBonusCfgData().MaxLevel;
						// Below max level, the text is kills into the current level over kills
						// needed to level up. If GetMinKills gives 100 and GetLevelUpNeedKills
						// gives 50, then 130 kills shows 30/50.
						if (TeamChestCurLevel < bonusMaxLevel)
						{
							TeamChestProgress = CfgDataCollection.GetTeamPvpBonusCfgData().CalcBonusLevelProgress(killSum);
							TeamChestProgressStr = (killSum - CfgDataCollection.GetTeamPvpBonusCfgData().GetMinKills(TeamChestCurLevel)) + "/" + CfgDataCollection.GetTeamPvpBonusCfgData().GetLevelUpNeedKills(TeamChestCurLevel);
						}
						else
						{
							// At max level the bar is full and the text is the localized MaxLevel
							// word instead of a count.
							TeamChestProgress = 1;
							TeamChestProgressStr = global::LanguageManager.GetValue("MaxLevel");
						}
						TeamChestStage = TeamChestCurLevel + "/" + bonusMaxLevel;
						return;
					}
					else if (state == TeamPvpBonusCfgData.ActivityState.END)
					{
						TeamChestState = 5;
						TeamChestLeftTime = TimeFormatter.FormatTime(cdTime);
						return;
					}
				}
				else
				{
					if (state == TeamPvpBonusCfgData.ActivityState.SHOWING)
					{
						TeamChestState = 2;
						TeamChestCurLevel = CfgDataCollection.GetTeamPvpBonusCfgData().GetBonusLevel(killSum);
						var bonusMaxLevel = CfgDataCollection.GetTeamPvpBonusCfgData().MaxLevel;
						if (TeamChestCurLevel < bonusMaxLevel)
						{
							TeamChestProgress = CfgDataCollection.GetTeamPvpBonusCfgData().CalcBonusLevelProgress(killSum);
							TeamChestProgressStr = (killSum - CfgDataCollection.GetTeamPvpBonusCfgData().GetMinKills(TeamChestCurLevel)) + "/" + CfgDataCollection.GetTeamPvpBonusCfgData().GetLevelUpNeedKills(TeamChestCurLevel);
						}
						else
						{
							TeamChestProgress = 1;
							TeamChestProgressStr = global::LanguageManager.GetValue("MaxLevel");
						}
						// Next-level gold and chip are set only in state 2, so other states keep
						// whatever value was set earlier.
						TeamChestNextGold = CfgDataCollection.GetTeamPvpBonusCfgData().GetNextLevelGold(TeamChestCurLevel);
						TeamChestNextChip = CfgDataCollection.GetTeamPvpBonusCfgData().GetNextLevelChip(TeamChestCurLevel);
						TeamChestStage = TeamChestCurLevel + "/" + bonusMaxLevel;
						TeamChestLeftTime = TimeFormatter.FormatTime(cdTime);
						return;
					}
					else if (state == TeamPvpBonusCfgData.ActivityState.END)
					{
						TeamChestLeftTime = TimeFormatter.FormatTime(cdTime);
						TeamChestState = 5;
						return;
					}
				}
			}
			else
			{
				// Players who can't take part still see the level and stage while the activity is
				// showing, but progress stays at 0.
				if (state == TeamPvpBonusCfgData.ActivityState.SHOWING)
				{
					TeamChestLeftTime = TimeFormatter.FormatTime(cdTime);
					TeamChestState = 1;
					TeamChestCurLevel = CfgDataCollection.GetTeamPvpBonusCfgData().GetBonusLevel(killSum);
					var bonusMaxLevel = CfgDataCollection.GetTeamPvpBonusCfgData().MaxLevel;
					TeamChestStage = TeamChestCurLevel + "/" + bonusMaxLevel;
					return;
				}
				else if (state == TeamPvpBonusCfgData.ActivityState.END)
				{
					TeamChestLeftTime = TimeFormatter.FormatTime(cdTime);
					TeamChestState = 5;
					return;
				}
			}
			// Reached for NOT_START or any other state that is neither SHOWING nor END, unless
			// state 4 returned earlier.
			TeamChestState = 0;
		}

		public void OnTapTeamChest()
		{
			TryOpenTeamChest();
		}
		/// <summary>
		/// Returns true only when a bonus exists and the player can receive it. In that case it
		/// starts the reward workflow with 81 and a callback that calls RecieveBonus. Otherwise it
		/// does nothing and returns false.
		/// </summary>
		public static bool TryOpenTeamChest()
		{
			bool hasTeamPvpBonus = ProfileMgr.TeamPvpBonusProfile.HasTeamPvpBonus();
			bool isPlayerCanReceive = ProfileMgr.TeamPvpBonusProfile.IsPlayerCanReceive();
			if (hasTeamPvpBonus && isPlayerCanReceive)
			{
				PageHepler.Workflow_OpenChestReward(81, () =>
				{
					ProfileMgr.TeamPvpBonusProfile.RecieveBonus();
				});
				return true;
			}
			return false;
		}
		public void OnTapChestInfo()
		{
			// TeamChestCurLevel is set only in states 1–3, so in other states the help page gets
			// an earlier value or 0.
			PageMgr.ShowPopPage("PopPage_TeamChestHelp", PageParam.Hash("stage", TeamChestCurLevel));
		}
	}
}
