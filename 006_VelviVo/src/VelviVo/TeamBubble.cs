/*
 * Shows an action bubble for one team member. OnBringIn takes the team id, target page name and
 * member from the bubble parameters, and SetUp sets the promote, demote and kickout flags from the
 * viewer's title and the member's title. The Show*Confirm methods hide the bubble and open a
 * dialog whose OK button calls ChangeTitle or KickoutPlayer; these check the viewer's rights again
 * before sending a blocking team request. _id starts as the team id from the parameters, but SetUp
 * replaces it with the member's id, and every later action uses that value.
 */
namespace VelviVo
{
	using global::System;
	using global::UnityEngine;
	using global::UnityEngine.UI;
	using global::Dravinix;

	public class TeamBubble : AbstractBubble
	{
		/// <summary>
		/// Upper limit on officers, checked by ChangeTitle; as a mutable static it is shared by all
		/// bubbles.
		/// </summary>
		public static int MaxDeputyCommanderCount = 4;

		public string Alias
		{
			get
			{
				return this._privateAliasProperty.GetValue();
			}
			set
			{
				this._privateAliasProperty.SetValue(value, false);
			}
		}

		public bool CanPromote
		{
			get
			{
				return this._privateCanPromoteProperty.GetValue();
			}
			set
			{
				this._privateCanPromoteProperty.SetValue(value, false);
			}
		}

		public bool CanDemote
		{
			get
			{
				return this._privateCanDemoteProperty.GetValue();
			}
			set
			{
				this._privateCanDemoteProperty.SetValue(value, false);
			}
		}

		public bool CanKickout
		{
			get
			{
				return this._privateCanKickoutProperty.GetValue();
			}
			set
			{
				this._privateCanKickoutProperty.SetValue(value, false);
			}
		}

		public bool AddFriendVisible
		{
			get
			{
				return this._privateAddFriendVisibleProperty.GetValue();
			}
			set
			{
				this._privateAddFriendVisibleProperty.SetValue(value, false);
			}
		}

		public override void OnCreate()
		{
		}

		public override void OnBringIn()
		{
			base.OnBringIn();
			this._id = Param.TryPopGet<int>("teamId", 0);
			this.playerInfoTargetPageName = Param.TryPopGet<string>("ppName", string.Empty);
			this._teamMember = Param.TryPopGet<Dravinix.TeamMember>("teamMember", null);
			// The add-friend button is hidden when no member was passed or when the member is
			// already a friend.
			this.AddFriendVisible = (this._teamMember != null && !ProfileMgr.FriendSysProfile.IsFriend(this._teamMember.id));
			// SetUp runs only with a positive team id and a member; otherwise the action flags
			// keep their previous values.
			if (this._id > 0 && this._teamMember != null)
			{
				this.SetUp(this._id, this._teamMember);
			}
		}

