/*
 * Watches for a sped-up game clock once the realtime connection is logged in. Each frame it
 * reports and quits if Time.timeScale exceeds 1.01, at most once every 3 seconds. Every 10 seconds
 * in battle, or 30 outside it, it sends a timing command and compares the time returned in "t"
 * with the locally tracked server time, corrected by half the round trip. The first two answers
 * set a baseline offset. After that, more than three answers in a row whose offset from the
 * baseline grows by over 200 in the same direction post the collected history and warn the player
 * before quitting.
 */
using Cysharp.Threading.Tasks;
using Dravinix.Common;
using Dravinix.MiniJSON;
using Dravinix.Realtime;

namespace Dravinix
{
    using Dict = System.Collections.Generic.Dictionary<string, object>;

    public class TimeVerifier : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Seconds between timing checks, chosen in RefreshNextCheckTime by whether a BattleManager
        /// exists.
        /// </summary>
        private static int BattlefieldCheckInterval = 10;
        private static int NonBattlefieldCheckInterval = 30;

        /// <summary>
        /// Static switches: Toggle_Open gates all of Update, and the other two gate quitting and
        /// posting the history.
        /// </summary>
        private static bool Toggle_Open = true;
        private static bool Toggle_AutoQuitGameWhenError = true;
        private static bool Toggle_PostErrorToServer = true;

        private float _nextCheckTime;
        private double _initTimestampDelta;
        private int _initCnt = 0;

        private double _requestTimestamp;
        private bool _isRequesting = false;
        private int _continueIncrCnt = 0;
        private float _lastRelativeDelta;
        private bool _isReady = false;
        /// <summary>
        /// Collects baseline and growth samples between posts, and is cleared only after a post.
        /// </summary>
        private Dict _checkHistory = new Dict();
        private bool _lastInBattlefield = false;

        private void Start()
        {
            _nextCheckTime = UnityEngine.Time.time + 5f;
            _checkHistory = new Dict();
        }

        private void WarnQuitGame()
        {
            // Game time is paused while the dialog is open. ExitGame runs from the dialog's OK and
            // again after 5 s of real time, so quitting does not depend on the player pressing OK.
            TimeEx.PauseTime();
            VelviVo.DialogPage.Show("Tip",
                "-32005",
                "",
                "OK",
                ExitGame);
            MonoSingletonAC<Invoker>.Inst.InvokeDelayRealTime(ExitGame, 5f);
        }

        private void ExitGame()
        {
            // With the auto-quit switch off, both calls return without quitting.
            if (!Toggle_AutoQuitGameWhenError)
            {
                return;
            }
            
            Utils.QuitGame();
        }

        private void PostCheckHistory()
        {
            if (Toggle_PostErrorToServer)
            {
                // The history is serialized before the call, so clearing it right away does not
                // change the posted body.
                Client.Request("EtcLogic:RemoteLog", Json.Serialize(_checkHistory)).Forget();
                _checkHistory.Clear();
            }

            // The growth counter resets even when posting is switched off.
            _continueIncrCnt = 0;
        }

        private int _errorTimeScaleCount = 0;
        private const float ValidTimeScale = 1.01f;
        private float _nextCheckTimeScaleTime;

        private void AssertTimeScaleError()
        {
            var dict = new Dict()
            {
                {"errorType", "TimeScaleError"},
                {"timeScale", UnityEngine.Time.timeScale},
                {"gameTime", UnityEngine.Time.realtimeSinceStartup},
                {"errorCount", _errorTimeScaleCount},
                {"serverTimestamp", MonoSingleton<TimeManager>.Inst.ServerTimestamp},
            };

            // Pushes the next timeScale check 3 s ahead, so a lasting high timeScale does not send
            // a report on every frame while this request is pending.
            _nextCheckTimeScaleTime = UnityEngine.Time.time + 3f;
            Client.Request("EtcLogic:RemoteLog", Json.Serialize(dict)).OnRequestCompleted(t =>
            {
                Utils.QuitGame();
            });
        }

