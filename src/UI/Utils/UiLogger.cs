/*
 * Forwards log messages and exceptions to whatever handler is attached to LogEvent; with none
 * attached, both Log overloads do nothing.
 */
using System;

namespace Quaretix.Installer.UI.Utils
{
    internal static class UiLogger
    {
        public class LogEventArgs : EventArgs
        {
            public string Log;
            public Exception Exception;
        }

        public delegate void LogEventHandler(object sender, LogEventArgs e);

        /// <summary>
        /// This is a public delegate field rather than an event, so outside code may also assign or
        /// invoke it directly.
        /// </summary>
        public static LogEventHandler LogEvent;

        public static void Log(string log)
        {
            LogEvent?.Invoke(null, new LogEventArgs {Log = log});
        }

        public static void Log(Exception exception)
        {
            LogEvent?.Invoke(null, new LogEventArgs {Exception = exception});
        }
    }
}
