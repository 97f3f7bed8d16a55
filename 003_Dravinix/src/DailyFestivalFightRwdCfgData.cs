/*
 * Binds the daily festival fight reward config to its file name; everything else is inherited.
 */
namespace Dravinix
{
    /// <summary>  
    /// 每日节日挑战奖励配置数据  
    /// </summary>  
    public class DailyFestivalFightRwdCfgData : CommonActivityFightRwdCfgData
    {
        public override string ConfigFileName => "dailyFFRwd";
    }
}
