/*
 * Reuses OfficerMissionCfgData loading unchanged and only points it at the "ltGenVictorMission"
 * file.
 */
using AOT;

namespace Dravinix
{
    public class LtGenVictorMissionCfgData : OfficerMissionCfgData
    {
        public override string ConfigFileName { get { return "ltGenVictorMission"; } }
    }
}
