/*
 * Opens the team-info popup. The user's own team is shown from the local TeamProfile. Any other
 * team is requested from the server and loaded into a new TeamProfile, which is not cached. The
 * page name passed in is kept in _fromPage for the request callback and for
 * NotifyFromPageBackNormal, which runs the back action on that page.
 */
using System.Collections.Generic;

namespace Dravinix
{
	using VelviVo;

	public class TeamInfoMgr: Singleton<TeamInfoMgr>
    {
		private string _fromPage;
		
		public void ShowTeamInfo(int teamId, string fromPage)
		{
			// The own-team path uses the fixed page "PopPage_Team" and does not update _fromPage.
			if (Singleton<UserProfile>.Inst.InTeam && ProfileMgr.TeamProfile.IsMyTeam(teamId))
			{
				ShowPage(ProfileMgr.TeamProfile, "PopPage_Team");
				return;
			}

			_fromPage = fromPage;
            Client.BlockedRequest("TeamLogic:GetTeamInfo", teamId)
                .OnRequestSuccess(
                    (task) =>{
                    	object teamInfo = task.ContainsKey("#result") ? task["#result"] : null;
                    	if (teamInfo != null)
                    	{
                    		UpdateTeamInfo(teamInfo);
                    	}
                    	else
                    	{
							// An empty "#result" shows a tip instead of a page.
							VelviVo.TipsMgr.Inst.Create("TeamNotExistTip");
                    	}
                    });
		}

        //更新公会信息到profile
		public void UpdateTeamInfo(object obj)
	    {
		    var info = obj as Dictionary<string,object>;
		    // Replies without an "id" key show nothing.
		    if (info != null && info.ContainsKey("id"))
		    {
				var teamProf = new TeamProfile();
				teamProf.LoadTeam(info);				
                ShowPage(teamProf, _fromPage);
			}
        }

	    private static void ShowPage(TeamProfile team, string page)
	    {
		    // The popup opens only while a Level2 or Level2_Airbase singleton exists. In any other
		    // scene the call does nothing.
		    if (!MonoSingleton<Level2>.Exist() && !MonoSingleton<Level2_Airbase>.Exist())
			{
				return;
			}
            // The layout depends on whether the team shown is not the user's current team.
            var isNew = team.TeamId != Singleton<UserProfile>.Inst.TeamId;
            var resultPage = VelviVo.PageMgr.ShowPopTabPage(page, "Team_TeamInfo",
                                                   PageParam.Hash("Team", team));
            resultPage.transform.localScale = UnityEngine.Vector3.one;
            if (isNew)
            {
                var rect = resultPage.transform.GetComponent<UnityEngine.RectTransform>();
                // Zero offsets make the page's edges sit exactly on its anchors.
                rect.offsetMin = new UnityEngine.Vector2(0, 0);
                rect.offsetMax = new UnityEngine.Vector2(0, 0);
            }
	    }

        public void NotifyFromPageBackNormal()
        {
            // The back action runs only if the stored page is a leaderboard or a challenge-mission
            // leaderboard page. Any other page, or none, is left alone.
            var popPage = PageMgr.GetExistedPage(_fromPage) as PopPage_LeaderboardPage;
            if (popPage != null)
            {
                ((PopPage_LeaderboardPage)popPage).OnTapBack();
            }
            else
            {
                var challengeMissionPage = PageMgr.GetExistedPage(_fromPage) as PopPage_ChallengeMissionLeaderboard;
                if (challengeMissionPage != null)
                {
                    ((PopPage_ChallengeMissionLeaderboard)challengeMissionPage).OnTapBack();
                }
            }
        }
	}
}
