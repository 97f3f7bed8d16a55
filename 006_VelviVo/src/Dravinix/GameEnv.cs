/*
 * Keeps one game-wide object alive across scene loads that drives periodic and per-frame work.
 * Start attaches two helper components and schedules a repeating check about once a second. Each
 * frame Update runs that check when due, raises updateEvt for subscribers, then ticks both
 * notifiers. Pausing the application saves the local user profile.
 */
using UnityEngine;

namespace Dravinix
{
    public class GameEnv : MonoSingleton<GameEnv>
    {
        static float REPEAT_INTERVAL = 1;

        float nextRepeatTime;

        public event System.Action updateEvt;

        protected override void Construct()
        {
            DontDestroyOnLoad(gameObject);
        }

        protected override void Release()
        {
            
        }

        void Start()
        {
            gameObject.AddComponent<TimeWatcher>();
            gameObject.AddComponent<TimeVerifier>();
            nextRepeatTime = Time.time + REPEAT_INTERVAL;
        }

        void Update()
        {
            // The next time is taken from the current frame, not the missed deadline, so a long
            // stall fires only one call and the interval restarts.
            if(Time.time > nextRepeatTime)
            {
                nextRepeatTime = Time.time + REPEAT_INTERVAL;
                RepeatingCall();
            }

            if (updateEvt != null)
                updateEvt();
            
            tbNotifier.Update();
            championsLeagueNotifier.Update();
        }

        void OnApplicationPause(bool pause)
        {
            if(pause)
                ProfileMgr.LocalUserProfile.Save();
        }

        public static bool IsInGarage => MonoSingleton<Han>.Exist();

        void RepeatingCall()
        {
            if (GameEnv.IsInGarage)
            {
                ProfileMgr.MapBuildingProfile.TryRequestRefresh(false);
            }
        }

        private TBNotifier tbNotifier = new TBNotifier();
        private ChampionsLeagueNotifier championsLeagueNotifier = new ChampionsLeagueNotifier();
    }
}
