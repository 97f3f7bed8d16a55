/*
 * Connects asynchronous calls to a native SDK with the JSON replies that come back as strings.
 * CallAsync takes a fresh call index, stores a completion source under it, and then hands the
 * index to the caller's delegate. OnResult later looks that index up in the shared dictionary and
 * completes the awaiting task. If the call is cancelled or times out first, the entry is removed
 * and the task fails instead. Replies with index -1, and all OnCallback payloads, go to static
 * handlers rather than to any pending call.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;
using UnityEngine;
using UnityEngine.Scripting;

namespace Dravinix.OneSDK
{
    public class OneSDKBindingHelper : MonoBehaviour
    {
        public static int TimeoutMilliseconds { get; set; } = 60000;

        /// <summary>
        /// Equal to the names of the OnResult and OnCallback handler methods below.
        /// </summary>
        public static string ResultMethodName => "OnResult";

        public static string CallbackMethodName => "OnCallback";


        public static event Action<OneSDKResult> OnTransactionUpdate;

        public static Action<CallbackData> CallbackAction;
        
        /// <summary>
        /// Preserve keeps this type and its empty constructor when code is stripped, so Json.NET
        /// can still build it by reflection.
        /// </summary>
        [Preserve]
        class CallbackResult
        {
            [JsonProperty("i")]
            public int CallIndex { get; set; }

            [JsonProperty("result")]
            public OneSDKResult Result { get; set; }

            [Preserve]
            public CallbackResult()
            {
            }
        }
        [Preserve]
        public class CallbackData
        {
            [JsonProperty("action")]
            public string Action { get; set; }

            [JsonProperty("params")]
            public List<string> Params { get; set; }

            [Preserve]
            public CallbackData()
            {
            }
        }



        private void Awake() {
            // Keeps the helper alive across scene loads, so replies still find it.
            DontDestroyOnLoad(gameObject);
        }

        public static OneSDKBindingHelper CreateInst()
        {
            Debug.Log("OneSDKBindingHelper CreateInst");
            // The tick count in the name makes each created object's name distinct from earlier
            // ones.
            var gameObject = new GameObject($"OneSDKBindingHelper_{DateTime.Now.Ticks}");
            var component = gameObject.AddComponent<OneSDKBindingHelper>();

            return component;
        }

        internal void OnResult(string jsonResult)
        {
            Log.Debug("OneSDKBinding OnResult: {JsonResult}", jsonResult);
            var callbackResult = JsonConvert.DeserializeObject<CallbackResult>(jsonResult);
            Log.Debug("callbackResult : {@Result}", callbackResult);
            int callIndex = callbackResult.CallIndex;

            // TryRemove means a reply that arrives after a timeout or cancellation finds no entry
            // and is not delivered twice.
            if (_requestToResponses.TryRemove(callIndex, out var taskCompletionSource))
            {
                taskCompletionSource.TrySetResult(callbackResult.Result);
            }
            else
            {
                // Index -1 is never waiting in the dictionary, so replies with it are treated as
                // unsolicited transaction updates.
                if (callIndex == -1)
                {
                    OnTransactionUpdate?.Invoke(callbackResult.Result);
                }
                else 
                {
                    if (Debug.isDebugBuild)
                    {
                        Log.Error("No CallIndex for {CallIndex}", callIndex);
                    }
                    else
                    {
                        Log.Warning("No CallIndex for {CallIndex}", callIndex);
                    }
                }
            }
        }

        void OnCallback(string jsonResult)
        {
            Log.Debug("OneSDKBinding OnCallback: {JsonResult}", jsonResult);
            var callbackData = JsonConvert.DeserializeObject<CallbackData>(jsonResult);
            Log.Debug("callbackData : {@Result}", callbackData);
            CallbackAction?.Invoke(callbackData);
        }




        private readonly ConcurrentDictionary<int, UniTaskCompletionSource<OneSDKResult>> _requestToResponses = new ConcurrentDictionary<int, UniTaskCompletionSource<OneSDKResult>>();

        private int _callIndex = 0;


        
        private UniTaskCompletionSource<OneSDKResult> GetTaskCompletionSource(out int i)
        {
            // With _callIndex starting at 0, the first index is 1, then 2, and so on.
            i = GetCallIndex();
            Log.Debug("GetCallIndex: {CallIndex}", i);

            var taskCompletionSource = new UniTaskCompletionSource<OneSDKResult>();
            // Returns null if the index is already in the dictionary, and CallAsync then throws.
            return _requestToResponses.TryAdd(i, taskCompletionSource) ? taskCompletionSource : null;
        }

        private bool Remove(int callIndex)
        {
            return _requestToResponses.TryRemove(callIndex, out _);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private int GetCallIndex()
        {
            // When the counter is at int.MaxValue, it is first reset to int.MinValue, so the
            // increment gives int.MinValue + 1 instead of overflowing.
            Interlocked.CompareExchange(ref _callIndex, int.MinValue, int.MaxValue);
            return Interlocked.Increment(ref _callIndex);
        }

        
        public async UniTask<OneSDKResult> CallAsync(Action<int> callMethod, int timeoutMilliseconds = 0, CancellationTokenSource cancellationTokenSource = null)
        {
            // The entry is stored before callMethod runs, so a reply that comes back at once still
            // finds it.
            var tcs = GetTaskCompletionSource(out int callIndex);
            if (tcs == null)
            {
                throw new Exception("获取CallIndex失败");
            }

            callMethod(callIndex);

            var cancellationToken = cancellationTokenSource?.Token ?? CancellationToken.None;
            CancellationTokenRegistration ctr = default;
            bool hasRegistration = false;
            if (cancellationToken.CanBeCanceled)
            {
                // On cancellation the entry is removed and the awaiting task fails with
                // OperationCanceledException.
                ctr = cancellationToken.Register(() => 
                {
                    Log.Debug("CallAsync canceled, callIndex: {CallIndex}", callIndex);
                    Remove(callIndex);
                    tcs.TrySetException(new OperationCanceledException(cancellationToken));
                    return;
                });
                hasRegistration = true;
            }


            try
            {
                // A timeout of 0 means the static default, for example 60000 ms. A negative
                // timeout means int.MaxValue ms, which is about 24.8 days.
                if (timeoutMilliseconds == 0)
                {
                    timeoutMilliseconds = TimeoutMilliseconds;
                }
                else if (timeoutMilliseconds < 0)
                {
                    timeoutMilliseconds = int.MaxValue;
                }

                var timeoutTask = UniTask.Delay(timeoutMilliseconds);
                var (complete, _) = await UniTask.WhenAny(tcs.Task, timeoutTask);
                // complete is false when the delay finished first. The pending task is then failed
                // with a TimeoutException, which the await below throws.
                if (!complete)
                {
                    Remove(callIndex);
                    tcs.TrySetException(new TimeoutException($"OenSDKCallAsync[{callIndex}]超时"));
                }

                var result = await tcs.Task;

                // Continuations may run off Unity's main thread, so the method switches back
                // before it returns the result.
                await UniTask.SwitchToMainThread();

                return result;
            }
            finally
            {
                // Disposing the registration stops a later cancellation from running the callback
                // after the call has finished.
                if (hasRegistration)
                {
                    ctr.Dispose();
                }
            }
        }
    }
}
