// Stand-in replacement of the PcapDotNet packet library, written for this project from its callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PcapDotNet.Packets.IpV4;

namespace PcapDotNet.Packets.PnDcp
{
    public enum DcpServiceId : byte
    {
        Get = 3,
        Set = 4,
        Identify = 5,
        Hello = 6
    }

    public enum DcpServiceType : byte
    {
        Request = 0,
        ResponseSuccess = 1,
        ResponseNotSupported = 5
    }

    public enum DcpOption : byte
    {
        Ip = 1,
        DeviceProperties = 2,
        Dhcp = 3,
        Control = 5,
        DeviceInitiative = 6,
        All = 0xFF
    }

    public enum DcpIpSuboption : byte
    {
        IP_PARAMETER = 2
    }

    public enum DcpDevicePropsSuboption : byte
    {
        STATION_NAME = 2
    }

    public enum DcpDhcpSuboption : byte
    {
        CLIENT_ID = 61
    }

    public enum DcpControlSuboption : byte
    {
        Signal = 3,
        FactoryReset = 5,
        ResetToFactory = 6
    }

    public enum DcpBlockError : byte
    {
        BlockNoError = 0,
        OptionNotSupported = 1,
        SuboptionNotSupported = 2,
        SuboptionNotSet = 3,
        ResourceError = 4,
        SetNotPossible = 5
    }

    /// <summary>
    /// One DCP block as received: option, suboption, length and the block info (or qualifier)
    /// that leads the data of most blocks.
    /// </summary>
    public class PnDcpBlock
    {
        internal PnDcpBlock(DcpOption option, byte suboption, ushort length, ushort blockInfo, byte[] data)
        {
            Option = option;
            Suboption = suboption;
            DcpBlockLength = length;
            BlockInfo = blockInfo;
            Data = data;
        }

        public DcpOption Option { get; }

        public byte Suboption { get; }

        public ushort DcpBlockLength { get; }

        public ushort BlockInfo { get; }

        /// <summary>
        /// The block data after the block info.
        /// </summary>
        internal byte[] Data { get; }

        internal string Text => Encoding.ASCII.GetString(Data);
    }

    public sealed class PnDcpBlockDeviceOption
    {
        internal PnDcpBlockDeviceOption(DcpOption option, byte suboption)
        {
            Option = option;
            Suboption = suboption;
        }

        public DcpOption Option { get; }

        public byte Suboption { get; }
    }

    public sealed class PnDcpBlockDeviceOptions : PnDcpBlock
    {
        internal PnDcpBlockDeviceOptions(PnDcpBlock block)
            : base(block.Option, block.Suboption, block.DcpBlockLength, block.BlockInfo, block.Data)
        {
            Options = Enumerable.Range(0, Data.Length / 2).Select(i => new PnDcpBlockDeviceOption((DcpOption)Data[2 * i], Data[2 * i + 1])).ToList();
        }

        public IList<PnDcpBlockDeviceOption> Options { get; }
    }

    public sealed class PnDcpBlockManufacturerSpecific : PnDcpBlock
    {
        internal PnDcpBlockManufacturerSpecific(PnDcpBlock block)
            : base(block.Option, block.Suboption, block.DcpBlockLength, block.BlockInfo, block.Data)
        {
        }

        public string DeviceVendorValue => Text;
    }

    public sealed class PnDcpBlockNameOfStation : PnDcpBlock
    {
        internal PnDcpBlockNameOfStation(PnDcpBlock block)
            : base(block.Option, block.Suboption, block.DcpBlockLength, block.BlockInfo, block.Data)
        {
        }

        public string NameOfStation => Text;
    }

    public sealed class PnDcpBlockDeviceId : PnDcpBlock
    {
        internal PnDcpBlockDeviceId(PnDcpBlock block)
            : base(block.Option, block.Suboption, block.DcpBlockLength, block.BlockInfo, block.Data)
        {
        }

        public ushort VendorId => Bytes.ReadUShort(Data, 0, Endianity.Big);

        public ushort DeviceId => Bytes.ReadUShort(Data, 2, Endianity.Big);
    }

