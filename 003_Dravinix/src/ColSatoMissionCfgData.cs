/*
 * Reuses OfficerMissionCfgData unchanged, reading its data from the colSatoMission file.
 */
namespace Dravinix
{
	public class ColSatoMissionCfgData : OfficerMissionCfgData
	{
		public override string ConfigFileName => "colSatoMission";
	}
}
