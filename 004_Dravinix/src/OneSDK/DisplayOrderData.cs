/*
 * Order record for display. It holds the server and SDK order numbers, product, price and coupon
 * price, payment and notify status, pay way, creation, expiry and payment times as long values,
 * and a test flag.
 */
namespace Dravinix.OneSDK
{
    public class DisplayOrderData
    {
        /// <summary>
        /// 服务器订单号
        /// </summary>
        public string OrderNo { get; set; }
        
        /// <summary>
        /// SDK订单号
        /// </summary>
        public string SdkOrderNo { get; set; }
        
        public string ProductId { get; set; }
        
        public string ProductName { get; set; }
        
        /// <summary>
        /// 价格
        /// </summary>
        public decimal Price;
        
        public string PurchaseToken { get; set; }
        
        public string Currency { get; set; }
        
        public decimal CouponPrice { get; set; }
        public PayStatus PayStatus { get; set; }
        public NotifyStatus NotifyStatus { get; set; }
        public int CouponId;
        public PayWay PayWay { get; set; }
        
        public long CreateAt { get; set; }
        public long ExpireAt { get; set; }
        
        public long PayAt { get; set; }
        
        /// <summary>
        /// 是否是测试订单
        /// </summary>
        public bool IsTest { get; set; }
    }
}
