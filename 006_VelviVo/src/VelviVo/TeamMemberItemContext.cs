/*
 * Extends a player row with team-member data and, on tap, asks listeners to show a bubble for that
 * member unless the row belongs to the logged-in user.
 */
namespace VelviVo
{
	using Dravinix;
	using UIBinding;
	using UnityEngine;

	public class TeamMemberItemContext : PlayerItemContext
	{
		/// <summary>
		/// The member record sent unchanged in the "ShowTeamBubble" broadcast.
		/// </summary>
		public TeamMember teamMember;

		private readonly Property<string> _privateTeamTitleProperty = new Property<string>();
		private readonly Vector2Property _privateItemSizeProperty = new Vector2Property();
		private readonly BoolProperty _privateStatusVisibleProperty = new BoolProperty();
		private readonly Property<string> _privateIsActIconProperty = new Property<string>();

		public string TeamTitle
		{
			get => _privateTeamTitleProperty.GetValue();
			set => _privateTeamTitleProperty.SetValue(value, false);
		}

		public Vector2 ItemSize
		{
			get => ((Property<Vector2>)_privateItemSizeProperty).GetValue();
			set => ((Property<Vector2>)_privateItemSizeProperty).SetValue(value, false);
		}

		public bool StatusVisible
		{
			get => ((Property<bool>)_privateStatusVisibleProperty).GetValue();
			set => ((Property<bool>)_privateStatusVisibleProperty).SetValue(value, false);
		}

		public string IsActIcon
		{
			get => _privateIsActIconProperty.GetValue();
			set => _privateIsActIconProperty.SetValue(value, false);
		}

		public override void Click()
		{
			// Tapping your own row does nothing: the broadcast fires only when PlayerId differs
			// from the current user's id, and carries ItemSize and the inherited teamId.
			if (PlayerId != Singleton<UserProfile>.Inst.id)
			{
				Messenger<Vector2, int, TeamMember>.Broadcast("ShowTeamBubble", ItemSize, teamId, teamMember);
			}
		}
	}
}
