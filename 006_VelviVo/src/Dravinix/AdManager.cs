/*
 * Picks one rewarded-video ad backend for the current channel and platform and puts a small facade
 * over it. When the misc config makes free diamonds visible, Start makes sure a persistent "Ad"
 * object exists, builds a DravinixAds implementation and attaches Tapjoy components. Each backend
 * gets the same three callbacks. Availability changes go to the public
 * RewardVideoAdAvailabilityChange action, a granted reward goes to OnRewardSuccess, and the third
 * callback asks the server to refresh the user profile. The request, play, availability, user-id
 * and pause calls all go through the nullable _dravinixAds field, so they do nothing when no
 * backend was built.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Dravinix.GameFramework;

namespace Dravinix
{
    public class AdManager : MonoSingletonAC<AdManager>
    {
        /// <summary>
        /// Server id that the Android IronSource setup last ran against. It is static, so it
        /// outlives any single AdManager instance. Empty means no setup has run yet, which lets the
        /// first init skip the extra LevelPlay.Init call.
        /// </summary>
        private static string RustoreInitedServer = "";
        
        void Start()
        {
            if (CfgDataCollection.GetMiscCfgData().FreeDiamondVisible)
            {
                // Reuses an existing "Ad" object if the scene has one. Otherwise it creates one
                // that is kept across scene loads, so the TapjoyAd component added below persists.
                GameObject _GoAdRoot = GameObject.Find("Ad");
                if (null == _GoAdRoot)
                {
                    _GoAdRoot = new GameObject("Ad");
                    GameObject.DontDestroyOnLoad(_GoAdRoot);
                }

                // OneSDK is set up first. An IronSource or Pangolin branch that follows replaces
                // _dravinixAds, so the last init wins.
                if (OneSDKAd.IsOneSDKAvailable)
                {
                    InitOneSDKAd();
                }
                // Apple channels take IronSource whatever the metadata says. Elsewhere a non-empty
                // IronSource_Key picks IronSource, then a non-empty Pangolin_AppId picks Pangolin.
                // With neither key, _dravinixAds stays as OneSDK set it, or null.
                if (GameConfigExtensions.IsAppleChannel())
                {
                    InitIronSource();
                }
                else if (!string.IsNullOrEmpty(Android.GetMetaData("IronSource_Key")))
                {
                    InitIronSource();
                }
                else if (!string.IsNullOrEmpty(Android.GetMetaData("Pangolin_AppId")))
                {
                    InitPangolin();
                }


                // The lookup by name means a later Start reuses the existing "TapjoyUnity" object
                // instead of creating a second one.
                var go = GameObject.Find("TapjoyUnity");
                if (go == null)
                {
                    go = new GameObject("TapjoyUnity");
                    go.AddComponent<DontDestroy>();
                }
                go.GetOrAddComponent<TapjoyUnity.Internal.TapjoyComponent>();
                _GoAdRoot.GetOrAddComponent<TapjoyAd>();
            }

            // Runs even when ads are hidden; with no backend the call only logs.
            SetUserId(UserId);
        }

        
        

        /// <summary>
        /// Carries no arguments, so subscribers read IsRewardVideoAdAvailable to learn the new
        /// state.
        /// </summary>
        public System.Action RewardVideoAdAvailabilityChange;

        /// <summary>
        /// Active ad backend. It is null when ads are hidden or no channel matched, and it is
        /// assigned only by the Init methods that Start calls.
        /// </summary>
        private DravinixAds _dravinixAds;

        /// <summary>
        /// Composite id of user and channel joined by a colon; for example user 123 on channel mi
        /// gives "123:mi".
        /// </summary>
        string UserId {
            get {
                return Identifys.UserId + ":" + GameConfig.ChannelId;
            }
        }
        
        public bool IsRewardVideoAdAvailable()
        {
            // Reports false when no backend exists.
            return _dravinixAds?.IsRewardVideoAvailable() ?? false;
        }

        public void RequestRewardVideoAd()
        {
            _dravinixAds?.LoadRewardVideo(UserId);
        }

        public void PlayRewardVideo()
        {
            _dravinixAds?.PlayRewardVideo(UserId);
        }

        private void InitPangolin()
        {
            // On Android the Pangolin ids come from metadata with every "Pangolin_" substring
            // removed, so "Pangolin_5001" becomes "5001".
            if (Application.platform == RuntimePlatform.Android)
            {
                _dravinixAds = new DravinixPangolinAdImpl(
                    Android.GetMetaData("Pangolin_AppId").Replace("Pangolin_", ""),
                    Android.GetMetaData("Pangolin_AppName").Replace("Pangolin_", ""),
                    Android.GetMetaData("Pangolin_MediaId").Replace("Pangolin_", ""),
                    UserId,
                    OnRewardVideoAdAvailabilityChange,
                    OnRewardSuccess,
                    UpdateUserProfile
                );
                return;
            }
            // Other platforms need a PangolinSetting asset named "PangolinSetting" under
            // Resources.
            PangolinSetting setting = Resources.Load<PangolinSetting>("PangolinSetting");
            _dravinixAds = new DravinixPangolinAdImpl(
                setting.AppId,
                setting.AppName,
                setting.MediaId,
                UserId,
                OnRewardVideoAdAvailabilityChange,
                OnRewardSuccess,
                UpdateUserProfile
            );
        }

        /// <summary>
        /// Called by the backend when a video grants its reward. On Downjoy channels the server is
        /// asked to grant the reward, and once it answers, the reward popup shows the configured
        /// VideoAdReward diamond amount. Every channel then requests a profile refresh and logs an
        /// analytics event without waiting.
        /// </summary>
        private void OnRewardSuccess()
        {
            if (GameConfigExtensions.IsDownjoyChannel())
            {
                Client.Request("ReceiveVideoAdReward", new object[] { GameConfig.ChannelId })
                    .OnRequestSuccess(
                        (JsonRPCResult t) =>
                        {
                            VelviVo.PageHepler.Workflow_ShowRewardBalance(new List<RewardContentItem>()
                                    { new RewardContentItem($"diamond:{CfgDataCollection.GetMiscCfgData().VideoAdReward}")},
                                    null, null);
                            GA.GameAnalysis.GA_VideoAdReward();
                        });
            }
            UpdateUserProfile();
            GA.GameAnalysis.GA_VideoAdReward();
        }

        private void InitIronSource()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                var userId = Identifys.UserId + ":" + GameConfig.ChannelId;
                string key = Android.GetMetaData("IronSource_Key");
                
                // 自瑞典服 切到 其他服时 需执行 IronSource.Agent.init(key, UserId);
                if (GameConfigExtensions.IsRustoreChannel() && ServerConfig.ServerUrl.Id != "RussiaServer")
                {
                    // Rustore builds connected to any server other than RussiaServer use this
                    // fixed key instead of the metadata key.
                    key = "YOUR_IRONSOURCE_APP_KEY";
                }

                _dravinixAds = new IronSourceAdImpl(key,
                    userId,
                    OnRewardVideoAdAvailabilityChange,
                    OnRewardSuccess,
                    UpdateUserProfile);

                // 如果两次不同服的话就需要执行 IronSource.Agent.init(key, UserId);
                if (GameConfigExtensions.IsRustoreChannel() && RustoreInitedServer != ServerConfig.ServerUrl.Id && !string.IsNullOrEmpty(RustoreInitedServer))
                {
                    // Runs only when a Rustore build has already initialised against a different
                    // server. With RustoreInitedServer empty, the first init skips this.
                    com.unity3d.mediation.LevelPlayAdFormat[] legacyAdFormats = { com.unity3d.mediation.LevelPlayAdFormat.REWARDED };
                    com.unity3d.mediation.LevelPlay.Init(key, UserId, legacyAdFormats);
                }

                // Recorded after the check so that the next InitIronSource compares against this
                // server.
                RustoreInitedServer = ServerConfig.ServerUrl.Id;
                return;
            }
            // Non-Android platforms take the China or Global key from the IronSourceSetting
            // resource, depending on region.
            IronSourceSetting setting = Resources.Load<IronSourceSetting>("IronSourceSetting");
            _dravinixAds = new IronSourceAdImpl(
                GameConfigExtensions.IsChinaRegion() ? setting.IronSourceKey_China : setting.IronSourceKey_Global,
                UserId,
                OnRewardVideoAdAvailabilityChange,
                OnRewardSuccess,
                UpdateUserProfile);
        }
        /// <summary>
        /// OneSDK takes no key or user id here; its user id is pushed later through SetUserId.
        /// </summary>
        void InitOneSDKAd()
        {
            _dravinixAds = new OneSDKAd(OnRewardVideoAdAvailabilityChange, OnRewardSuccess, UpdateUserProfile);
        }

        /// <summary>
        /// Lets the availability event be fired by hand at runtime, without any ad SDK responding.
        /// </summary>
        [InspectorButton(InspectorDiplayMode.Runtime)]
        public void TestRewardVideoAdAvailabilityChange()
        {
            OnRewardVideoAdAvailabilityChange();
        }

        public void SetUserId(string userId)
        {
            Debug.Log(" SetUserId -> " + userId + " ");
            _dravinixAds?.SetUserId(userId);
        }

        private void OnRewardVideoAdAvailabilityChange()
        {
            RewardVideoAdAvailabilityChange?.Invoke();
        }

        /// <summary>
        /// Passed to every backend as its third callback and also called after each reward; it
        /// sends an empty parameter list.
        /// </summary>
        private void UpdateUserProfile()
        {
            AsyncJsonRPC.Request("UpdateUserProfile", new object[] { });
        }

        void OnApplicationPause(bool isPaused)
        {
            _dravinixAds?.OnApplicationPause(isPaused);
        }

        protected override void Construct()
        {
        }

        /// <summary>
        /// OneSDKAd is the only backend torn down here. It unsubscribes from the static
        /// OneSDKBindingHelper event, which would otherwise keep calling into the released backend.
        /// </summary>
        protected override void Release()
        {
            if ( _dravinixAds is OneSDKAd OneSDKAdImpl )
            {
                OneSDKAdImpl.OnDestroy();
            }
        }
    }
}
