/*
 * Keeps two fixed pools of TeamLeaderboard rows, one for search results and one for joinable
 * teams. Each reply reuses the pool's rows and is broadcast with a count, so listeners must read
 * only the first count entries. Fetching joinable teams is throttled to once per
 * GetCanJoinedTeamsInterval seconds of real time; calls in between rebroadcast the cached rows.
 * ResetLastTime and ChangeCanJoinedTeams bypass the throttle.
 */
namespace Dravinix
{
    using System.Collections.Generic;

    public class TeamSearchResultMgr : MonoSingletonAC<TeamSearchResultMgr>
    {
        public static float GetCanJoinedTeamsInterval = 60f;
        /// <summary>
        /// Starts at -120 so the first request passes: -120 + 60 = -60, which is below any
        /// realtimeSinceStartup value.
        /// </summary>
        private float _lastGetCanJoinedTeamsTime = -120f;
        
        /// <summary>
        /// Capacities of 100 and 50 rows. Slots past the current length still hold rows from
        /// earlier replies.
        /// </summary>
        private readonly TeamLeaderboard[] _searchedIds = new TeamLeaderboard[100];
        private readonly TeamLeaderboard[] _canJoinedIds = new TeamLeaderboard[50];
        private int _searchTeamLength;
        private int _canJoinTeamLength;

        public void UpdateSearchTeamResult(JsonRPCResult result)
        {
            // The length is reset first, so a missing or malformed reply broadcasts a count of 0.
            _searchTeamLength = 0;
            if (result != null && result.ContainsKey("SearchTeams"))
            {
                var teams = result["SearchTeams"] as List<object>;
                if (teams != null)
                {
                    for (int i = 0; i < teams.Count; i++)
                    {
                        var team = teams[i] as List<object>;                        
                        // Rows are created on first use and updated in place afterwards.
                        if (_searchedIds[i] == null)
                        {
                            _searchedIds[i] = new TeamLeaderboard(team);
                        }
                        else
                        {
                            _searchedIds[i].UpdateFrom(team);
                        }
                    }
                    _searchTeamLength = teams.Count;
                }
            }
            Messenger<TeamLeaderboard[], int>.Broadcast("UpdateSearchTeamResult", _searchedIds, _searchTeamLength);
        }

        public void UpdateCanJoinedTeamsResult(JsonRPCResult result)
        {
            // Same reuse and reset rules as the search pool.
            _canJoinTeamLength = 0;
            if (result != null && result.ContainsKey("CanJoinTeams"))
            {
                var teams = result["CanJoinTeams"] as List<object>;
                if (teams != null)
                {
                    for (int i = 0; i < teams.Count; i++)
                    {
                        var team = teams[i] as List<object>;
                        if (_canJoinedIds[i] == null)
                        {
                            _canJoinedIds[i] = new TeamLeaderboard(team);
                        }
                        else
                        {
                            _canJoinedIds[i].UpdateFrom(team);
                        }
                    }
                    _canJoinTeamLength = teams.Count;
                }
            }
            Messenger<TeamLeaderboard[], int>.Broadcast("UpdateCanJoinedTeamsResult", _canJoinedIds, _canJoinTeamLength);
        }

        public void ResetLastTime()
        {
            // With an interval of 60, the stored time becomes -60. Then -60 + 60 = 0, so the next
            // GetCanJoinedTeams call requests again once real time is above 0.
            _lastGetCanJoinedTeamsTime = -GetCanJoinedTeamsInterval;
        }
        
        public void GetCanJoinedTeams()
        {
            // For example, after a fetch at 100, a call at 150 rebroadcasts the cached rows, while
            // a call at 161 requests again.
            if (_lastGetCanJoinedTeamsTime + GetCanJoinedTeamsInterval < UnityEngine.Time.realtimeSinceStartup)
            {
                // The time is stored before the reply arrives, so a failed request still blocks
                // another fetch for the full interval.
                _lastGetCanJoinedTeamsTime = UnityEngine.Time.realtimeSinceStartup;
                Client.BlockedRequest("TeamLogic:GetCanJoinedTeams").OnRequestSuccess(UpdateCanJoinedTeamsResult);
            }
            else
            {
                Messenger<TeamLeaderboard[], int>.Broadcast("UpdateCanJoinedTeamsResult", _canJoinedIds, _canJoinTeamLength);
            }
        }

        public void ChangeCanJoinedTeams()
        {
            // Always requests, and also restarts the throttle window.
            _lastGetCanJoinedTeamsTime = UnityEngine.Time.realtimeSinceStartup;
            Client.BlockedRequest("TeamLogic:GetCanJoinedTeams").OnRequestSuccess(UpdateCanJoinedTeamsResult);
        }

        protected override void Construct()
        {
            gameObject.name = GetType().ToString();
        }

        protected override void Release()
        {
        }
    }
}
