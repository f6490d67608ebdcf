// Stands in for Prime31's Play Game Services plug-in (PlayGameServices, GPGManager): sign-in of a
// local player succeeds and raises the event; the best score per leaderboard and the achievements
// (unlocked, steps) are kept for the device, i.e. the data folder, and the show* calls log them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31
{
    public static class GPGManager
    {
        public static event Action<string> authenticationSucceededEvent;
        public static event Action<string> authenticationFailedEvent;

        internal static void RaiseAuthenticationSucceeded(string playerId)
        {
            if (authenticationSucceededEvent != null)
                authenticationSucceededEvent(playerId);
        }
    }

    public static class PlayGameServices
    {
        static string device;
        static bool signedIn;
        static readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        static readonly HashSet<string> unlocked = new HashSet<string>();
        static readonly Dictionary<string, int> steps = new Dictionary<string, int>();

        /// <summary>Another data folder is another device: signed out, nothing kept.</summary>
        static void Device()
        {
            if (device == Application.persistentDataPath)
                return;
            device = Application.persistentDataPath;
            signedIn = false;
            scores.Clear();
            unlocked.Clear();
            steps.Clear();
        }

        public static bool isSignedIn()
        {
            Device();
            return signedIn;
        }

        /// <summary>
        /// This always succeeds at once as local_player with no sign-in UI, so
        /// authenticationFailedEvent is never raised here. The real plug-in signs in through Google
        /// Play Games and can fail.
        /// </summary>
        public static void authenticate()
        {
            Device();
            signedIn = true;
            Debug.Log("Play Games: signed in as local_player");
            GPGManager.RaiseAuthenticationSucceeded("local_player");
        }

        public static void signOut()
        {
            Device();
            signedIn = false;
            Debug.Log("Play Games: signed out");
        }

        public static void submitScore(string leaderboardId, long score, string scoreTag)
        {
            Device();
            long best;
            if (!scores.TryGetValue(leaderboardId, out best) || score > best)
                scores[leaderboardId] = score;
            Debug.Log("Play Games: score " + score + " submitted to " + leaderboardId);
        }

        public static void showLeaderboards()
        {
            Device();
            Debug.Log("Play Games leaderboards: " + string.Join(", ", scores.Select(s => s.Key + " " + s.Value).ToArray()));
        }

        public static void showLeaderboard(string leaderboardId)
        {
            Device();
            long best;
            Debug.Log("Play Games leaderboard " + leaderboardId + ": " + (scores.TryGetValue(leaderboardId, out best) ? best.ToString() : "no score"));
        }

        public static void showAchievements()
        {
            Device();
            Debug.Log("Play Games achievements: " + string.Join(", ", unlocked.Select(a => a + " unlocked")
                .Concat(steps.Where(s => !unlocked.Contains(s.Key)).Select(s => s.Key + " " + s.Value + " steps")).ToArray()));
        }

        public static void revealAchievement(string achievementId)
        {
            Debug.Log("Play Games: achievement " + achievementId + " revealed");
        }

        public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
        {
            Device();
            if (unlocked.Add(achievementId))
                Debug.Log("Play Games: achievement " + achievementId + " unlocked");
        }

        /// <summary>
        /// Steps only add up here and never unlock the achievement; on Play Games an incremental
        /// achievement unlocks when its steps reach the total.
        /// </summary>
        public static void incrementAchievement(string achievementId, int numSteps)
        {
            Device();
            int done;
            steps.TryGetValue(achievementId, out done);
            steps[achievementId] = done + numSteps;
        }
    }
}
