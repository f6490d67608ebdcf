// Stands in for Unity Ads (Advertisement, ShowOptions; ShowResult is in src): ads are supported,
// a video is ready once initialized, and showing one logs it and reports Finished.
using System;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        static string gameId;

        public static bool isSupported
        {
            get { return true; }
        }

        /// <summary>A video here ends as soon as it is shown.</summary>
        public static bool isShowing
        {
            get { return false; }
        }

        public static void Initialize(string appId, bool testMode)
        {
            gameId = appId;
            Debug.Log("Unity Ads: initialized for " + appId);
        }

        public static bool IsReady(string placementId)
        {
            return gameId != null;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            var result = ShowResult.Failed;
            if (IsReady(placementId))
            {
                Debug.Log("Unity Ads: video " + (placementId ?? "defaultZone") + " shown");
                result = ShowResult.Finished;
            }
            if (options != null && options.resultCallback != null)
                options.resultCallback(result);
        }
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }
}
