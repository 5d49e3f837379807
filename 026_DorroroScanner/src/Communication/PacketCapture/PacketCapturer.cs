/*
 * Records live traffic from a network device into a pcap dump file on a BackgroundWorker thread.
 * StartCapture finds the device, resets the byte counter and size limit, and starts the worker.
 * The worker opens the device, posts CaptureStarted to the constructing thread's dispatcher, opens
 * the dump and loops on ReceivePacket, writing each nonempty packet while not paused. The loop
 * ends on cancellation, on a WinPcap error, or once the written bytes reach the limit. StopCapture
 * breaks the receive call, cancels the worker and closes the dump, and completion reports any
 * worker error through CaptureCompleted.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Windows.Threading;
using PcapDotNet.Core;
using PcapDotNet.Packets;
using Dorroro.Scanner.Logging;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.Communication.PacketCapture
{
    public class PacketCapturer : IPacketCapturer, IDisposable
    {
        private readonly IScannerLogger scannerLogger;
        private readonly Dispatcher dispatcher;
        private BackgroundWorker packetConsumerWorker;
        private IPacketDevice selectedDevice;
        private PacketCommunicator packetCommunicator;
        private string dumpFilePath;
        private PacketDumpFile dumpFile;
        /// <summary>
        /// Guards dumpFile, because the worker writes packets into it while StopCapture may close
        /// it from the calling thread.
        /// </summary>
        private readonly object dumpFileLock = new object();
        /// <summary>
        /// Bytes of packet data written to the current dump. Each StartCapture resets it, and the
        /// worker compares it with pcapSizeThreshold after every receive that is not a timeout.
        /// </summary>
        private ulong pcapSizeInB = 0;
        private ulong pcapSizeThreshold = 52428800;
        /// <summary>
        /// Volatile because the caller's thread sets it and the worker loop reads it on every
        /// received packet.
        /// </summary>
        private volatile bool isPaused;

        public PacketCapturer(IScannerLogger scannerLogger)
        {
            this.scannerLogger = scannerLogger;
            // Keeps the dispatcher of the thread that builds the capturer, so CaptureStarted later
            // runs on that thread rather than on the worker.
            dispatcher = Dispatcher.CurrentDispatcher;
            IsCapturing = false;
        }

        public Action CaptureStarted
        {
            get;
            set;
        }

        public Action<Exception> CaptureCompleted
        {
            get;
            set;
        }

        public bool IsCapturing
        {
            get;
            private set;
        }
        public bool IsPaused
        {
            get { return isPaused; }
        }

        public void StartCapture(INetworkAdapter networkAdapter, string dumpFilePath, ulong maxDumpFileSize = 52428800)
        {
            if (networkAdapter == null)
            {
                throw new ArgumentNullException(nameof(networkAdapter));
            }

            // Matches by substring: the first local pcap device whose name contains the adapter's
            // unique name is used.
            var packetDevice = LivePacketDevice.AllLocalMachine.FirstOrDefault(p => p.Name.Contains(networkAdapter.UniqueName));
            if (packetDevice == null)
            {
                throw new ArgumentException(@"Unable to find packet device for given network adapter.", nameof(networkAdapter));
            }

            StartCapture(packetDevice, dumpFilePath, maxDumpFileSize);
        }

        public void StartCapture(IPacketDevice packetDevice, string dumpFilePath, ulong maxDumpFileSize = 52428800)
        {
            if (packetDevice == null)
            {
                throw new ArgumentNullException(nameof(packetDevice));
            }

            if (string.IsNullOrWhiteSpace(dumpFilePath))
            {
                throw new ArgumentException("DumpFilePath cannot be empty.", nameof(dumpFilePath));
            }

            this.dumpFilePath = dumpFilePath;
            // Resets the running byte count so the size limit applies to this dump file alone.
            this.pcapSizeInB = 0;
            this.pcapSizeThreshold = maxDumpFileSize;
            selectedDevice = packetDevice;
            this.packetConsumerWorker = new BackgroundWorker();
            packetConsumerWorker.WorkerSupportsCancellation = true;
            packetConsumerWorker.DoWork += PacketConsumerWorkerDoWork;
            packetConsumerWorker.RunWorkerCompleted += PacketConsumerWorkerRunWorkerCompleted;
            // The device is passed as the worker argument and read back from
            // DoWorkEventArgs.Argument; IsCapturing becomes true only after the worker has been
            // started.
            packetConsumerWorker.RunWorkerAsync(selectedDevice);
            IsCapturing = true;
        }

        public void PauseCapture()
        {
            if (IsPaused)
            {
                return;
            }

            this.isPaused = true;
        }

        public void ResumeCapture()
        {
            if (!this.IsPaused)
            {
                return;
            }

            this.isPaused = false;
        }

        public void StopCapture()
        {
            try
            {
                // Break makes a pending ReceivePacket return, so the loop can reach its condition
                // and see the flag that CancelAsync sets.
                this.packetCommunicator?.Break();
                this.packetConsumerWorker?.CancelAsync();

                // The dump is closed here only while a capture is running; when the size limit
                // ended the capture, the worker has already closed the dump and cleared
                // IsCapturing.
                if (this.IsCapturing && this.dumpFile != null)
                {
                    SaveDumpFile();
                }
            }
            catch (Exception exception)
            {
                scannerLogger.LogException(exception);
            }
            finally
            {
                // Runs even if closing the dump throws, so a later StartCapture finds a stopped,
                // unpaused capturer.
                this.IsCapturing = false;
                this.isPaused = false;
            }
        }

        private void SaveDumpFile()
        {
            lock (dumpFileLock)
            {
                if (dumpFile == null)
                {
                    return;
                }
                try { dumpFile.Flush(); } catch { } // Make sure all buffered data is writen to file
                try { dumpFile.Dispose(); } catch { } // Dispose will call flush again and at the same time close all netcap file streams
                // Clearing the field under the lock makes a second call return early and turns
                // later Dump calls in CapturePacket into no-ops.
                dumpFile = null;
            }
        }

        private void PacketConsumerWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // e.Error is null when the worker finished without throwing; otherwise it holds the
            // exception rethrown by the worker's outer catch.
            scannerLogger.LogException(e.Error);
            CaptureCompleted?.Invoke(e.Error);
        }

        private void PacketConsumerWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            var worker = sender as BackgroundWorker;
            var device = e.Argument as IPacketDevice;
            try
            {
                // Opens with a 65536-byte snapshot length, promiscuous mode and a 10 ms read
                // timeout; the communicator is also kept in a field so StopCapture can call Break
                // on it.
                using (var communicator = packetCommunicator = device.Open(65536, PacketDeviceOpenAttributes.Promiscuous, 10))
                {
                    if (CaptureStarted != null)
                    {
                        dispatcher.BeginInvoke(CaptureStarted);
                    }
                    dumpFile = packetCommunicator.OpenDump(this.dumpFilePath);
                    // Retrieving packets
                    Packet packet = null;
                    bool consuming = true;
                    do
                    {
                        try
                        {
                            PacketCommunicatorReceiveResult result = packetCommunicator.ReceivePacket(out packet);
                            switch (result)
                            {
                                // In a do-while, continue jumps to the loop condition, so a
                                // timeout still checks for cancellation but skips the size check.
                                case PacketCommunicatorReceiveResult.Timeout:
                                    // Timeout elapsed
                                    continue;
                                case PacketCommunicatorReceiveResult.Ok:
                                    // While paused, packets are still received but thrown away, so
                                    // the device keeps being read and the dump does not grow.
                                    if (!isPaused && packet.Buffer.Length > 0)
                                    {
                                        this.CapturePacket(packet);
                                    }
                                    break;
                                case PacketCommunicatorReceiveResult.Eof:
                                    break;
                                default:
                                    throw new InvalidOperationException("The result " + result + " should never be reached here");
                            }

                            // Example: with a 1000-byte limit, packets of 600 and 500 bytes bring
                            // the count to 600 and then 1100, so after the second packet the dump
                            // is closed and the loop exits.
                            if (this.pcapSizeInB >= this.pcapSizeThreshold)
                            {
                                this.SaveDumpFile();
                                this.IsCapturing = false;
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            scannerLogger.LogException(ex);
                            // Only errors whose message mentions WinPcap end the loop; any other
                            // exception is logged and receiving goes on.
                            if (ex.Message.Contains("WinPcap Error"))
                            {
                                consuming = false;
                                this.isPaused = false;
                            }
                        }
                    } while (!(worker.CancellationPending || !consuming));
                }
            }
            catch (Exception exception)
            {
                // Failures outside the receive loop, such as opening the device or the dump, clear
                // IsCapturing and are rethrown so they reach RunWorkerCompleted as e.Error.
                scannerLogger.LogException(exception);
                this.IsCapturing = false;
                throw;
            }
            finally
            {
                // Clears the pause flag however the worker ends.
                this.isPaused = false;
            }
        }

        private void CapturePacket(Packet packet)
        {
            lock (dumpFileLock)
            {
                this.dumpFile?.Dump(packet);
            }
            // Adds the packet's full buffer length, the measure the worker loop compares against
            // the size limit.
            this.pcapSizeInB += (ulong)packet.Buffer.Length;
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing stops any running capture and closes the dump before the worker is
                // released.
                StopCapture();
                packetConsumerWorker?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
