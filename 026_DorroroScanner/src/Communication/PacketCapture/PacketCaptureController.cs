/*
 * Writes packets to pcap dump files through the consumer communicator held in the shared
 * IPacketCommunicatorState. A continuous capture is opened by StartCapture, fed by CapturePacket
 * and closed by StopCapture, and its running flag lives in the shared state, so other holders of
 * that state see it. Single trace packets each go to a new numbered file. Request/response pairs
 * are appended to files obtained from DumpFileManager and stay open until CloseCaptureFile is
 * called.
 */
using System.IO;
using PcapDotNet.Core;
using PcapDotNet.Packets;
using Dorroro.Scanner.Infrastructure;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.Communication.PacketCapture
{
    public class PacketCaptureController : IPacketCaptureController
    {
        /// <summary>
        /// Open continuous-capture dump; it is non-null only between a StartCapture that took
        /// effect and the matching StopCapture.
        /// </summary>
        private PacketDumpFile dumpFile;
        private readonly IPacketCommunicatorState state;
        private readonly IScannerSettings scannerSettings;
        private int traceCount;

        public PacketCaptureController(IPacketCommunicatorState communicatorState, IScannerSettings scannerSettings)
        {
            state = communicatorState;
            this.scannerSettings = scannerSettings;
            DumpFileManager = new DumpFileManager();
        }

        public DumpFileManager DumpFileManager { get; private set; }
        public bool IsCapturing { get => state.IsCapturing; set => state.IsCapturing = value; }

        public void StartCapture(string filePath)
        {
            // Does nothing if a capture is already running or no consumer communicator exists yet,
            // so a second call cannot replace the open dump.
            if (!IsCapturing && state.ConsumerCommunicator != null)
            {
                dumpFile = state.ConsumerCommunicator.OpenDump(filePath);
                state.IsCapturing = true;
            }
        }

        public void CapturePacket(Packet packet)
        {
            // IsCapturing is not checked; the null test alone drops packets once StopCapture has
            // released the dump.
            if (dumpFile != null)
            {
                dumpFile.Dump(packet);
            }
        }

        public void StopCapture()
        {
            if (IsCapturing && dumpFile != null)
            {
                IsCapturing = false;
                // Flushes before disposing so buffered packets are written, then nulls the field
                // so later CapturePacket calls are ignored.
                dumpFile.Flush();
                dumpFile.Dispose();
                dumpFile = null;
            }
        }

        public void CaptureTracePacket(Packet packet)
        {
            if (state.ConsumerCommunicator != null)
            {
                DumpFileManager.SetCommunicator(state.ConsumerCommunicator);

                if (packet != null)
                {
                    if (!Directory.Exists(scannerSettings.TraceDirectory))
                        Directory.CreateDirectory(scannerSettings.TraceDirectory);

                    string tracePath;
                    // Tries trace_N.pcap with rising N until the name is free, and traceCount
                    // never goes back down. With trace_0 and trace_1 present and traceCount at 0,
                    // it writes trace_2 and leaves traceCount at 3. The name is appended to the
                    // directory string with no separator added.
                    do
                    {
                        tracePath = scannerSettings.TraceDirectory + "trace_" + traceCount + ".pcap";
                        traceCount++;
                    }
                    while (File.Exists(tracePath));

                    using (var dump = state.ConsumerCommunicator.OpenDump(tracePath))
                    {
                        dump.Dump(packet);
                    }
                }
            }
        }

        public void CaptureResponsePacket(ScannerResponse response, string tracePath)
        {
            if (state.ConsumerCommunicator != null)
            {
                DumpFileManager.SetCommunicator(state.ConsumerCommunicator);

                if (response.RequestPacket != null && response.ResponsePacket != null)
                {
                    if (!Directory.Exists(scannerSettings.RecordDirectory))
                        Directory.CreateDirectory(scannerSettings.RecordDirectory);

                    response.TracePath = tracePath;
                    
                    // The file stays open after these writes; CloseCaptureFile must later be
                    // called with the same path to close it.
                    var file = DumpFileManager.GetFile(response.TracePath);
                    if (file != null)
                    {
                        file.Dump(response.RequestPacket);
                        file.Dump(response.ResponsePacket);
                        response.TracePacketIndex = file.PacketIndex;
                    }
                }
            }
        }

        public void CloseCaptureFile(string tracePath)
        {
            DumpFileManager.CloseFile(tracePath);
        }

        public void CaptureResponsePacket(Packet request, Packet response)
        {
            var tracePath = scannerSettings.GetNextRecordPath();
            var scannerResponse = new ScannerResponse();
            scannerResponse.RequestPackets.Add(request);
            scannerResponse.ResponsePackets.Add(response);
            CaptureResponsePacket(scannerResponse, tracePath);
            CloseCaptureFile(tracePath);
        }
    }
}
