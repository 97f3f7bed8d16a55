/*
 * Inherits all behaviour from CommonActivityFightRwdCfgData and only names its config file
 * "bigFightRwd".
 */
namespace Dravinix
{
public class BigFightRwdCfgData : CommonActivityFightRwdCfgData
{
    /// <summary>
    /// 配置文件
    /// </summary>
    public override string ConfigFileName
    {
        get { return "bigFightRwd"; }
    }
}
}
