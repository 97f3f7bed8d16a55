// Pauses and resumes game time (Time.timeScale) for pages that stop the battle.
using UnityEngine;

namespace Dravinix
{
    public static class TimeEx
    {
        public static bool IsPaused { get; private set; }

        public static void PauseTime()
        {
            IsPaused = true;
            Time.timeScale = 0f;
        }

        public static void ResumeTime()
        {
            IsPaused = false;
            Time.timeScale = 1f;
        }
    }
}
