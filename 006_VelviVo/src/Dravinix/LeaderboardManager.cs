/*
 * Caches leaderboard rows received by RPC and broadcasts them to listeners.
 * GetTopPlayersLeaderboard requests fresh data at most once per 30 seconds of real time. Between
 * requests it rebroadcasts the cache with needRefresh false. The arrays are reused, and each
 * length field tells listeners how many leading entries are current; objects past that length keep
 * old data.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;

namespace Dravinix
{
    public class LeaderboardManager : MonoSingletonAC<LeaderboardManager>
    {
        /// <summary>
        /// Fixed capacities: 200 current rows and 3 previous rows. Response rows are indexed
        /// straight into these arrays.
        /// </summary>
        private Leaderboard[] _cachedTopPlayers = new Leaderboard[200];
        private Leaderboard[] _cachedLastTopPlayers = new Leaderboard[3];

        private int _topPlayerLength;
        private int _lastTopPlayerLength;

        private void UpdateLeaderboard(IDictionary<string, object> dict)
        {
            // Reset first, so a missing key or a non-list value leaves zero current rows.
            _topPlayerLength = 0;

            if (dict.TryGetValue("TopPlayers", out var rankData))
            {
                if (rankData is List<object> ranks)
                {
                    for (int i = 0; i < ranks.Count; ++i)
                    {
                        // Each row is a list. Existing Leaderboard objects are updated in place
                        // instead of being replaced.
                        var data = ranks[i] as List<object>;
                        if (_cachedTopPlayers[i] == null)
                        {
                            _cachedTopPlayers[i] = new Leaderboard(data);
                        }
                        else
                        {
                            _cachedTopPlayers[i].UpdateFrom(data);
                        }
                    }

                    _topPlayerLength = ranks.Count;
                }
            }

            _lastTopPlayerLength = 0;

            if (dict.TryGetValue("LastTopPlayers", out rankData))
            {
                if (rankData is List<object> ranks)
                {
                    for (int i = 0; i < ranks.Count; ++i)
                    {
                        var data = ranks[i] as List<object>;
                        if (_cachedLastTopPlayers[i] == null)
                        {
                            _cachedLastTopPlayers[i] = new Leaderboard(data);
                        }
                        else
                        {
                            _cachedLastTopPlayers[i].UpdateFrom(data);
                        }
                    }

                    _lastTopPlayerLength = ranks.Count;
                }
            }


            // Every handled response broadcasts with needRefresh true.
            BroadcastUpdateMsg(true);
        }

        /// <summary>
        /// Starting at -120 makes the first call always request, since -120 + 30 = -90 is below any
        /// real time.
        /// </summary>
        private float _lastGetTopPlayersLeaderboardTime = -120f;
        public static float GetTopPlayersLeaderboardInterval = 30f;

        public void GetTopPlayersLeaderboard()
        {
            // Example: last request at 100, interval 30, now 125. Because 130 < 125 is false, the
            // cached data is rebroadcast.
            if (_lastGetTopPlayersLeaderboardTime + GetTopPlayersLeaderboardInterval < Time.realtimeSinceStartup)
            {
                // Stamped before the request, so a request that fails also counts toward the
                // throttle.
                _lastGetTopPlayersLeaderboardTime = Time.realtimeSinceStartup;
                AsyncJsonRPC.Request("LeaderboardLogic:GetTopPlayersLeaderboard").OnRequestSuccess(UpdateLeaderboard);
                return;
            }

            BroadcastUpdateMsg(false);
        }

        private void BroadcastUpdateMsg(bool needRefresh)
        {
            Messenger<Leaderboard[], int, Leaderboard[], int, bool>.Broadcast("UpdatePlayerLeaderboard",
                _cachedTopPlayers, _topPlayerLength, _cachedLastTopPlayers, _lastTopPlayerLength,
                needRefresh);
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
