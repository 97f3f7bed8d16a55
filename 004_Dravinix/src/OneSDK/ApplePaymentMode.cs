/*
 * Explicit values 0-2 fix how parsed Apple payment-mode numbers map to members.
 */
namespace Dravinix.OneSDK
{
	/// <summary>
	/// 以下枚举用于支付参数OtherSDKParamModel.AppleParam的解析
	/// 支付的支付方式，免费试用支付，提前支付和按次支付
	/// </summary>
	public enum ApplePaymentMode
	{
		FreeTrial = 0,
		PayUpFront = 1,
		PayAsYouGo = 2,
	}
}
