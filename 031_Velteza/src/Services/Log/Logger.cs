using System;
using System.Diagnostics;
using System.Globalization;

namespace Velteza.Services.Log
{
    /// <summary>
    /// Shared log: each entry carries its level and the caller that wrote it, and goes to the trace listeners.
    /// </summary>
    public static class Logger
    {
        private static readonly object writeLock = new object();

        /// <summary>Writes an information entry.</summary>
        public static void Info(string message, string caller = null) => Write("INFO", message, caller);

        /// <summary>Writes a warning entry.</summary>
        public static void Warn(string message, string caller = null) => Write("WARN", message, caller);

        /// <summary>Writes an error entry.</summary>
        public static void Error(string message, string caller = null) => Write("ERROR", message, caller);

        /// <summary>Writes a fatal entry.</summary>
        public static void Fatal(string message, string caller = null) => Write("FATAL", message, caller);

        /// <summary>Writes a trace entry.</summary>
        public static void Trace(string message, string caller = null) => Write("TRACE", message, caller);

        /// <summary>Writes a debug entry.</summary>
        public static void Debug(string message, string caller = null) => Write("DEBUG", message, caller);

        /// <summary>Writes an exception as a debug entry.</summary>
        public static void Debug(Exception exception, string caller = null) => Write("DEBUG", exception?.ToString(), caller);

        /// <summary>Writes an exception as an error entry.</summary>
        public static void LogException(Exception exception, string caller = null) => Write("ERROR", exception?.ToString(), caller);

        private static void Write(string level, string message, string caller)
        {
            var line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}: {3}",
                DateTime.Now, level, string.IsNullOrEmpty(caller) ? "-" : caller, message);
            lock (writeLock)
            {
                System.Diagnostics.Trace.WriteLine(line);
            }
        }
    }
}
