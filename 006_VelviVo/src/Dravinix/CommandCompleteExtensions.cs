// Continuation for realtime-server commands that runs whatever the answer (own code from the callers).
using System;
using System.Threading.Tasks;
using Dravinix.Realtime;
using UnityEngine;

namespace Dravinix
{
    public static class CommandCompleteExtensions
    {
        /// <summary>Runs the continuation with the command's answer, success or not; a faulted task logs and passes nothing on.</summary>
        public static async void OnCommandComplete(this Task<CommandResult> task, Action<CommandResult> continuation)
        {
            CommandResult result;
            try { result = await task; }
            catch (Exception e) { Debug.LogException(e); return; }
            continuation?.Invoke(result);
        }
    }
}
