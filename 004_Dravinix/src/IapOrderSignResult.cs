using Dravinix.OneSDK;

namespace Dravinix
{
	/// <summary>
	/// IAP订单签名结果
	/// </summary>
	public class IapOrderSignResult
	{
		/// <summary> 购买的商品标识ID </summary>
		public string ProductId { get; set; }
		/// <summary> 商品名称 </summary>
		public string ProductName { get; set; }
		/// <summary> 商品类型 </summary>
		public int ProductType { get; set; }
		/// <summary> 优惠券ID </summary>
		public int CouponId { get; set; }
		/// <summary> 购买实际货币支付方式 </summary>
		public PayWay PayWay { get; set; }
		/// <summary> 支付实际货币金额，以分为单位 </summary>
		public string Price { get; set; }
		/// <summary> 支付实际货币单位 </summary>
		public string Currency { get; set; }
		/// <summary> 购买商品的角色ID </summary>
		public string RoleId { get; set; }
		/// <summary> 购买商品的角色名称 </summary>
		public string RoleName { get; set; }
		/// <summary> 发奖角色信息 </summary>
		public string RoleInfo { get; set; }
		/// <summary> 购买商品的区服ID </summary>
		public string ServerId { get; set; }
		/// <summary> 游戏服消息推送地址 </summary>
		public string NotifyUrl { get; set; }
		/// <summary> 渠道标识 </summary>
		public string Channel { get; set; }
		/// <summary> 游戏版本 </summary>
		public string Version { get; set; }
		/// <summary> SDK使用透传字段 </summary>
		public string Ext { get; set; }
		/// <summary> 服务端校验签名 </summary>
		public string Sign { get; set; }
	}
}
