namespace Dravinix
{
  /// <summary>  
  /// 每日充值送钻配置数据  
  /// </summary>  
  public class DailyRechargeRwdCfgData : CommonActivityResRwdCfgData
  {
    public override string ConfigFileName => "dailyRechargeRwd";
  }
}
