/*
 * Rewarded-video backend that talks to the OneSDK Android binding. The constructor subscribes to
 * the static OneSDKBindingHelper.CallbackAction, and CallbackAction routes "VideoAdLoaded" to the
 * availability callback and "VideoAdReward" to the reward handler. OnDestroy must be called to
 * unsubscribe. A reward asks the server to grant diamonds and immediately starts loading the next
 * ad. In the editor, playing an ad fakes a reward instead of calling the binding.
 */
using Dravinix.GameFramework;
using Dravinix.OneSDK;

namespace Dravinix
{
    public class OneSDKAd : DravinixAds
    {

        public static int MaxVideoAdRewardCount = 10;
        /// <summary>
        /// True in the editor for any channel, otherwise only for the four listed channel ids. As a
        /// result, in the editor AdManager sets up this backend whenever ads are visible.
        /// </summary>
        public static bool IsOneSDKAvailable
        {
            get
            {
                if (UnityEngine.Application.isEditor)
                {
                    return true;
                }
                return GameConfig.ChannelId == "oppo" ||
                       GameConfig.ChannelId == "huawei" ||
                       GameConfig.ChannelId == "honor" ||
                       GameConfig.ChannelId == "mi";
            }
        }
        public OneSDKAd(System.Action onRewardVideoAvailabilityChange, System.Action rewardedVideoOnAdRewarded,
            System.Action onRewardedVideoClosed) : base(onRewardVideoAvailabilityChange, rewardedVideoOnAdRewarded,
            onRewardedVideoClosed)
        {
            UnityEngine.Debug.Log("OneSDKAd");
            OneSDKBindingHelper.CallbackAction += CallbackAction;
        }

        private void VideoAdRewardCallback(string adChannel)
        {

            // adChannel becomes the request parameter. The diamond popup and analytics event wait
            // for the server's success reply, but the next ad load below starts at once without
            // waiting.
            Client.Request("ReceiveVideoAdReward", new object[] { adChannel })
                .OnRequestSuccess(
                    (JsonRPCResult t) =>
                    {
                        VelviVo.PageHepler.Workflow_ShowRewardBalance(new System.Collections.Generic.List<RewardContentItem>()
                                { new RewardContentItem($"diamond:{CfgDataCollection.GetMiscCfgData().VideoAdReward}")},
                            null, null);
                        GA.GameAnalysis.GA_VideoAdReward();
                    });
            OneSDKAndroidBinding.LoadRewardVideoAd(null);
        }

        private void VideoAdLoadedCallback(string adChannel)
        {
            UnityEngine.Debug.Log("VideoAdLoadedCallback : " + adChannel);
            // Any loaded event counts as an availability change; listeners re-check
            // IsRewardVideoAvailable.
            RewardVideoAvailabilityChange?.Invoke();
        }

        public override void LoadRewardVideo(string userId, bool needShow = false)
        {
            OneSDKAndroidBinding.LoadRewardVideoAd(null);
        }

        public override void PlayRewardVideo(string userId)
        {
            if (UnityEngine.Application.isEditor)
            {
                // In the editor the SDK is bypassed and a reward is requested directly, as if from
                // channel "oppo".
                VideoAdRewardCallback("oppo");
            }
            else
            {
                OneSDKAndroidBinding.ShowRewardVideoAd(null);
            }
        }

        /// <summary>
        /// Nothing to set up; the constructor has already subscribed to the binding callback.
        /// </summary>
        protected override void Init(string userId)
        {

        }

        public override void SetUserId(string userId)
        {
            // The binding takes a string dictionary, and only the "userId" entry is sent.
            var data = new System.Collections.Generic.Dictionary<string, string>();
            data.Add("userId", userId);
            OneSDKAndroidBinding.SetAdUserId(data);
        }

        public override void OnApplicationPause(bool isPaused)
        {
        }

        public override bool IsRewardVideoAvailable()
        {
            return OneSDKAndroidBinding.IsRewardVideoAdLoaded(null);
        }

        public void OnDestroy()
        {
            OneSDKBindingHelper.CallbackAction -= CallbackAction;
        }

        private void CallbackAction(OneSDKBindingHelper.CallbackData obj)
        {
            // Params[0] is read as the ad channel; actions other than these two are ignored.
            if (obj.Action == "VideoAdLoaded")
            {
                VideoAdLoadedCallback(obj.Params[0]);
            }
            else if (obj.Action == "VideoAdReward")
            {
                VideoAdRewardCallback(obj.Params[0]);
            }
        }
    }
}
