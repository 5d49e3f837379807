/*
 * Adapts the communication library's logger interface to the static Logger service, tagging each
 * forwarded entry with the fixed caller name "Communication".
 */
using Velteza.Network.Communication.Domain.NetworkCommunication;
using Velteza.Services.Log;
using System;


namespace Dorroro.Core
{
    public class NetworkCoreLogger : ICommunicationLogger
    {
        private const string Caller = "Communication";
        public void Info(string message)
        {
            // A newline is put before the message so it starts on its own line in the log output.
            // Warn, Error and Fatal do the same, while Trace and exception entries are passed on
            // unchanged.
            Logger.Info(Environment.NewLine + message, Caller);
        }

        public void Warn(string message)
        {
            Logger.Warn(Environment.NewLine + message, Caller);
        }

        public void Error(string message)
        {
            Logger.Error(Environment.NewLine + message, Caller);
        }

        public void Debug(string message)
        {
        }

        public void Debug(string message, string category)
        {
        }

        public void Debug(Exception ex)
        {
            Logger.Debug(ex, Caller);
        }

        public void Fatal(string message)
        {
            Logger.Fatal(Environment.NewLine + message, Caller);
        }

        public void Trace(string message)
        {
            Logger.Trace(message, Caller);
        }

        public void LogException(Exception ex)
        {
            Logger.LogException(ex, Caller);
        }
    }
}
