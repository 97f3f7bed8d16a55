/*
 * Shows the popup telling the player they already belong to a team. The localized title is set
 * once in OnCreate, while the team avatar and name are read from the team profile in OnBringIn
 * each time the popup opens.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Dravinix;
using UnityEngine.UI;

namespace VelviVo
{
    public class PopPage_AlreadyInTeam : AbstractPage 
	{
		#region Property
		private readonly UIBinding.Property<string> _privateTeamAvatarProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Property<string> _privateTeamNameProperty = new UIBinding.Property<string>();
		private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
		public string TeamAvatar { get { return _privateTeamAvatarProperty.GetValue(); } set { _privateTeamAvatarProperty.SetValue(value); } }
		public string TeamName { get { return _privateTeamNameProperty.GetValue(); } set { _privateTeamNameProperty.SetValue(value); } }
		public string Title { get { return _privateTitleProperty.GetValue(); } set { _privateTitleProperty.SetValue(value); } }
		#endregion

		private string avatarId;
        public override void OnCreate()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("ClickTeamTitle"));
        }

        /// <summary>
        /// Reading the profile here rather than in OnCreate keeps the name and avatar current if
        /// the team changed while the page was cached.
        /// </summary>
        public override void OnBringIn()
        {
            TeamAvatar = ProfileMgr.TeamProfile.TeamAvatar;
            TeamName = ProfileMgr.TeamProfile.TeamName;
        }
    }
}