    public sealed class PnDcpBlockDeviceRole : PnDcpBlock
    {
        internal PnDcpBlockDeviceRole(PnDcpBlock block)
            : base(block.Option, block.Suboption, block.DcpBlockLength, block.BlockInfo, block.Data)
        {
        }

        /// <summary>
        /// Role bits: 1 IO device, 2 IO controller, 4 IO multidevice, 8 supervisor.
        /// </summary>
        public byte DeviceRoleDetails => Data[0];
    }

    public sealed class PnDcpBlockIpParameter : PnDcpBlock
    {
        internal PnDcpBlockIpParameter(PnDcpBlock block)
            : base(block.Option, block.Suboption, block.DcpBlockLength, block.BlockInfo, block.Data)
        {
        }

        public IpV4Address IpAddress => new IpV4Address(Bytes.ReadUInt(Data, 0, Endianity.Big));

        public IpV4Address SubnetMask => new IpV4Address(Bytes.ReadUInt(Data, 4, Endianity.Big));

        public IpV4Address StandardGateway => new IpV4Address(Bytes.ReadUInt(Data, 8, Endianity.Big));
    }

    public sealed class PnDcpBlockDeviceInstance : PnDcpBlock
    {
        internal PnDcpBlockDeviceInstance(PnDcpBlock block)
            : base(block.Option, block.Suboption, block.DcpBlockLength, block.BlockInfo, block.Data)
        {
        }

        public byte DeviceInstanceHigh => Data[0];

        public byte DeviceInstanceLow => Data[1];
    }

    /// <summary>
    /// The result of one block of a set request (control option, response suboption).
    /// </summary>
    public sealed class PnDcpBlockResponse : PnDcpBlock
    {
        internal PnDcpBlockResponse(PnDcpBlock block)
            : base(block.Option, block.Suboption, block.DcpBlockLength, block.BlockInfo, block.Data)
        {
        }

        public DcpOption ResponseOption => (DcpOption)Data[0];

        public byte ResponseSuboption => Data[1];

        public DcpBlockError BlockError => (DcpBlockError)Data[2];
    }

    /// <summary>
    /// A DCP message: header (service id and type, Xid, response delay, data length) and blocks.
    /// </summary>
    public sealed class PnDcpDatagram : Datagram
    {
        internal PnDcpDatagram(byte[] buffer, int offset, int length)
            : base(buffer, offset, length)
        {
            var blocks = new List<PnDcpBlock>();
            int end = Math.Min(Length, 10 + DcpDataLength);
            int position = 10;
            while (position + 4 <= end)
            {
                var option = (DcpOption)this[position];
                byte suboption = this[position + 1];
                ushort blockLength = UShort(position + 2);
                bool isResponseBlock = option == DcpOption.Control && suboption == 4;
                bool hasInfo = blockLength >= 2 && !isResponseBlock && !(ServiceId == DcpServiceId.Identify && ServiceType == DcpServiceType.Request);
                int dataStart = position + 4 + (hasInfo ? 2 : 0);
                blocks.Add(new PnDcpBlock(option, suboption, blockLength, hasInfo ? UShort(position + 4) : (ushort)0,
                    Bytes.Copy(Buffer, StartOffset + dataStart, Math.Min(position + 4 + blockLength, end) - dataStart)));
                position += 4 + blockLength + (blockLength & 1);
            }
            Blocks = blocks;
        }

        public DcpServiceId ServiceId => (DcpServiceId)this[0];

        public DcpServiceType ServiceType => (DcpServiceType)this[1];

        public uint Xid => UInt(2);

        public ushort ResponseDelay => UShort(6);

        public ushort DcpDataLength => UShort(8);

        public IList<PnDcpBlock> Blocks { get; }

        public PnDcpBlockDeviceOptions BlockDeviceOptions => Find(2, 5, b => new PnDcpBlockDeviceOptions(b));

        public PnDcpBlockManufacturerSpecific BlockManufacturerSpecific => Find(2, 1, b => new PnDcpBlockManufacturerSpecific(b));

