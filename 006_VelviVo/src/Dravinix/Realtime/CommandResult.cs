// The game's own answer of a realtime-server command: code (0 = success), message and the reply's keys (own code written from its callers).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dravinix.Realtime
{
    public class CommandResult : Dictionary<string, object>
    {
        public int Code;
        public string Msg;

        public CommandResult(int code, string msg)
        {
            Code = code;
            Msg = msg;
        }

        public bool Success => Code == 0;
        public string ErrorMsg => Msg;
        // The reply's text as the server sent it.
        public string RawData;

        // A missing key reads as null (callers test "result[key] is ..." on replies that may lack it).
        public new object this[string key]
        {
            get { return key != null && TryGetValue(key, out var v) ? v : null; }
            set { base[key] = value; }
        }

        public override string ToString() => $"Code:{Code}, Msg:{Msg}, Keys:{string.Join(",", Keys)}";
    }

    public static class CommandResultExtensions
    {
        // Runs the continuation once the command has finished, only when it succeeded.
        public static async void OnCommandSuccess(this Task<CommandResult> task, Action<CommandResult> continuation)
        {
            var result = await task;
            if (result != null && result.Success) continuation(result);
        }
    }
}
