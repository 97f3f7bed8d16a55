/*
 * Explicit values 0-3 map a parsed numeric period unit to day through year.
 */
namespace Dravinix.OneSDK
{
	/// <summary>
	/// 以下枚举用于支付参数OtherSDKParamModel.AppleParam的解析
	/// 苹果订阅周期单位0天，1周，2月，3年
	/// </summary>
	public enum AppleSubscriptionPeriodUnit
	{
		Day = 0,
		Week = 1,
		Month = 2,
		Year = 3,
	}
}
