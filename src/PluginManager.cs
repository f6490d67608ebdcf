using DalriVex.Center;
using UnityEngine;

/// <summary>
/// Starts the studio SDK once: an SGCenter object with every service enabled. SGCenter.Awake adds
/// the service components, whose Awake methods read its settings, so the settings are filled
/// while the object is inactive and it is activated last. Keys are placeholders.
/// </summary>
public static class PluginManager
{
    const string Bundle = "com.gamestudio.dictator";

    public static void Init()
    {
        // The SGCenter object survives scene loads; a later menu start finds it running.
        if (SGCenter.Initialized)
            return;

        var go = new GameObject("SGCenter");
        go.SetActive(false);
        var center = go.AddComponent<SGCenter>();
        center.enableGameServices = true;
        center.enableAnalytics = true;
        center.enableIap = true;
        center.enableAds = true;

        center.sgCenterSettings.appKey = "YOUR_SGCENTER_APP_KEY";
        center.sgCenterSettings.enableCrossPromo = true;
        // The player signs in from the menu's Play Games button.
        center.storeServicesSettings.autoConnect = false;

        var analytics = center.analyticsSettings;
        analytics.android = new SGCenter.AnalyticsSettings.AnalyticsCredentials
        {
            flurryKey = "YOUR_FLURRY_ANDROID_KEY",
            gaKey = "YOUR_GA_ANDROID_GAME_KEY",
            gaSecret = "YOUR_GA_ANDROID_SECRET_KEY",
            buildVersion = "1.0"
        };
        analytics.ios = new SGCenter.AnalyticsSettings.AnalyticsCredentials
        {
            flurryKey = "YOUR_FLURRY_IOS_KEY",
            gaKey = "YOUR_GA_IOS_GAME_KEY",
            gaSecret = "YOUR_GA_IOS_SECRET_KEY",
            buildVersion = "1.0"
        };
        // The game sends no resource events.
        analytics.resourceTypes = new string[0];
        analytics.resourceCurrencies = new string[0];

        center.iapSettings.android.bundleName = Bundle;
        center.iapSettings.android.publicKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
        center.iapSettings.ios.bundleName = Bundle;
        center.iapSettings.products = new[] { "full", "dlc_0", "budget" };

        center.adsSettings.android.unityAdsId = "YOUR_UNITY_ADS_ANDROID_ID";
        center.adsSettings.ios.unityAdsId = "YOUR_UNITY_ADS_IOS_ID";

        go.SetActive(true);
    }
}
