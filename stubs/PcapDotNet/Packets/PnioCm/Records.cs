// Stand-in replacement of the PcapDotNet packet library, written for this project from its callers.
using System;
using System.Collections.Generic;
using System.Linq;
using PcapDotNet.Packets.Ethernet;
using PcapDotNet.Packets.IpV4;

namespace PcapDotNet.Packets.PnioCm
{
    /// <summary>
    /// A PNIO block inside record data: type, length (after the first four bytes) and version,
    /// followed by its content.
    /// </summary>
    internal struct RecordBlock
    {
        public RecordBlock(byte[] data, int offset)
        {
            Data = data;
            Offset = offset;
            Type = Bytes.ReadUShort(data, offset, Endianity.Big);
            Length = Bytes.ReadUShort(data, offset + 2, Endianity.Big);
            if (offset + 4 + Length > data.Length || Length < 2)
            {
                throw new ArgumentException("Block overruns the record");
            }
        }

        public byte[] Data { get; }

        public int Offset { get; }

        public ushort Type { get; }

        public int Length { get; }

        public byte VersionLow => Data[Offset + 5];

        public int End => Offset + 4 + Length;

        public ushort UShort(int at) => Bytes.ReadUShort(Data, Offset + at, Endianity.Big);

        public uint UInt(int at) => Bytes.ReadUInt(Data, Offset + at, Endianity.Big);

        public string Text(int at, int length) => Bytes.Text(Data, Offset + at, length);

        /// <summary>
        /// The blocks that follow each other from offset to end; with aligned set each starts on a
        /// 4-byte boundary counted from start.
        /// </summary>
        public static IEnumerable<RecordBlock> Sequence(byte[] data, int offset, int end, bool aligned, int start = 0)
        {
            while (offset + 6 <= end)
            {
                var block = new RecordBlock(data, offset);
                yield return block;
                offset = aligned ? start + Bytes.Pad4(block.End - start) : block.End;
            }
        }

        public static RecordBlock Expect(byte[] data, ushort type)
        {
            var block = new RecordBlock(data, 0);
            if (block.Type != type)
            {
                throw new ArgumentException("Unexpected block type");
            }
            return block;
        }

        /// <summary>
        /// Writes a block header (version 1.low) in front of its content.
        /// </summary>
        public static byte[] Write(ushort type, byte versionLow, byte[] content)
        {
            var block = new byte[6 + content.Length];
            Bytes.Write(block, 0, type, Endianity.Big);
            Bytes.Write(block, 2, (ushort)(content.Length + 2), Endianity.Big);
            block[4] = 1;
            block[5] = versionLow;
            content.CopyTo(block, 6);
            return block;
        }
    }

    /// <summary>
    /// I&amp;M0 (block 0x0020): vendor, order number, serial number, revisions and profile.
    /// </summary>
    public sealed class Im0Record
    {
        internal Im0Record(byte[] data)
        {
            var b = RecordBlock.Expect(data, 0x0020);
            VendorId = b.UShort(6);
            OrderId = b.Text(8, 20);
            SerialNumber = b.Text(28, 16);
            HardwareRevision = b.UShort(44).ToString();
            SwRevision = (char)data[46] + data[47].ToString() + "." + data[48] + "." + data[49];
            RevisionCounter = b.UShort(50);
            ProfileId = b.UShort(52);
            ProfileSpecificType = b.UShort(54);
            ImVersion = data[56] + "." + data[57];
            ImSupported = b.UShort(58);
        }

        public ushort VendorId { get; }

        public string OrderId { get; }

        public string SerialNumber { get; }

        public string HardwareRevision { get; }

        /// <summary>
        /// Prefix letter and version, e.g. "V2.1.0".
        /// </summary>
        public string SwRevision { get; }

        public ushort RevisionCounter { get; }

        public ushort ProfileId { get; }

        public ushort ProfileSpecificType { get; }

        /// <summary>
        /// Major and minor version of the I&amp;M data, e.g. "1.1".
        /// </summary>
        public string ImVersion { get; }

        /// <summary>
        /// Bit n set: I&amp;Mn is supported.
        /// </summary>
        public ushort ImSupported { get; }

