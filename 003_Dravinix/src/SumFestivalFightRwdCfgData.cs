/*
 * Points the inherited CommonActivityFightRwdCfgData loading at the "sumFFRwd" config file.
 */
namespace Dravinix
{
    public class SumFestivalFightRwdCfgData:CommonActivityFightRwdCfgData
    {
        public override string ConfigFileName
        {
            get { return "sumFFRwd"; }
        }
    }
}
