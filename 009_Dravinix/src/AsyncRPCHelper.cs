/*
 * Wires the application's handlers into Client and RPCResultProcesser; it must run before results
 * are processed, since ProcessError invokes the tips handler without a null check.
 */
using System;
using Dravinix;

public static class AsyncRPCHelper
{
    public static void Init(Action<JsonRPCResult> importDataHandler, Action<int, string> networkErrorHandler, Action<string> onProcessErrorTipsHandler,Action<bool> blockRequestCbk)
    {
        Client.OnNetWorkErrorHandler = networkErrorHandler;
        Client.BlockRequestCbk = blockRequestCbk;
        RPCResultProcesser.Init(importDataHandler, onProcessErrorTipsHandler);
    }
}
