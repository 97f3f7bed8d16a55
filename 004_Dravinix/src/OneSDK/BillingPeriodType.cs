/*
 * Unknown takes 0, so an unset or default value reads as Unknown, not Daily.
 */
namespace Dravinix.OneSDK
{
	/// <summary>
	/// 以下枚举用于支付参数OtherSDKParamModel.GoogleParam的解析
	/// 谷歌订阅计费周期
	/// </summary>
	public enum BillingPeriodType
	{
		Unknown = 0,
		Daily = 1,
		Weekly = 2,
		Monthly = 3,
		Yearly = 4,
	}
}
