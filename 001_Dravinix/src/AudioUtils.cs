using UnityEngine;
using Dravinix;

namespace Dravinix
{
    public static class AudioUtils
    {
        /// <summary>
        /// Plays the territory battle start tick as a UI clip.
        /// </summary>
        public static void TerritoryBattleStartTick()
        {
            UnitsAudioHelper.PlayUIClip("EmpireStartTick", false);
        }
    }
}
