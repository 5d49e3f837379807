namespace Dorroro.Common.Logging
{
    using System;
    using Velteza.Services.Log;

    /// <summary>
    /// The product's log: every entry goes to the shared log with "Dorroro" as its writer.
    /// </summary>
    public static class DorroroLogger
    {
        private const string Caller = "Dorroro";

        /// <summary>
        /// Writes a debug entry.
        /// </summary>
        public static void Debug(string message)
        {
            Logger.Debug(message, Caller);
        }

        /// <summary>
        /// Writes an exception as a debug entry.
        /// </summary>
        public static void Debug(Exception exception)
        {
            Logger.Debug(exception, Caller);
        }

        /// <summary>
        /// Writes an error entry.
        /// </summary>
        public static void Error(string message)
        {
            Logger.Error(message, Caller);
        }

        /// <summary>
        /// Writes a fatal entry.
        /// </summary>
        public static void Fatal(string message)
        {
            Logger.Fatal(message, Caller);
        }

        /// <summary>
        /// Writes an exception as an error entry.
        /// </summary>
        public static void LogException(Exception exception)
        {
            Logger.LogException(exception, Caller);
        }
    }
}
