/*
 * Holds the game's server table. A JSON payload fills ServerUrls with a server list and named
 * extra endpoints, and a fixed set of development entries is layered back on after each list
 * reload. The current server is looked up by GameConfig.ServerId, and its URI feeds the host,
 * port, promotion and invitation links. Pinging probes all given servers concurrently with a
 * five-second cap each, and the chosen server id is persisted in PlayerPrefs.
 */
using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Serilog;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Dravinix.GameFramework;
using DravinixSerializableDictionary;

public static class ServerConfig {

    private static readonly Dictionary<string, string> DevAddress = new Dictionary<string, string> {
        {ServerUrl.Free1, "tcp://203.0.113.10:37007"}, // Free1
        {ServerUrl.Free2, "tcp://203.0.113.20:30020"}, // Free2
        {ServerUrl.Free3, "tcp://203.0.113.10:37008"}, // Free3
        {ServerUrl.Global, "tcp://203.0.113.30:37000"}, // Global
        {ServerUrl.Aws0, "tcp://203.0.113.40:37001"}, // Aws0
    };

    /// <summary>
    /// Writes through the indexer, so a development entry replaces any server-list entry with the
    /// same id.
    /// </summary>
    private static void FillDevAddress()
    {
        foreach (var pair in DevAddress) {
            ServerUrls[pair.Key] = new ServerUrl(pair.Key, pair.Value, true);
        }
    }

    /// <summary>
    /// Indexes directly, so it throws KeyNotFoundException when ServerId is absent, for example
    /// while ServerUrls is still empty.
    /// </summary>
    public static ServerUrl ServerUrl => ServerUrls[GameConfig.ServerId];
    public static string ServerAddress => ServerUrl.Uri.AbsoluteUri;
    public static string ServerHost => ServerUrl.Uri.Host;
    public static int ServerPort => ServerUrl.Uri.Port;

    private static readonly Dictionary<string, Uri> ExtraServerAddress = new Dictionary<string, Uri>();
    public static string FBId;

    public static Uri GetUri(string address) {
        address = VerifyUri(address);
        return new Uri(address);
    }

    /// <summary>
    /// A ServerList key (case-insensitive) clears the table and refills it, then re-adds the
    /// development entries. Every other key becomes an extra endpoint. A non-JObject input is only
    /// logged, and the debug log runs either way.
    /// </summary>
    public static void SetServerAddress(object url) {
        if (url is JObject jObject) {
            foreach (var pair in jObject) {
                if (pair.Key.Equals("ServerList", StringComparison.OrdinalIgnoreCase)) {
                    ServerUrls.Clear();
                    foreach (var serverUrl in pair.Value.ToObject<List<ServerUrl>>()) {
                        ServerUrls[serverUrl.Id] = serverUrl;
                    }
                    FillDevAddress();
                }
                else {
                    ExtraServerAddress[pair.Key] = GetUri((string)pair.Value);
                }
            }
        }
        else {
            Log.Error("Invalid server address: {Url}", url);
        }
        Log.Debug("Server address updated: {@ServerList} {@ServerAddress}", ServerUrls, ExtraServerAddress);
    }

    public static bool TryGetExtraServerAddress(string server, out string address) {
        if (ExtraServerAddress.TryGetValue(server, out var result)) {
            address = result.AbsoluteUri;
            return true;
        }
        address = null;
        return false;
    }

    #region ServerList
    public static Dictionary<string, ServerUrl> ServerUrls { get; private set; } = new Dictionary<string, ServerUrl>();

    /// <summary>
    /// 计算ping值
    /// </summary>
    /// <param name="serverUrls"></param>
    /// <returns></returns>
    public static async UniTask PingServers(List<ServerUrl> serverUrls) {
        // Every ping is started before awaiting, so the servers are probed in parallel. WhenAll
        // returns results in input order, which lets index i map back to serverUrls[i].
        var pingTasks = new List<UniTask<int>>();
        foreach (var serverUrl in serverUrls) {
            pingTasks.Add(PingAsync(serverUrl.PingAddress));
        }
        var results = await UniTask.WhenAll(pingTasks);

        for (var i = 0; i < results.Length; i++) {
            serverUrls[i].PingValue = results[i];
        }
    }

    private static async UniTask<int> PingAsync(string address) {
        Debug.Log("Ping : " + address);
        var ping = new Ping(address);
        var source = new System.Threading.CancellationTokenSource();
        try {
            // After five seconds, Timeout cancels the wait through the shared token source. The
            // TimeoutException is swallowed so one silent host does not fail the whole batch.
            await UniTask.WaitUntil(ping, p => p.isDone, cancellationToken: source.Token).Timeout(TimeSpan.FromSeconds(5), taskCancellationTokenSource: source);
        }
        catch (TimeoutException) {
        }
        // A ping still pending after the timeout reports 32767 instead of a measured time.
        var pingValue = ping.isDone ? ping.time : 32767;
        Debug.Log("Ping result: " + address + " " + pingValue);
        return pingValue;
    }
    #endregion
    #region SelectedServer
    /// <summary>
    /// Falls back to the first enumerated entry when the id is blank or unknown, and returns null
    /// only when the table is empty.
    /// </summary>
    public static ServerUrl GetServerAddress(string server) {
        ServerUrl url = null;
        if (!string.IsNullOrWhiteSpace(server)) {
            url = ServerUrls.GetValueOrDefault(server);
        }
        if (url == null && ServerUrls.Count > 0) {
            return ServerUrls.Values.First();
        }
        return url;
    }

    public static string SelectedServer {
        get => PlayerPrefs.GetString("Dravinix.SelectedServer");
        set => PlayerPrefs.SetString("Dravinix.SelectedServer", value);
    }

    #endregion

    #region static method
    private static string VerifyUri(string uriString) {
        if (IsURL(uriString)) {
            return uriString;
        }
        return $"{"tcp://"}{uriString}";
    }

    private static bool IsURL(string input) {
        var reg = new Regex(@"^[a-zA-Z]+://(\w+(-\w+)*)(\.(\w+(-\w+)*))*(\?\S*)?$?");
        var match = reg.IsMatch(input);
        return match;
    }
    #endregion

    public static string GetPromotionUrl(string product) {
        // Replace swaps every occurrence of index in the server address; if none is present, the
        // query is appended to the server address itself.
        return ServerAddress.Replace("index", "Promotion") + "?channelId=" + GameConfig.ChannelId + $"&p={product}";
    }
    
    public static string GetInvitationUrl(string code, string inviter,string shareType="EF5Share") {
        return ServerAddress.Replace("index", "invitationpage") + $"?code={code}&platform={GameConfig.Platform}&channelId={GameConfig.ChannelId}&identifier={Application.identifier}&fbid={FBId}&inviter={inviter}&sharType={shareType}";
    }
}
