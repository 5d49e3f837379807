namespace Velteza.Network.Communication.Managers
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;

    using PcapDotNet.Core;
    using PcapDotNet.Packets;

    using Velteza.Network.Communication.Domain.NetworkCapture;
    using Velteza.Network.Communication.Domain.NetworkCommunication;
    using Velteza.Network.Communication.PacketCommunication.Domain;

    /// <summary>
    /// Sends frames on the packet device that the settings select and hands each received frame to
    /// the exchanges waiting for it. Every frame goes to the capture.
    /// </summary>
    public class NetworkPcapCommunicationManager : INetworkPcapCommunicationManager
    {
        private readonly NetworkCaptureManager captureManager;
        private readonly INetworkCaptureUtilities captureUtilities;
        private readonly ICommunicationLogger logger;
        /// <summary>
        /// Guarded by sync. The receiver copies the list under that lock before matching.
        /// </summary>
        private readonly List<Waiter> waiters = new List<Waiter>();
        private readonly object sync = new object();
        private readonly Stopwatch trafficWatch = Stopwatch.StartNew();
        private PacketCommunicator communicator;
        private INetworkPacketDevice openDevice;
        private long bytesThisSecond;

        public NetworkPcapCommunicationManager(INetworkCommunicationUtilities utilities, NetworkCaptureManager captureManager, INetworkCaptureUtilities captureUtilities, ICommunicationLogger logger)
        {
            this.Utilities = utilities;
            this.captureManager = captureManager;
            this.captureUtilities = captureUtilities;
            this.logger = logger;
        }

        public INetworkCommunicationUtilities Utilities { get; }

        /// <summary>
        /// Sends the frame and waits up to timeout milliseconds for the frames that isAnswer accepts:
        /// for the first only, or for all that come within the time when collectAll is set.
        /// </summary>
        public IPacketResponse Exchange(Packet request, Func<Packet, bool> isAnswer, int timeout, bool collectAll = false)
        {
            var response = new PacketResponse();
            var waiter = new Waiter(isAnswer);
            PacketCommunicator current;
            lock (this.sync)
            {
                current = this.Open();
                // The waiter is registered before sending, so an answer arriving right after
                // SendPacket is not missed.
                this.waiters.Add(waiter);
            }

            try
            {
                // Throttle sits outside sync, so its sleep does not block Open or the receiver's
                // copy of the waiters.
                this.Throttle(request.Length);
                current.SendPacket(request);
                response.Requests.Add(new PacketData(request));
                // The capture index is -1 when the frame was not captured.
                response.CaptureData = new CaptureData(this.captureManager.Capture(current, request), this.captureUtilities.Settings.CapturePath);

                var deadline = DateTime.UtcNow.AddMilliseconds(timeout);
                // The receiver adds answers and pulses under this same lock, so no pulse is lost
                // between check and wait.
                lock (waiter)
                {
                    // Re-checked after every pulse. With collectAll set, the wait always runs to
                    // the deadline.
                    while ((collectAll || waiter.Answers.Count == 0) && DateTime.UtcNow < deadline)
                    {
                        Monitor.Wait(waiter, deadline - DateTime.UtcNow);
                    }

                    foreach (var answer in waiter.Answers)
                    {
                        response.Responses.Add(new PacketData(answer));
                    }
                }
            }
            finally
            {
                // Removed even when sending throws, so the receiver stops matching frames for this
                // exchange.
                lock (this.sync)
                {
                    this.waiters.Remove(waiter);
                }
            }

            return response;
        }

        /// <summary>
        /// Sends the frame without waiting for an answer.
        /// </summary>
        public void Send(Packet packet)
        {
            PacketCommunicator current;
            lock (this.sync)
            {
                current = this.Open();
            }

            this.Throttle(packet.Length);
            current.SendPacket(packet);
            this.captureManager.Capture(current, packet);
        }

        /// <summary>
        /// Opens the selected device, or opens it again when another was selected since.
        /// </summary>
        private PacketCommunicator Open()
        {
            // Read on every call, so a newly selected adapter takes effect on the next send.
            var selected = this.Utilities.Settings.SelectedPacketDevice;
            if (selected == null)
            {
                throw new InvalidOperationException("No network adapter is selected.");
            }

            if (this.communicator == null || this.openDevice != selected)
            {
                // The receiver thread of the old communicator is not joined here.
                this.communicator?.Dispose();
                // Snapshot length 65536, promiscuous so frames for other addresses are seen, and a
                // 1000 ms read timeout.
                this.communicator = selected.Device.Open(65536, PacketDeviceOpenAttributes.Promiscuous, 1000);
                this.openDevice = selected;
                // The local copy keeps the thread on the communicator it started with after
                // this.communicator is replaced.
                var receiving = this.communicator;
                new Thread(() => this.Receive(receiving)) { IsBackground = true, Name = "Velteza packet receiver" }.Start();
                this.logger.Info("Opened " + selected.Description);
            }

            return this.communicator;
        }

        private void Receive(PacketCommunicator receiving)
        {
            try
            {
                while (true)
                {
                    var result = receiving.ReceivePacket(out var packet);
                    if (result == PacketCommunicatorReceiveResult.Eof)
                    {
                        return;
                    }

                    // Timeouts from the 1000 ms read land here and keep the loop going.
                    if (result != PacketCommunicatorReceiveResult.Ok)
                    {
                        continue;
                    }

                    // Every received frame is captured, whether or not any exchange is waiting for
                    // it.
                    this.captureManager.Capture(receiving, packet);
                    Waiter[] current;
                    lock (this.sync)
                    {
                        // The copy lets IsAnswer run outside sync while exchanges add and remove
                        // waiters.
                        current = this.waiters.ToArray();
                    }

                    foreach (var waiter in current)
                    {
                        // One frame can answer several waiters.
                        if (waiter.IsAnswer(packet))
                        {
                            lock (waiter)
                            {
                                waiter.Answers.Add(packet);
                                Monitor.PulseAll(waiter);
                            }
                        }
                    }
                }
            }
            catch (InvalidOperationException)
            {
                // the communicator was closed because another device was selected
            }
        }

        /// <summary>
        /// Holds the sender back while the bytes of the current second exceed the limit.
        /// </summary>
        private void Throttle(int length)
        {
            var limit = this.Utilities.Settings.MaxTrafficInBytesPerSecond;
            // The lock is held while sleeping, so concurrent senders queue behind one another.
            lock (this.trafficWatch)
            {
                if (this.trafficWatch.ElapsedMilliseconds >= 1000)
                {
                    this.trafficWatch.Restart();
                    this.bytesThisSecond = 0;
                }

                // With a limit of 1000 and 800 bytes sent, a 300-byte frame waits for the rest of
                // the second and then opens a new window. A frame above the limit still goes after
                // one wait.
                if (limit > 0 && this.bytesThisSecond + length > limit)
                {
                    Thread.Sleep((int)Math.Max(0, 1000 - this.trafficWatch.ElapsedMilliseconds));
                    this.trafficWatch.Restart();
                    this.bytesThisSecond = 0;
                }

                this.bytesThisSecond += length;
            }
        }

        /// <summary>
        /// Answers is guarded by locking the waiter itself.
        /// </summary>
        private class Waiter
        {
            public Waiter(Func<Packet, bool> isAnswer)
            {
                this.IsAnswer = isAnswer;
            }

            public Func<Packet, bool> IsAnswer { get; }

            public List<Packet> Answers { get; } = new List<Packet>();
        }
    }
}