		private void SetUp(int teamId, Dravinix.TeamMember teamMember)
		{
			this._id = teamMember.id;
			this._teamMember = teamMember;
			this.Alias = teamMember.UserAlias;
			// A member of another team gets no actions at all; within the viewer's own team the
			// flags follow the leader, officer and warrior rules below.
			if (Singleton<UserProfile>.Inst.TeamId == teamId)
			{
				Dravinix.TeamTitleEnum teamTitle = ProfileMgr.TeamProfile.GetTeamTitle(Singleton<UserProfile>.Inst.id);
				Dravinix.TeamTitleEnum teamTitle2 = teamMember.TeamTitle;
				// A leader may kick anyone. An officer member can be promoted or demoted, and a
				// warrior only promoted. For any other member title only CanKickout is set, and
				// the other two flags are left unchanged.
				if (teamTitle == Dravinix.TeamTitleEnum.Leader)
				{
					this.CanKickout = true;
					if (teamTitle2 == Dravinix.TeamTitleEnum.Officer)
					{
						this.CanDemote = true;
						this.CanPromote = true;
						return;
					}
					if (teamTitle2 == Dravinix.TeamTitleEnum.Warrior)
					{
						this.CanDemote = false;
						this.CanPromote = true;
						return;
					}
				}
				else if (teamTitle == Dravinix.TeamTitleEnum.Officer)
				{
					// An officer may kick only warriors and can never change titles.
					if (teamTitle2 == Dravinix.TeamTitleEnum.Leader || teamTitle2 == Dravinix.TeamTitleEnum.Officer)
					{
						this.CanKickout = false;
						this.CanDemote = false;
						this.CanPromote = false;
						return;
					}
					if (teamTitle2 == Dravinix.TeamTitleEnum.Warrior)
					{
						this.CanKickout = true;
						this.CanDemote = false;
						this.CanPromote = false;
						return;
					}
				}
				else if (teamTitle == Dravinix.TeamTitleEnum.Warrior)
				{
					this.CanKickout = false;
					this.CanDemote = false;
					this.CanPromote = false;
					return;
				}
			}
			else
			{
				this.CanKickout = false;
				this.CanDemote = false;
				this.CanPromote = false;
			}
		}

		public void ShowTeamPlayerInfo()
		{
			MonoSingletonAC<BubbleManager>.Inst.HideCurrentBubble();
			MonoSingletonAC<PlayerProfilePool>.Inst.ShowPlayerInfo(this._id, this.playerInfoTargetPageName);
		}

		public void ShowPromoteConfirm()
		{
			MonoSingletonAC<BubbleManager>.Inst.HideCurrentBubble();
			Dravinix.TeamTitleEnum teamTitle = this._teamMember.TeamTitle;
			Dravinix.TeamTitleEnum promoteTitle = TeamTitleHelper.GetPromoteTitle(teamTitle);
			DialogPage.Show(LanguageManager.GetValue("Promote"), LanguageManager.GetValue("PromoteConfirm", new object[]
			{
				this.GetAliasWithColor(),
				LocalizeUtils.GetTeamTitle(promoteTitle)
			}), string.Empty, "Cancel", null, "Ok", delegate()
			{
				TeamBubble.ChangeTitle(this._id, (int)promoteTitle);
			}, true, true, null, "H_BTN_Red_S");
		}

		public void ShowDeomoteConfirm()
		{
			MonoSingletonAC<BubbleManager>.Inst.HideCurrentBubble();
			Dravinix.TeamTitleEnum teamTitle = this._teamMember.TeamTitle;
			Dravinix.TeamTitleEnum deomoteTitle = TeamTitleHelper.GetDeomoteTitle(teamTitle);
			DialogPage.Show(LanguageManager.GetValue("Demote"), LanguageManager.GetValue("DemoteConfirm", new object[]
			{
				this.GetAliasWithColor(),
				LocalizeUtils.GetTeamTitle(deomoteTitle)
			}), string.Empty, "Cancel", null, "Ok", delegate()
			{
				TeamBubble.ChangeTitle(this._id, (int)deomoteTitle);
			}, true, true, null, "H_BTN_Red_S");
		}

		public void ShowKickoutConfirm()
		{
			MonoSingletonAC<BubbleManager>.Inst.HideCurrentBubble();
			DialogPage.Show(LanguageManager.GetValue("Kickout"), LanguageManager.GetValue("KickoutConfirm", new object[]
			{
				this.GetAliasWithColor()
			}), string.Empty, "Cancel", null, "Ok", delegate()
			{
				this.KickoutPlayer(this._id, string.Empty);
			}, true, true, null, "H_BTN_Red_S");
		}

		public void ShowAddFriendConfirm()
		{
			if (!GameFuncMgr.IsFriendOpen())
			{
				MonoSingletonAC<TipsMgr>.Inst.Create("FriendUnlockTip");
			}
			else
			{
				this.Hide(false);
				ProfileMgr.FriendSysProfile.ApplyForFriend(this._id);
			}
		}

