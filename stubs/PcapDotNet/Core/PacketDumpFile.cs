// Stand-in replacement of the PcapDotNet capture library, written for this project from its callers.
using System;
using System.IO;
using PcapDotNet.Packets;

namespace PcapDotNet.Core
{
    /// <summary>
    /// A capture file in the classic pcap format: global header (magic 0xA1B2C3D4, version 2.4,
    /// snapshot length, Ethernet link) and a record header (seconds, microseconds, captured and
    /// original length) before each frame.
    /// </summary>
    public sealed class PacketDumpFile : IDisposable
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private readonly BinaryWriter writer;
        private readonly int snapshotLength;

        internal PacketDumpFile(string fileName, int snapshotLength)
        {
            this.snapshotLength = snapshotLength;
            writer = new BinaryWriter(new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read));
            writer.Write(0xA1B2C3D4u);
            writer.Write((ushort)2);
            writer.Write((ushort)4);
            writer.Write(0);
            writer.Write(0u);
            writer.Write((uint)snapshotLength);
            writer.Write(1u);
        }

        public void Dump(Packet packet)
        {
            var time = packet.Timestamp.Kind == DateTimeKind.Utc ? packet.Timestamp : packet.Timestamp.ToUniversalTime();
            long micros = (time - Epoch).Ticks / 10;
            int length = Math.Min(packet.Length, snapshotLength);
            lock (writer)
            {
                writer.Write((uint)(micros / 1000000));
                writer.Write((uint)(micros % 1000000));
                writer.Write((uint)length);
                writer.Write((uint)packet.Length);
                writer.Write(packet.Buffer, 0, length);
            }
        }

        public void Flush()
        {
            lock (writer)
            {
                writer.Flush();
            }
        }

        public void Dispose()
        {
            lock (writer)
            {
                writer.Dispose();
            }
        }
    }
}
