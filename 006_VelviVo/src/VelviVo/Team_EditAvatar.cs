/*
 * Lets the player build a team avatar from a back piece and a fore piece, each chosen by index
 * into one shared id list. OnCreate splits the ids into a configured HOF range and the normal ids
 * below it; Refresh offers the full list only while HOF avatar time remains, then rebuilds icon
 * names and "n/total" labels. OnBringIn and OnDismiss pair a message listener with a one-second
 * repeating timer, and confirming sends the combined code to the team creation page.
 */
namespace VelviVo
{
	using System.Collections.Generic;
	using System.Linq;
	using UIBinding;
	using Dravinix;

	public class Team_EditAvatar : AbstractPage
	{
		/// <summary>
		/// Positions in _avatars, not avatar ids; BackAvatar and ForeAvatar turn them into ids.
		/// </summary>
		private int _backIndex;
		private int _foreIndex;

		private readonly Property<string> _privateBackLabelProperty = new Property<string>();
		private readonly Property<string> _privateBackIconProperty = new Property<string>();
		private readonly Property<string> _privateForeLabelProperty = new Property<string>();
		private readonly Property<string> _privateForeIconProperty = new Property<string>();
		private readonly Property<string> _privateAvatarTimeProperty = new Property<string>();
		private readonly BoolProperty _privateShowTimeProperty = new BoolProperty();

		public string BackLabel
		{
			get => _privateBackLabelProperty.GetValue();
			set => _privateBackLabelProperty.SetValue(value, false);
		}

		public string BackIcon
		{
			get => _privateBackIconProperty.GetValue();
			set => _privateBackIconProperty.SetValue(value, false);
		}

		public string ForeLabel
		{
			get => _privateForeLabelProperty.GetValue();
			set => _privateForeLabelProperty.SetValue(value, false);
		}

		public string ForeIcon
		{
			get => _privateForeIconProperty.GetValue();
			set => _privateForeIconProperty.SetValue(value, false);
		}

		public string AvatarTime
		{
			get => _privateAvatarTimeProperty.GetValue();
			set => _privateAvatarTimeProperty.SetValue(value, false);
		}

		public bool ShowTime
		{
			get => ((Property<bool>)_privateShowTimeProperty).GetValue();
			set => ((Property<bool>)_privateShowTimeProperty).SetValue(value, false);
		}

		public const int MaxLimit = 15;
		private List<int> _hofAvatars;
		private List<int> _allAvatars;
		private List<int> _normalAvatars;

		private List<int> _avatars;

		public int BackAvatar
		{
			get => _avatars[_backIndex];
		}

		public int ForeAvatar
		{
			get => _avatars[_foreIndex];
		}

		public bool HasHOFAvatar
		{
			get;
			set;
		}

		private string TeamAvatar
		{
			get;
			set;
		}

		public override void OnCreate()
		{
			// The config value is read as "start-end": for "20-25", HOF ids are 20..25 inclusive,
			// normal ids are 1..19, and the full list holds the HOF ids first, then the normal
			// ones.
			var hofRange = CfgDataCollection.GetMiscCfgData().HOFTeamAvatars.Split('-').Select(int.Parse).ToList();
			_hofAvatars = Enumerable.Range(hofRange[0], hofRange[1] - hofRange[0] + 1).ToList();
			_normalAvatars = Enumerable.Range(1, hofRange[0] - 1).ToList();
			_allAvatars = _hofAvatars.Concat(_normalAvatars).ToList();
		}

		public override void OnBringIn()
		{
			Messenger.AddListener("TeamProfileUpdate", Refresh);
			// The starting avatar code comes from the page parameter and is parsed only on
			// bring-in.
			TeamAvatar = Param.TryGet<string>("TeamAvatar", null);
			Refresh(true);
			InvokeRepeating("RefreshPerSec", 0, 1);
		}

		public override void OnDismiss(bool destroyed)
		{
			base.OnDismiss(destroyed);
			CancelInvoke();
			Messenger.RemoveListener("TeamProfileUpdate", Refresh);
		}

		private void Refresh()
		{
			Refresh(false);
		}

		private void Refresh(bool isBringIn)
		{
			HasHOFAvatar = ProfileMgr.TeamProfile.HOF.GetAvatarRemainSeconds() > 0;
			// Once HOF time runs out only normal ids are offered; indexes are looked up again only
			// on bring-in, so later refreshes keep the current positions.
			_avatars = HasHOFAvatar ? _allAvatars : _normalAvatars;
			if (isBringIn)
			{
				UGUITeamAvatarBinding.ParseAvatar(TeamAvatar, out var foreAvatar, out var backAvatar);
				_foreIndex = _avatars.IndexOf(foreAvatar);
				_backIndex = _avatars.IndexOf(backAvatar);
			}
			BackIcon = "Team_B_" + BackAvatar;
			ForeIcon = "Team_F_" + ForeAvatar;
			// Labels are 1-based, e.g. index 0 in a 25-item list shows "1/25".
			BackLabel = LanguageManager.GetValue("BackLabel") + (_backIndex + 1) + "/" + _avatars.Count;
			ForeLabel = LanguageManager.GetValue("ForeLabel") + (_foreIndex + 1) + "/" + _avatars.Count;
			RefreshPerSec();
		}

		private void RefreshPerSec()
		{
			var remainingTime = ProfileMgr.TeamProfile.HOF.GetAvatarRemainSeconds();
			if (remainingTime <= 0)
			{
				AvatarTime = string.Empty;
			}
			else
			{
				AvatarTime = LanguageManager.GetAddColonValue("RemainingTime", AppendPos.RIGHT)
					+ TimeFormatter.FormatTime(remainingTime);
			}
			// The timer shows only while HOF time is active and at least one chosen piece is a HOF
			// id.
			ShowTime = HasHOFAvatar && (_hofAvatars.Contains(BackAvatar) || _hofAvatars.Contains(ForeAvatar));
		}

		public void OnTapConfirm()
		{
			// The back id is followed by the fore id padded to two digits: back 7 and fore 3 give
			// "703", back 12 and fore 15 give "1215".
			var teamAvatar = string.Format("{0}{1}", BackAvatar, ForeAvatar.ToString().PadLeft(2, '0'));
			PageMgr.ShowPopTabPage("PopPage_Team", "Team_Create", PageParam.Hash(
				"TeamAvatar", teamAvatar
			));
		}

		public void OnTapBack(object[] param)
		{
			var delta = (int)param[0];
			ChangeAvatar(ref _backIndex, delta);
			Refresh();
		}

		public void OnTapFore(object[] param)
		{
			var delta = (int)param[0];
			ChangeAvatar(ref _foreIndex, delta);
			Refresh();
		}

		private void ChangeAvatar(ref int index, int delta)
		{
			// An index of -1 (not found by IndexOf) or past the end snaps to 0 without applying
			// delta; otherwise it wraps, e.g. with 19 ids, 0 minus 1 becomes 18 and 18 plus 1
			// becomes 0.
			if (index == -1 || index >= _avatars.Count)
			{
				index = 0;
				return;
			}
			index += delta;
			if (index < 0)
			{
				index = _avatars.Count - 1;
				return;
			}
			if (index >= _avatars.Count)
			{
				index = 0;
				return;
			}
		}
	}
}