        private void CheckTimestamp()
        {
            // The flag stops Update from starting new checks until the callback runs; the stored
            // timestamp marks the send time for the round-trip estimate.
            _isRequesting = true;
            var timeMgr = MonoSingleton<TimeManager>.Inst;
            _requestTimestamp = timeMgr.ServerTimestamp_MS;

            MonoSingleton<RealtimeMgr>.Inst.Realtime.RunCommandAsync("timing")
                .OnCommandComplete(commandResult =>
                {
                    _isRequesting = false;
                    // A null result only clears the flag, leaving the baseline and counters as
                    // they were.
                    if (null == commandResult)
                    {
                        return;
                    }

                    if (commandResult.Success)
                    {
                        double safeTimestamp = timeMgr.ServerTimestamp_MS;
                        double platformTimestamp = safeTimestamp;

                        // Without a parseable "t", the reported time equals the local one, so the
                        // offset reduces to half the round trip.
                        if (commandResult.TryGetValue("t", out var tmp)
                            && double.TryParse(tmp.ToString(), out var translateBackTime))
                        {
                            platformTimestamp = translateBackTime;
                        }

                        var netTimeCost = safeTimestamp - _requestTimestamp;
                        // Offset is the reported time minus the local time at receipt, plus half
                        // the round trip; e.g. sent at 1000, received at 1100 with t = 5000 gives
                        // 5000 - 1100 + 50 = 3950.
                        var timestampDelta = platformTimestamp - safeTimestamp + netTimeCost * 0.5;

                        // Baseline: the first answer is taken as it is and the second is averaged
                        // with it, e.g. 3950 then 3970 gives 3960; both are recorded as d1 and d2.
                        if (_initCnt < 2)
                        {
                            if (_initCnt == 0)
                            {
                                _initTimestampDelta = timestampDelta;
                            }
                            else
                            {
                                _initTimestampDelta = (timestampDelta + _initTimestampDelta) * 0.5;
                            }

                            ++_initCnt;
                            _checkHistory["d" + _initCnt] = timestampDelta;
                            return;
                        }

                        var relativeDelta = (float)(timestampDelta - _initTimestampDelta);
                        var diffNowWithLast = UnityEngine.Mathf.Abs(relativeDelta) - UnityEngine.Mathf.Abs(_lastRelativeDelta);

                        // Counts a step only when the offset stays on the same side of the
                        // baseline and its size grows by more than 200 since the last answer; any
                        // other step resets the count. E.g. relative offsets 100, 350, 600, 850,
                        // 1100 raise the count to 4 and trigger.
                        if (_lastRelativeDelta * relativeDelta > 0.0f && diffNowWithLast > 200f)
                        {
                            ++_continueIncrCnt;
                            _checkHistory["idx_" + _continueIncrCnt] = relativeDelta;
                        }
                        else
                        {
                            _continueIncrCnt = 0;
                        }

                        _lastRelativeDelta = relativeDelta;

                        // Four growing steps in a row record the current values, post the history,
                        // and start the warning and quit.
                        if (_continueIncrCnt > 3)
                        {
                            _checkHistory["incrCnt"] = _continueIncrCnt;
                            _checkHistory["realTime"] = platformTimestamp;
                            _checkHistory["gameTime"] = safeTimestamp;
                            _checkHistory["netCost"] = netTimeCost;
                            _checkHistory["standardDelta"] = _initTimestampDelta;
                            PostCheckHistory();
                            WarnQuitGame();
                        }
                    }
                });
        }

        private void RefreshNextCheckTime(bool inBattlefield)
        {
            _nextCheckTime = UnityEngine.Time.time + (inBattlefield ? BattlefieldCheckInterval : NonBattlefieldCheckInterval);
        }

        void Update()
        {
            if (!Toggle_Open)
            {
                return;
            }

            // Nothing is checked until RealtimeMgr exists and is logged in, and the first schedule
            // uses the battle state at that moment.
            if (!_isReady)
            {
                if (MonoSingleton<RealtimeMgr>.Exist() && MonoSingleton<RealtimeMgr>.Inst.IsLogin)
                {
                    _isReady = true;
                    RefreshNextCheckTime(MonoSingleton<BattleManager>.Exist());
                }
                
                return;
            }

            var now = UnityEngine.Time.time;

            var timeScale = UnityEngine.Time.timeScale;
            
            // The timeScale check runs before the request guard, so it keeps running while a
            // timing request is pending.
            if (now > _nextCheckTimeScaleTime && timeScale > ValidTimeScale)
            {
                ++_errorTimeScaleCount;
                if (_errorTimeScaleCount > 0)
                {
                    AssertTimeScaleError();
                }
            }
            else
            {
                // Any frame inside the 3 s cooldown or at a normal timeScale resets the count.
                _errorTimeScaleCount = 0;
            }

            if (_isRequesting)
            {
                return;
            }

            bool inBattlefield = MonoSingleton<BattleManager>.Exist();
            // A switch between battle and non-battle restarts the interval at once, so entering
            // battle does not wait out the rest of a 30 s interval.
            if (inBattlefield != _lastInBattlefield)
            {
                _lastInBattlefield = inBattlefield;
                RefreshNextCheckTime(inBattlefield);
            }
            
            if (now < _nextCheckTime)
            {
                return;
            }

            // The next check is scheduled from the send time, not from when the answer arrives.
            RefreshNextCheckTime(inBattlefield);
            CheckTimestamp();
        }
    }
}
