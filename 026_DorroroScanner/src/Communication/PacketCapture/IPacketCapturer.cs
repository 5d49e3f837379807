/*
 * Defines a disposable capture engine that writes a dump file from either a network adapter or a
 * raw packet device, can pause, resume and stop, and reports start and completion through settable
 * callbacks.
 */
namespace Dorroro.Scanner.Communication.PacketCapture {
    using System;
    using PcapDotNet.Core;
    using Velteza.Scanner.Domain.Interfaces;

    public interface IPacketCapturer : IDisposable {
        Action CaptureStarted { get; set; }
        Action<Exception> CaptureCompleted { get; set; }
        bool IsCapturing { get; }
        bool IsPaused { get; }
        /// <summary>
        /// The size limit is unsigned, so a negative maximum cannot be passed.
        /// </summary>
        void StartCapture(INetworkAdapter networkAdapter, string dumpFilePath, ulong maxDumpFileSize);
        void StartCapture(IPacketDevice packetDevice, string dumpFilePath, ulong maxDumpFileSize);
        void PauseCapture();
        void ResumeCapture();
        void StopCapture();
    }
}
