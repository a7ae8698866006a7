/*
 * Triggers ad requests on a shared AdsManager singleton when this object is clicked, enabled or
 * disabled, as picked by ActionType. PerformAction either calls Action at once or, when
 * ActionDelay is positive, waits through an MEC coroutine and then calls it. Action reads AdType,
 * and for banners BannerAction and BannerPosition, to choose one manager call, passing
 * IncludedAdNetworks where the manager accepts it.
 */
using MEC;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class AdHandler : MonoBehaviour, IPointerClickHandler
{
	public enum ActionTypes { None, Click, OnEnable, OnDisable }

	public List<AdNetworks> IncludedAdNetworks = new List<AdNetworks>();

	[Space(5)]
	public AdTypes AdType;
	[Space(5)]
	public BannerActions BannerAction = BannerActions.Show;
	public BannerPositions BannerPosition;

	[Space(5)]
	public ActionTypes ActionType = ActionTypes.Click;

	[Space(5)]
	public float ActionDelay;

	#region Event Functions
	private void OnEnable()
	{
		if (ActionType == ActionTypes.OnEnable)
			PerformAction();

		// A rewarded handler hides itself when no rewarded ad is available. This runs after any
		// OnEnable action. Deactivating here also fires OnDisable, so an OnDisable handler acts at
		// once.
		if (AdType == AdTypes.Rewarded)
			gameObject.SetActive(GenericSingleton<AdsManager>.Instance.FncCheckRewardedAvailable(IncludedAdNetworks));
	}

	private void OnDisable()
	{
		if (ActionType == ActionTypes.OnDisable)
			PerformAction();
	}
	#endregion

	#region Interface Handlers
	public void OnPointerClick(PointerEventData ped)
	{
		if (ActionType == ActionTypes.Click)
		{
			PerformAction();
		}
	}
	#endregion

	#region Show Ad Handler functions
	/// <summary>
	/// Perform all a/c to various options
	/// </summary>
	private void PerformAction()
	{
		// Zero or negative delays take the immediate path.
		if (ActionDelay > 0)
		{
			Timing.RunCoroutine(DelayedAction());
			return;
		}

		Action();
	}

	/// <summary>
	/// Action a/c to various options
	/// </summary>
	private void Action()
	{
		// Hide and Destroy ignore IncludedAdNetworks and BannerPosition. An AdType with no
		// matching branch does nothing.
		if (AdType == AdTypes.Banner)
		{
			if (BannerAction == BannerActions.Show)
			{
				GenericSingleton<AdsManager>.Instance.FncShowBanner(IncludedAdNetworks);

				// The banner is shown first and then repositioned; any position other than Top or
				// Bottom leaves it where the manager puts it.
				if (BannerPosition == BannerPositions.Top)
					GenericSingleton<AdsManager>.Instance.FncShowBannerAtTop();
				else if (BannerPosition == BannerPositions.Bottom)
					GenericSingleton<AdsManager>.Instance.FncShowBannerAtBottom();
			}
			else if (BannerAction == BannerActions.Hide)
				GenericSingleton<AdsManager>.Instance.FncHideBanner();
			else if (BannerAction == BannerActions.Destroy)
				GenericSingleton<AdsManager>.Instance.FncDestroyBanner();
		}
		else if (AdType == AdTypes.Interstitial)
			GenericSingleton<AdsManager>.Instance.FncShowInterstitial(IncludedAdNetworks);
		else if (AdType == AdTypes.InterstitialSplash)
			GenericSingleton<AdsManager>.Instance.FncShowInterstitialSplash(IncludedAdNetworks);
		else if (AdType == AdTypes.Rewarded)
			GenericSingleton<AdsManager>.Instance.FncShowRewarded(IncludedAdNetworks);
	}
	#endregion

	#region Delayed Functions
	/// <summary>
	/// Delayed Action Caller
	/// </summary>
	private IEnumerator<float> DelayedAction()
	{
		// Reads ActionDelay when the coroutine starts, so a later change to it does not affect a
		// wait already running.
		yield return Timing.WaitForSeconds(ActionDelay);

		Action();
	}
	#endregion
}
