/*
 * Singleton root component. The first instance survives scene loads and, depending on its
 * inspector flags, adds the game services, analytics, IAP, ads and cross-promo components by name
 * to its own GameObject; later copies destroy themselves. The nested serializable settings classes
 * hold per-platform keys and options, which those components read through the internal static
 * instance. Two static helpers return the Android advertising id and a GUID-shaped id hashed from
 * the device identifier.
 */
using System;
using Prime31;
using UnityEngine;
using DalriVex.Center.Client.Response;

namespace DalriVex.Center
{
    public class SGCenter : MonoBehaviour
    {
        internal static SGCenter instance;
        
        /// <summary>
        /// True once an SGCenter has run Awake and set the instance.
        /// </summary>
        public static bool Initialized
        {
            get { return instance != null; }
        }

        #region Configuration fields

        public bool enableGameServices = false;

        public bool enableAnalytics = false;

        public bool enableIap = false;

        public bool enableAds = false;

        [Serializable]
        public class SGCenterSettings
        {
            public string appKey;

            /// <summary>
            /// Enabled by default, so SGPromo is added unless this is turned off.
            /// </summary>
            public bool enableCrossPromo = true;
        }
        public SGCenterSettings sgCenterSettings = new SGCenterSettings();

        [Serializable]
        public class StoreServicesSettings
        {
            public bool autoConnect = true;
        }
        public StoreServicesSettings storeServicesSettings = new StoreServicesSettings();

        [Serializable]
        public class AnalyticsSettings
        {
            [Serializable]
            public struct AnalyticsCredentials
            {
                public string flurryKey;
                public string gaKey;
                public string gaSecret;
                public string buildVersion;
            }
            public AnalyticsCredentials android;
            public AnalyticsCredentials ios;

            /// <summary>
            /// SGAnalytics.HandleLog compares these numeric values against GameAnalytics error
            /// severities.
            /// </summary>
            public enum VerbosityLevel { Debug = 1, Info = 2, Warning = 3, Error = 4, Critical = 5 }
            public VerbosityLevel verbosityLevel = VerbosityLevel.Error;
            public bool submitAverageFps = true;
            public bool submitCriticalFps = true;
            /// <summary>
            /// Frames per second below which critical fps is reported when submitCriticalFps is
            /// set.
            /// </summary>
            public int criticalFpsThreshold = 20;

            public string[] resourceTypes;
            public string[] resourceCurrencies;
        }
        public AnalyticsSettings analyticsSettings = new AnalyticsSettings();

        [Serializable]
        public class IapSettings
        {
            [Serializable]
            public struct IAPAndroidSettings
            {
                public string bundleName;
                public string publicKey;
            }
            [Serializable]
            public struct IAPiOsSettings
            {
                public string bundleName;
            }
            public IAPAndroidSettings android;
            public IAPiOsSettings ios;

            /// <summary>
            /// Product names without a prefix; SGIAP prepends each platform's bundleName and a dot.
            /// </summary>
            public string[] products;
        }
        public IapSettings iapSettings = new IapSettings();

        [Serializable]
        public class AdsSettings
        {
            [Serializable]
            public struct AdsAndroidSettings
            {
                public string unityAdsId;
            }
            [Serializable]
            public struct AdsiOsSettings
            {
                public string unityAdsId;
            }
            public AdsAndroidSettings android;
            public AdsiOsSettings ios;
        }
        public AdsSettings adsSettings = new AdsSettings();

        #endregion

        /// <summary>
        /// Queries the Google advertising id through Unity's Java bridge; returns an empty string
        /// when the user has limited ad tracking or when any step throws.
        /// </summary>
        public static string GetAdvertisingIDAndroid()
        {
            string advertisingId;
            
            try
            {
                AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

                AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

                AndroidJavaClass advertisingIdClient = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
                AndroidJavaObject advertisingIdInfo = advertisingIdClient.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", new object[] { currentActivity });
                bool isLimitAdTrackingEnabled = advertisingIdInfo.Call<bool>("isLimitAdTrackingEnabled");

                advertisingId = isLimitAdTrackingEnabled ? string.Empty : advertisingIdInfo.Call<string>("getId").ToString();
            }
            catch (System.Exception)
            {
                advertisingId = string.Empty;
            }

            return advertisingId;
        }

        /// <summary>
        /// Hashes SystemInfo.deviceUniqueIdentifier with MD5 and formats the 16-byte digest as a
        /// GUID string, so the same identifier always yields the same id. The Guid byte constructor
        /// reorders the first eight bytes, so the text isn't the plain hex of the hash.
        /// </summary>
        public static string GetUserId()
        {       
            string userId = string.Empty;

            if (string.IsNullOrEmpty(userId))
            {
                string uid = SystemInfo.deviceUniqueIdentifier;

                using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
                {
                   byte[] hash = md5.ComputeHash(System.Text.Encoding.Default.GetBytes(uid));

                   userId = new Guid(hash).ToString();
                }
            }

            return userId;
        }

        void Awake()
        {
            // A duplicate, e.g. from reloading a scene that contains this object, destroys its
            // whole GameObject and adds nothing.
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }

            // Must be set before the components below are added, because each added component's
            // Awake runs at once and reads SGCenter.instance.
            instance = this;
            DontDestroyOnLoad(gameObject);

            if (enableGameServices)
                gameObject.AddComponent("SGStoreGameServices");

            if (enableAnalytics)
                gameObject.AddComponent("SGAnalytics");

            if (enableIap)
                gameObject.AddComponent("SGIAP");

            if (enableAds)
                gameObject.AddComponent("SGAds");

            if (sgCenterSettings.enableCrossPromo)
                gameObject.AddComponent("SGPromo");
        }
    }
}
