// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad server is asked. It is ready once
// initialised with a game id, and fails with a message without one; Show plays the ad at once,
// and a placement calls back Finished.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        internal static string gameId;

        public static bool isShowing { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            Advertisement.gameId = gameId;
            if (string.IsNullOrEmpty(gameId))
                Debug.LogError("Unity Ads: failed to initialise: no game id");
            else
                Debug.Log("Unity Ads: initialised with " + gameId + (testMode ? " in test mode" : ""));
        }

        public static bool IsReady() => IsReady(null);

        public static bool IsReady(string placementId) => !string.IsNullOrEmpty(gameId);

        public static void Show() => Show(null, null);

        public static void Show(string placementId, ShowOptions options)
        {
            isShowing = true;
            Debug.Log("Unity Ads: showing " + (placementId ?? "the default placement"));
            isShowing = false;
            options?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
