// The SDK's own sales-channel ids that OneSDKMgr maps to pay ways (own code written from its callers; only the members they name).
namespace Dravinix.OneSDK
{
    public enum ChannelId
    {
        Baidu,
        Lenovo,
        Huawei,
        Harmony,
        Honor,
        Xiaomi,
        Oppo,
        Selvabex,
        Qihoo360,
        TencentYYB,
        RuStore,
        Samsung,
        ApplePayTest,
        ApplePay,
        GooglePlayInternal,
        GooglePlay,
        TapTap,
        WechatMiniGame,
    }
}

namespace Dravinix
{
    public static class ChannelIdExtensions
    {
        // The member's own name, as the enum helpers of the other SDK enums give it.
        public static string ToStringFast(this Dravinix.OneSDK.ChannelId value) => value.ToString();
    }
}
