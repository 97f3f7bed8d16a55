/*
 * Points the inherited CommonActivityResRwdCfgData loading at the "sumConsumeRwd" config file.
 */
namespace Dravinix
{
    public class SumConsumeRwdCfgData:CommonActivityResRwdCfgData
    {
        public override string ConfigFileName
        {
            get { return "sumConsumeRwd"; }
        }
    }
}
