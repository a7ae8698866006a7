/*
 * Collects app identity and ad network ids as compile-time constants, which other classes such as
 * ClassUnity read as field defaults. A separate region holds a Test-prefixed set of AdMob and
 * Unity ids beside the production ones.
 */
using UnityEngine;

public class ProductInfo
{
    public const string CompanyName = "";
	public const string ProductName = "";
    public const string PackageName = "com.Mine.AdsTest";
    public const string Version = "1.0.0";
    /// <summary>
    /// An integer kept separate from the Version string.
    /// </summary>
    public const int BundleVersionCode = 1;
    public const string AdmobAppId = "YOUR_ADMOB_APP_ID";
    public const string AdmobBannerId = "YOUR_ADMOB_BANNER_ID";
    public const string AdmobInterstitialId = "YOUR_ADMOB_INTERSTITIAL_ID";
    public const string AdmobInterstitialSplashId = "YOUR_ADMOB_INTERSTITIAL_SPLASH_ID";
    public const string AdmobRewardedVideoId = "";
    public const string UnityAppId = "YOUR_UNITY_ADS_GAME_ID";
    /// <summary>
    /// ClassUnity uses this as its RewardedZone default.
    /// </summary>
    public const string UnityRewardedZone = "rewardedVideo";


    #region KHUNG ADMOB - UNITY ADS TEST
    /// <summary>
    /// Because these are const, callers embed the values when they compile, so changing one needs a
    /// rebuild of its users.
    /// </summary>
    public const string TestAdmobAppId = "ca-app-pub-3940256099942544~3347511713";
    public const string TestAdmobBannerId = "ca-app-pub-3940256099942544/6300978111";
    public const string TestAdmobInterstitialId = "ca-app-pub-3940256099942544/1033173712";
    public const string TestAdmobRewardedVideoId = "ca-app-pub-3940256099942544/5224354917";
    public const string TestUnityAppId = "33675";
    public const string TestUnityRewardedZone = "rewardedVideo";
    #endregion
}
