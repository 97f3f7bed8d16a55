/*
 * Binds the daily consumption reward config to its file name; all other behaviour is inherited.
 */
namespace Dravinix
{
  /// <summary>  
  /// 每日消费奖励配置数据  
  /// </summary>  
  public class DailyConsumeRwdCfgData : CommonActivityResRwdCfgData
  {
    public override string ConfigFileName => "dailyConsumeRwd";
  }
}
