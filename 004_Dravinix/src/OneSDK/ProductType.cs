namespace Dravinix.OneSDK
{
    /// <summary>
    /// 订单类型
    /// </summary>
    public enum ProductType
    {
        Consumable = 0,
        NonConsumable = 1,
        Subscription = 2,
        /// <summary>
        /// This is an alias with the same value 2, so converting the number 2 back to a name gives
        /// only one of the two names, and switching on both names in one switch will not compile.
        /// </summary>
        AutoRenewableSubscription = Subscription,      // 苹果自动续订订阅
        NonRenewingSubscription = 3,    // 苹果限时非自动续订订阅
        // The names the IAP code uses for the first two.
        Normal = Consumable,
        Nonconsumables = NonConsumable,
    }
}
