// Stand-in replacement of the PcapDotNet packet library, written for this project from its callers.
using System;
using System.Collections.Generic;
using System.Linq;
using PcapDotNet.Packets.Rpc;
using Velteza.Scanner.Domain;

namespace Velteza.Scanner.Domain
{
    // These two types are what the diagnosis parsers hand to the scanner domain, which names them
    // in this namespace. They live here because the packet library cannot see the framework.

    /// <summary>
    /// The maintenance bits of the channel properties.
    /// </summary>
    public enum MaintenanceType : byte
    {
        Diagnosis = 0,
        CheckFunction = 1,
        Demanded = 2,
        Qualified = 3
    }

    /// <summary>
    /// How a diagnosis entry is qualified: by its QualifiedChannelQualifier class, as incoming,
    /// or not at all.
    /// </summary>
    public enum Qualifier
    {
        None,
        Incoming,
        NotSupported,
        Cb0Qc1,
        Cb1Qc1,
        Cb0Qc2
    }
}

namespace PcapDotNet.Packets.PnioCm
{
    /// <summary>
    /// ChannelProperties: type, accumulative, maintenance, specifier and direction bits.
    /// </summary>
    public sealed class ChannelPropertiesStructure
    {
        internal ChannelPropertiesStructure(ushort value)
        {
            Value = value;
        }

        private ushort Value { get; }

        public MaintenanceType Maintenance => (MaintenanceType)((Value >> 9) & 3);

        /// <summary>
        /// 0 all subsequent disappears, 1 appears, 2 disappears, 3 disappears but others remain.
        /// </summary>
        public byte Specifier => (byte)((Value >> 11) & 3);
    }

    /// <summary>
    /// One channel diagnosis; the extended and qualified forms add the extended error type, its
    /// value and the qualifier.
    /// </summary>
    public sealed class ExtChannelDiagnosisStructure
    {
        internal ExtChannelDiagnosisStructure(byte[] data, int at, int size)
        {
            ChannelNumber = Bytes.ReadUShort(data, at, Endianity.Big);
            ChannelProperties = new ChannelPropertiesStructure(Bytes.ReadUShort(data, at + 2, Endianity.Big));
            ChannelErrorType = Bytes.ReadUShort(data, at + 4, Endianity.Big);
            QualifiedChannelQualifier = Qualifier.NotSupported;
            if (size >= 12)
            {
                ExtChannelErrorType = Bytes.ReadUShort(data, at + 6, Endianity.Big);
                ExtChannelAddValue = Bytes.ReadUInt(data, at + 8, Endianity.Big);
            }
            if (size >= 16)
            {
                QualifiedChannelQualifier = Classify(Bytes.ReadUInt(data, at + 12, Endianity.Big));
            }
        }

        public ushort ChannelNumber { get; }

        public ChannelPropertiesStructure ChannelProperties { get; }

        public ushort ChannelErrorType { get; }

        public ushort ExtChannelErrorType { get; }

        public uint ExtChannelAddValue { get; }

        public Qualifier QualifiedChannelQualifier { get; }

        /// <summary>
        /// Qualifier bits 27-31, 17-26 and 7-16 form the three maintenance classes; bits 3-6 are
        /// plain incoming diagnosis.
        /// </summary>
        private static Qualifier Classify(uint value)
        {
            if ((value & 0xF8000000) != 0)
            {
                return Qualifier.Cb1Qc1;
            }
            if ((value & 0x07FE0000) != 0)
            {
                return Qualifier.Cb0Qc2;
            }
            if ((value & 0x0001FF80) != 0)
            {
                return Qualifier.Cb0Qc1;
            }
            return (value & 0x78) != 0 ? Qualifier.Incoming : Qualifier.None;
        }
    }

    /// <summary>
    /// DiagnosisData (block 0x0010): the diagnosis of one submodule, as channel, extended or
    /// qualified entries or as manufacturer data.
    /// </summary>
    public sealed class DiagnosisDataStructure
    {
        internal DiagnosisDataStructure(RecordBlock b)
        {
            int at = 6;
            if (b.VersionLow >= 1)
            {
                Api = b.UInt(at);
                at += 4;
            }
            SlotNumber = b.UShort(at);
            SubslotNumber = b.UShort(at + 2);
            ChannelNumber = b.UShort(at + 4);
            ChannelProperties = new ChannelPropertiesStructure(b.UShort(at + 6));
            UserStructureIdentifier = b.UShort(at + 8);
            at += 10;
            UserData = Bytes.Copy(b.Data, b.Offset + at, b.Length + 4 - at);
            switch (UserStructureIdentifier)
            {
                case 0x8000:
                    ChannelDiagnosisList = Entries(6);
                    break;
                case 0x8002:
                    ExtChannelDiagnosisList = Entries(12);
                    break;
                case 0x8003:
                    QualifiedChannelDiagnosisList = Entries(16);
                    break;
            }
        }

        public uint Api { get; }

        public ushort SlotNumber { get; }

        public ushort SubslotNumber { get; }

        public ushort ChannelNumber { get; }

        public ChannelPropertiesStructure ChannelProperties { get; }

        public ushort UserStructureIdentifier { get; }

        public byte[] UserData { get; }

        public List<ExtChannelDiagnosisStructure> ChannelDiagnosisList { get; }