        internal static byte[] Write(ushort vendorId, string orderId, string serialNumber, ushort hardwareRevision, string softwareRevision, ushort imSupported)
        {
            var c = new byte[54];
            Bytes.Write(c, 0, vendorId, Endianity.Big);
            Bytes.WriteText(c, 2, orderId, 20);
            Bytes.WriteText(c, 22, serialNumber, 16);
            Bytes.Write(c, 38, hardwareRevision, Endianity.Big);
            var sw = (softwareRevision ?? "V0.0.0").Trim();
            var numbers = sw.TrimStart('V', 'v', 'R', 'P', 'U', 'T').Split('.').Select(p => byte.TryParse(p, out var n) ? n : (byte)0).Concat(new byte[3]).ToArray();
            c[40] = (byte)(sw.Length > 0 && char.IsLetter(sw[0]) ? char.ToUpperInvariant(sw[0]) : 'V');
            c[41] = numbers[0];
            c[42] = numbers[1];
            c[43] = numbers[2];
            c[50] = 1;
            c[51] = 1;
            Bytes.Write(c, 52, imSupported, Endianity.Big);
            return RecordBlock.Write(0x0020, 0, c);
        }
    }

    /// <summary>
    /// Base of the writable I&amp;M records: fixed-size, blank-padded text fields behind a block
    /// header.
    /// </summary>
    public abstract class ImTextRecord
    {
        private readonly int[] sizes;
        private readonly string[] fields;

        internal ImTextRecord(ushort blockType, params int[] sizes)
        {
            BlockType = blockType;
            this.sizes = sizes;
            fields = new string[sizes.Length];
        }

        internal ImTextRecord(byte[] data, ushort blockType, params int[] sizes)
            : this(blockType, sizes)
        {
            var b = RecordBlock.Expect(data, blockType);
            int at = 6;
            for (int i = 0; i < sizes.Length; i++)
            {
                fields[i] = b.Text(at, sizes[i]);
                at += sizes[i];
            }
        }

        private ushort BlockType { get; }

        protected string Get(int field) => fields[field] ?? string.Empty;

        /// <summary>
        /// Longer text is cut to the field size.
        /// </summary>
        protected void Set(int field, string value)
        {
            value = value ?? string.Empty;
            fields[field] = value.Length > sizes[field] ? value.Substring(0, sizes[field]) : value;
        }

        /// <summary>
        /// The record as written to the device, block header included.
        /// </summary>
        public byte[] GetBytes()
        {
            var content = new byte[sizes.Sum()];
            int at = 0;
            for (int i = 0; i < sizes.Length; i++)
            {
                Bytes.WriteText(content, at, Get(i), sizes[i]);
                at += sizes[i];
            }
            return RecordBlock.Write(BlockType, 0, content);
        }
    }

    /// <summary>
    /// I&amp;M1 (block 0x0021): function tag (32) and location tag (22).
    /// </summary>
    public sealed class Im1Record : ImTextRecord
    {
        public Im1Record()
            : base(0x0021, 32, 22)
        {
        }

        internal Im1Record(byte[] data)
            : base(data, 0x0021, 32, 22)
        {
        }

        public string ImTagFunction { get => Get(0); set => Set(0, value); }

        public string ImTagLocation { get => Get(1); set => Set(1, value); }
    }

    /// <summary>
    /// I&amp;M2 (block 0x0022): installation date (16).
    /// </summary>
    public sealed class Im2Record : ImTextRecord
    {
        public Im2Record()
            : base(0x0022, 16)
        {
        }

        internal Im2Record(byte[] data)
            : base(data, 0x0022, 16)
        {
        }

        public string ImDate { get => Get(0); set => Set(0, value); }
    }

    /// <summary>
    /// I&amp;M3 (block 0x0023): descriptor (54).
    /// </summary>
    public sealed class Im3Record : ImTextRecord
    {
        public Im3Record()
            : base(0x0023, 54)
        {
        }

        internal Im3Record(byte[] data)
            : base(data, 0x0023, 54)
        {
        }

        public string ImDescriptor { get => Get(0); set => Set(0, value); }
    }

    public sealed class IdentificationSubmodule
    {
        internal IdentificationSubmodule(ushort subslotNumber, uint submoduleIdentNumber)
        {
            SubslotNumber = subslotNumber;
            SubmoduleIdentNumber = submoduleIdentNumber;
        }

        public ushort SubslotNumber { get; }

        public uint SubmoduleIdentNumber { get; }
    }

    public sealed class IdentificationModule
    {
        internal IdentificationModule(ushort slotNumber, uint moduleIdentNumber, IList<IdentificationSubmodule> submodules)
        {
            SlotNumber = slotNumber;
            ModuleIdentNumber = moduleIdentNumber;
            Submodules = submodules;
        }

