/*
 * Shows banner, interstitial and rewarded ads from Admob and Unity Ads behind one persistent
 * singleton. At Start each network in IncludedAdNetworks is set up, with test ids swapped in when
 * its IsTest flag is on, and the Admob interstitials and rewarded video start loading. For each
 * show call, the caller's list of networks (or IncludedAdNetworks when that list is null or empty)
 * is walked in order and the first network with a ready ad is used. Rewarded outcomes from both
 * networks reach DelRewardPlayer as a Unity ShowResult, and a finished rewarded ad also pays 500
 * through delChangeMoneyInBank. Admob interstitials and the rewarded video are reloaded when they
 * close.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

using GoogleMobileAds.Api;
using MEC;

public class AdsManager : GenericSingleton<AdsManager> {
	/// <summary>
	/// Order matters: when a caller passes no list, this list sets the priority, so [Unity, Admob]
	/// tries Unity first.
	/// </summary>
	public List<AdNetworks> IncludedAdNetworks = new List<AdNetworks>();

	public ClassAdmob ClsAdmob;
	public ClassUnity ClsUnity;

	/// <summary>
	/// Seconds that LoadSceneMainMenu waits before it loads the scene at build index 1.
	/// </summary>
	private float mainMenuLoadDelay = 2f;
	/// <summary>
	/// Cleared only by FncShowRewarded. Before the first show, and once a reward has been paid,
	/// Admob close and load-failure events report nothing until the next show.
	/// </summary>
	private bool isRewardedAdFinished = true;

	#region UI EDIT: Some Delegates Added
	private delegate void DelegateShowBanner();
	private delegate void DelegateShowInterstitial();
	private delegate void DelegateShowInterstitialSplash();
	private delegate void DelegateShowRewarded();
	#endregion

	/// <summary>
	/// Besides holding the call, this field marks banner ownership: every banner method compares it
	/// with RequestAdmobBanner, and it is null until a banner is requested or after
	/// FncDestroyBanner.
	/// </summary>
	private DelegateShowBanner delegateShowBanner;
	private DelegateShowInterstitial delegateShowInterstitial;

	#region UI EDIT: Some Delegate Added
	private DelegateShowInterstitialSplash delegateShowInterstitialSplash;
	#endregion

	private DelegateShowRewarded delegateShowRewarded;

	private BannerView admobBannerView;
	private InterstitialAd admobInterstitial;

	#region UI EDIT: Some InterstitialAd Added
	/// <summary>
	/// A second Admob interstitial with its own ad unit id, loaded and reloaded separately from
	/// admobInterstitial.
	/// </summary>
	private InterstitialAd admobInterstitialSplash;
	#endregion

	private RewardBasedVideoAd admobRewardBasedVideo;

	/// <summary>
	/// Set by the banner load and load-failure handlers; only ShowAdmobBanner reads it.
	/// </summary>
	private bool isAdmobBannerLoaded;

	public delegate void DelChangeMoneyInBank(int val);
	public DelChangeMoneyInBank delChangeMoneyInBank;

	/// <summary>
	/// Both networks report rewarded outcomes through this Unity ShowResult type, and Admob events
	/// are mapped onto Finished, Skipped or Failed. Several paths invoke it without a null check,
	/// so it must be assigned before a rewarded ad is shown.
	/// </summary>
	public delegate void DelegateRewardPlayer(UnityEngine.Advertisements.ShowResult result);
	public DelegateRewardPlayer DelRewardPlayer;

	/// <summary>
	/// Run from the component's context menu in the editor. It overwrites the serialized ids with
	/// ProductInfo's, and test mode replaces these at start.
	/// </summary>
	[ContextMenu("Get Ad-Ids (ProdcutInfo)")]
	public void FncGetAdIdsFromProductInfo() {
		// The splash interstitial and the rewarded video get their own ProductInfo ids here,
		// whereas in test mode the splash is given the plain test interstitial id.
		ClsAdmob.AppId = ProductInfo.AdmobAppId;
		ClsAdmob.BannerId = ProductInfo.AdmobBannerId;
		ClsAdmob.InterstitialId = ProductInfo.AdmobInterstitialId;
		ClsAdmob.InterstitialSplashId = ProductInfo.AdmobInterstitialSplashId;
		ClsAdmob.RewardedVideoId = ProductInfo.AdmobRewardedVideoId;
		ClsUnity.AppId = ProductInfo.UnityAppId;
		return;
	}

	private void Awake() {
		// The manager is parented under a holder object, and the holder is the object kept across
		// scene loads.
		SetParent("AdsManagerHolder");
		DontDestroyOnLoad(transform.parent.gameObject);

		// If the holder already has more than one child, the child at index 1 is destroyed, so the
		// holder keeps only its first child as the manager.
		if (transform.parent.childCount > 1) {
			Destroy(transform.parent.GetChild(1).gameObject);
		}
	}

	void Start () {
		IntializeAdNetworks();
	}

	/// <summary>
	/// Runs once from Start. Test ids have to be written before MobileAds.Initialize and the first
	/// ad requests, since those requests read the ClsAdmob ids at the moment they are made.
	/// </summary>
	private void IntializeAdNetworks() {
		for (int i = 0; i < IncludedAdNetworks.Count; i++) {
			if (IncludedAdNetworks[i] == AdNetworks.Admob) {
				if (ClsAdmob.IsTest) {
					ClsAdmob.AppId = ProductInfo.TestAdmobAppId;
					ClsAdmob.BannerId = ProductInfo.TestAdmobBannerId;
					ClsAdmob.InterstitialId = ProductInfo.TestAdmobInterstitialId;
					ClsAdmob.InterstitialSplashId = ProductInfo.TestAdmobInterstitialId;
					ClsAdmob.RewardedVideoId = ProductInfo.TestAdmobRewardedVideoId;
				}
				MobileAds.Initialize(ClsAdmob.AppId);

				#region UI EDIT: Both InterstitialAd
				RequestAdmobInterstitial();
				RequestAdmobInterstitialSplash();
				#endregion

				// RewardBasedVideoAd.Instance is one shared object, so its handlers are attached
				// once here, and later reloads call LoadAd on the same instance without building a
				// new one.
				admobRewardBasedVideo = RewardBasedVideoAd.Instance;
				admobRewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
				admobRewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
				admobRewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
				admobRewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
				admobRewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
				admobRewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
				admobRewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

				RequestAdmobRewardBasedVideo();
			} else if (IncludedAdNetworks[i] == AdNetworks.Unity) {
				if (ClsUnity.IsTest) {
				// In Unity test mode a configured app id is kept and the test id fills in only
				// when none is set, but the rewarded zone is always replaced with the test zone.
				if (ClsUnity.AppId == "") {
						ClsUnity.AppId = ProductInfo.TestUnityAppId;
				}
					ClsUnity.RewardedZone = ProductInfo.TestUnityRewardedZone;
				}
				// The IsTest flag is passed on too, so Unity Ads starts in its own test mode when
				// test ids are used.
				UnityEngine.Advertisements.Advertisement.Initialize(ClsUnity.AppId, ClsUnity.IsTest);
			}
		}
	}

	public void FncRequestBanner(List<AdNetworks> ads) {
		// Admob is the only network that can own a banner. If the list has no Admob entry,
		// delegateShowBanner keeps whatever it held before, and if that is set the banner is
		// requested again.
		if (ads == null || (ads != null && ads.Count == 0)) {
			ads = IncludedAdNetworks;
		}
		for (int i = 0; i < ads.Count; i++) {
			if (ads[i] == AdNetworks.Admob) {
				delegateShowBanner = RequestAdmobBanner;
				break;
			}
		}
		if (delegateShowBanner != null) {
			delegateShowBanner();
		}
	}

	/// <summary>
	/// The first call, or the first after FncDestroyBanner, creates and loads a new banner. Later
	/// calls re-show the existing view and send no new request.
	/// </summary>
	public void FncShowBanner(List<AdNetworks> ads) {
		if (delegateShowBanner == null) {
			FncRequestBanner(ads);
		} else {
			if (delegateShowBanner == RequestAdmobBanner) {
				admobBannerView.Show();
			}
		}
	}

	public void FncHideBanner() {
		if (delegateShowBanner == RequestAdmobBanner) {
			HideAdmobBanner();
		}
	}

	/// <summary>
	/// Clearing the delegate before the view is destroyed means the next FncShowBanner builds and
	/// loads a new banner, and the hide and position calls do nothing until then.
	/// </summary>
	public void FncDestroyBanner() {
		if (delegateShowBanner == RequestAdmobBanner) {
			delegateShowBanner = null;
			DestroyAdmobBanner();
		}
	}

	public void FncShowBannerAtTop() {
		if (delegateShowBanner == RequestAdmobBanner) {
			admobBannerView.SetPosition(AdPosition.Top);
		}
	}

	public void FncShowBannerAtBottom() {
		if (delegateShowBanner == RequestAdmobBanner) {
			admobBannerView.SetPosition(AdPosition.Bottom);
		}
	}

	public void FncShowInterstitial(List<AdNetworks> ads) {
		if (ads == null || (ads != null && ads.Count == 0)) {
			ads = IncludedAdNetworks;
		}
		// The delegate is cleared on each call so a network picked last time is not reused when
		// its ad is no longer ready.
		delegateShowInterstitial = null;
		for (int i = 0; i < ads.Count; i++) {
			if (ads[i] == AdNetworks.Admob && admobInterstitial.IsLoaded()) {
				delegateShowInterstitial = ShowAdmobInterstitial;
				Debug.Log ("delegateShowInterstitial = ShowAdmobInterstitial");
				break;
			} else if (ads[i] == AdNetworks.Unity && UnityEngine.Advertisements.Advertisement.IsReady()) {
				delegateShowInterstitial = ShowUnityInterstitial;
				Debug.Log ("delegateShowInterstitial = ShowUnityInterstitial");
				break;
			} else if(delegateShowInterstitial == null){
				Debug.Log ("delegateShowInterstitial = null");
			}else{
				Debug.Log ("Ads not loaded.");
			}
		}
		if (delegateShowInterstitial != null) {
			delegateShowInterstitial();
		}
	}


	#region UI EDIT: ShowInterstitialSplash Added

	public void FncShowInterstitialSplash(List<AdNetworks> ads) {
		if (ads == null || (ads != null && ads.Count == 0)) {
			ads = IncludedAdNetworks;
		}
		// Same selection as FncShowInterstitial, but Admob uses the separate splash ad unit. The
		// Unity fallback is the same default-placement interstitial.
		delegateShowInterstitialSplash = null;
		for (int i = 0; i < ads.Count; i++) {
			if (ads[i] == AdNetworks.Admob && admobInterstitialSplash.IsLoaded()) {
				delegateShowInterstitialSplash = ShowAdmobInterstitialSplash;
				Debug.Log ("delegateShowInterstitialSplash = ShowAdmobInterstitialSplash");
				break;
			} else if (ads[i] == AdNetworks.Unity && UnityEngine.Advertisements.Advertisement.IsReady()) {
				delegateShowInterstitialSplash = ShowUnityInterstitial;
				Debug.Log ("delegateShowInterstitialSplash = ShowUnityInterstitial");
				break;
			} else if(delegateShowInterstitialSplash == null){
				Debug.Log ("delegateShowInterstitialSplash = null");
			}else{
				Debug.Log ("Ads not loaded.");
			}
		}
		if (delegateShowInterstitialSplash != null) {
			delegateShowInterstitialSplash();
		}
	}
	#endregion

	public void FncShowRewarded(List<AdNetworks> ads) {
		// The flag is cleared before a network is chosen, so the Admob close and load-failure
		// handlers report an outcome for this show. It is cleared even when no network is ready
		// and nothing is shown.
		isRewardedAdFinished = false;
		if (ads == null || (ads != null && ads.Count == 0)) {
			ads = IncludedAdNetworks;
		}
		delegateShowRewarded = null;
		for (int i = 0; i < ads.Count; i++) {
			if (ads[i] == AdNetworks.Admob && admobRewardBasedVideo.IsLoaded()) {
				delegateShowRewarded = ShowAdmobRewardBasedVideo;
				Debug.Log ("delegateShowRewarded = ShowAdmobRewardBasedVideo");
				break;
			} else if (ads[i] == AdNetworks.Unity && UnityEngine.Advertisements.Advertisement.IsReady(ClsUnity.RewardedZone)) {
				delegateShowRewarded = ShowUnityRewarded;
				Debug.Log ("delegateShowRewarded = ShowUnityRewarded");
				break;
			}
		}
		if (delegateShowRewarded != null) {
			delegateShowRewarded();
		}
	}

	/// <summary>
	/// Runs the same checks, in the same network order, as FncShowRewarded but shows nothing, so a
	/// true result means a FncShowRewarded call with the same list would find an ad to show.
	/// </summary>
	public bool FncCheckRewardedAvailable(List<AdNetworks> ads) {
		if (ads == null || (ads != null && ads.Count == 0)) {
			ads = IncludedAdNetworks;
		}
		bool isRewardedAvailable = false;
		for (int i = 0; i < ads.Count; i++) {
			if (ads[i] == AdNetworks.Admob && admobRewardBasedVideo.IsLoaded()) {
				isRewardedAvailable = true;
				break;
			} else if (ads[i] == AdNetworks.Unity && UnityEngine.Advertisements.Advertisement.IsReady(ClsUnity.RewardedZone)) {
				isRewardedAvailable = true;
				break;
			}
		}
		return isRewardedAvailable;
	}

	// Returns an ad request.
	private AdRequest CreateAdRequest() {
		return new AdRequest.Builder().Build();
	}

	// ADMOB
	private void RequestAdmobBanner() {
		#region UI TEST: Banner ad ids used

		// The old view is destroyed before it is replaced, so repeated requests do not leave
		// several banners alive. The new one is a smart banner placed at the top.
		if (admobBannerView != null) {
			admobBannerView.Destroy();
		}

		admobBannerView = new BannerView(ClsAdmob.BannerId, AdSize.SmartBanner, AdPosition.Top);
		#endregion

		// Called when an ad request has successfully loaded.
		admobBannerView.OnAdLoaded += HandleAdLoaded;
		// Called when an ad request failed to load.
		admobBannerView.OnAdFailedToLoad += HandleAdFailedToLoad;
		// Called when an ad is clicked.
		admobBannerView.OnAdOpening += HandleAdOpened;
		// Called when the user returned from the app after an ad click.
		admobBannerView.OnAdClosed += HandleAdClosed;
		// Called when the ad click caused the user to leave the application.
		admobBannerView.OnAdLeavingApplication += HandleAdLeftApplication;
		// Load a banner ad.
		admobBannerView.LoadAd(CreateAdRequest());
	}

	/// <summary>
	/// A fresh InterstitialAd is built for each load, and the closed handler calls this method
	/// again so the next show has a newly loaded ad.
	/// </summary>
	private void RequestAdmobInterstitial() {
		// Clean up interstitial before using it
		if (admobInterstitial != null) {
			admobInterstitial.Destroy();
		}

		#region UI TEST: Interstitial ad ids used

		admobInterstitial = new InterstitialAd(ClsAdmob.InterstitialId);
		#endregion

		// Called when an ad request has successfully loaded.
		admobInterstitial.OnAdLoaded += HandleInterstitialLoaded;
		// Called when an ad request failed to load.
		admobInterstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
		// Called when an ad is clicked.
		admobInterstitial.OnAdOpening += HandleInterstitialOpened;
		// Called when the user returned from the app after an ad click.
		admobInterstitial.OnAdClosed += HandleInterstitialClosed;
		// Called when the ad click caused the user to leave the application.
		admobInterstitial.OnAdLeavingApplication += HandleInterstitialLeftApplication;
		// Load an interstitial ad.
		admobInterstitial.LoadAd(CreateAdRequest());
	}

	#region UI EDIT: RequestAdmobInterstitialSplash Added
	private void RequestAdmobInterstitialSplash() {
		// Clean up interstitial before using it
		if (admobInterstitialSplash != null) {
			admobInterstitialSplash.Destroy();
		}

		#region UI TEST: Interstitial ad ids used

		admobInterstitialSplash = new InterstitialAd(ClsAdmob.InterstitialSplashId);
		#endregion

		// Called when an ad request has successfully loaded.
		admobInterstitialSplash.OnAdLoaded += HandleInterstitialSplashLoaded;
		// Called when an ad request failed to load.
		admobInterstitialSplash.OnAdFailedToLoad += HandleInterstitialSplashFailedToLoad;
		// Called when an ad is clicked.
		admobInterstitialSplash.OnAdOpening += HandleInterstitialSplashOpened;
		// Called when the user returned from the app after an ad click.
		admobInterstitialSplash.OnAdClosed += HandleInterstitialSplashClosed;
		// Called when the ad click caused the user to leave the application.
		admobInterstitialSplash.OnAdLeavingApplication += HandleInterstitialSplashLeftApplication;
		// Load an interstitialSplash ad.
		admobInterstitialSplash.LoadAd(CreateAdRequest());
	}
	#endregion

	private void RequestAdmobRewardBasedVideo() {

		#region UI TEST: Reward based video ad ids used

		// Reloads into the shared instance. It runs at startup and again after every close.
		admobRewardBasedVideo.LoadAd(CreateAdRequest(), ClsAdmob.RewardedVideoId);
		#endregion

	}

	private void HideAdmobBanner() {
		admobBannerView.Hide();
	}

	private void DestroyAdmobBanner() {
		admobBannerView.Destroy();
	}

	private void ShowAdmobBanner() {
		// Shows the banner only after its load event has fired.
		if (isAdmobBannerLoaded) {
			admobBannerView.Show();
		}
	}

	private void ShowAdmobInterstitial() {
		// The loaded check is repeated here even though the selecting method already checked it,
		// which guards a direct call.
		if (admobInterstitial.IsLoaded()) {
			admobInterstitial.Show();
		} else {
			print("Interstitial is not ready yet.");
		}
	}


	#region UI EDIT: ShowAdmobInterstitialSplash Added
	private void ShowAdmobInterstitialSplash() {
		if (admobInterstitialSplash.IsLoaded()) {
			admobInterstitialSplash.Show();
		} else {
			print("Interstitial Splash is not ready yet.");
		}
	}
	#endregion

	private void ShowAdmobRewardBasedVideo() {
		if (admobRewardBasedVideo.IsLoaded()) {
			admobRewardBasedVideo.Show();
		} else {
			print("Reward based video ad is not ready yet");
		}
	}

	public void HandleAdLoaded(object sender, EventArgs args) {
		print("HandleAdLoaded event received");
		isAdmobBannerLoaded = true;
	}

	public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args) {
		print("HandleFailedToReceiveAd event received with message: " + args.Message);
		isAdmobBannerLoaded = false;
	}

	public void HandleAdOpened(object sender, EventArgs args) {
		print("HandleAdOpened event received");
	}

	public void HandleAdClosed(object sender, EventArgs args) {
		print("HandleAdClosed event received");
	}

	public void HandleAdLeftApplication(object sender, EventArgs args) {
		print("HandleAdLeftApplication event received");
	}

	public void HandleInterstitialLoaded(object sender, EventArgs args) {
		print("HandleInterstitialLoaded event received");
	}

	public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args) {
		print("HandleInterstitialFailedToLoad event received with message: " + args.Message);
	}

	public void HandleInterstitialOpened(object sender, EventArgs args) {
		print("HandleInterstitialOpened event received");
	}

	public void HandleInterstitialClosed(object sender, EventArgs args) {
		print("HandleInterstitialClosed event received");
		#region UI TEST: For Google Ad requested
		RequestAdmobInterstitial();
		#endregion
	}

	public void HandleInterstitialLeftApplication(object sender, EventArgs args) {
		print("HandleInterstitialLeftApplication event received");
	}

	#region UI EDIT: HandleInterstitialSplash Added
	public void HandleInterstitialSplashLoaded(object sender, EventArgs args) {
		print("HandleInterstitialLoaded event received");
	}

	public void HandleInterstitialSplashFailedToLoad(object sender, AdFailedToLoadEventArgs args) {
		print("HandleInterstitialFailedToLoad event received with message: " + args.Message);
	}

	public void HandleInterstitialSplashOpened(object sender, EventArgs args) {
		print("HandleInterstitialOpened event received");
	}

	public void HandleInterstitialSplashClosed(object sender, EventArgs args) {
		print("HandleInterstitialClosed event received");
		#region UI TEST: For Google Ad requested
		RequestAdmobInterstitialSplash();
		#endregion
	}

	public void HandleInterstitialSplashLeftApplication(object sender, EventArgs args) {
		print("HandleInterstitialLeftApplication event received");
	}
	#endregion

	public void HandleRewardBasedVideoLoaded(object sender, EventArgs args) {
		print("HandleRewardBasedVideoLoaded event received");
	}

	public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args) {
		print("HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);
		#region UI TEST: Pass result as Fail when failed to load
		// The failure is reported only while a rewarded show is pending. This load can also come
		// from the reload after a close; by then a paid reward has set the flag back to true, so
		// its failure is not reported.
		if (isRewardedAdFinished == false) {
			DelRewardPlayer(UnityEngine.Advertisements.ShowResult.Failed);
		}
		#endregion
	}

	public void HandleRewardBasedVideoOpened(object sender, EventArgs args) {
		print("HandleRewardBasedVideoOpened event received");
	}

	public void HandleRewardBasedVideoStarted(object sender, EventArgs args) {
		print("HandleRewardBasedVideoStarted event received");
	}

	/// <summary>
	/// A new video is requested first so one is loading again before the outcome is passed on.
	/// </summary>
	public void HandleRewardBasedVideoClosed(object sender, EventArgs args) {
		print("HandleRewardBasedVideoClosed event received");
		#region UI TEST: AdRewardBasedVideo requested
		RequestAdmobRewardBasedVideo();
		#endregion
		#region	UI TEST: Pass result as Skip when ad got skipped
		// If the reward event already fired for this show, the flag is true and the close adds
		// nothing. If the ad closes without a reward, the player gets Skipped.
		if (isRewardedAdFinished == false) {
			DelRewardPlayer(UnityEngine.Advertisements.ShowResult.Skipped);
		}
		#endregion
	}

	public void HandleRewardBasedVideoRewarded(object sender, Reward args) {
		string type = args.Type;
		double amount = args.Amount;
		print("HandleRewardBasedVideoRewarded event received for " + amount.ToString() + " " + type);

		#region UI TEST: Pass result as Finished when ad finished
		// The flag is set before the payout and the callback, so the close event that follows
		// reports nothing further for this show.
		isRewardedAdFinished = true;

		ChangeMoneyInBank();
		#region DONE
		DelRewardPlayer(UnityEngine.Advertisements.ShowResult.Finished);
		#endregion
		#endregion
	}

	public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args) {
		print("HandleRewardBasedVideoLeftApplication event received");
	}

	#region	Unity Ad Methods
	private void ShowUnityInterstitial() {
		if (UnityEngine.Advertisements.Advertisement.IsReady()) {
			UnityEngine.Advertisements.Advertisement.Show();
			Debug.Log ("Show Unity Interstitial");
		} else {
			Debug.Log ("Unity Interstitial not loaded");
		}
	}

	/// <summary>
	/// The rewarded zone is checked again here. If it is not ready, nothing is shown and no result
	/// callback runs, so DelRewardPlayer hears nothing.
	/// </summary>
	private void ShowUnityRewarded() {
		if (UnityEngine.Advertisements.Advertisement.IsReady(ClsUnity.RewardedZone)) {
			var options = new UnityEngine.Advertisements.ShowOptions {
				resultCallback = UnityAdCallbackHandleShowResult
			};
			UnityEngine.Advertisements.Advertisement.Show(ClsUnity.RewardedZone, options);
		}
	}

	/// <summary>
	/// Checks readiness each frame and shows the default placement as soon as it is ready. The wait
	/// has no time limit.
	/// </summary>
	private IEnumerator ShowAdWhenReady() {
		while (!UnityEngine.Advertisements.Advertisement.IsReady()) {
			yield return null;
		}
		UnityEngine.Advertisements.Advertisement.Show();
	}

	/// <summary>
	/// An empty zone becomes null, so IsReady and Show use the default placement. If that ad is not
	/// ready, nothing is shown and no callback runs.
	/// </summary>
	public void ShowUnityAd(string zone = "") {
		if (String.Equals(zone, "")) {
			zone = null;
		}
		UnityEngine.Advertisements.ShowOptions options = new UnityEngine.Advertisements.ShowOptions();
		options.resultCallback = UnityAdCallbackHandleShowResult;

		if (UnityEngine.Advertisements.Advertisement.IsReady(zone)) {
			UnityEngine.Advertisements.Advertisement.Show(zone, options);
		}
	}

	/// <summary>
	/// Pauses the game by setting the time scale to zero while a Unity ad is on screen, then
	/// restores the saved scale. Saving first means a game that was already slowed, for example at
	/// 0.5, returns to 0.5 and not to 1.
	/// </summary>
	private IEnumerator WaitForAd() {
		float currentTimeScale = Time.timeScale;
		Time.timeScale = 0f;

		// Waits one frame before polling isShowing, giving the ad a frame to be marked as showing
		// so the loop does not end at once.
		yield return null;

		while (UnityEngine.Advertisements.Advertisement.isShowing) {
			yield return null;
		}

		Time.timeScale = currentTimeScale;
	}

	public void ShowRewardedAd() {
		// Uses ProductInfo's zone, which test mode also assigns, not ClsUnity.RewardedZone.
		if (UnityEngine.Advertisements.Advertisement.IsReady(ProductInfo.UnityRewardedZone)) {
			var options = new UnityEngine.Advertisements.ShowOptions { resultCallback = UnityAdCallbackHandleShowResult };
			UnityEngine.Advertisements.Advertisement.Show(ProductInfo.UnityRewardedZone, options);
		}
	}

	/// <summary>
	/// Every Unity rewarded result, including Skipped and Failed, is passed to DelRewardPlayer
	/// first. Only Finished also pays out, once, through ChangeMoneyInBank.
	/// </summary>
	private void UnityAdCallbackHandleShowResult(UnityEngine.Advertisements.ShowResult result) {

		DelRewardPlayer(result);

		switch (result) {
		case UnityEngine.Advertisements.ShowResult.Finished:
			Debug.Log ("The ad was successfully shown.");

			ChangeMoneyInBank();
			break;
		case UnityEngine.Advertisements.ShowResult.Skipped:
			Debug.Log ("The ad was skipped before reaching the end.");
			break;
		case UnityEngine.Advertisements.ShowResult.Failed:
			Debug.LogError ("The ad failed to be shown.");
			break;
		}
	}

	/// <summary>
	/// This is a MEC coroutine, returning IEnumerator&lt;float&gt; for Timing, so it runs only when
	/// started through Timing and not through StartCoroutine. With the default 2 it loads scene 1
	/// two seconds after it starts.
	/// </summary>
	private IEnumerator<float> LoadSceneMainMenu() {
		yield return Timing.WaitForSeconds(mainMenuLoadDelay);
		UnityEngine.SceneManagement.SceneManager.LoadScene(1);
	}

	#region UI EDIT: ChangeMoney function bigger changed
	/// <summary>
	/// Pays a fixed 500 to whatever is subscribed to delChangeMoneyInBank. With no subscriber the
	/// reward is dropped silently.
	/// </summary>
	public void ChangeMoneyInBank() {
		if (delChangeMoneyInBank != null) {
			delChangeMoneyInBank(500);
		}
	}
	#endregion
	#endregion
}
