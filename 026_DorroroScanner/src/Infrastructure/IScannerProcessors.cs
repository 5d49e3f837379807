/*
 * Groups the scanner's protocol processors, settings, data manager and utilities behind one
 * interface, which classifiers, classifier factories and scanner phases receive whole. The
 * utilities bundle capture control, logging, communication and an exception handler. The interface
 * can also set the communication speed and scanner state and refresh.
 */
namespace Dorroro.Scanner.Infrastructure {
    using System;
    using PcapDotNet.Packets.IpV4;
    using Dorroro.Scanner.Communication;
    using Dorroro.Scanner.Communication.PacketCapture;
    using Dorroro.Scanner.Logging;
    using Velteza.Scanner.Domain;
    using Velteza.Scanner.Domain.Interfaces;

    public interface IScannerProcessors {
        DcpProcessor DcpProcessor { get; }
        ArpProcessor ArpProcessor { get; }
        EpmProcessor EpmProcessor { get; }
        IcmpProcessor IcmpProcessor { get; }
        SnmpProcessor SnmpProcessor { get; }
        ReadImplicitProcessor ReadImplicitProcessor { get; }
        PnioProcessor PnioProcessor { get; }
        LldpProcessor LldpProcessor { get; }
        ScannerSettings ScannerSettings { get; }
        ScannerDataManager DataManager { get; }
        IScannerUtilities ScannerUtilities { get; }
        /// <summary>
        /// The argument takes a ScannerSpeed value; that enum is declared in the order Slow, Fast,
        /// Slower.
        /// </summary>
        void SetCommunicationPhase(ScannerSpeed scannerSpeed);
        void SetScannerStatus(ScannerState scannerState);
        void Refresh();
    }

    public interface IScannerUtilities {
        IPacketCaptureController CaptureController { get; }
        IScannerLogger Logger { get; }
        IScannerCommunication Communication { get; }
        /// <summary>
        /// A get-only delegate that receives the exception to handle.
        /// </summary>
        Action<Exception> HandleException { get; }
    }

    /// <summary>
    /// Without explicit values, Slow is 0, Fast is 1 and Slower is 2, so comparing the numbers does
    /// not follow speed order.
    /// </summary>
    public enum ScannerSpeed {
        Slow,
        Fast,
        Slower
    }
}
