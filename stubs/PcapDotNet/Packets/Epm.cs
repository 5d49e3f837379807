// Stand-in replacement of the PcapDotNet packet library, written for this project from its callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PcapDotNet.Packets.IpV4;
using PcapDotNet.Packets.PnioCm;
using PcapDotNet.Packets.Rpc;

namespace PcapDotNet.Packets.Epm
{
    public enum EpmFloorProtocol : byte
    {
        UDP = 0x08,
        IP = 0x09,
        RpcConnectionless = 0x0A,
        UUID = 0x0D
    }

    /// <summary>
    /// One floor of a protocol tower: an interface UUID, a UDP port or an IP address.
    /// </summary>
    public sealed class EpmFloor
    {
        internal EpmFloor(EpmFloorProtocol protocol, RpcObjectUuid uuid, ushort udpPort)
        {
            Protocol = protocol;
            Uuid = uuid;
            UdpPort = udpPort;
        }

        public EpmFloorProtocol Protocol { get; }

        public RpcObjectUuid Uuid { get; }

        public ushort UdpPort { get; }
    }

    public sealed class EpmEntry
    {
        internal EpmEntry(RpcObjectUuid objectUuid, string annotation, IList<EpmFloor> floors)
        {
            Object = objectUuid;
            Annotation = annotation;
            Floors = floors;
        }

        public RpcObjectUuid Object { get; }

        public string Annotation { get; }

        public IList<EpmFloor> Floors { get; }
    }

    /// <summary>
    /// The answer of an endpoint mapper lookup: the handle for the next lookup and the entries.
    /// </summary>
    public sealed class EpmRes
    {
        internal EpmRes(byte[] body, Endianity endianity)
        {
            Endianity = endianity;
            Handle = Bytes.Copy(body, 0, 20);
            uint count = Bytes.ReadUInt(body, 20, endianity);
            var entries = new List<EpmEntry>();
            if (count > 0)
            {
                int position = 24 + 8;
                int actual = (int)Bytes.ReadUInt(body, position, endianity);
                position += 4;
                var heads = new List<Tuple<RpcObjectUuid, string>>();
                for (int i = 0; i < actual; i++)
                {
                    var objectUuid = new RpcObjectUuid(body, position, endianity);
                    int length = (int)Bytes.ReadUInt(body, position + 24, endianity);
                    heads.Add(Tuple.Create(objectUuid, Bytes.Text(body, position + 28, length)));
                    position = Bytes.Pad4(position + 28 + length);
                }
                foreach (var head in heads)
                {
                    int towerLength = (int)Bytes.ReadUInt(body, position + 4, endianity);
                    entries.Add(new EpmEntry(head.Item1, head.Item2, ReadTower(body, position + 8)));
                    position = Bytes.Pad4(position + 8 + towerLength);
                }
            }
            Entries = entries;
        }

        public byte[] Handle { get; }

        public IList<EpmEntry> Entries { get; }

        public Endianity Endianity { get; }

        private static IList<EpmFloor> ReadTower(byte[] body, int position)
        {
            var floors = new List<EpmFloor>();
            int count = Bytes.ReadUShort(body, position, Endianity.Small);
            position += 2;
            for (int i = 0; i < count; i++)
            {
                int lhsLength = Bytes.ReadUShort(body, position, Endianity.Small);
                var protocol = (EpmFloorProtocol)body[position + 2];
                int rhs = position + 2 + lhsLength;
                int rhsLength = Bytes.ReadUShort(body, rhs, Endianity.Small);
                floors.Add(new EpmFloor(protocol,
                    protocol == EpmFloorProtocol.UUID ? new RpcObjectUuid(body, position + 3, Endianity.Small) : null,
                    protocol == EpmFloorProtocol.UDP ? Bytes.ReadUShort(body, rhs + 2, Endianity.Big) : (ushort)0));
                position = rhs + 2 + rhsLength;
            }
            return floors;
        }

