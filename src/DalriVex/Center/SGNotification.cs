/*
 * Schedules and cancels Android local notifications by calling static methods of a Java
 * notification manager class through Unity's Java bridge. The TimeSpan overloads cut delays to
 * whole seconds and forward to the long overloads, which convert seconds to milliseconds and pack
 * the colour into one RGB integer. Each call creates and disposes its own Java class handle, and
 * CancelNotification takes the same id used when scheduling.
 */
using System;
using UnityEngine;

namespace DalriVex.Center
{
	class SGNotification {
        
        static string fullClassName = "net.agasper.unitynotification.UnityNotificationManager";
        /// <summary>
        /// Activity class name sent with every scheduled notification.
        /// </summary>
        static string UnityClass = "net.agasper.immersivemodeplugin.ImmersiveActivity";

        #region NonRepeating Methods

        public static void SendNotification(int id, TimeSpan delay, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "")
        {
            // Fractions of a second are dropped, e.g. 90.7 s becomes 90 here and 90000 ms below.
            SendNotification(id, (long)(int)delay.TotalSeconds, title, message, bgColor, sound, vibrate, lights, bigIcon);
        }

        public static void SendNotification(int id, long delay, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "")
        {
            using (AndroidJavaClass notificationManager = new AndroidJavaClass (fullClassName))
            if (notificationManager != null)
            {
                // The message is passed twice and the small icon resource is "notify_icon_small";
                // the colour packs as 0xRRGGBB with alpha ignored, e.g. (255,128,0) gives
                // 255*65536 + 128*256 + 0 = 16744448.
                notificationManager.CallStatic("SetNotification", id, UnityClass, delay * 1000, title, message, message, sound ? 1 : 0, vibrate ? 1 : 0, lights ? 1 : 0, bigIcon, "notify_icon_small", bgColor.r * 65536 + bgColor.g * 256 + bgColor.b);
            }
        }

        #endregion


        #region Repeating Methods

        public static void SendRepeatingNotification(int id, TimeSpan delay, TimeSpan timeout, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "")
        {
            SendRepeatingNotification(id, (long)(int)delay.TotalSeconds, (long)(int)timeout.TotalSeconds, title, message, bgColor, sound, vibrate, lights, bigIcon);
        }

        public static void SendRepeatingNotification(int id, long delay, long timeout, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "")
        {
            using (AndroidJavaClass notificationManager = new AndroidJavaClass (fullClassName))
            if (notificationManager != null)
            {
                // Timeout is converted from seconds to milliseconds as well, e.g. 86400 s is sent
                // as 86400000.
                notificationManager.CallStatic("SetRepeatingNotification", id, UnityClass, delay * 1000, title, message, message, timeout * 1000, sound ? 1 : 0, vibrate ? 1 : 0, lights ? 1 : 0, bigIcon, "notify_icon_small", bgColor.r * 65536 + bgColor.g * 256 + bgColor.b);
            }
        }
        #endregion

        #region Cancel


        public static void CancelNotification(int id)
        {
            using (AndroidJavaClass notificationManager = new AndroidJavaClass (fullClassName))
            if (notificationManager != null)
            {
                // Uses the id passed when the notification was scheduled.
                notificationManager.CallStatic("CancelNotification", id);
            }
        }

        #endregion

    }
}
