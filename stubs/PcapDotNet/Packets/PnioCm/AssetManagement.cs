// Stand-in replacement of the PcapDotNet packet library, written for this project from its callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PcapDotNet.Packets.PnioCm
{
    public enum AmStructure : byte
    {
        LevelStructure = 1,
        SlotStructure = 2
    }

    /// <summary>
    /// AM_Location (16 bytes): a twelve-level tree position or a slot/subslot range.
    /// </summary>
    public sealed class AmLocation
    {
        internal AmLocation(byte[] data, int at)
        {
            Structure = (AmStructure)data[at];
            if (Structure == AmStructure.LevelStructure)
            {
                var levels = new ushort[12];
                for (int i = 0; i < 12; i++)
                {
                    int bit = 8 + 10 * i;
                    int value = 0;
                    for (int j = 0; j < 10; j++, bit++)
                    {
                        value = value << 1 | (data[at + bit / 8] >> (7 - bit % 8)) & 1;
                    }
                    levels[i] = (ushort)value;
                }
                Levels = levels;
            }
            else
            {
                Levels = new ushort[12];
                BeginSlotNumber = Bytes.ReadUShort(data, at + 2, Endianity.Big);
                BeginSubslotNumber = Bytes.ReadUShort(data, at + 4, Endianity.Big);
                EndSlotNumber = Bytes.ReadUShort(data, at + 6, Endianity.Big);
                EndSubslotNumber = Bytes.ReadUShort(data, at + 8, Endianity.Big);
            }
        }

        public AmStructure Structure { get; }

        public ushort[] Levels { get; }

        public ushort Level0 => Levels[0];
        public ushort Level1 => Levels[1];
        public ushort Level2 => Levels[2];
        public ushort Level3 => Levels[3];
        public ushort Level4 => Levels[4];
        public ushort Level5 => Levels[5];
        public ushort Level6 => Levels[6];
        public ushort Level7 => Levels[7];
        public ushort Level8 => Levels[8];
        public ushort Level9 => Levels[9];
        public ushort Level10 => Levels[10];
        public ushort Level11 => Levels[11];

        public ushort BeginSlotNumber { get; }

        public ushort BeginSubslotNumber { get; }

        public ushort EndSlotNumber { get; }

        public ushort EndSubslotNumber { get; }
    }

    /// <summary>
    /// AM_DeviceIdentification: device sub id, device id, vendor id and organization.
    /// </summary>
    public sealed class AmDeviceIdentification
    {
        internal AmDeviceIdentification(byte[] data, int at)
        {
            DeviceSubId = Bytes.ReadUShort(data, at, Endianity.Big);
            DeviceId = Bytes.ReadUShort(data, at + 2, Endianity.Big);
            VendorId = Bytes.ReadUShort(data, at + 4, Endianity.Big);
            Organization = Bytes.ReadUShort(data, at + 6, Endianity.Big);
        }

        public ushort DeviceSubId { get; }

        public ushort DeviceId { get; }

        public ushort VendorId { get; }

        public ushort Organization { get; }
    }

    /// <summary>
    /// IM_Software_Revision: prefix letter and three numbers.
    /// </summary>
    public sealed class ImSoftwareRevision
    {
        internal ImSoftwareRevision(byte[] data, int at)
        {
            SoftwareRevision = (char)data[at] + data[at + 1].ToString() + "." + data[at + 2] + "." + data[at + 3];
        }

        public string SoftwareRevision { get; }
    }

    public interface IAmInfo
    {
        Guid? ImUniqueIdentifier { get; }
        AmLocation AmLocation { get; }
        string ImAnnotation { get; }
        string ImOrderId { get; }
        string AmSoftwareRevision { get; }
        string AmHardwareRevision { get; }
        string ImSerialNumber { get; }
        ImSoftwareRevision ImSoftwareRevision { get; }
        AmDeviceIdentification AmDeviceIdentification { get; }
        ushort AmTypeIdentification { get; }
        ushort ImHardwareRevision { get; }
    }

    /// <summary>
    /// AM_FullInformation (0x0035), AM_HardwareOnlyInformation (0x0036) or
    /// AM_FirmwareOnlyInformation (0x0037); the parts a kind lacks stay empty.
    /// </summary>
    public sealed class AmInfo : IAmInfo
    {
        internal AmInfo(RecordBlock b)
        {
            bool hasSoftware = b.Type != 0x0036;
            bool hasHardware = b.Type != 0x0037;
            var data = b.Data;
            int at = b.Offset + 8;
            ImUniqueIdentifier = new Guid(Bytes.Copy(data, at, 16).Reverse().ToArray());
            AmLocation = new AmLocation(data, at + 16);
            ImAnnotation = Bytes.Text(data, at + 32, 64);
            ImOrderId = Bytes.Text(data, at + 96, 64);
            at += 160;
            if (hasSoftware)
            {
                AmSoftwareRevision = Bytes.Text(data, at, 64);
                at += 64;
            }
            if (hasHardware)
            {
                AmHardwareRevision = Bytes.Text(data, at, 64);
                at += 64;
            }
            ImSerialNumber = Bytes.Text(data, at, 16);
            at += 16;
            if (hasSoftware)
            {
                ImSoftwareRevision = new ImSoftwareRevision(data, at);
                at += 4;
            }
            AmDeviceIdentification = new AmDeviceIdentification(data, at);
            AmTypeIdentification = Bytes.ReadUShort(data, at + 8, Endianity.Big);
            if (hasHardware)
            {
                ImHardwareRevision = Bytes.ReadUShort(data, at + 10, Endianity.Big);
            }
        }

        public Guid? ImUniqueIdentifier { get; }
        public AmLocation AmLocation { get; }
        public string ImAnnotation { get; }
        public string ImOrderId { get; }
        public string AmSoftwareRevision { get; } = string.Empty;
        public string AmHardwareRevision { get; } = string.Empty;
        public string ImSerialNumber { get; }
        public ImSoftwareRevision ImSoftwareRevision { get; }
        public AmDeviceIdentification AmDeviceIdentification { get; }
        public ushort AmTypeIdentification { get; }
        public ushort ImHardwareRevision { get; }
    }

    public sealed class AssetManagementBlock
    {
        internal AssetManagementBlock(IAmInfo amInfo)
        {
            AmInfo = amInfo;
        }

        public IAmInfo AmInfo { get; }
    }

    public sealed class AssetManagementInfo
    {
        internal AssetManagementInfo(IList<AssetManagementBlock> blocks)
        {
            AssetManagementBlocks = blocks;
        }

        public IList<AssetManagementBlock> AssetManagementBlocks { get; }
    }

    /// <summary>
    /// AssetManagementData (0xF880): a container block whose entry count is followed by the AM
    /// information blocks.
    /// </summary>
    public sealed class AssetManagementRecord
    {
        internal AssetManagementRecord(byte[] data)
        {
            var container = new RecordBlock(data, 0);
            AssetManagementInfo = new AssetManagementInfo(RecordBlock.Sequence(data, 8, container.End, false)
                .Where(b => b.Type >= 0x0035 && b.Type <= 0x0037)
                .Select(b => new AssetManagementBlock(new AmInfo(b)))
                .ToList());
        }

        public AssetManagementInfo AssetManagementInfo { get; }
    }
}
