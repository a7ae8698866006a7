/*
 * Runs the example scene and checks the ad manager through the console lines its scripts print and
 * the coin total in PlayerPrefs. Each test starts the scene, then drives it with taps or with
 * direct calls on the singleton manager. Assertions that compare whole arrays from Lines also fix
 * the order in which lines are printed. Count counts every occurrence of a phrase anywhere in the
 * log, so a phrase inside a longer line is counted too.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class AdsTests : SceneTest
{
    /// <summary>
    /// Printed once for each interstitial load, so counting it tracks the loads at start-up and
    /// each reload after a close.
    /// </summary>
    const string TestInterstitial = "InterstitialAd: loaded ca-app-pub-3940256099942544/1033173712";

    [Fact]
    public void StartUpParentsTheManagerAndInitialisesEachNetworkInOrder()
    {
        Start();
        var manager = Manager;
        var holder = GameObject.Find("AdsManagerHolder");
        Assert.Same(Scene("AdsManager"), manager.gameObject);
        Assert.Same(holder.transform, manager.transform.parent);
        // Lines("") returns every log line, because every string starts with the empty string. The
        // filter then keeps only initialise and load lines, and their order is part of the check.
        Assert.Equal(new[] { "MobileAds: initialised with ca-app-pub-3940256099942544~3347511713", TestInterstitial, TestInterstitial,
            "RewardBasedVideoAd: loaded ca-app-pub-3940256099942544/5224354917", "Unity Ads: initialised with 33675 in test mode" },
            Array.FindAll(Lines(""), l => l.Contains(": initialised") || l.Contains(": loaded")));
        Assert.Equal("rewardedVideo", manager.ClsUnity.RewardedZone);

        // The scene's second load puts another manager under the holder, and it is destroyed.
        Tap("LoadScene");
        // One child under the holder after the second load shows that the duplicate manager was
        // destroyed and not kept beside the first.
        Assert.Equal(1, holder.transform.childCount);
        Assert.Same(manager, Manager);
    }

    [Fact]
    public void InstanceReusesAnObjectNamedAfterTheTypeAndForgetsItOnQuit()
    {
        // Host.Reset leaves no manager in the scene, so Instance can adopt the object named after
        // the type that is created just before it.
        Host.Reset();
        var named = new GameObject("AdsManager");
        var created = Manager;
        Assert.Same(named, created.gameObject);

        // After the quit and with the old object inactive, Instance hands out a different manager,
        // so the old reference was dropped.
        Application.Quit();
        created.gameObject.SetActive(false);
        Assert.NotSame(created, Manager);
    }

    [Fact]
    public void BannerShowsAtTopOrBottomHidesAndIsBuiltAgainAfterDestroy()
    {
        Start();
        Tap("BannerTop", "BannerBottom", "BannerHide", "BannerDestroy", "BannerTop");
        // BannerBottom prints "shown at Top" before "placed at Bottom". BannerDestroy prints
        // "destroyed" twice. The final BannerTop loads the banner again from scratch.
        Assert.Equal(new[] {
            "BannerView: loaded ca-app-pub-3940256099942544/6300978111", "BannerView: shown at Top", "BannerView: placed at Top",
            "BannerView: shown at Top", "BannerView: placed at Bottom", "BannerView: hidden", "BannerView: destroyed",
            "BannerView: destroyed", "BannerView: loaded ca-app-pub-3940256099942544/6300978111", "BannerView: shown at Top", "BannerView: placed at Top" },
            Lines("BannerView:"));
    }

    [Fact]
    public void InterstitialIsLoadedAgainWhenItCloses()
    {
        Start();
        Tap("Interstitial", "Interstitial");
        Assert.Equal(2, Count("InterstitialAd: showing"));
        // 4 loads are the 2 at start-up plus one reload after each of the 2 closes.
        Assert.Equal(4, Count(TestInterstitial));
    }

    [Fact]
    public void SplashInterstitialIsLoadedAgainWhenItCloses()
    {
        Start();
        // With only Admob listed, both taps show the Admob interstitial that the count below looks
        // for.
        Get<AdHandler>("InterstitialSplash").IncludedAdNetworks = new List<AdNetworks> { AdNetworks.Admob };
        Tap("InterstitialSplash", "InterstitialSplash");
        Assert.Equal(2, Count("InterstitialAd: showing"));
    }

    [Fact]
    public void ShowCallsTakeTheFirstReadyNetworkOfTheListOrTheManagersOwn()
    {
        Start();
        Manager.FncShowInterstitial(new List<AdNetworks> { AdNetworks.Unity, AdNetworks.Admob });
        Manager.FncShowInterstitialSplash(new List<AdNetworks> { AdNetworks.Unity });
        // Unity comes first in both lists and is ready, so both calls print its default-placement
        // line.
        Assert.Equal(2, Count("Unity Ads: showing the default placement"));
        Manager.FncShowInterstitial(new List<AdNetworks>());
        Manager.FncShowRewarded(null);
        // An empty list and a null list both fall back to the manager's own networks, which show
        // the Admob interstitial and rewarded video once each.
        Assert.Equal(1, Count("InterstitialAd: showing"));
        Assert.Equal(1, Count("RewardBasedVideoAd: showing"));
    }

    [Fact]
    public void WithNoAdReadyNothingShowsTheRewardedButtonHidesAndOnlyAnAskedForVideoReportsFailedOrSkipped()
    {
        // Launch does not run the loop, so these settings are in place before the start-up work
        // runs.
        Launch();
        Manager.ClsAdmob.IsTest = false;
        Manager.IncludedAdNetworks = new List<AdNetworks> { AdNetworks.Admob };
        Host.RunUntilIdle();
        Assert.Empty(Lines("Reward result"));

        Tap("Interstitial", "InterstitialSplash", "ShowRewarded", "UnityAd");
        Manager.FncShowInterstitial(new List<AdNetworks> { AdNetworks.Unity });
        // No show call printed anything, whether it came from a tap or from a direct call.
        Assert.Equal(0, Count("showing"));
        Assert.False(Scene("Rewarded").activeSelf);

        // A video is asked for; the plugin closes one without a reward, and its reload fails.
        Manager.FncShowRewarded(null);
        Manager.HandleRewardBasedVideoClosed(null, EventArgs.Empty);
        Assert.Equal(new[] { "Reward result: Failed", "Reward result: Skipped" }, Lines("Reward result"));
        // The coins are still the 30000 first-launch gift, so neither Failed nor Skipped paid
        // anything.
        Assert.Equal(30000, Coins);
    }

    [Fact]
    public void RewardedVideoReportsFinishedOncePays500AndIsLoadedAgain()
    {
        Start();
        Tap("ShowRewarded", "Rewarded");
        Assert.Equal(new[] { "Reward result: Finished" }, Lines("Reward result"));
        // 30000 from the first launch plus 500 for the one finished video.
        Assert.Equal(30500, Coins);
        // The second load is the reload after the video closed.
        Assert.Equal(2, Count("RewardBasedVideoAd: loaded"));
    }

    [Fact]
    public void UnityPlacementsPassTheirResultOnAndPay()
    {
        Start();
        Tap("UnityAd", "UnityRewarded");
        Assert.Equal(new[] { "Unity Ads: showing the default placement", "Unity Ads: showing rewardedVideo" }, Lines("Unity Ads: showing"));
        Assert.Equal(2, Count("Reward result: Finished"));
        // Each of the two finished Unity placements pays 500, so 30000 + 2 × 500 = 31000.
        Assert.Equal(31000, Coins);
    }

    [Fact]
    public void AdHandlerActsOnItsTriggerAndAfterItsDelay()
    {
        Start();
        var handler = Get<AdHandler>("Interstitial");
        handler.ActionType = AdHandler.ActionTypes.OnDisable;
        Tap("Interstitial");
        handler.gameObject.SetActive(false);
        handler.ActionType = AdHandler.ActionTypes.OnEnable;
        handler.gameObject.SetActive(true);
        // Across the tap, the disable and the enable, exactly two shows happen.
        Assert.Equal(2, Count("InterstitialAd: showing"));

        Example.Input("InterstitialDelayed");
        // A single frame does not cover the handler's delay, so nothing is shown yet.
        Host.RunFrame();
        Assert.Equal(2, Count("InterstitialAd: showing"));
        Host.RunUntilIdle();
        Assert.Equal(3, Count("InterstitialAd: showing"));
        // RunUntilIdle advances game time past the delay, which is at least 2 seconds.
        Assert.True(Time.time >= 2);
    }

    [Fact]
    public void GetAdIdsMenuFillsTheIdsFromProductInfo()
    {
        Start();
        Tap("GetAdIds");
        var admob = Manager.ClsAdmob;
        // Both sides are compared as arrays, so a single assertion checks all six ids in order.
        Assert.Equal(new[] { ProductInfo.AdmobAppId, ProductInfo.AdmobBannerId, ProductInfo.AdmobInterstitialId,
            ProductInfo.AdmobInterstitialSplashId, ProductInfo.AdmobRewardedVideoId, ProductInfo.UnityAppId },
            new[] { admob.AppId, admob.BannerId, admob.InterstitialId, admob.InterstitialSplashId, admob.RewardedVideoId, Manager.ClsUnity.AppId });
    }
}
