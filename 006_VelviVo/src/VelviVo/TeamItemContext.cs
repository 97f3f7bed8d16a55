/*
 * Backs one row of a team list with bindable team values and opens that team's info when the row
 * is tapped. Team_Search fills these contexts from search results and sets Page, which Click
 * needs.
 */
namespace VelviVo
{
	using Dravinix;
	using UIBinding;
	using UnityEngine;

	public class TeamItemContext : ItemContext
	{
		/// <summary>
		/// Plain field, not bound; Click passes it to TeamInfoMgr to choose which team to show.
		/// </summary>
		public int teamId;

		protected readonly BoolProperty _privateActiveProperty = new BoolProperty();
		protected readonly Property<string> _privateTeamNameProperty = new Property<string>();
		protected readonly IntProperty _privateTeamPointProperty = new IntProperty();
		protected readonly Property<string> _privateTeamAvatarProperty = new Property<string>();
		/// <summary>
		/// A string rather than an int because Team_Search writes it as "members/capacity", e.g.
		/// "12/30".
		/// </summary>
		protected readonly Property<string> _privateTeamMemberCountProperty = new Property<string>();
		protected readonly ColorProperty _privateBKGColorProperty = new ColorProperty();
		protected readonly Property<string> _privateBKGSpriteProperty = new Property<string>();
		protected readonly Property<string> _privateTeamTypeProperty = new Property<string>();

		public bool Active
		{
			get => ((Property<bool>)_privateActiveProperty).GetValue();
			set => ((Property<bool>)_privateActiveProperty).SetValue(value, false);
		}

		public string TeamName
		{
			get => _privateTeamNameProperty.GetValue();
			set => _privateTeamNameProperty.SetValue(value, false);
		}

		public int TeamPoint
		{
			get => ((Property<int>)_privateTeamPointProperty).GetValue();
			set => ((Property<int>)_privateTeamPointProperty).SetValue(value, false);
		}

		public string TeamAvatar
		{
			get => _privateTeamAvatarProperty.GetValue();
			set => _privateTeamAvatarProperty.SetValue(value, false);
		}

		public string TeamMemberCount
		{
			get => _privateTeamMemberCountProperty.GetValue();
			set => _privateTeamMemberCountProperty.SetValue(value, false);
		}

		public Color BKGColor
		{
			get => ((Property<Color>)_privateBKGColorProperty).GetValue();
			set => ((Property<Color>)_privateBKGColorProperty).SetValue(value, false);
		}

		public string BKGSprite
		{
			get => _privateBKGSpriteProperty.GetValue();
			set => _privateBKGSpriteProperty.SetValue(value, false);
		}

		public string TeamType
		{
			get => _privateTeamTypeProperty.GetValue();
			set => _privateTeamTypeProperty.SetValue(value, false);
		}

		/// <summary>
		/// Must be set before Click runs, since Click dereferences Page.ParentPage; Team_Search
		/// assigns its own page to every row it fills.
		/// </summary>
		public AbstractPage Page;

		public override void Click()
		{
			// The parent page's name goes along with the team id; after that a newbie-task counter
			// is bumped with a fixed id on every tap.
			Singleton<TeamInfoMgr>.Inst.ShowTeamInfo(teamId, Page.ParentPage.PageName);
			ProfileMgr.NewbieTaskProfile.HandleNewbieTaskCount(5112);
		}
	}
}
