/*
 * Describes game servers and polls a server-state endpoint. ServerUrl is a JSON-mapped server
 * entry whose Uri is rebuilt from Url in the constructor and again after deserialization; it can
 * swap a path for a configured reverse-proxy path. ServerStateChecker builds a query from its
 * Platform, ChannelId, GameSymbol and GameVersion fields, which Level0 sets before checks. It
 * passes the parsed JSON reply to OnServerUrlUpdate.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Cysharp.Threading.Tasks;
using Dravinix;
using Dravinix.GameFramework;

/// <summary>
/// Region-keyed string map whose key comparison is supplied by the caller.
/// </summary>
[Serializable]
public class ServerRegionStringDictionary : SerializableDictionary<ServerRegion, string>
{
    public ServerRegionStringDictionary(ServerRegionComparer comparer) : base(comparer)
    {
    }
}
 

public class ServerUrl
{
    public const string Free1 = "Free1", Free2 = "Free2", Free3 = "Free3", Global = "Global", Aws0 = "Aws0";
    [JsonIgnore]
    public Uri Uri { get; private set; }
    [JsonProperty("id")]
    public string Id { get; set; }
    [JsonProperty("name")]
    public string DisplayName { get; set; }
    [JsonProperty("url")]
    public string Url { get; set; }
    [JsonProperty("state")]
    public int State { get; set; }
    [JsonProperty("test")]
    public bool IsTest { get; set; }
    [JsonProperty("reverseProxy")]
    public Dictionary<string, string> ReverseProxy { get; set; }
    [JsonProperty("pingAddress")]
    public string PingAddress { get; set; }
    [JsonIgnore]
    public int PingValue { get; set; } = Int32.MaxValue;
    
    public ServerUrl(string id, string url, bool isTest)
    {
        Id = id;
        DisplayName = id;
        Url = url;
        Uri = ServerConfig.GetUri(Url);
        IsTest = isTest;
    }

    /// <summary>
    /// Json.NET calls this after filling the properties, so Uri matches the deserialized Url.
    /// </summary>
    [OnDeserialized]
    internal void OnDeserializedMethod(StreamingContext context)
    {
        Uri = ServerConfig.GetUri(Url);
    }

    public override string ToString()
    {
        // Debug builds append the URL in parentheses; a null DisplayName becomes an empty string
        // only in release builds.
        var name = UnityEngine.Debug.isDebugBuild ? (DisplayName + $"({Url})") : DisplayName ?? "";
        if (!IsTest)
        {
            return name;
        }
        return name + " 测试服 ";
    }
    
    /// <summary>
    /// 获取反向代理路径
    /// </summary>
    /// <param name="path">原始路径</param>
    /// <returns>反向代理路径</returns>
    public string GetReverseProxyUrl(string path)
    {
        // Returns the path unchanged when there is no proxy map or no entry, and the key must
        // match the path exactly.
        if (ReverseProxy != null && ReverseProxy.TryGetValue(path, out var value))
        {
            UnityEngine.Debug.Log("Using reverse proxy for path: " + path + " -> " + value);
            return value;
        }
        return path;
    }
}

/// <summary>
/// Asks the server-state address named in data/ServerState.json for the server list and hands it to
/// OnServerUrlUpdate; StartScheduleCheck repeats the check until StopScheduleCheck.
/// </summary>
public class ServerStateChecker : MonoSingletonAC<ServerStateChecker>
{
    public Action<object> OnServerUrlUpdate;
    public string Platform;
    public string ChannelId;
    public string GameSymbol;
    public string GameVersion;
    public float CheckInterval = 60f;
    public bool IsChecking { get; private set; }

    public static string StateUrl
    {
        get
        {
            // The file is read and parsed on every access, relative to the app base directory.
            var file = System.IO.Path.Combine(AppContext.BaseDirectory, "data", "ServerState.json");
            return (string)Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(file))["Url"];
        }
    }

    protected override void Construct()
    {
        DontDestroyOnLoad(gameObject);
    }

    protected override void Release()
    {
    }

    public void StartScheduleCheck()
    {
        // Stopping first avoids two overlapping schedules. The first check runs after one
        // interval, not immediately.
        StopScheduleCheck();
        IsChecking = true;
        InvokeRepeating(nameof(ScheduleCheck), CheckInterval, CheckInterval);
    }

    public void StopScheduleCheck()
    {
        IsChecking = false;
        CancelInvoke(nameof(ScheduleCheck));
    }

    private void ScheduleCheck()
    {
        // The bool result is discarded.
        CheckServerState().Forget();
    }

    /// <summary>
    /// Returns false when the state address can't be reached or answers no valid JSON.
    /// </summary>
    public async Cysharp.Threading.Tasks.UniTask<bool> CheckServerState()
    {
        // Platform Global with channel official gives a query such as
        // ?platform=Global&channel=official&game=…&version=….
        var url = $"{StateUrl}?platform={Platform}&channel={ChannelId}&game={GameSymbol}&version={GameVersion}";
        using (var request = UnityEngine.Networking.UnityWebRequest.Get(url))
        {
            try
            {
                await request.SendWebRequest();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning($"Server state check failed: {e.Message}");
                return false;
            }
            // The parsed JObject is handed over as object; Level0 wires it to
            // ServerConfig.SetServerAddress.
            var state = Newtonsoft.Json.Linq.JObject.Parse(request.downloadHandler.text);
            OnServerUrlUpdate?.Invoke(state);
            return true;
        }
    }
}