        public PnDcpBlockNameOfStation BlockNameOfStation => Find(2, 2, b => new PnDcpBlockNameOfStation(b));

        public PnDcpBlockDeviceId BlockDeviceId => Find(2, 3, b => b.Data.Length >= 4 ? new PnDcpBlockDeviceId(b) : null);

        public PnDcpBlockDeviceRole BlockDeviceRole => Find(2, 4, b => b.Data.Length >= 1 ? new PnDcpBlockDeviceRole(b) : null);

        public PnDcpBlockDeviceInstance BlockDeviceInstance => Find(2, 7, b => b.Data.Length >= 2 ? new PnDcpBlockDeviceInstance(b) : null);

        public PnDcpBlockIpParameter BlockIpParameter => Find(1, 2, b => b.Data.Length >= 12 ? new PnDcpBlockIpParameter(b) : null);

        public IList<PnDcpBlockResponse> BlockResponses =>
            Blocks.Where(b => b.Option == DcpOption.Control && b.Suboption == 4 && b.Data.Length >= 3).Select(b => new PnDcpBlockResponse(b)).ToList();

        private T Find<T>(byte option, byte suboption, Func<PnDcpBlock, T> create) where T : class
        {
            var block = Blocks.FirstOrDefault(b => (byte)b.Option == option && b.Suboption == suboption);
            return block == null ? null : create(block);
        }
    }

    /// <summary>
    /// One block of a DCP message being built. BlockInfo is the block qualifier of a set request or
    /// the block info of a response; null leaves it out (identify filters).
    /// </summary>
    public sealed class PnDcpLayerBlock
    {
        public PnDcpLayerBlock(DcpOption option, byte suboption, ushort? blockInfo, byte[] data)
        {
            Option = option;
            Suboption = suboption;
            BlockInfo = blockInfo;
            Data = data ?? new byte[0];
        }

        public DcpOption Option { get; }

        public byte Suboption { get; }

        public ushort? BlockInfo { get; }

        public byte[] Data { get; }

        internal int Length => 4 + (BlockInfo.HasValue ? 2 : 0) + Data.Length;
    }

    /// <summary>
    /// A DCP message being built. Each new layer takes a fresh Xid.
    /// </summary>
    public sealed class PnDcpLayer : Layer
    {
        private static int lastXid = new Random().Next(0x1000, 0x100000);

        public PnDcpLayer()
        {
            Xid = (uint)System.Threading.Interlocked.Increment(ref lastXid);
            Blocks = new List<PnDcpLayerBlock>();
        }

        public DcpServiceId ServiceId { get; set; }

        public DcpServiceType ServiceType { get; set; }

        public uint Xid { get; set; }

        /// <summary>
        /// Response delay factor of an identify request (reserved otherwise).
        /// </summary>
        public ushort ResponseDelay { get; set; }

        public IList<PnDcpLayerBlock> Blocks { get; }

        public override int Length => 10 + Blocks.Sum(b => b.Length + (b.Length & 1));

        protected internal override void Write(byte[] buffer, int offset, int payloadLength, ILayer previousLayer, ILayer nextLayer)
        {
            buffer[offset] = (byte)ServiceId;
            buffer[offset + 1] = (byte)ServiceType;
            Bytes.Write(buffer, offset + 2, Xid, Endianity.Big);
            Bytes.Write(buffer, offset + 6, ResponseDelay, Endianity.Big);
            Bytes.Write(buffer, offset + 8, (ushort)(Length - 10), Endianity.Big);
            int position = offset + 10;
            foreach (var block in Blocks)
            {
                buffer[position] = (byte)block.Option;
                buffer[position + 1] = block.Suboption;
                Bytes.Write(buffer, position + 2, (ushort)(block.Length - 4), Endianity.Big);
                int data = position + 4;
                if (block.BlockInfo.HasValue)
                {
                    Bytes.Write(buffer, data, block.BlockInfo.Value, Endianity.Big);
                    data += 2;
                }
                block.Data.CopyTo(buffer, data);
                position += block.Length + (block.Length & 1);
            }
        }
    }
}
