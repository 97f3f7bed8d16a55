/*
 * Points the inherited CommonActivityResRwdCfgData loading at the "sumRechargeRwd" config file.
 */
namespace Dravinix
{
    public class SumRechargeRwdCfgData:CommonActivityResRwdCfgData
    {
        public override string ConfigFileName
        {
            get { return "sumRechargeRwd"; }
        }
    }
}
