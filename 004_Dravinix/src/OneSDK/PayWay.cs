
/*
 * Maps each payment channel to a fixed int. TestPay is 0, so an unset PayWay reads as the test
 * channel. Channels run without gaps from 0 to 27, then EditorTestPay sits at 99 and Editor at
 * 100. A new channel must take a number not yet used, because C# also compiles two members sharing
 * one value.
 */
namespace Dravinix.OneSDK
{
    /// <summary>
    /// 以下枚举用于转换支付渠道来源(大渠道)
    /// 支付渠道/支付方式，TestPay测试支付，WechatPay微信支付
    /// </summary>
    [EnumGenerator]
    public enum PayWay
    {
        TestPay = 0,
        WechatPay = 1,
        AliPay = 2,
        Oppo = 3,
        Selvabex = 4,
        Huawei = 5,
        Mi = 6,
        Google = 7,
        ApplePay = 8,
        WechatPayV2 = 9,
        Uc = 10,
        Meizu = 11,
        Lenovo = 12,
        Baidu = 13,
        Duoku = 14,
        Honor = 15,
        Downjoy = 16,
        Amazon = 17,
        QQPay = 18,
        DouyinPay = 19,
        YYB = 20,
        Qihoo = 21,
        RuStore = 22,
        Samsung = 23,
        WechatMiniPay = 24,
        WechatJSAPIPay = 25,
        DouyinMiniPay = 26,
        HuaweiHarmony = 27,
        EditorTestPay = 99,
        // Named by the game's files; not listed above.
        Editor = 100,
    }
}