        public ushort SlotNumber { get; }

        public uint ModuleIdentNumber { get; }

        public IList<IdentificationSubmodule> Submodules { get; }
    }

    public sealed class IdentificationApi
    {
        internal IdentificationApi(uint api, IList<IdentificationModule> modules)
        {
            Api = api;
            Modules = modules;
        }

        public uint Api { get; }

        public IList<IdentificationModule> Modules { get; }

        /// <summary>
        /// Reads slots with their subslots: count (2), then slot (2), ident (4), subslot count (2)
        /// and subslot (2), ident (4) each.
        /// </summary>
        internal static IList<IdentificationModule> ReadModules(RecordBlock b, ref int at)
        {
            var modules = new List<IdentificationModule>();
            int count = b.UShort(at);
            at += 2;
            for (int i = 0; i < count; i++)
            {
                ushort slot = b.UShort(at);
                uint ident = b.UInt(at + 2);
                int subCount = b.UShort(at + 6);
                at += 8;
                var submodules = new List<IdentificationSubmodule>();
                for (int j = 0; j < subCount; j++)
                {
                    submodules.Add(new IdentificationSubmodule(b.UShort(at), b.UInt(at + 2)));
                    at += 6;
                }
                modules.Add(new IdentificationModule(slot, ident, submodules));
            }
            return modules;
        }

        internal static IList<IdentificationApi> ReadApis(RecordBlock b, int at)
        {
            var apis = new List<IdentificationApi>();
            int count = b.UShort(at);
            at += 2;
            for (int i = 0; i < count; i++)
            {
                uint api = b.UInt(at);
                at += 4;
                apis.Add(new IdentificationApi(api, ReadModules(b, ref at)));
            }
            return apis;
        }

        /// <summary>
        /// Writes the API count and the APIs with their slots and subslots.
        /// </summary>
        internal static byte[] Write(uint api, IEnumerable<Tuple<ushort, uint, IEnumerable<Tuple<ushort, uint>>>> modules)
        {
            var content = new List<byte> { 0, 1, (byte)(api >> 24), (byte)(api >> 16), (byte)(api >> 8), (byte)api };
            var list = modules.ToList();
            content.Add((byte)(list.Count >> 8));
            content.Add((byte)list.Count);
            foreach (var module in list)
            {
                var submodules = module.Item3.ToList();
                content.AddRange(Number(module.Item1, 2).Concat(Number(module.Item2, 4)).Concat(Number((uint)submodules.Count, 2)));
                foreach (var submodule in submodules)
                {
                    content.AddRange(Number(submodule.Item1, 2).Concat(Number(submodule.Item2, 4)));
                }
            }
            return content.ToArray();
        }

        private static IEnumerable<byte> Number(uint value, int size) => Enumerable.Range(0, size).Select(i => (byte)(value >> (8 * (size - 1 - i))));
    }

    /// <summary>
    /// One of the three I&amp;M0 filter blocks: the APIs, slots and subslots that carry I&amp;M0.
    /// </summary>
    public sealed class Im0FilterData
    {
        internal Im0FilterData(RecordBlock block)
        {
            Apis = IdentificationApi.ReadApis(block, 6);
        }

        public IList<IdentificationApi> Apis { get; }
    }

    /// <summary>
    /// I&amp;M0FilterData (0xF840): submodule (0x0030), module (0x0031) and device (0x0032)
    /// blocks.
    /// </summary>
    public sealed class Im0FilterDataRecord
    {
        internal Im0FilterDataRecord(byte[] data)
        {
            foreach (var block in RecordBlock.Sequence(data, 0, data.Length, false))
            {
                switch (block.Type)
                {
                    case 0x0030:
                        Im0FilterDataSubmodule = new Im0FilterData(block);
                        break;
                    case 0x0031:
                        Im0FilterDataModule = new Im0FilterData(block);
                        break;
                    case 0x0032:
                        Im0FilterDataDevice = new Im0FilterData(block);
                        break;
                }
            }
            if (Im0FilterDataSubmodule == null && Im0FilterDataModule == null && Im0FilterDataDevice == null)
            {
                throw new ArgumentException("No I&M0 filter block");
            }
        }

        public Im0FilterData Im0FilterDataSubmodule { get; }

        public Im0FilterData Im0FilterDataModule { get; }