        /// <summary>
        /// Writes a lookup answer with at most one entry (a PNIO interface over UDP) and a status.
        /// </summary>
        internal static byte[] Write(byte[] handle, RpcObjectUuid objectUuid, string annotation, RpcObjectUuid interfaceUuid,
            IpV4Address address, ushort port, uint status, Endianity e)
        {
            var body = new List<byte>(handle);
            if (objectUuid == null)
            {
                Add(body, 0u, e);
                Add(body, 0u, e);
                Add(body, 0u, e);
                Add(body, 0u, e);
                Add(body, status, e);
                return body.ToArray();
            }
            Add(body, 1u, e);
            Add(body, 1u, e);
            Add(body, 0u, e);
            Add(body, 1u, e);
            var uuid = new byte[16];
            objectUuid.Write(uuid, 0, e);
            body.AddRange(uuid);
            Add(body, 3u, e);
            var text = Encoding.ASCII.GetBytes(annotation + "\0");
            Add(body, 0u, e);
            Add(body, (uint)text.Length, e);
            body.AddRange(text);
            Align(body);
            var tower = Tower(interfaceUuid, address, port);
            Add(body, (uint)tower.Length, e);
            Add(body, (uint)tower.Length, e);
            body.AddRange(tower);
            Align(body);
            Add(body, status, e);
            return body.ToArray();
        }

        private static byte[] Tower(RpcObjectUuid interfaceUuid, IpV4Address address, ushort port)
        {
            var tower = new List<byte> { 5, 0 };
            UuidFloor(tower, interfaceUuid, 1);
            UuidFloor(tower, new RpcObjectUuid("8a885d04-1ceb-11c9-9fe8-08002b104860", Endianity.Small), 2);
            tower.AddRange(new byte[] { 1, 0, (byte)EpmFloorProtocol.RpcConnectionless, 2, 0, 0, 0 });
            tower.AddRange(new byte[] { 1, 0, (byte)EpmFloorProtocol.UDP, 2, 0, (byte)(port >> 8), (byte)port });
            var ip = new byte[4];
            Bytes.Write(ip, 0, address.ToValue(), Endianity.Big);
            tower.AddRange(new byte[] { 1, 0, (byte)EpmFloorProtocol.IP, 4, 0 });
            tower.AddRange(ip);
            return tower.ToArray();
        }

        private static void UuidFloor(List<byte> tower, RpcObjectUuid uuid, byte majorVersion)
        {
            var bytes = new byte[16];
            uuid.Write(bytes, 0, Endianity.Small);
            tower.AddRange(new byte[] { 19, 0, (byte)EpmFloorProtocol.UUID });
            tower.AddRange(bytes);
            tower.AddRange(new byte[] { majorVersion, 0, 2, 0, 0, 0 });
        }

        private static void Add(List<byte> body, uint value, Endianity e)
        {
            var bytes = new byte[4];
            Bytes.Write(bytes, 0, value, e);
            body.AddRange(bytes);
        }

        private static void Align(List<byte> body)
        {
            while (body.Count % 4 != 0)
            {
                body.Add(0);
            }
        }
    }

    /// <summary>
    /// The endpoint mapper part of an RPC message.
    /// </summary>
    public sealed class EpmDatagram
    {
        internal const string InterfaceUuid = "e1af8308-5d1f-11c9-91a4-08002b14a0fa";

        internal EpmDatagram(RpcDatagram rpc)
        {
            if (rpc.PacketType == RpcPacketType.Response && rpc.OpNum == RpcOperation.LookUp)
            {
                EpmRes = new EpmRes(rpc.Payload, rpc.Endianity);
            }
        }

        public EpmRes EpmRes { get; }
    }

    /// <summary>
    /// The body of a lookup request (all elements, one entry per answer); the byte order follows
    /// the RPC layer before it.
    /// </summary>
    public sealed class EpmLayer : Layer
    {
        public string ObjectUuid { get; set; }

        public string InterfaceUuid { get; set; }

        /// <summary>
        /// The 20-byte context handle; zeros start a new lookup.
        /// </summary>
        public byte[] Handle { get; set; }

        public override int Length => 76;

        protected internal override void Write(byte[] buffer, int offset, int payloadLength, ILayer previousLayer, ILayer nextLayer)
        {
            var e = (previousLayer as RpcLayer)?.Endianity ?? Endianity.Small;
            Bytes.Write(buffer, offset + 4, 1u, e);
            new RpcObjectUuid(ObjectUuid ?? "00000000-0000-0000-0000-000000000000", e).Write(buffer, offset + 8, e);
            Bytes.Write(buffer, offset + 24, 2u, e);
            new RpcObjectUuid(InterfaceUuid ?? "00000000-0000-0000-0000-000000000000", e).Write(buffer, offset + 28, e);
            Bytes.Write(buffer, offset + 44, (ushort)1, e);
            Bytes.Write(buffer, offset + 48, 1u, e);
            if (Handle != null)
            {
                Array.Copy(Handle, 0, buffer, offset + 52, Math.Min(20, Handle.Length));
            }
            Bytes.Write(buffer, offset + 72, 1u, e);
        }
    }
}
