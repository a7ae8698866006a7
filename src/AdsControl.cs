/*
 * Holds AdMob and Unity Ads settings in two serializable classes, so Unity can edit and save their
 * fields in the inspector.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using GoogleMobileAds.Api;

[System.Serializable]
public class ClassAdmob
{
    public bool IsTest;
    public string AppId;
    public string BannerId;
    public string InterstitialId;
    public string InterstitialSplashId;
    public string RewardedVideoId;
}

[System.Serializable]
public class ClassUnity
{
    public bool IsTest;
    public string AppId;
    /// <summary>
    /// Starts from the ProductInfo constant unless a serialized value replaces it.
    /// </summary>
    public string RewardedZone = ProductInfo.UnityRewardedZone;
}
