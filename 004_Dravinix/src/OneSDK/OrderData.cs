namespace Dravinix.OneSDK
{
    /// <summary>
    /// 订单数据对象，包含订单相关的详细信息。
    /// </summary>
    public class OrderData
    {
        /// <summary>
        /// 获取或设置订单编号。
        /// </summary>
        public string OrderNo { get; set; }

        /// <summary>
        /// 获取或设置产品ID。
        /// </summary>
        public string ProductId { get; set; }

        /// <summary>
        /// 获取或设置产品类型。
        /// </summary>
        public int ProductType { get; set; }

        /// <summary>
        /// 获取或设置产品名称。
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// 获取或设置订单价格。
        /// </summary>
        public decimal OrderPrice { get; set; }

        /// <summary>
        /// 获取或设置货币类型。
        /// </summary>
        public string Currency { get; set; }

        /// <summary>
        /// 获取或设置价格。
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 获取或设置角色ID。
        /// </summary>
        public string RoleId { get; set; }

        /// <summary>
        /// 获取或设置角色名称。
        /// </summary>
        public string RoleName { get; set; }

        /// <summary>
        /// 获取或设置第三方账户ID。
        /// </summary>
        public string ThirdPartAccountId { get; set; }

        /// <summary>
        /// 获取或设置服务器ID。
        /// </summary>
        public string ServerId { get; set; }

        /// <summary>
        /// 获取或设置渠道信息。
        /// </summary>
        public string Channel { get; set; }

        /// <summary>
        /// 获取或设置应用版本。
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// 获取或设置支付方式。
        /// </summary>
        public PayWay PayWay { get; set; }

        /// <summary>
        /// 获取或设置支付状态。
        /// </summary>
        public PayStatus PayStatus { get; set; }

        /// <summary>
        /// 获取或设置通知URL。
        /// </summary>
        public string NotifyUrl { get; set; }

        /// <summary>
        /// 获取或设置扩展信息。
        /// </summary>
        public string Ext { get; set; }

        /// <summary>
        /// 获取或设置购买Token（如Google Play或Apple Pay的购买凭证）。
        /// </summary>
        public string PurchaseToken { get; set; }
        
        
        /// <summary>
        /// TempExt has no doc comment, unlike its neighbours; it is a second free-form extension
        /// string alongside Ext.
        /// </summary>
        public string TempExt { get; set; }

        /// <summary>
        /// 获取或设置支付类型。
        /// </summary>
        public PayType PayType { get; set; }
    }
}