        public Im0FilterData Im0FilterDataDevice { get; }
    }

    /// <summary>
    /// APIData (block 0x001A): the APIs of the device.
    /// </summary>
    public sealed class ApiDataRecord
    {
        internal ApiDataRecord(byte[] data)
        {
            var b = RecordBlock.Expect(data, 0x001A);
            uint count = b.UInt(6);
            Apis = Enumerable.Range(0, (int)Math.Min(count, (uint)(b.Length - 6) / 4)).Select(i => b.UInt(10 + 4 * i)).ToList();
        }

        public IList<uint> Apis { get; }

        internal static byte[] Write(IList<uint> apis)
        {
            var content = new byte[4 + 4 * apis.Count];
            Bytes.Write(content, 0, (uint)apis.Count, Endianity.Big);
            for (int i = 0; i < apis.Count; i++)
            {
                Bytes.Write(content, 4 + 4 * i, apis[i], Endianity.Big);
            }
            return RecordBlock.Write(0x001A, 0, content);
        }
    }

    /// <summary>
    /// RealIdentificationData (block 0x0013) of one API: its slots and subslots. Version 1.0 has
    /// no API field and belongs to the API that was read; version 1.1 lists APIs.
    /// </summary>
    public sealed class RealIdentificationDataRecord
    {
        internal RealIdentificationDataRecord(byte[] data, uint readApi)
        {
            var b = RecordBlock.Expect(data, 0x0013);
            if (b.VersionLow == 0)
            {
                int at = 6;
                Api = readApi;
                Modules = IdentificationApi.ReadModules(b, ref at);
            }
            else
            {
                var apis = IdentificationApi.ReadApis(b, 6);
                var api = apis.FirstOrDefault(a => a.Api == readApi) ?? apis.FirstOrDefault();
                Api = api?.Api ?? readApi;
                Modules = api?.Modules ?? new List<IdentificationModule>();
            }
        }

        public uint Api { get; }

        public IList<IdentificationModule> Modules { get; }
    }

    public enum LinkStateEnum : byte
    {
        Unknown = 0,
        Up = 1,
        Down = 2
    }

    /// <summary>
    /// PDInterfaceDataReal (block 0x0240): the interface's own name, MAC and IP suite.
    /// </summary>
    public sealed class PdInterfaceDataRealStructure
    {
        internal PdInterfaceDataRealStructure(RecordBlock b)
        {
            int nameLength = b.Data[b.Offset + 6];
            OwnChassisId = b.Text(7, nameLength);
            int at = Bytes.Pad4(7 + nameLength);
            MacAddress = new MacAddress(b.Data, b.Offset + at);
            at = Bytes.Pad4(at + 6);
            IpAddress = new IpV4Address(b.UInt(at));
            SubnetMask = new IpV4Address(b.UInt(at + 4));
            StandardGateway = new IpV4Address(b.UInt(at + 8));
        }

        public string OwnChassisId { get; }

        public MacAddress MacAddress { get; }

        public IpV4Address IpAddress { get; }

        public IpV4Address SubnetMask { get; }

        public IpV4Address StandardGateway { get; }

        internal static byte[] Write(string name, MacAddress mac, IpV4Address ip, IpV4Address mask, IpV4Address gateway)
        {
            var nameBytes = System.Text.Encoding.ASCII.GetBytes(name ?? string.Empty);
            int macAt = Bytes.Pad4(7 + nameBytes.Length);
            int ipAt = Bytes.Pad4(macAt + 6);
            var block = new byte[ipAt + 12];
            block[6] = (byte)nameBytes.Length;
            nameBytes.CopyTo(block, 7);
            mac.Write(block, macAt);
            Bytes.Write(block, ipAt, ip.ToValue(), Endianity.Big);
            Bytes.Write(block, ipAt + 4, mask.ToValue(), Endianity.Big);
            Bytes.Write(block, ipAt + 8, gateway.ToValue(), Endianity.Big);
            return Header(block, 0x0240);
        }

        internal static byte[] Header(byte[] block, ushort type)
        {
            Bytes.Write(block, 0, type, Endianity.Big);
            Bytes.Write(block, 2, (ushort)(block.Length - 4), Endianity.Big);
            block[4] = 1;
            return block;
        }
    }

    public sealed class PdPortPeer
    {
        internal PdPortPeer(string peerPortId, string peerChassisId, MacAddress peerMacAddress)
        {
            PeerPortId = peerPortId;
            PeerChassisId = peerChassisId;
            PeerMacAddress = peerMacAddress;
        }