		/// <summary>
		/// Wraps the alias in a rich-text color tag for the dialog message.
		/// </summary>
		private string GetAliasWithColor()
		{
			return "<color=#334E7B>" + this.Alias + "</color>";
		}

		public static void ChangeTitle(int receiverId, int teamTitle)
		{
			// The request is sent only when the viewer is in a team and is allowed to edit it;
			// otherwise the call is silently ignored.
			if (Singleton<UserProfile>.Inst.InTeam && ProfileMgr.TeamProfile.CanEditTeam(Singleton<UserProfile>.Inst.id))
			{
				Dravinix.TeamTitleEnum teamTitle2 = ProfileMgr.TeamProfile.GetTeamTitle(receiverId);
				Dravinix.TeamTitleEnum teamTitle3 = ProfileMgr.TeamProfile.GetTeamTitle(Singleton<UserProfile>.Inst.id);
				// Relies on the enum's numeric order: the viewer must rank at least as high as the
				// receiver. A leader may grant any title up to leader, and an officer only titles
				// below officer.
				if (teamTitle3 >= teamTitle2 && ((teamTitle3 == Dravinix.TeamTitleEnum.Leader && teamTitle <= (int)teamTitle3) || (teamTitle3 == Dravinix.TeamTitleEnum.Officer && teamTitle < (int)teamTitle3)))
				{
					// When the requested title value is 20, the change is refused with a tip once
					// the team already holds MaxDeputyCommanderCount officers, e.g. 4 of 4.
					if (teamTitle == 20 && ProfileMgr.TeamProfile.GetTitleCount(Dravinix.TeamTitleEnum.Officer) >= TeamBubble.MaxDeputyCommanderCount)
					{
						MonoSingletonAC<TipsMgr>.Inst.Create("MaxCoCaptainTip", UIDataUtils.RED_TXT_COLOR);
					}
					else
					{
						Client.BlockedRequest("TeamLogic:ChangeTeamMemberTitle", new object[]
						{
							receiverId,
							teamTitle
						}).OnRequestCompleted(delegate(JsonRPCResult task)
						{
							_ = task.Success;
						});
					}
				}
			}
		}

		public void KickoutPlayer(int receiverId, string receiverAlias)
		{
			// Kicking is gated on the viewer's kickout right, not on the CanKickout flag; no
			// result handler is attached.
			if (Singleton<UserProfile>.Inst.InTeam && ProfileMgr.TeamProfile.CanKickout(Singleton<UserProfile>.Inst.id))
			{
				Client.BlockedRequest("TeamLogic:KickoutTeamPlayer", new object[]
				{
					receiverId
				});
			}
		}

		public void OnTapReport()
		{
			// The report page is keyed by the member's PlayerId, and the bubble is hidden after
			// the page is opened.
			PageHepler.ShowReportPage(this._teamMember.PlayerId, PageParam.Hash(new object[]
			{
				"PlayerId",
				this._teamMember.PlayerId,
				"UserAlias",
				this._teamMember.UserAlias,
				"Source",
				ReportSource.Team,
				"ReportData",
				string.Empty
			}));
			this.Hide(false);
		}

		private readonly UIBinding.Property<string> _privateAliasProperty = new UIBinding.Property<string>();

		private readonly UIBinding.BoolProperty _privateCanPromoteProperty = new UIBinding.BoolProperty();

		private readonly UIBinding.BoolProperty _privateCanDemoteProperty = new UIBinding.BoolProperty();

		private readonly UIBinding.BoolProperty _privateCanKickoutProperty = new UIBinding.BoolProperty();

		private readonly UIBinding.BoolProperty _privateAddFriendVisibleProperty = new UIBinding.BoolProperty();

		private int _id;

		private string playerInfoTargetPageName;

		private Dravinix.TeamMember _teamMember;
	}
}
