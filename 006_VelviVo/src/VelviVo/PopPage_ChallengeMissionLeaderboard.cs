using UnityEngine.UI;
using Dravinix;

namespace VelviVo {
    /// <summary>
    /// <p> @Fields code description</p>
    /// <p> @UI path SubScenes/PopScene_0_10|Canvas|PopPage_ChallengeMissionLeaderboard</p>
    /// <p> @See <see cref="AbstractPage"/></p>
    /// </summary>
    [AutoAssign]
    public class PopPage_ChallengeMissionLeaderboard : PopTabsPage {
		/// <p> @method code description</p>
        /// <p> @UI path SubScenes/PopScene_0_10|Canvas|PopPage_ChallengeMissionLeaderboard </p>
        /// <p> @Timing Called after install to Scene -> Awake |-> stay active </p>
        /// <p> @See <see cref="PageMgr"/></p>
        public override void OnCreate() {
            CloseVisible = true;
			// These page names set the tab order; tab 1 is the players page, labelled "MyTeam".
			SetTapPages("ChallengeMissionLeaderboard_TopPlayers", "ChallengeMissionLeaderboard_TopTeams");
            BtnText1 = LanguageManager.GetValue("MyTeam");
            BtnText2 = LanguageManager.GetValue("TopTeams_Title");
        }

        /// <p> @method code description</p>
        /// <p> @UI path SubScenes/PopScene_0_10|Canvas|PopPage_ChallengeMissionLeaderboard </p>
        /// <p> @Timing Called by PageMgr.ShowBasePage -> : active |-> FadeIn -> OnFinishBringIn </p>
        /// <p> @See <see cref="PageMgr"/></p>
        public override void OnBringIn() {
			// The page always opens on the first tab.
			OnTapBtn(1);
        }
	    protected override void OnTapClose()
	    {
		    base.OnTapClose();
		    // Closing returns to the challenge mission activity screen instead of the previous
		    // page.
		    PageHepler.ToActivity(ActivityType.ChallengeMission);
	    }
    }
}
