namespace Dravinix.OneSDK
{
	/// <summary>
	/// 以下枚举用于支付参数OtherSDKParamModel.AppleParam的解析
	/// 苹果首字母二阶段优惠类型
	/// </summary>
	public enum AppleOfferType
	{
		/// <summary>
		/// These values are read from the payment parameters as raw numbers, so the existing
		/// numbers must stay as they are.
		/// </summary>
		Introductory = 0,
		Promotional = 1,
		OfferCode = 2,
	}
}
