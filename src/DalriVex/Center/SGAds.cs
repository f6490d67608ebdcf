/*
 * Wraps Unity Ads: Awake initializes the service with the platform's ads id read from SGCenter's
 * settings, so SGCenter.instance must already be set when this component wakes. The static methods
 * check readiness, show a normal or rewarded video, and report each result to SGAnalytics as a
 * design event before handing it to the caller's callback.
 */
using UnityEngine;
using UnityEngine.Advertisements;

namespace DalriVex.Center
{
    public class SGAds : MonoBehaviour
    {
        public delegate void DVideoResult(ShowResult result);

        void Awake()
        {
            // Initializes with the iOS ads id on iOS and with the Android one everywhere else.
            if (Advertisement.isSupported)
                Advertisement.Initialize(Application.platform == RuntimePlatform.IPhonePlayer ? SGCenter.instance.adsSettings.ios.unityAdsId : SGCenter.instance.adsSettings.android.unityAdsId, false);
            else
                Debug.LogWarning("Unity Ads isn't supported on this platform");
        }

        public static bool IsVideoReady(bool rewarded = false)
        {
            // Rewarded videos use the "rewardedVideo" placement, and null asks for the default
            // placement.
            return Advertisement.IsReady(rewarded ? "rewardedVideo" : null);
        }

        public static void ShowVideo(bool rewarded = false, DVideoResult callback = null)
        {
            // A request made while a video is already playing is dropped, and its callback is
            // never called.
            if (Advertisement.isShowing)
                return;

            Advertisement.Show(rewarded ? "rewardedVideo" : null, new ShowOptions {
                resultCallback = (result) =>
                {
                    // The event name ends with the ShowResult value, e.g.
                    // "SGAds:RewardedVideo:Finished".
                    if (rewarded)
                        SGAnalytics.NewDesignEvent("SGAds:RewardedVideo:" + result.ToString());
                    else
                        SGAnalytics.NewDesignEvent("SGAds:Video:" + result.ToString());

                    if (callback != null)
                        callback(result);
                }
            });
        }

        public static bool IsVideoShowing
        {
            get { return Advertisement.isShowing; }
        }
    }
}
