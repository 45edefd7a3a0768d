using System;
using System.IO;

namespace App.GsClient
{
    /// <summary>
    /// Appends time-stamped lines to GsClient.log beside the program. Safe to call from several
    /// threads.
    /// </summary>
    static class Logger
    {
        private static readonly object logLocker = new object();
        private static readonly string logPath = Path.Combine(AppContext.BaseDirectory, "GsClient.log");

        public static void Log(string message)
        {
            lock (logLocker)
            {
                File.AppendAllText(logPath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") + message + Environment.NewLine);
            }
        }
    }
}
