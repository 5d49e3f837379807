// Stand-in replacement of the PcapDotNet packet library, written for this project from its callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PcapDotNet.Packets.PnioCm
{
    /// <summary>
    /// One port of an IO-Link master's port configuration list.
    /// </summary>
    public sealed class PortConfigurationEntry
    {
        internal PortConfigurationEntry(uint portNumber, byte[] data, int at)
        {
            PortNumber = portNumber;
            PortMode = data[at];
            VendorId = Bytes.ReadUShort(data, at + 4, Endianity.Big);
            DeviceId = Bytes.ReadUInt(data, at + 6, Endianity.Big);
        }

        public uint PortNumber { get; }

        /// <summary>
        /// 0 deactivated; other values select IO-Link or digital in/out operation.
        /// </summary>
        public byte PortMode { get; }

        public uint VendorId { get; }

        public uint DeviceId { get; }
    }

    /// <summary>
    /// An IO-Link master's port configuration list: per port (from 1) mode, validation, I/Q
    /// behaviour, cycle time, vendor id (2) and device id (4).
    /// </summary>
    public sealed class PortConfigurationRecord
    {
        private const int EntrySize = 10;

        internal PortConfigurationRecord(byte[] data)
        {
            if (data.Length < EntrySize)
            {
                throw new ArgumentException("Port configuration too short");
            }
            Ports = Enumerable.Range(0, data.Length / EntrySize).Select(i => new PortConfigurationEntry((uint)i + 1, data, i * EntrySize)).ToList();
        }

        public IList<PortConfigurationEntry> Ports { get; }
    }

    public enum PortCfgStatus : byte
    {
        NoDevice = 0,
        DeviceConnected = 1
    }

    public sealed class MasterPortStatus
    {
        internal MasterPortStatus(byte[] data, int at)
        {
            Operate = (data[at] & 1) != 0;
            ConfigStatus = (PortCfgStatus)data[at + 1];
        }

        public bool Operate { get; }

        public PortCfgStatus ConfigStatus { get; }
    }

    /// <summary>
    /// An IO-Link master's port status record: a version byte, then 55 bytes per port starting
    /// with the operate bit and the configuration status.
    /// </summary>
    public sealed class MasterPortStatusRecord
    {
        private const int EntrySize = 55;

        public MasterPortStatusRecord(byte[] data)
        {
            if (data == null || data.Length < 1 + EntrySize)
            {
                throw new ArgumentException("Port status record too short", nameof(data));
            }
            PortsStatus = Enumerable.Range(0, (data.Length - 1) / EntrySize).Select(i => new MasterPortStatus(data, 1 + i * EntrySize)).ToList();
        }

        public List<MasterPortStatus> PortsStatus { get; }
    }
}

namespace PcapDotNet.Packets.PnioCm.Enums
{
    /// <summary>
    /// The control byte of an IO-Link call answer.
    /// </summary>
    public enum EDeviceReadRecordResStatus : byte
    {
        PositiveAcknowledge = 0x80,
        NegativeAcknowledge = 0x81
    }
}

namespace PcapDotNet.Packets.PnioCm.IoLink.Enums
{
    /// <summary>
    /// IO-Link device parameter indexes of the identification data.
    /// </summary>
    public enum EIolIndex : ushort
    {
        VendorName = 0x10,
        VendorText = 0x11,
        ProductName = 0x12,
        ProductId = 0x13,
        ProductText = 0x14,
        SerialNumber = 0x15,
        HardwareRevision = 0x16,
        FirmwareRevision = 0x17,
        ApplicationSpecificTag = 0x18
    }
}

namespace PcapDotNet.Packets.PnioCm.IoLink
{
    using PcapDotNet.Packets.PnioCm.Enums;

    /// <summary>
    /// The answer of an IO-Link call (function index 0xFE4A): port, control, parameter index and
    /// the data read.
    /// </summary>
    public sealed class IolCallRead
    {
        public IolCallRead(byte[] content)
        {
            if (content == null || content.Length < 8 || Bytes.ReadUShort(content, 2, Endianity.Big) != 0xFE4A)
            {
                throw new ArgumentException("Not an IO-Link call answer", nameof(content));
            }
            Port = content[1];
            Status = (EDeviceReadRecordResStatus)content[4];
            Index = Bytes.ReadUShort(content, 5, Endianity.Big);
            Subindex = content[7];
            Data = Bytes.Copy(content, 8, content.Length - 8);
        }

        public byte Port { get; }

        public EDeviceReadRecordResStatus Status { get; }

        public ushort Index { get; }

        public byte Subindex { get; }

        public byte[] Data { get; }
    }

    /// <summary>
    /// One port's status: status, quality, revision, rate, cycle time, data lengths, vendor id (2)
    /// and device id (4).
    /// </summary>
    public sealed class PortStatusRead
    {
        public PortStatusRead(byte[] data)
        {
            if (data == null || data.Length < 13)
            {
                throw new ArgumentException("Port status too short", nameof(data));
            }
            VendorId = Bytes.ReadUShort(data, 7, Endianity.Big);
            DeviceId = Bytes.ReadUInt(data, 9, Endianity.Big);
        }

        public ushort VendorId { get; }

        public uint DeviceId { get; }
    }
}
