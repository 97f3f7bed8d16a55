/*
 * Compares the game's local server-time clock with a time value fetched from the server, to catch
 * the game clock drifting away from the server's. Update calls Init once a Level2 singleton
 * exists. After that, every 10 seconds of Time.time, and only while no request is outstanding, it
 * starts postCoroutine through checkTimestamp. The first two responses set a baseline offset, and
 * each later response is measured against that baseline. After more than three consecutive
 * same-sign deviations that each grow by over 200, the collected history is sent by RPC, time is
 * paused, a dialog is shown and the game quits. isRequesting is the shared flag that keeps
 * coroutines from overlapping.
 */
using System.Collections;
using System.Collections.Generic;
using Dravinix.MiniJSON;
using UnityEngine;
using UnityEngine.Networking;
using Dravinix;

namespace Dravinix
{
    public class AccCheatDetector : MonoSingletonAC<AccCheatDetector>
    {
        /// <summary>
        /// Set in Init, so Init must run before a check can reach a usable endpoint.
        /// </summary>
        private string timestampUrl;

        private float lastCheckTime;

        private bool isRequesting;

        private double requestTimestamp;

        /// <summary>
        /// Diagnostic entries gathered across checks; the code here only adds or overwrites entries
        /// and never removes them.
        /// </summary>
        private Dictionary<string,object> checkHistory=new Dictionary<string, object>();

        private int initCnt;
        /// <summary>
        /// Baseline offset in milliseconds, averaged from the first two samples.
        /// </summary>
        private double initTimestampDelta;
        /// <summary>
        /// Deviation from the baseline at the previous check; it starts at 0, so the first
        /// comparison always resets the streak.
        /// </summary>
        private double lastRelativeDelta;
        /// <summary>
        /// Length of the current streak of growing, same-sign deviations.
        /// </summary>
        private int continueIncrCnt;
        protected override void Construct()
        {
            
        }

        private bool inited;
        public void Init()
        {
            inited = true;
            // Replace swaps every occurrence of "index" in the server address.
            timestampUrl=ServerConfig.ServerAddress.Replace("index","getTimestamp");
            lastCheckTime = Time.time;
        }
        

        private void Update()
        {        
            if (!inited && MonoSingleton<Level2>.Exist())
            {
                Init();
            }
            // Time.time is scaled game time, so this interval stretches or shrinks with
            // Time.timeScale.
            if (!isRequesting && Time.time - lastCheckTime > 10)
            {
                checkTimestamp();
                lastCheckTime = Time.time;
            }
        }

        private void warnQuitGame()
        {
            TimeEx.PauseTime();
            VelviVo.DialogPage.Show("Tip", "-32005", null, "OK", Utils.QuitGame, false, false);
            // Quitting is also scheduled 5 seconds later, so the game exits even if OK is never
            // pressed.
            MonoSingletonAC<Invoker>.Inst.InvokeDelayRealTime(Utils.QuitGame, 5f);
        }

        private void postCheckHisttory()
        {
            // Sends the whole history, including the d1/d2 baseline samples and the idx_ entries.
            AsyncJsonRPC.Request("EtcLogic:RemoteLog", Json.Serialize(checkHistory));
        }
        
        private void checkTimestamp()
        {
            if (!MonoSingleton<GameEnv>.Exist())
                return;
            StartCoroutine("postCoroutine");
        }

        private IEnumerator postCoroutine()
        {
            isRequesting = true;
            // Sampled from the same clock as respondTimestamp, so their difference is the
            // round-trip time.
            requestTimestamp = MonoSingleton<TimeManager>.Inst.ServerTimestamp_MS;
            UnityWebRequest webRequest=UnityWebRequest.Get(timestampUrl);
            yield return webRequest.SendWebRequest();
            if (webRequest.isNetworkError)
            {
                Debug.Log("isNetworkError");
            }
            else
            {
                Dictionary<string, object> msg = Json.Deserialize(webRequest.downloadHandler.text) as Dictionary<string, object>;
                if (msg != null)
                {
                    object dataObj;
                    Dictionary<string, object> data = msg.TryGetValue("data", out dataObj) ? dataObj as Dictionary<string, object> : null;
                    double respondTimestamp = MonoSingleton<TimeManager>.Inst.ServerTimestamp_MS;
                    double networkCost = respondTimestamp - requestTimestamp;
                    if (data != null)
                    {
                        double realTime = double.Parse(data["t"].ToString());
                        // Estimates the server time at the midpoint of the round trip. Example:
                        // realTime 1000, respondTimestamp 1100 and networkCost 40 give 1000 - 1100
                        // + 20 = -80.
                        double curTimestampDelta = realTime - respondTimestamp + networkCost * 0.5;
                        
                        
                        if (initCnt < 2)
                        {
                            if (initCnt == 0)
                            {
                                initTimestampDelta = curTimestampDelta;
                            }
                            else
                            {
                                // Mean of the two samples only; for example, -80 then -60 gives a
                                // baseline of -70.
                                initTimestampDelta = (curTimestampDelta + initTimestampDelta) * 0.5;
                            }

                            initCnt++;
                            string key = "d" + initCnt;
                            checkHistory[key] = curTimestampDelta;
                        }
                        else
                        {
                            double relativeDelta = curTimestampDelta - initTimestampDelta;
                            var curValue = Mathf.Abs((float)relativeDelta);
                            var lastValue = Mathf.Abs((float)lastRelativeDelta);
                            var diffValue = curValue - lastValue;
                            // A check counts only if it keeps the previous sign and its magnitude
                            // grew by more than 200. Example: 150 then 400 counts, because the
                            // difference is 250. 150 then -400 resets the streak, because the
                            // product is negative.
                            if (lastRelativeDelta * relativeDelta > 0 && diffValue>200)
                            {
                                continueIncrCnt++;
                                // Keys restart at idx_1 on each new streak, so a later streak
                                // overwrites earlier entries.
                                string key= "idx_"+continueIncrCnt;
                                checkHistory[key] = relativeDelta;
                            }
                            else
                            {
                                continueIncrCnt = 0;
                            }
                            lastRelativeDelta = relativeDelta;
                            // Needs four qualifying checks in a row, which at the 10-second
                            // interval takes at least about 40 seconds.
                            if (continueIncrCnt > 3)
                            {
                                checkHistory["incrCnt"] = continueIncrCnt;
                                checkHistory["realTime"] = realTime;
                                checkHistory["gameTime"] = respondTimestamp;
                                checkHistory["netCost"]=networkCost;
                                checkHistory["standardDelta"]=initTimestampDelta;
                                postCheckHisttory();
                                warnQuitGame();
                            }
                        }
                    }
                }
            }

            // Cleared after the response is handled, so Update can schedule the next check.
            isRequesting = false;
        }

        protected override void Release()
        {
            
        }

    }
}
