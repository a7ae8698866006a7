// Stand-in for the Google Mobile Ads (AdMob) plugin: no ad server is asked. A load succeeds when
// the ad unit id is set and fails with a message when it is empty; Show plays a loaded ad at once,
// and once shown an ad is not loaded again until the next load.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) => Debug.Log("MobileAds: initialised with " + appId);
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition { Top, Bottom }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    // What the banner, the interstitial and the rewarded video share: their events, load and play.
    public abstract class AdBase
    {
        bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public bool IsLoaded() => loaded;

        protected void Load(string adUnitId)
        {
            loaded = !string.IsNullOrEmpty(adUnitId);
            Debug.Log(GetType().Name + (loaded ? ": loaded " + adUnitId : ": failed to load"));
            if (loaded)
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            else
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No ad unit id" });
        }

        protected bool Open()
        {
            if (!loaded)
                return false;
            loaded = false;
            Debug.Log(GetType().Name + ": showing");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            return true;
        }

        protected void Close() => OnAdClosed?.Invoke(this, EventArgs.Empty);
    }

    public class BannerView : AdBase
    {
        readonly string adUnitId;
        AdPosition position;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
            this.position = position;
        }

        // A loaded banner shows at its position.
        public void LoadAd(AdRequest request)
        {
            Load(adUnitId);
            if (IsLoaded())
                Show();
        }

        public void Show() => Debug.Log("BannerView: shown at " + position);

        public void Hide() => Debug.Log("BannerView: hidden");

        public void Destroy() => Debug.Log("BannerView: destroyed");

        public void SetPosition(AdPosition adPosition)
        {
            position = adPosition;
            Debug.Log("BannerView: placed at " + position);
        }
    }

    public class InterstitialAd : AdBase
    {
        readonly string adUnitId;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request) => Load(adUnitId);

        // Opens and closes.
        public void Show()
        {
            if (Open())
                Close();
        }

        public void Destroy() => Debug.Log("InterstitialAd: destroyed");
    }

    public class RewardBasedVideoAd : AdBase
    {
        internal static RewardBasedVideoAd instance;

        public static RewardBasedVideoAd Instance => instance ??= new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId) => Load(adUnitId);

        // Opens, starts, rewards and closes.
        public void Show()
        {
            if (!Open())
                return;
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            OnAdRewarded?.Invoke(this, new Reward { Type = "coins", Amount = 1 });
            Close();
        }
    }
}
