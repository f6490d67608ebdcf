/*
 * Wraps the Play Game Services plugin behind static calls. Awake records the instance, reads the
 * current sign-in state, and authenticates when settings ask for auto-connect. The other static
 * methods forward to PlayGameServices, while the static connected flag is updated by Awake, the
 * authentication handlers and Logout.
 */
using System;
using UnityEngine;
using Prime31;

namespace DalriVex.Center
{
    public class SGStoreGameServices : MonoBehaviour
    {
        public delegate void DAuthenticateResult(bool result, string error);            

        /// <summary>
        /// Static, so IsConnected works without an instance; it changes only in Awake, the
        /// authentication handlers and Logout.
        /// </summary>
        private static bool connected = false;

        private static SGStoreGameServices instance = null;
        public static bool Initialized
        {
            // True once any Awake has run.
            get { return instance != null; }
        }

        void Awake()
        {
            instance = this;
            connected = PlayGameServices.isSignedIn();
            if (connected)
                Debug.Log("StoreGameServices is Connected!");
            else
                Debug.Log("StoreGameServices is not connected");
            
            // Auto-connect is tried only when the player is not already signed in.
            if (!connected && SGCenter.instance.storeServicesSettings.autoConnect)
                Authenticate();
        }

        public static bool IsConnected
        {
            get { return connected; }
        }

        /// <summary>
        /// Each call adds its own pair of one-shot handlers; whichever event fires first removes
        /// both, so the callback runs at most once per call.
        /// </summary>
        public static void Authenticate(DAuthenticateResult callback = null)
        {
            Debug.Log("Connecting to Play Services...");

            // Declared null first so each handler can refer to itself and to the other when both
            // unsubscribe after either fires.
            Action<string> successDelegate = null;
            Action<string> failDelegate = null;
            successDelegate = delegate(string data)
            {
                GPGManager.authenticationSucceededEvent -= successDelegate;                
                GPGManager.authenticationFailedEvent -= failDelegate;
                connected = true;
                Debug.Log("StoreGameServices Connected!");
                if (callback != null)
                    callback(true, data);
            };

            failDelegate = delegate(string data)
            {
                GPGManager.authenticationFailedEvent -= failDelegate;                
                GPGManager.authenticationSucceededEvent -= successDelegate;
                connected = false;
                Debug.LogWarning("StoreGameServices Failed to connect! " + data);
                if (callback != null)
                    callback(false, data);
            };

            // Handlers are subscribed before authenticate is called so that an immediate result is
            // not missed.
            GPGManager.authenticationSucceededEvent += successDelegate;
            GPGManager.authenticationFailedEvent += failDelegate;

            PlayGameServices.authenticate();
        }

        public static void Logout()
        {
            PlayGameServices.signOut();
            connected = false;
        }

        public static void ShowLeaderboards()
        {
            PlayGameServices.showLeaderboards();
        }

        public static void ShowLeaderboard(string id)
        {
            PlayGameServices.showLeaderboard(id);
        }

        public static void SubmitScore(string id, long score)
        {
            // An empty string goes as the third argument with every score.
            PlayGameServices.submitScore(id, score, string.Empty);         
        }
         

        public static void ShowAchievements()
        {
            PlayGameServices.showAchievements();
        }

        public static void RevealAchievement(string id)
        {
            PlayGameServices.revealAchievement(id);
        }

        public static void UnlockAchievement(string id, bool showNotification = true)
        {            
            // The analytics event name is "AchievementUnlocked:" plus the id, sent before the
            // unlock request.
            SGAnalytics.NewDesignEvent("AchievementUnlocked:" + id);
            PlayGameServices.unlockAchievement(id, showNotification);
        }

        public static void SetAchievementProgress(string id, int steps, int maxSteps)
        {
        }

        public static void IncrementAchievementProgress(string id, int stepsToAdd, int maxSteps)
        {
            PlayGameServices.incrementAchievement(id, stepsToAdd);
        }             
    }
}
