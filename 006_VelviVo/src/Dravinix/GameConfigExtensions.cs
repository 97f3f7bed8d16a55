// Questions about the build's channel and region, answered from GameConfig.
using System;
using Dravinix.GameFramework;

namespace Dravinix
{
    public static class GameConfigExtensions
    {
        /// <summary>
        /// A null channel reads as empty, so every check returns false instead of throwing.
        /// </summary>
        private static string Channel => GameConfig.ChannelId ?? "";
        /// <summary>
        /// The whole id must match, ignoring case: "Huawei" matches "huawei", "huawei_cn" does not.
        /// </summary>
        private static bool IsChannel(string id) => string.Equals(Channel, id, StringComparison.OrdinalIgnoreCase);

        /// <summary>This build is the China version.</summary>
        public static bool IsChinaVersion() => GameConfig.Region == ServerRegion.China;
        /// <summary>The game server is in the China region.</summary>
        public static bool IsChinaRegion() => GameConfig.ServerRegion == ServerRegion.China;

        /// <summary>
        /// Prefix checks are ordinal and case-sensitive: "appstore_x" is not an Apple channel.
        /// </summary>
        public static bool IsAppleChannel() => Channel.StartsWith("AppStore_", StringComparison.Ordinal);
        /// <summary>
        /// The China/global split follows GameConfig.Region, not ServerRegion.
        /// </summary>
        public static bool IsAppStoreChina() => IsAppleChannel() && IsChinaVersion();
        public static bool IsAppStoreGlobal() => IsAppleChannel() && !IsChinaVersion();
        public static bool IsGooglePlay() => Channel.StartsWith("GooglePlay_", StringComparison.Ordinal);
        public static bool IsAmazon() => Channel.StartsWith("Amazon_", StringComparison.Ordinal);
        /// <summary>
        /// "SuperJoy" may appear anywhere in the id, in any case.
        /// </summary>
        public static bool IsSuperJoy() => Channel.IndexOf("SuperJoy", StringComparison.OrdinalIgnoreCase) >= 0;
        public static bool IsSuperJoyChannel() => IsSuperJoy();
        public static bool IsRustoreChannel() => IsChannel("rustore");
        public static bool IsGoogleOrRustoreChannel() => IsGooglePlay() || IsRustoreChannel();
        public static bool IsDouyinChannel() => IsChannel("Douyin");
        public static bool IsDownjoyChannel() => IsChannel("downjoy");
        public static bool IsQihooChannel() => IsChannel("qihoo");
        public static bool IsMiChannel() => IsChannel("mi");
        public static bool IsHuaweiChannel() => IsChannel("huawei");
        public static bool IsUCChannel() => IsChannel("uc");
        public static bool IsOppoChannel() => IsChannel("oppo");
        public static bool IsSelvabexChannel() => IsChannel("selvabex");
        public static bool IsYYBChannel() => IsChannel("yyb");
        public static bool IsMeizuChannel() => IsChannel("meizu");
        public static bool IsBaiduChannel() => IsChannel("baidu");
        public static bool IsAmigoChannel() => IsChannel("amigo");
        public static bool IsLenovoChannel() => IsChannel("lenovo");
    }
}
