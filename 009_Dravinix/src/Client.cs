/*
 * Entry point for RPC calls: Request forwards to AsyncJsonRPC and reports HTTP-range failure codes
 * to OnNetWorkErrorHandler, while BlockedRequest brackets a request with BlockRequestCbk calls.
 * Both handlers are static and may be null.
 */
using Cysharp.Threading.Tasks;
using System;
using Dravinix;

public static class Client
{
    public static Action<int, string> OnNetWorkErrorHandler;
    public static Action<bool> BlockRequestCbk;

    public static async UniTask<JsonRPCResult> Request(string method, params object[] values)
    {
        var rpcResult = await AsyncJsonRPC.Request(method, values);
        if (IsNetworkError(rpcResult.Code))
        {
            OnNetWorkErrorHandler?.Invoke(rpcResult.Code, rpcResult.ErrorMsg);
        }
        return rpcResult;
    }

    /// <summary>
    /// Calls BlockRequestCbk with false before and true after; the unblock also runs if the
    /// request throws.
    /// </summary>
    public static async UniTask<JsonRPCResult> BlockedRequest(string method, params object[] values)
    {
        BlockRequestCbk?.Invoke(false);
        try
        {
            return await Request(method, values);
        }
        finally
        {
            BlockRequestCbk?.Invoke(true);
        }
    }

    private static bool IsNetworkError(int code)
    {
        // Inclusive range: 400 (which connection failures are mapped to) and 505 count, while 506,
        // -1 and the negative codes in RPCCode do not.
        return 400 <= code && code <= 505;
    }
}
