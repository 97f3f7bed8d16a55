/*
 * Fire-and-forget continuations for pending RPC and command tasks: being async void they cannot be
 * awaited, and OnRequestSuccess calls its continuation only when the result reports Success.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Runtime.CompilerServices;
using Dravinix;
using Dravinix.Realtime;

public static class AsyncRPCExtensions
{
    public static async void OnRequestSuccess(this UniTask<JsonRPCResult> task, Action<JsonRPCResult> continuation)
    {
        var rpcResult = await task;
        if (!rpcResult.Success)
        {
            return;
        }
        continuation(rpcResult);
    }
    public static async void OnRequestCompleted(this UniTask<JsonRPCResult> task, Action<JsonRPCResult> continuation)
    {
        continuation(await task);
    }

    public static async void ContinueWith(this System.Threading.Tasks.Task<CommandResult> task, Action<CommandResult> continuation)
    {
        continuation(await task);
    }
}