        public string PeerPortId { get; }

        public string PeerChassisId { get; }

        public MacAddress PeerMacAddress { get; }
    }

    /// <summary>
    /// PDPortDataReal (block 0x020F): the port's id, its neighbours and its link.
    /// </summary>
    public sealed class PdPortDataRealStructure
    {
        internal PdPortDataRealStructure(RecordBlock b)
        {
            int idLength = b.Data[b.Offset + 12];
            OwnPortID = b.Text(13, idLength);
            int peerCount = b.Data[b.Offset + 13 + idLength];
            int at = Bytes.Pad4(14 + idLength);
            var peers = new List<PdPortPeer>();
            for (int i = 0; i < peerCount; i++)
            {
                int portLength = b.Data[b.Offset + at];
                string port = b.Text(at + 1, portLength);
                int chassisLength = b.Data[b.Offset + at + 1 + portLength];
                string chassis = b.Text(at + 2 + portLength, chassisLength);
                at = Bytes.Pad4(at + 2 + portLength + chassisLength);
                var mac = new MacAddress(b.Data, b.Offset + at + 4);
                at = Bytes.Pad4(at + 10);
                peers.Add(new PdPortPeer(port, chassis, mac));
            }
            PdPortPeers = peers;
            LinkState = (LinkStateEnum)(b.UShort(at + 12) & 0xFF);
        }

        public string OwnPortID { get; }

        public List<PdPortPeer> PdPortPeers { get; }

        public LinkStateEnum LinkState { get; }

        internal static byte[] Write(ushort slot, ushort subslot, string portId, IList<PdPortPeer> peers, ushort mauType, bool linkUp)
        {
            var data = new List<byte>(new byte[8]);
            data.AddRange(new[] { (byte)(slot >> 8), (byte)slot, (byte)(subslot >> 8), (byte)subslot });
            AddText(data, portId);
            data.Add((byte)peers.Count);
            Pad(data);
            foreach (var peer in peers)
            {
                AddText(data, peer.PeerPortId);
                AddText(data, peer.PeerChassisId);
                Pad(data);
                data.AddRange(new byte[4]);
                var mac = new byte[6];
                peer.PeerMacAddress.Write(mac, 0);
                data.AddRange(mac);
                Pad(data);
            }
            var tail = new byte[20];
            Bytes.Write(tail, 0, mauType, Endianity.Big);
            Bytes.Write(tail, 12, (ushort)(linkUp ? 0x0501 : 0x0002), Endianity.Big);
            Bytes.Write(tail, 16, 1u, Endianity.Big);
            data.AddRange(tail);
            return PdInterfaceDataRealStructure.Header(data.ToArray(), 0x020F);
        }

        private static void AddText(List<byte> data, string text)
        {
            var bytes = System.Text.Encoding.ASCII.GetBytes(text ?? string.Empty);
            data.Add((byte)bytes.Length);
            data.AddRange(bytes);
        }

        private static void Pad(List<byte> data)
        {
            while (data.Count % 4 != 0)
            {
                data.Add(0);
            }
        }
    }

    /// <summary>
    /// PDPortStatistic (block 0x0251): the port's interface counters.
    /// </summary>
    public sealed class PdPortStatisticStructure
    {
        internal PdPortStatisticStructure(RecordBlock b)
        {
            IfInOctets = b.UInt(8);
            IfOutOctets = b.UInt(12);
            IfInDiscards = b.UInt(16);
            IfOutDiscards = b.UInt(20);
            IfInErrors = b.UInt(24);
            IfOutErrors = b.UInt(28);
        }

        public uint IfInOctets { get; }

        public uint IfOutOctets { get; }

        public uint IfInDiscards { get; }

        public uint IfOutDiscards { get; }

        public uint IfInErrors { get; }

        public uint IfOutErrors { get; }

        internal static byte[] Write(uint inOctets, uint outOctets)
        {
            var block = new byte[32];
            Bytes.Write(block, 8, inOctets, Endianity.Big);
            Bytes.Write(block, 12, outOctets, Endianity.Big);
            return PdInterfaceDataRealStructure.Header(block, 0x0251);
        }
    }

