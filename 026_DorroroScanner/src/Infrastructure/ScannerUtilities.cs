/*
 * Bundles the capture controller, logger, communication object and exception callback that the
 * constructor receives into one object whose properties can be set only inside the class.
 */
using System;
using Dorroro.Scanner.Communication;
using Dorroro.Scanner.Communication.PacketCapture;
using Dorroro.Scanner.Logging;

namespace Dorroro.Scanner.Infrastructure
{
    public class ScannerUtilities : IScannerUtilities
    {
        public ScannerUtilities(IPacketCaptureController captureController, IScannerLogger scannerLogger, IScannerCommunication scannerCommunication, Action<Exception> handleException)
        {
            this.CaptureController = captureController;
            this.Logger = scannerLogger;
            this.Communication = scannerCommunication;
            this.HandleException = handleException;
        }

        public IPacketCaptureController CaptureController { get; private set; }

        public IScannerLogger Logger { get; private set; }

        public IScannerCommunication Communication { get; private set; }

        /// <summary>
        /// Only stored here; nothing in this class calls it, so callers decide when exceptions are
        /// routed to it.
        /// </summary>
        public Action<Exception> HandleException { get; private set; }
    }
}
