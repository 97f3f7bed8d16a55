/*
 * Sends JSON-RPC style calls to the game server as HTTP POST requests and turns each reply into a
 * JsonRPCResult. The public Request builds a JsonRPCParam. RawRequest serializes it with "method"
 * and "params" and adds client headers. The private Request performs the transfer through
 * UnityWebRequestClient. Success and failure both yield a tuple whose second item is JSON text,
 * which then passes through RPCResultProcesser.Process before it is returned.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Dravinix;
using Dravinix.GameFramework;
using Dravinix.MiniJSON;
using Dravinix.RichDebug;
using Debug = Dravinix.RichDebug.Debug;

public static class AsyncJsonRPC
{
    /// <summary>
    /// Incremented once per RawRequest call; the value before the increment comes back as the
    /// tuple's third item and is not written into the request body.
    /// </summary>
    private static int _id = 0;
    public static bool ShowLog;
    public static bool UseGZip = true;

    static AsyncJsonRPC()
    {
        // Logging defaults to on only in development builds; callers may still overwrite ShowLog
        // afterwards.
        ShowLog = UnityEngine.Debug.isDebugBuild;
    }

    private static string GetText(byte[] data)
    {
        if (data == null || data.Length == 0)
            return "";

        return Encoding.UTF8.GetString(data, 0, data.Length);
    }

    public static async UniTask<JsonRPCResult> Request(string method, params object[] values)
    {
        var rpcparam = new JsonRPCParam() { Method = method, Values = values };
        // Only the body text (Item2) reaches JsonRPCResult and the header code in Item1 is dropped
        // here, so on failures the code survives only because the error body also carries it.
        var rc = new JsonRPCResult((await RawRequest(ServerConfig.ServerAddress, rpcparam)).Item2);
        RPCResultProcesser.Process(rpcparam, rc);
        return rc;
    }

    /// <summary>
    /// 请求，并返回请求结果Http状态码
    /// </summary>
    public static async UniTask<Tuple<int, string, int>> RawRequest(string url, JsonRPCParam rpcParam)
    {
        if (ShowLog)
        {
            UnityEngine.Debug.Log(url);
        }

        var @params = new List<object>();
        // Null or empty Values still give an empty list, so the serialized request always has a
        // params array.
        if (rpcParam.Values != null && rpcParam.Values.Length != 0)
        {
            @params.AddRange(rpcParam.Values);
        }

        var id = _id++;

        var req = new Dictionary<string, object>(2);
        req.Add("method", rpcParam.Method);
        req.Add("params", @params);
        var json = Json.Serialize(req);

        var header = new Dictionary<string, string>(4);
        header.Add("Version", GameConfig.Version);
        header.Add("Channel", GameConfig.ChannelId);
        header.Add("Platform", GameConfig.Platform.ToString());
        header.Add("OperatingSystem", SystemInfo.operatingSystem);
        header.Add("Cfgversion", CfgUpdateMgr.BasicCfgVersionCode.ToString());
        header.Add("DeviceId", SystemInfo.deviceUniqueIdentifier);
        header.Add("AccessToken", Dravinix.Identifys.UserToken);

        //启用gzip压缩
        if (UseGZip)
        {
            header.Add("accept-encoding", "gzip");
        }

        if (ShowLog)
        {
            Debug.Log(json, Color.red);
        }

        var result = await Request(url, "POST", Encoding.UTF8.GetBytes(json), "application/json",
            header);
        var res = result.Item2;

        return new Tuple<int, string, int>(result.Item1, res, id);
    }


    private static async UniTask<Tuple<int, string>> Request(string url, string method, byte[] data, string contentType,
        Dictionary<string, string> header)
    {
        using (var client = new UnityWebRequestClient(url, method))
        {
            try
            {
                var data_ =
                    await client.Request(data, contentType, header); // 发送请求，并等待返回值  
                // A missing header or an unparsable value leaves accessTime at 0, since TryParse
                // writes 0 on failure.
                var accessTimeStr = client.GetResponseHeader("JsonRPC-Code");
                var accessTime = 0;
                if (accessTimeStr != null)
                {
                    int.TryParse(accessTimeStr, out accessTime);
                }

                var responseStr = GetText(data_);

                if (ShowLog)
                {
                    Debug.Log(Regex.Unescape(responseStr), Color.red);
                }
                return new Tuple<int, string>(accessTime, GetText(data_));
            }
            catch (UnityWebRequestException e)
            {

                // Protocol and connection errors are treated as expected outcomes and not logged
                // as exceptions; any other result kind is.
                if (e.Result != UnityEngine.Networking.UnityWebRequest.Result.ProtocolError
                    && e.Result != UnityEngine.Networking.UnityWebRequest.Result.ConnectionError)
                {
                    UnityEngine.Debug.LogException(e);
                }
                // Example: a 503 reply keeps 503, a failure with no response code becomes -1, and
                // any connection error, including an aborted timed-out request, is forced to 400.
                var code = e.ResponseCode == 0 ? -1 : e.ResponseCode;
                if (e.Result == UnityEngine.Networking.UnityWebRequest.Result.ConnectionError)
                {
                    code = 400;
                }

                return new Tuple<int, string>((int)code, MakeErrorResponseJson(code, e.Message));
            }
        }
    }

    private static string MakeErrorResponseJson(long code, string msg)
    {
        var err = new Dictionary<string, object>();
        err.Add("code", code);
        err.Add("errorMsg", msg);
        return Json.Serialize(err);
    }
}
