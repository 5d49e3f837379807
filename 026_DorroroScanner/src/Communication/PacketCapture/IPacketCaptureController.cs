/*
 * Controls writing packets to capture files: starting and stopping a capture at a file path,
 * adding plain, trace and response packets, and closing a trace file by its path.
 */
namespace Dorroro.Scanner.Communication.PacketCapture {
    using PcapDotNet.Packets;
    using Velteza.Scanner.Domain;

    public interface IPacketCaptureController {
        bool IsCapturing { get; }
        void StartCapture(string filePath);
        void CapturePacket(Packet packet);
        void StopCapture();
        void CaptureTracePacket(Packet packet);
        /// <summary>
        /// One overload takes a scanner response plus the trace path to write to, the other a
        /// request and response packet pair.
        /// </summary>
        void CaptureResponsePacket(ScannerResponse response, string tracePath);
        void CloseCaptureFile(string tracePath);
        void CaptureResponsePacket(Packet request, Packet response);
    }
}
