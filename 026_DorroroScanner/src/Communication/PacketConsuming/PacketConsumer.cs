/*
 * Reads live traffic from a network device on a BackgroundWorker and hands each received packet to
 * the capture controller and then to the classifier. StartCommunication records the device and
 * starts the worker. The worker calls actions.ConsumerStart, opens the device, stores the
 * communicator in the shared state and signals ConsumerStarted, then loops on ReceivePacket.
 * StopCommunication cancels the worker and breaks the stored communicator; when the worker ends,
 * its error is logged and ConsumerCompleted runs on the constructing thread's dispatcher.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;
using PcapDotNet.Core;
using PcapDotNet.Packets;
using Dorroro.Scanner.Communication.PacketConsuming.Domain;
using Dorroro.Scanner.Infrastructure;

namespace Dorroro.Scanner.Communication.PacketConsuming
{
    public class PacketConsumer : IPacketCommunicator, IDisposable
    {
        private readonly IPacketConsumerActions actions;
        private readonly IPacketClassifier packetClassifier;
        private readonly IPacketCommunicatorState state;
        private readonly IScannerUtilities scannerUtilities;
        private readonly Dispatcher dispatcher;
        private BackgroundWorker packetConsumerWorker;
        private IPacketDevice selectedDevice;
        private bool consumerBreak;

        public PacketConsumer(IPacketClassifier packetClassifier, IPacketConsumerActions actions, IPacketCommunicatorState state, IScannerUtilities scannerUtilities)
        {
            // Dispatcher of the constructing thread; the completion handler posts its logging and
            // callback to it.
            dispatcher = Dispatcher.CurrentDispatcher;
            this.actions = actions;
            this.packetClassifier = packetClassifier;
            this.state = state;
            this.scannerUtilities = scannerUtilities;
        }

        public IPacketDevice SelectedDevice
        {
            get { return selectedDevice; }
            set { selectedDevice = value; }
        }

        public void StartCommunication(IPacketDevice newSelectedDevice)
        {
            SelectedDevice = newSelectedDevice;
            // Each call builds a new worker and replaces the field, so StopCommunication and
            // Dispose act on the most recent one.
            packetConsumerWorker = new BackgroundWorker();
            packetConsumerWorker.WorkerSupportsCancellation = true;
            packetConsumerWorker.DoWork += PacketConsumerWorkerDoWork;
            packetConsumerWorker.RunWorkerCompleted += PacketConsumerWorkerRunWorkerCompleted;
            packetConsumerWorker.RunWorkerAsync(newSelectedDevice);
        }

        public void StopCommunication()
        {
            if (packetConsumerWorker != null)
                packetConsumerWorker.CancelAsync();

            // The communicator comes from shared state, so Break reaches whichever device the
            // worker opened last; it lets a blocked ReceivePacket return so the cancellation check
            // can run.
            if (state.ConsumerCommunicator != null)
                state.ConsumerCommunicator.Break();
        }

        private void PacketConsumerWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            dispatcher.BeginInvoke(new Action(() =>
            {
                scannerUtilities.Logger.LogException(e.Error);
                actions.ConsumerCompleted();
            }));
        }

        private void PacketConsumerWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            var worker = sender as BackgroundWorker;
            var device = e.Argument as IPacketDevice;
            // Called before the try, so an exception thrown here skips the worker's catch and
            // reaches RunWorkerCompleted as e.Error.
            actions.ConsumerStart();
            try
            {
                // Opens with a 65536-byte snapshot length, promiscuous mode and a 10 ms read
                // timeout, and publishes the communicator to the shared state before use.
                using (PacketCommunicator communicator = state.ConsumerCommunicator = device.Open(65536, PacketDeviceOpenAttributes.Promiscuous, 10))
                {
                    actions.ConsumerStarted();
                    // Retrieving packets
                    Packet packet = null;
                    bool consuming = true;
                    do
                    {
                        try
                        {
                            PacketCommunicatorReceiveResult result = state.ConsumerCommunicator.ReceivePacket(out packet);
                            switch (result)
                            {
                                case PacketCommunicatorReceiveResult.Timeout:
                                    // Timeout elapsed
                                    continue;
                                case PacketCommunicatorReceiveResult.Ok:
                                    // While BlockProcessing is set, packets are received and
                                    // dropped, neither recorded nor classified.
                                    if (!state.BlockProcessing)
                                    {
                                        if (packet.Buffer.Length == 0)
                                            break;
                                        // The packet is recorded before it is classified.
                                        scannerUtilities.CaptureController.CapturePacket(packet);
                                        packetClassifier.Classify(packet);
                                    }
                                    break;
                                case PacketCommunicatorReceiveResult.Eof:
                                    break;
                                default:
                                    throw new InvalidOperationException("The result " + result + " should never be reached here");
                            }
                        }
                        catch (Exception ex)
                        {
                            scannerUtilities.Logger.LogAndTraceException(packet, ex);
                            // A WinPcap error also tells the packet producer to stop and ends this
                            // loop; other errors are logged and receiving continues.
                            if (ex.Message.Contains("WinPcap Error"))
                            {
                                actions.StopPacketProducer();
                                consuming = false;
                            }
                        }
                    } while (!(worker.CancellationPending || !consuming));
                }
            }
            catch (Exception ex)
            {
                // Errors from opening the device are logged and swallowed, so the worker then
                // completes with no error; a failing logger is ignored as well.
                try
                {
                    scannerUtilities.Logger.LogException(ex);
                }
                catch
                {
                    // What can we do?
                }
            }
        }

        private void Dispose(bool disposing)
        {
            // Releases only the worker; it neither cancels the loop nor breaks the communicator.
            if (disposing)
                packetConsumerWorker?.Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
