namespace Velteza.Network.Communication.Domain.NetworkCommunication
{
    using System;

    /// <summary>
    /// Where the communication layer writes its log.
    /// </summary>
    public interface ICommunicationLogger
    {
        /// <summary>
        /// NetworkPcapCommunicationManager logs through Info each time it opens an adapter.
        /// </summary>
        void Info(string message);

        void Warn(string message);

        void Error(string message);

        void Debug(string message);

        void Debug(string message, string category);

        void Debug(Exception ex);

        void Fatal(string message);

        void Trace(string message);

        void LogException(Exception ex);
    }
}
