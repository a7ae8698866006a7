/// <summary>
/// The ad networks AdsManager can show from. A list of them is also the fallback order.
/// </summary>
public enum AdNetworks { Admob, Unity }

public enum AdTypes { Banner, Interstitial, InterstitialSplash, Rewarded }

public enum BannerActions { Show, Hide, Destroy }

/// <summary>
/// Default leaves the banner where AdsManager placed it.
/// </summary>
public enum BannerPositions { Default, Top, Bottom }
