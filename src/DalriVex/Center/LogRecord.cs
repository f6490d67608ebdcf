/*
 * Holds one log entry (message, stack trace, GameAnalytics error severity and timestamp) and
 * renders it as a single text block.
 */
using System;
using UnityEngine;
using System.Globalization;

namespace DalriVex.Center
{
    /// <summary>
    /// Структура для хранения записи лога
    /// </summary>
    internal struct LogRecord
    {
        public string message;
        public string stack;
        public GameAnalyticsSDK.GA_Error.GAErrorSeverity type;
        public DateTime time;
        /// <summary>
        /// Конструктор записи лога
        /// </summary>
        /// <param name="logString">Сообщение</param>
        /// <param name="stackTrace">Стек</param>
        /// <param name="logtype">Тип записи</param>
        /// <param name="t">Время</param>
        public LogRecord(string logString, string stackTrace, GameAnalyticsSDK.GA_Error.GAErrorSeverity logtype, DateTime t)
        {
            message = logString;
            stack = stackTrace;
            type = logtype;
            time = t;
            // A non-empty stack gets a leading newline so it starts on its own line after the
            // message; an empty one adds nothing.
            if (stack != string.Empty)
                stack = "\n" + stack;
        }
        public override string ToString()
        {
            // The time is written month/day/year with a 24-hour clock in the invariant culture, so
            // the output doesn't depend on the device locale.
            return String.Format("[{0}][{3}]: {1}{2}\n", type, message, stack, time.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture));
        }
    }
}
