
namespace Dravinix.OneSDK
{
	/// <summary>
	/// Recharge is 1 by implicit numbering.
	/// </summary>
	[EnumGenerator]
	public enum PayType
	{
		/// <summary>
		/// 购买商品
		/// </summary>
		BuyItem = 0,
		
		/// <summary>
		/// 充值
		/// </summary>
		Recharge,
		// Named by the game's files; not listed above.
		Uniform = 2,
	}
}
