/*
 * Wraps the Tapjoy SDK as a PointWallAd. Awake subscribes to the SDK's static events and reads the
 * settings. Start connects with the SDK key, and a successful connection creates the placement and
 * requests its first content. PlayAd, IsAdAvailable and RequestAd each check the connection and
 * the placement first, so until the connect callback has run they do nothing or return false. Both
 * the content-ready and dismiss events raise OnAdAvailabilityChange, so listeners can query
 * IsAdAvailable again.
 */
using System;
using TapjoyUnity;
using UnityEngine;

namespace Dravinix
{
    /// <summary>
    /// 激励视屏广告 https://dev.tapjoy.com/home/getting-started/add-the-sdk-to-your-app/#in-game-ad-with-a-custom-reward-button
    /// </summary>
    public sealed class TapjoyAd : PointWallAd
    {
        /// <summary>
        /// Read once in Awake; Start and every handler dereference it, which relies on Unity
        /// running Awake before Start.
        /// </summary>
        private TapjoyParam _tapjoyParam;

        /// <summary>
        /// Stays null until HandleConnectSuccess runs, which is why each public method checks it
        /// for null.
        /// </summary>
        private TJPlacement _placement;

        private void Awake()
        {
            // Set a Connect Success delegate that will fire when the user is successfully
            // connected to the Tapjoy servers.
            Tapjoy.OnConnectSuccess += HandleConnectSuccess;

            // Set a Connect Failure delegate that will fire when the user is not
            // connected to the Tapjoy servers.
            Tapjoy.OnConnectFailure += HandleConnectFailure;

            // These events are static on TJPlacement, so the handlers below fire for any
            // placement's events, not only _placement's.
            TJPlacement.OnContentReady += HandlePlacementContentReady;
            TJPlacement.OnContentDismiss += HandlePlacementDismiss;

            // Set a Placement Request Failure that will fire when the user fails to load
            // an ad for a placement.
            TJPlacement.OnRequestFailure += OnRequestFailure;

            // Keeps this object, and with it the static event subscriptions, alive across scene
            // loads until OnDestroy removes them.
            DontDestroyOnLoad(gameObject);

            _tapjoyParam = AdParams.GetParams().TapjoyParam;
        }

        private void Start()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                // Runs on Android only, before any other Tapjoy call is made.
                TapjoyUnity.Internal.ApiBindingAndroid.Install();
            }
            Tapjoy.SetDebugEnabled(_tapjoyParam.EnableLog);
            Tapjoy.Connect(_tapjoyParam.SdkKey);
        }

        private void HandleConnectSuccess()
        {
            Debug.Log("Connect Success");

            // Set the User ID so we can use it to improve personalized ads.
            Tapjoy.SetUserID(UserId);
            Tapjoy.SetCurrencyMultiplier(_tapjoyParam.Multiplier);

            _placement = TJPlacement.CreatePlacement(_tapjoyParam.PlacementId);
            // Starts the first load; later loads go through RequestAd.
            _placement.RequestContent();
        }

        public override void PlayAd()
        {
            if (Tapjoy.IsConnected)
            {
                if (_placement != null)
                {
                    if (_placement.IsContentReady())
                    {
                        // The user ID and multiplier are set again right before ShowContent, as
                        // well as at connect time.
                        Tapjoy.SetUserID(UserId);
                        Tapjoy.SetCurrencyMultiplier(_tapjoyParam.Multiplier);
                        _placement.ShowContent();
                    }
                    else
                    {
                        if (_tapjoyParam.EnableLog)
                        {
                            Debug.LogError("placement is not ready");
                        }
                    }
                }
                else if (_tapjoyParam.EnableLog)
                {
                    Debug.LogError("placement is null");
                }
            }
            else if (_tapjoyParam.EnableLog)
            {
                Debug.LogError("not connected");
            }
        }

        public override bool IsAdAvailable()
        {
            if (!Tapjoy.IsConnected)
            {
                return false;
            }
            // Yields false in three cases: not connected, no placement yet, or the placement
            // reports no ready content.
            return _placement == null ? false : _placement.IsContentReady();
        }

        public override void RequestAd()
        {
            // Before connecting, this call silently does nothing and logs nothing.
            if (Tapjoy.IsConnected && _placement != null)
            {
                _placement.RequestContent();
            }
        }

        private void HandleConnectFailure()
        {
            if (_tapjoyParam.EnableLog)
            {
                Debug.Log("Connect failure");
            }
        }

        private void OnRequestFailure(TJPlacement placement, string error)
        {
            if (_tapjoyParam.EnableLog)
            {
                Debug.Log("OnRequestFailure : " + placement.GetName() + " " + error);
            }
        }


        private void HandlePlacementContentReady(TJPlacement tjPlacement)
        {
            if (_tapjoyParam.EnableLog)
            {
                Debug.LogFormat("HandlePlacementContentReady {0} IsContentReady : {1}", tjPlacement.GetName(),
                    tjPlacement.IsContentReady());
            }

            // The dismiss handler raises this same event, so listeners re-check availability both
            // when content arrives and after it closes.
            if (OnAdAvailabilityChange != null)
            {
                OnAdAvailabilityChange.Invoke();
            }
        }

        private void HandlePlacementDismiss(TJPlacement tjPlacement)
        {
            if (_tapjoyParam.EnableLog)
            {
                Debug.LogFormat("HandlePlacementDismiss: {0} IsContentReady : {1}", tjPlacement.GetName(),
                    tjPlacement.IsContentReady());
            }

            if (OnAdAvailabilityChange != null)
            {
                OnAdAvailabilityChange.Invoke();
            }
        }


        /// <summary>
        /// The events are static, so the SDK would keep calling this destroyed object unless each
        /// handler added in Awake is removed here.
        /// </summary>
        private void OnDestroy()
        {
            // Remove the Connect Success Delegate.
            Tapjoy.OnConnectSuccess -= HandleConnectSuccess;

            // Remove the Connect Failure Delegate.
            Tapjoy.OnConnectFailure -= HandleConnectFailure;

            TJPlacement.OnContentReady -= HandlePlacementContentReady;
            TJPlacement.OnContentDismiss -= HandlePlacementDismiss;

            // Remove the Placement Request Failure Delegate.
            TJPlacement.OnRequestFailure -= OnRequestFailure;
        }
    }
}
