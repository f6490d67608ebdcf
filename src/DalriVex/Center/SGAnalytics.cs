/*
 * Configures GameAnalytics, and Flurry when an Android key is set, from SGCenter's analytics
 * settings. It also exposes static wrappers for business, design, progression, resource and error
 * events, which do nothing unless a GameAnalytics key exists for the running platform. Unity log
 * messages arrive through a registered callback; those at or above the configured verbosity are
 * deduplicated by stack trace and queued, and Update sends the queue as error events. The single
 * instance is stored in a static field in Awake, and the static methods read that field.
 */
using Analytics;
using GameAnalyticsSDK;
using Prime31;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalriVex.Center
{
    public class SGAnalytics : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; every static wrapper checks it, so calls made before this component exists
        /// are ignored.
        /// </summary>
        static SGAnalytics instance;
        /// <summary>
        /// Stack traces already queued; capped at 1000 entries with the oldest removed first, so a
        /// trace that has been evicted can be reported again.
        /// </summary>
        List<string> sentErrors;
        /// <summary>
        /// Records waiting for the next Update; filled by HandleLog and emptied each frame.
        /// </summary>
        List<LogRecord> dataToSend;

        /// <summary>
        /// True only when the running platform is iOS or Android and that platform's GameAnalytics
        /// key is non-empty.
        /// </summary>
        bool gaEnabled;
        bool flurryEnabled;

        void Awake()
        {
            instance = this;

            // iOS First
            GameAnalytics.SettingsGA.UpdateGameKey(GAPlatform.iOS, SGCenter.instance.analyticsSettings.ios.gaKey);
            // and then Android
            GameAnalytics.SettingsGA.UpdateGameKey(GAPlatform.Android, SGCenter.instance.analyticsSettings.android.gaKey);
            // iOS First
            GameAnalytics.SettingsGA.UpdateSecretKey(GAPlatform.iOS, SGCenter.instance.analyticsSettings.ios.gaSecret);
            // and then Android
            GameAnalytics.SettingsGA.UpdateSecretKey(GAPlatform.Android, SGCenter.instance.analyticsSettings.android.gaSecret);

            // Build versions are listed iOS first, then Android, the same order in which the
            // platform keys were updated above.
            GameAnalytics.SettingsGA.Build = new string[] { SGCenter.instance.analyticsSettings.ios.buildVersion, SGCenter.instance.analyticsSettings.android.buildVersion };
            GameAnalytics.SettingsGA.InfoLogEditor = false;
            GameAnalytics.SettingsGA.InfoLogBuild = false;
            // submit errors
            GameAnalytics.SettingsGA.SubmitErrors = true;
            // submit average fps? at intervals the AutoInstrumentation will request the average fps so they are send each new session start
            GameAnalytics.SettingsGA.SubmitFpsAverage = SGCenter.instance.analyticsSettings.submitAverageFps;
            // submit critical (it's below a seetable threshold)? Same as above, but the AutoInstrumentation will check the average fps has fallen below the set threshold before sending them.
            GameAnalytics.SettingsGA.SubmitFpsCritical = SGCenter.instance.analyticsSettings.submitCriticalFps;
            // critical fps threshold (look above)
            GameAnalytics.SettingsGA.FpsCriticalThreshold = SGCenter.instance.analyticsSettings.criticalFpsThreshold;
            // add custom resource item types (this can also be done live (aka ingame))
            GameAnalytics.SettingsGA.ResourceItemTypes = SGCenter.instance.analyticsSettings.resourceTypes.toList<string>();
            // add custom resource types (also does not need to be done here)
            GameAnalytics.SettingsGA.ResourceCurrencies = SGCenter.instance.analyticsSettings.resourceCurrencies.toList<string>();
        
            // The GameAnalytics component is added only on a device whose platform has a non-empty
            // key; in the editor or on other platforms gaEnabled stays false and every event is
            // dropped. A null key makes .Length throw here.
            if ((SGCenter.instance.analyticsSettings.ios.gaKey.Length > 0 && Application.platform == RuntimePlatform.IPhonePlayer) || 
                (SGCenter.instance.analyticsSettings.android.gaKey.Length > 0 && Application.platform == RuntimePlatform.Android))
            {
                gameObject.AddComponent<GameAnalytics>();
                
                gaEnabled = true;
            }

            // Flurry starts whenever an Android key is set, without checking which platform is
            // running.
            if (SGCenter.instance.analyticsSettings.android.flurryKey.Length > 0)
            {
                FlurryAndroid.Init(SGCenter.instance.analyticsSettings.android.flurryKey);
                // Start Session
                FlurryAndroid.OnStartSession();
                // set version
                FlurryAndroid.SetVersionName(SGCenter.instance.analyticsSettings.android.buildVersion);

                flurryEnabled = true;
            }

            dataToSend = new List<LogRecord>();
            sentErrors = new List<string>();
        }

        #region Events

        public static void NewBusinessEventGooglePlay(Prime31.IAPProduct product, string receipt, string signature, string zone = "default")
        {
            // Price is sent in hundredths, e.g. 4.5 becomes 450, and the int cast drops any
            // smaller fraction; the item type is the product id without its last dot segment (see
            // GetGroup).
            if (instance != null && instance.gaEnabled)
                GA_Business.NewEventGooglePlay(product.currencyCode, (int)(product.price * 100), product.GetGroup(), product.productId, zone, receipt, signature);
        }

        public static void NewBusinessEvent(Prime31.IAPProduct product, string zone = "default")
        {
            if (instance != null && instance.gaEnabled)
                GA_Business.NewEvent(product.currencyCode, (int)(product.price * 100), product.GetGroup(), product.productId, zone);
        }

        /// <summary>
        /// Design events are forwarded with or without a numeric value, only while GameAnalytics is
        /// enabled.
        /// </summary>
        public static void NewDesignEvent(string eventName, float eventValue)
        {
            if (instance != null && instance.gaEnabled)
                GA_Design.NewEvent(eventName, eventValue);
        }

        public static void NewDesignEvent(string eventName)
        {
            if (instance != null && instance.gaEnabled)
                GA_Design.NewEvent(eventName);
        }

        /// <summary>
        /// These overloads forward one to three progression levels, optionally with a score, to the
        /// matching GA_Progression call.
        /// </summary>
        public static void NewProgressionEvent(GA_Progression.GAProgressionStatus progressionStatus, string progression01)
        {
            if (instance != null && instance.gaEnabled)
                GA_Progression.NewEvent(progressionStatus, progression01);
        }

        public static void NewProgressionEvent(GA_Progression.GAProgressionStatus progressionStatus, string progression01, string progression02)
        {
            if (instance != null && instance.gaEnabled)
                GA_Progression.NewEvent(progressionStatus, progression01, progression02);
        }

        public static void NewProgressionEvent(GA_Progression.GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03)
        {
            if (instance != null && instance.gaEnabled)
                GA_Progression.NewEvent(progressionStatus, progression01, progression02, progression03);
        }

        public static void NewProgressionEvent(GA_Progression.GAProgressionStatus progressionStatus, string progression01, int score)
        {
            if (instance != null && instance.gaEnabled)
                GA_Progression.NewEvent(progressionStatus, progression01, score);
        }

        public static void NewProgressionEvent(GA_Progression.GAProgressionStatus progressionStatus, string progression01, string progression02, int score)
        {
            if (instance != null && instance.gaEnabled)
                GA_Progression.NewEvent(progressionStatus, progression01, progression02, score);
        }

        public static void NewProgressionEvent(GA_Progression.GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score)
        {
            if (instance != null && instance.gaEnabled)
                GA_Progression.NewEvent(progressionStatus, progression01, progression02, progression03, score);
        }

        /// <summary>
        /// Resource flows are passed through unchanged, with a source or sink direction, currency,
        /// amount, item type and item id.
        /// </summary>
        public static void NewResourceEvent(GA_Resource.GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            if (instance != null && instance.gaEnabled)
                GA_Resource.NewEvent(flowType, currency, amount, itemType, itemId);
        }

        public static void NewErrorEvent(GA_Error.GAErrorSeverity severity, string message)
        {
            if (instance != null && instance.gaEnabled)
                GA_Error.NewEvent(severity, message);
        }

        /// <summary>
        /// Error and Exception both map to Error; Assert and any unlisted log type map to Debug.
        /// </summary>
        GA_Error.GAErrorSeverity LogTypeToGaError(LogType type)
        {
            switch (type)
            {
                case LogType.Assert:
                    return GA_Error.GAErrorSeverity.GAErrorSeverityDebug;
                case LogType.Error:
                    return GA_Error.GAErrorSeverity.GAErrorSeverityError;
                case LogType.Exception:
                    return GA_Error.GAErrorSeverity.GAErrorSeverityError;
                case LogType.Log:
                    return GA_Error.GAErrorSeverity.GAErrorSeverityInfo;
                case LogType.Warning:
                    return GA_Error.GAErrorSeverity.GAErrorSeverityWarning;
                default:
                    return GA_Error.GAErrorSeverity.GAErrorSeverityDebug;
            }
        }

        void OnEnable()
        {
            // The log callback is active only while the component is enabled, and OnDisable passes
            // null so no handler stays registered.
            Application.RegisterLogCallback(HandleLog);
        }

        void OnDisable()
        {
            Application.RegisterLogCallback(null);
        }

        void HandleLog(string logString, string stackTrace, LogType type)
        {
            // When GameAnalytics is off, log messages aren't even queued.
            if (instance == null || !instance.gaEnabled)
                return;

            GA_Error.GAErrorSeverity severity = LogTypeToGaError(type);

            // Compares the integer values of two different enums, so which log types pass depends
            // on how GAErrorSeverity is numbered against VerbosityLevel (default Error = 4).
            if ((int)severity >= (int)SGCenter.instance.analyticsSettings.verbosityLevel)
            {
                // Messages logged without a trace get the current stack captured at this point.
                if(string.IsNullOrEmpty(stackTrace))
                    stackTrace = StackTraceUtility.ExtractStackTrace();

                // The key is the stack trace alone, so the same trace with a different message is
                // sent only once; the check searches up to 1000 strings for each log.
                if (!sentErrors.Contains(stackTrace))
                {
                    sentErrors.Add(stackTrace);
                    
                    if (sentErrors.Count > 1000)
                        sentErrors.RemoveAt(0);

                    // Timestamped in local time.
                    dataToSend.Add(new LogRecord(logString, stackTrace, severity, DateTime.Now));
                }
            }
        }
        
        void Update()
        {
            // The queue is sent from Update rather than from the log callback, and message and
            // stack are joined with CRLF.
            foreach (var data in dataToSend)
                if (instance.gaEnabled)
                    GameAnalytics.NewErrorEvent(data.type, data.message + "\r\n" + data.stack);
            
            // Cleared after the loop, because changing the list during foreach would throw.
            dataToSend.Clear();
        }
        #endregion
    }
}
