// The build's identity (channel, platform, region, version, game symbol) and the chosen server, read from data/GameConfig.json shipped with the program.
using System;
using System.Collections.Generic;
using System.IO;
using Dravinix.MiniJSON;

namespace Dravinix.GameFramework
{
    public enum Platform
    {
        Editor, Android, IOS, WRG_IOS, AmazonAndroid,
        Amazon, AppStore, GooglePlay, Official, Other, Global,
        TALKINGDATA, WEIXIN, PENGYOU, PENGYOU_APPLESTORE_IOS,
    }

    /// <summary>The two server regions; the other names are spellings of the same two values (the first name is what ToString gives).</summary>
    public enum ServerRegion
    {
        China = 0,
        CN = China,
        CHINA_MAINLAND = China,
        ChinaRegion = China,
        Region_China = China,
        Global = 1,
        GlobalRegion = Global,
    }

    public static class GameConfig
    {
        private static readonly string ConfigPath = Path.Combine(AppContext.BaseDirectory, "data", "GameConfig.json");

        private static readonly Dictionary<string, object> Settings;

        /// <summary>The sales channel; set from the settings file by SetupChannelId, or by the launcher from the app id.</summary>
        public static string ChannelId { get; set; } = "";
        public static Platform Platform { get; set; }
        /// <summary>The region this build is made for.</summary>
        public static ServerRegion Region { get; set; }
        /// <summary>The region of the game server; the login answer sets it.</summary>
        public static ServerRegion ServerRegion { get; set; }
        public static string Version { get; set; } = "";
        public static string GameSymbol { get; set; } = "";
        /// <summary>The id of the chosen game server (a key of ServerConfig.ServerUrls).</summary>
        public static string ServerId { get; set; }

        static GameConfig()
        {
            Settings = File.Exists(ConfigPath) ? Json.Deserialize(File.ReadAllText(ConfigPath)) as Dictionary<string, object> : null;
            Settings ??= new Dictionary<string, object>();
            Platform = Enum.TryParse(Get("Platform"), out Platform p) ? p : Platform.Editor;
            Region = Enum.TryParse(Get("Region"), out ServerRegion r) ? r : ServerRegion.China;
            ServerRegion = Enum.TryParse(Get("ServerRegion"), out ServerRegion sr) ? sr : Region;
            Version = Get("Version") ?? "";
            GameSymbol = Get("GameSymbol") ?? "";
            ServerId = Get("ServerId");
        }

        private static string Get(string key) => Settings.TryGetValue(key, out var v) && v != null ? v.ToString() : null;

        /// <summary>Takes the channel from the settings file; false when the file names none (the caller then derives it).</summary>
        public static bool SetupChannelId()
        {
            var channel = Get("ChannelId");
            if (string.IsNullOrEmpty(channel)) return false;
            ChannelId = channel;
            return true;
        }
    }

    public static class Utils
    {
        /// <summary>True when version a ("2.6.3") is older than version b, comparing the dotted numbers in turn.</summary>
        public static bool BeforeVersion(string a, string b)
        {
            var pa = (a ?? "").Split('.');
            var pb = (b ?? "").Split('.');
            for (int i = 0; i < Math.Max(pa.Length, pb.Length); i++)
            {
                int x = i < pa.Length && int.TryParse(pa[i].Trim(), out var vx) ? vx : 0;
                int y = i < pb.Length && int.TryParse(pb[i].Trim(), out var vy) ? vy : 0;
                if (x != y) return x < y;
            }
            return false;
        }
    }
}