        public List<ExtChannelDiagnosisStructure> ExtChannelDiagnosisList { get; }

        public List<ExtChannelDiagnosisStructure> QualifiedChannelDiagnosisList { get; }

        private List<ExtChannelDiagnosisStructure> Entries(int size) =>
            Enumerable.Range(0, UserData.Length / size).Select(i => new ExtChannelDiagnosisStructure(UserData, i * size, size)).ToList();
    }

    /// <summary>
    /// A diagnosis record (device, AR, API, slot or subslot level): a list of DiagnosisData
    /// blocks.
    /// </summary>
    public sealed class DeviceDiagnosticRecord
    {
        internal DeviceDiagnosticRecord(byte[] data)
        {
            DiagnosisData = RecordBlock.Sequence(data, 0, data.Length, false).Where(b => b.Type == 0x0010).Select(b => new DiagnosisDataStructure(b)).ToList();
        }

        public List<DiagnosisDataStructure> DiagnosisData { get; }
    }

    public enum IoCrTypeEnum : ushort
    {
        InputCr = 1,
        IoCrTypeInputCr = 1,
        OutputCr = 2,
        IoCrTypeOutputCr = 2,
        MulticastProviderCr = 3,
        MulticastConsumerCr = 4
    }

    public enum ArProviderStateEnum : byte
    {
        ProviderStateStop = 0,
        ProviderStateRun = 1,
        PrimaryArAndCrRunning = 1
    }

    /// <summary>
    /// The DataStatus byte of an IOCR's APDU status.
    /// </summary>
    public sealed class ArDataStatus
    {
        internal ArDataStatus(byte value)
        {
            Value = value;
        }

        private byte Value { get; }

        /// <summary>
        /// Run only when the CR is primary (bit 0) and its provider runs (bit 4).
        /// </summary>
        public ArProviderStateEnum ProviderState => (Value & 0x11) == 0x11 ? ArProviderStateEnum.ProviderStateRun : ArProviderStateEnum.ProviderStateStop;
    }

    public sealed class ArIoCr
    {
        internal ArIoCr(IoCrTypeEnum type, ArDataStatus dataStatus)
        {
            IoCrType = type;
            DataStatus = dataStatus;
        }

        public IoCrTypeEnum IoCrType { get; }

        public ArDataStatus DataStatus { get; }
    }

    /// <summary>
    /// One AR of the ARData record.
    /// </summary>
    public sealed class ArDataStructure
    {
        internal ArDataStructure(RpcObjectUuid arUuid, ushort arType, uint arProperties, string initiatorStationName, IList<ArIoCr> ioCrBlocks)
        {
            ArUuid = arUuid;
            ArType = arType;
            ArProperties = arProperties;
            InitiatorStationName = initiatorStationName;
            IoCrBlocks = ioCrBlocks;
        }

        public RpcObjectUuid ArUuid { get; }

        public ushort ArType { get; }

        private uint ArProperties { get; }

        public string InitiatorStationName { get; }

        /// <summary>
        /// True when the AR state in the AR properties is active.
        /// </summary>
        public bool IsValid => (ArProperties & 0x7) == 1;

        public IList<ArIoCr> IoCrBlocks { get; }
    }

    public sealed class ArData
    {
        internal ArData(IList<ArDataStructure> blocks)
        {
            ArDataBlocks = blocks;
        }

        public IList<ArDataStructure> ArDataBlocks { get; }
    }

    /// <summary>
    /// ARData (block 0x0018, version 1.0): per AR its UUID, type, properties, initiator name and
    /// IOCRs with their APDU status.
    /// </summary>
    public sealed class ArDataRecord
    {
        internal ArDataRecord(byte[] data)
        {
            var b = RecordBlock.Expect(data, 0x0018);
            int count = b.UShort(6);
            int at = 8;
            var blocks = new List<ArDataStructure>();
            for (int i = 0; i < count; i++)
            {
                var arUuid = new RpcObjectUuid(data, at, Endianity.Big);
                ushort arType = b.UShort(at + 16);
                uint properties = b.UInt(at + 18);
                int nameLength = b.UShort(at + 38);
                string name = b.Text(at + 40, nameLength);
                at = Bytes.Pad4(at + 40 + nameLength);
                int ioCrCount = b.UShort(at);
                at = Bytes.Pad4(at + 2);
                var ioCrs = new List<ArIoCr>();
                for (int j = 0; j < ioCrCount; j++)
                {
                    ioCrs.Add(new ArIoCr((IoCrTypeEnum)b.UShort(at), new ArDataStatus(data[at + 10])));
                    at += 16;
                }
                at += 22;
                int serverNameLength = b.UShort(at);
                at = Bytes.Pad4(at + 2 + serverNameLength);
                int apiCount = b.UShort(at);
                at = Bytes.Pad4(at + 2) + 4 * apiCount;
                blocks.Add(new ArDataStructure(arUuid, arType, properties, name, ioCrs));
            }
            ArData = new ArData(blocks);
        }

        public ArData ArData { get; }

        /// <summary>
        /// An ARData block listing no AR.
        /// </summary>
        internal static byte[] WriteEmpty() => RecordBlock.Write(0x0018, 0, new byte[2]);
    }
}
