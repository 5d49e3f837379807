// Stand-in replacement of the PcapDotNet capture library, written for this project from its callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PcapDotNet.Packets;
using PcapDotNet.StandIn;

namespace PcapDotNet.Core
{
    public enum PacketCommunicatorReceiveResult
    {
        Ok,
        Timeout,
        Eof,
        BreakLoop
    }

    /// <summary>
    /// An open handle on the stand-in network: what it sends goes to the simulated devices (and is
    /// seen by the other handles), what they answer is queued here for ReceivePacket.
    /// </summary>
    public sealed class PacketCommunicator : IDisposable
    {
        private const int MaxQueued = 10000;

        private readonly Queue<Packet> received = new Queue<Packet>();
        private readonly int readTimeout;
        private bool breakRequested;
        private bool disposed;

        internal PacketCommunicator(int snapshotLength, int readTimeout)
        {
            SnapshotLength = snapshotLength;
            this.readTimeout = readTimeout;
            StandInNetwork.Attach(this);
        }

        public int SnapshotLength { get; }

        /// <summary>
        /// Waits up to the read timeout for a frame. After Break the next call returns Eof.
        /// </summary>
        public PacketCommunicatorReceiveResult ReceivePacket(out Packet packet)
        {
            packet = null;
            var deadline = DateTime.UtcNow.AddMilliseconds(readTimeout);
            lock (received)
            {
                while (received.Count == 0 && !breakRequested)
                {
                    ThrowIfDisposed();
                    int wait = readTimeout <= 0 ? Timeout.Infinite : (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                    if (readTimeout > 0 && wait <= 0)
                    {
                        return PacketCommunicatorReceiveResult.Timeout;
                    }
                    Monitor.Wait(received, wait);
                }
                if (breakRequested)
                {
                    breakRequested = false;
                    return PacketCommunicatorReceiveResult.Eof;
                }
                packet = received.Dequeue();
                return PacketCommunicatorReceiveResult.Ok;
            }
        }

        public void SendPacket(Packet packet)
        {
            ThrowIfDisposed();
            StandInNetwork.Transmit(packet, this);
        }

        /// <summary>
        /// Sends the queued frames in order.
        /// </summary>
        public void Transmit(PacketSendBuffer sendBuffer, bool isSync)
        {
            foreach (var packet in sendBuffer.Packets)
            {
                SendPacket(packet);
            }
        }

        public void Break()
        {
            lock (received)
            {
                breakRequested = true;
                Monitor.PulseAll(received);
            }
        }

        public PacketDumpFile OpenDump(string fileName) => new PacketDumpFile(fileName, SnapshotLength);

        /// <summary>
        /// Queues a frame for ReceivePacket, cut to the snapshot length.
        /// </summary>
        internal void Deliver(Packet packet)
        {
            if (packet.Length > SnapshotLength && SnapshotLength > 0)
            {
                packet = new Packet(packet.Buffer.Take(SnapshotLength).ToArray(), packet.Timestamp, packet.DataLink);
            }
            lock (received)
            {
                // Like a capture driver's buffer: a handle nobody reads from drops its oldest frames.
                if (received.Count >= MaxQueued)
                {
                    received.Dequeue();
                }
                received.Enqueue(packet);
                Monitor.PulseAll(received);
            }
        }

        public void Dispose()
        {
            StandInNetwork.Detach(this);
            lock (received)
            {
                disposed = true;
                received.Clear();
                Monitor.PulseAll(received);
            }
        }

        private void ThrowIfDisposed()
        {
            if (disposed)
            {
                throw new InvalidOperationException("The packet communicator is closed.");
            }
        }
    }

    /// <summary>
    /// Frames gathered for one Transmit; each takes its length plus a 16-byte header of the
    /// buffer's capacity.
    /// </summary>
    public sealed class PacketSendBuffer : IDisposable
    {
        private readonly uint capacity;
        private uint used;

        public PacketSendBuffer(uint capacity)
        {
            this.capacity = capacity;
        }

        internal List<Packet> Packets { get; } = new List<Packet>();

        public void Enqueue(Packet packet)
        {
            if (used + 16 + packet.Length > capacity)
            {
                throw new InvalidOperationException("Failed enqueueing to the send buffer: the buffer is full.");
            }
            used += 16 + (uint)packet.Length;
            Packets.Add(packet);
        }

        public void Dispose()
        {
            Packets.Clear();
        }
    }
}
