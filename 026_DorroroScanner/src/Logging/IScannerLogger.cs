/*
 * Logs exceptions in three ways: plain, as packet exceptions, or logged and traced alongside a
 * given packet.
 */
namespace Dorroro.Scanner.Logging {
    using System;
    using PcapDotNet.Packets;

    public interface IScannerLogger {
        void LogException(Exception ex);
        void LogPacketException(Exception ex);
        void LogAndTraceException(Packet packet, Exception ex);
    }
}
