// Stands in for the GameAnalytics SDK (GameAnalytics, Settings, GA_Business, GA_Design,
// GA_Progression, GA_Resource, GA_Error and their enums; GAPlatform is in src): settings are kept
// and each event is logged as one line.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public class Settings
    {
        /// <summary>
        /// Keys are only stored and never read in this stub; the real SDK uses the game and secret
        /// keys to authorise the events it sends.
        /// </summary>
        readonly Dictionary<GAPlatform, string> gameKeys = new Dictionary<GAPlatform, string>();
        readonly Dictionary<GAPlatform, string> secretKeys = new Dictionary<GAPlatform, string>();

        public string[] Build;
        public bool InfoLogEditor;
        public bool InfoLogBuild;
        public bool SubmitErrors;
        public bool SubmitFpsAverage;
        public bool SubmitFpsCritical;
        public int FpsCriticalThreshold;
        public List<string> ResourceItemTypes;
        public List<string> ResourceCurrencies;

        public void UpdateGameKey(GAPlatform platform, string key)
        {
            gameKeys[platform] = key;
        }

        public void UpdateSecretKey(GAPlatform platform, string secret)
        {
            secretKeys[platform] = secret;
        }
    }

    public class GameAnalytics : MonoBehaviour
    {
        public static readonly Settings SettingsGA = new Settings();

        /// <summary>
        /// Every event ends here and is only written to the Unity log; the real SDK queues events
        /// and sends them to the GameAnalytics servers.
        /// </summary>
        internal static void Log(string kind, params object[] fields)
        {
            Debug.Log("GameAnalytics " + kind + " event: " + string.Join(" ", fields.Where(f => f != null).Select(f => f.ToString()).ToArray()));
        }

        /// <summary>Dropped unless the settings submit errors.</summary>
        public static void NewErrorEvent(GA_Error.GAErrorSeverity severity, string message)
        {
            if (SettingsGA.SubmitErrors)
                Log("error", severity, message);
        }
    }

    public static class GA_Business
    {
        public static void NewEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
            GameAnalytics.Log("business", currency, amount, itemType, itemId, cartType);
        }

        public static void NewEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
            GameAnalytics.Log("business", currency, amount, itemType, itemId, cartType, receipt, signature);
        }
    }

    public static class GA_Design
    {
        public static void NewEvent(string eventName)
        {
            GameAnalytics.Log("design", eventName);
        }

        public static void NewEvent(string eventName, float eventValue)
        {
            GameAnalytics.Log("design", eventName, eventValue);
        }
    }

    public static class GA_Progression
    {
        public enum GAProgressionStatus { Undefined = 0, Start = 1, Complete = 2, Fail = 3 }

        public static void NewEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            Send(progressionStatus, null, progression01);
        }

        public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, string progression02)
        {
            Send(progressionStatus, null, progression01, progression02);
        }

        public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03)
        {
            Send(progressionStatus, null, progression01, progression02, progression03);
        }

        public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, int score)
        {
            Send(progressionStatus, score, progression01);
        }

        public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, int score)
        {
            Send(progressionStatus, score, progression01, progression02);
        }

        public static void NewEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score)
        {
            Send(progressionStatus, score, progression01, progression02, progression03);
        }

        static void Send(GAProgressionStatus status, int? score, params string[] progression)
        {
            GameAnalytics.Log("progression", status, string.Join(":", progression), score);
        }
    }

    public static class GA_Resource
    {
        public enum GAResourceFlowType { Undefined = 0, Source = 1, Sink = 2 }

        public static void NewEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            GameAnalytics.Log("resource", flowType, currency, amount, itemType, itemId);
        }
    }

    public static class GA_Error
    {
        /// <summary>Numbered as SGCenter's VerbosityLevel, which SGAnalytics compares with it.</summary>
        public enum GAErrorSeverity
        {
            GAErrorSeverityDebug = 1,
            GAErrorSeverityInfo = 2,
            GAErrorSeverityWarning = 3,
            GAErrorSeverityError = 4,
            GAErrorSeverityCritical = 5
        }

        public static void NewEvent(GAErrorSeverity severity, string message)
        {
            GameAnalytics.NewErrorEvent(severity, message);
        }
    }
}