    /// <summary>
    /// A fiber-optic sub-block carrying the power budget in tenths of a dB.
    /// </summary>
    public sealed class FiberOpticPowerBudget
    {
        internal FiberOpticPowerBudget(RecordBlock b)
        {
            PowerBudget = (int)b.UInt(8);
        }

        public int PowerBudget { get; }
    }

    /// <summary>
    /// PDPortFODataReal (block 0x0220): fiber type and the manufacturer-specific (0x0221) and
    /// diagnosis (0x0228) sub-blocks.
    /// </summary>
    public sealed class PdPortFoDataRealStructure
    {
        internal PdPortFoDataRealStructure(RecordBlock b)
        {
            foreach (var sub in RecordBlock.Sequence(b.Data, b.Offset + 16, b.End, true, b.Offset))
            {
                if (sub.Type == 0x0221)
                {
                    ManufacturerSpecific = new FiberOpticPowerBudget(sub);
                }
                else if (sub.Type == 0x0228)
                {
                    DiagnosisInfo = new FiberOpticPowerBudget(sub);
                }
            }
        }

        public FiberOpticPowerBudget ManufacturerSpecific { get; }

        public FiberOpticPowerBudget DiagnosisInfo { get; }

        /// <summary>
        /// The block with a manufacturer-specific power budget (tenths of a dB).
        /// </summary>
        internal static byte[] Write(uint powerBudget)
        {
            var budget = new byte[6];
            Bytes.Write(budget, 2, powerBudget, Endianity.Big);
            return RecordBlock.Write(0x0220, 0, new byte[10].Concat(RecordBlock.Write(0x0221, 0, budget)).ToArray());
        }
    }

    public sealed class PdPortFoDataRealRecord
    {
        internal PdPortFoDataRealRecord(byte[] data)
        {
            PdPortFoDataRealData = new PdPortFoDataRealStructure(RecordBlock.Expect(data, 0x0220));
        }

        public PdPortFoDataRealStructure PdPortFoDataRealData { get; }
    }

    /// <summary>
    /// One MultipleBlockHeader (0x0400) of PDRealData: a submodule and the blocks it holds.
    /// </summary>
    public sealed class MultipleBlockDataStructure
    {
        internal MultipleBlockDataStructure(RecordBlock b)
        {
            SlotNumber = b.UShort(12);
            SubslotNumber = b.UShort(14);
            foreach (var inner in RecordBlock.Sequence(b.Data, b.Offset + 16, b.End, true, b.Offset))
            {
                switch (inner.Type)
                {
                    case 0x0240:
                        PdInterfaceDataReal = new PdInterfaceDataRealStructure(inner);
                        break;
                    case 0x020F:
                        PdPortDataRealStructure = new PdPortDataRealStructure(inner);
                        break;
                    case 0x0251:
                        PdPortStatisticStructure = new PdPortStatisticStructure(inner);
                        break;
                    case 0x0220:
                        PdPortFoDataRealStructure = new PdPortFoDataRealStructure(inner);
                        break;
                }
            }
        }

        public ushort SlotNumber { get; }

        public ushort SubslotNumber { get; }

        public PdInterfaceDataRealStructure PdInterfaceDataReal { get; }

        public PdPortDataRealStructure PdPortDataRealStructure { get; }

        public PdPortStatisticStructure PdPortStatisticStructure { get; }

        public PdPortFoDataRealStructure PdPortFoDataRealStructure { get; }

        internal static byte[] Write(uint api, ushort slot, ushort subslot, IEnumerable<byte[]> blocks)
        {
            var data = new List<byte>(new byte[16]);
            foreach (var block in blocks)
            {
                data.AddRange(block);
                while (data.Count % 4 != 0)
                {
                    data.Add(0);
                }
            }
            var result = data.ToArray();
            Bytes.Write(result, 8, api, Endianity.Big);
            Bytes.Write(result, 12, slot, Endianity.Big);
            Bytes.Write(result, 14, subslot, Endianity.Big);
            return PdInterfaceDataRealStructure.Header(result, 0x0400);
        }
    }

    /// <summary>
    /// PDRealData (0xF841): one multiple block per interface and port submodule.
    /// </summary>
    public sealed class PdRealDataRecord
    {
        internal PdRealDataRecord(byte[] data)
        {
            PdRealData = RecordBlock.Sequence(data, 0, data.Length, true).Where(b => b.Type == 0x0400).Select(b => new MultipleBlockDataStructure(b)).ToList();
        }

        public List<MultipleBlockDataStructure> PdRealData { get; }
    }
}
