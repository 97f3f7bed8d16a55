// The game's own rewarded-video ad glue (own code written from AdManager and OneSDKAd): the common base and the Pangolin and
// IronSource adapters. No ad network answers here, so the adapters behave as a device with no ad to show.
using System;
using UnityEngine;

namespace Dravinix
{
    public abstract class DravinixAds
    {
        protected readonly Action RewardVideoAvailabilityChange;
        protected readonly Action RewardedVideoOnAdRewarded;
        protected readonly Action OnRewardedVideoClosed;

        protected DravinixAds(Action onRewardVideoAvailabilityChange, Action rewardedVideoOnAdRewarded, Action onRewardedVideoClosed)
        {
            RewardVideoAvailabilityChange = onRewardVideoAvailabilityChange;
            RewardedVideoOnAdRewarded = rewardedVideoOnAdRewarded;
            OnRewardedVideoClosed = onRewardedVideoClosed;
        }

        protected abstract void Init(string userId);
        public abstract void LoadRewardVideo(string userId, bool needShow = false);
        public abstract void PlayRewardVideo(string userId);
        public abstract void SetUserId(string userId);
        public abstract void OnApplicationPause(bool isPaused);
        public abstract bool IsRewardVideoAvailable();
    }

    /// <summary>An ad network adapter whose network has no ad loaded: nothing is ever available, playing closes at once.</summary>
    public abstract class NoFillAds : DravinixAds
    {
        protected string UserId;

        protected NoFillAds(string userId, Action availabilityChange, Action rewarded, Action closed) : base(availabilityChange, rewarded, closed)
        {
            Init(userId);
        }

        protected override void Init(string userId) { UserId = userId; }
        public override void LoadRewardVideo(string userId, bool needShow = false) { UserId = userId; RewardVideoAvailabilityChange?.Invoke(); }
        public override void PlayRewardVideo(string userId)
        {
            Debug.Log(GetType().Name + ": no rewarded video to show");
            OnRewardedVideoClosed?.Invoke();
        }
        public override void SetUserId(string userId) { UserId = userId; }
        public override void OnApplicationPause(bool isPaused) { }
        public override bool IsRewardVideoAvailable() => false;
    }

    public class DravinixPangolinAdImpl : NoFillAds
    {
        public readonly string AppId, AppName, MediaId;

        public DravinixPangolinAdImpl(string appId, string appName, string mediaId, string userId,
            Action onRewardVideoAvailabilityChange, Action rewardedVideoOnAdRewarded, Action onRewardedVideoClosed)
            : base(userId, onRewardVideoAvailabilityChange, rewardedVideoOnAdRewarded, onRewardedVideoClosed)
        {
            AppId = appId;
            AppName = appName;
            MediaId = mediaId;
        }
    }

    public class IronSourceAdImpl : NoFillAds
    {
        public readonly string AppKey;

        public IronSourceAdImpl(string appKey, string userId,
            Action onRewardVideoAvailabilityChange, Action rewardedVideoOnAdRewarded, Action onRewardedVideoClosed)
            : base(userId, onRewardVideoAvailabilityChange, rewardedVideoOnAdRewarded, onRewardedVideoClosed)
        {
            AppKey = appKey;
        }
    }

    /// <summary>Pangolin ids of the build (a Resources asset off Android).</summary>
    public class PangolinSetting : ScriptableObject
    {
        public string AppId;
        public string AppName;
        public string MediaId;
    }

    /// <summary>IronSource app keys of the build (a Resources asset off Android).</summary>
    public class IronSourceSetting : ScriptableObject
    {
        public string IronSourceKey_China;
        public string IronSourceKey_Global;
    }
}
