/*
 * Reads the TB name files through the same loader as RobotNameCfgData, choosing the global or
 * china file by server region.
 */
using Dravinix.GameFramework;
using Dravinix;

namespace Dravinix
{
    public class RobotNameTBCfgData : RobotNameBaseCfgData
    {
        private const string fileName_global = "robotNameTB_global";
        private const string fileName_china = "robotNameTB_china";

        public override string ConfigFileName => ServerRegion == 0 ? fileName_global : fileName_china;
    }
}
