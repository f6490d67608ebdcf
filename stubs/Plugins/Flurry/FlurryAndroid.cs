// Stands in for Flurry's Android analytics (Analytics.FlurryAndroid, beside src/Analytics): each
// call is logged as one line.
using UnityEngine;

namespace Analytics
{
    public static class FlurryAndroid
    {
        public static void Init(string apiKey)
        {
            Debug.Log("Flurry: init " + apiKey);
        }

        public static void OnStartSession()
        {
            Debug.Log("Flurry: session started");
        }

        public static void SetVersionName(string versionName)
        {
            Debug.Log("Flurry: version " + versionName);
        }
    }
}
