using System;
using PcapDotNet.Packets;
using Dorroro.Scanner.Communication.PacketCapture;
using Velteza.Services.Log;

namespace Dorroro.Scanner.Logging
{
    /// <summary>
    /// Writes scanner failures to the shared log; a failure with a packet also keeps the packet in
    /// a trace file.
    /// </summary>
    public class ScannerLogger : IScannerLogger
    {
        private readonly Func<IPacketCaptureController> captureController;

        public ScannerLogger(Func<IPacketCaptureController> captureController)
        {
            this.captureController = captureController;
        }

        public void LogException(Exception ex)
        {
            if (ex != null)
            {
                Logger.LogException(ex, nameof(ScannerLogger));
            }
        }

        public void LogPacketException(Exception ex)
        {
            if (ex != null)
            {
                Logger.Debug(ex, nameof(ScannerLogger));
            }
        }

        public void LogAndTraceException(Packet packet, Exception ex)
        {
            LogException(ex);
            if (packet != null)
            {
                // The logger runs inside the receive loop: a trace that cannot be written is
                // logged too, so it does not end the loop.
                try
                {
                    captureController()?.CaptureTracePacket(packet);
                }
                catch (Exception traceFailure)
                {
                    LogException(traceFailure);
                }
            }
        }
    }
}
