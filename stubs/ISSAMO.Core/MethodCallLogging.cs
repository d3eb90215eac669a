// Replacement for the ISSAMO.Core library, which can't be had: only the members that SAMOScan calls.
using System;
using System.IO;

namespace ISSAMO.Core
{
    public enum LogEntryType
    {
        InMethod,
        OutMethod
    }

    /// <summary>
    /// Writes one line an entry while Enabled: with LogToConsole to standard error, which leaves
    /// standard output to the console protocol; with LogToFile to MethodCallLog.txt in the
    /// program's folder.
    /// </summary>
    public static class MethodCallLogging
    {
        #region Public methods

        public static bool Enabled { get; set; }

        public static bool LogToConsole { get; set; }

        public static bool LogToFile { get; set; }

        public static void LogEntry(LogEntryType entryType, MethodID mid)
        {
            Write(mid, entryType.ToString());
        }

        public static void LogEntry(MethodID mid, string message)
        {
            Write(mid, message);
        }

        public static void LogEntry(MethodID mid, Exception exception)
        {
            Write(mid, $"{exception.Message} {exception.StackTrace}".Replace(Environment.NewLine, " "));
        }

        #endregion

        #region Private methods

        private static void Write(MethodID mid, string text)
        {
            if (!Enabled)
            {
                return;
            }

            string line = $"[{DateTime.Now:dd.MM.yyyy HH:mm:ss.fff}] {mid} {text}";

            if (LogToConsole)
            {
                System.Console.Error.WriteLine(line);
            }

            if (LogToFile)
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MethodCallLog.txt"), line + Environment.NewLine);
            }
        }

        #endregion
    }
}
