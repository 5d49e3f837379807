// Stand-in replacement of the PcapDotNet packet library, written for this project from its callers.
using System;
using System.Collections.Generic;
using System.Linq;
using PcapDotNet.Packets.PnioCm.ProfiEnergy.Domain;

namespace PcapDotNet.Packets.PnioCm.ProfiEnergy.Enums
{
    /// <summary>
    /// PROFIenergy service request ids.
    /// </summary>
    public enum EServiceRequestId : byte
    {
        StartPause = 0x01,
        EndPause = 0x02,
        QueryModes = 0x03,
        PemStatus = 0x04,
        PeIdentify = 0x05,
        QueryVersion = 0x06,
        QueryMeasurement = 0x10,
        InfoSleepModeWol = 0x20,
        GoSleepModeWol = 0x21
    }

    public enum EWakeUpMethod : byte
    {
        None = 0,
        WakeOnLan = 1,
        VendorSpecific = 2
    }
}

namespace PcapDotNet.Packets.PnioCm.ProfiEnergy.Domain
{
    using PcapDotNet.Packets.PnioCm.ProfiEnergy.Enums;

    /// <summary>
    /// A PE_Mode_ID: 0 power off, 1-31 energy saving modes, 240 energy saving disabled, 254 sleep
    /// mode WOL, 255 ready to operate.
    /// </summary>
    public sealed class PeModeId
    {
        public PeModeId(byte value)
        {
            Value = value;
        }

        public byte Value { get; }

        public bool IsManufacturerSpecific => Value >= 1 && Value <= 31;

        public bool IsPeEnergySavingDisabled => Value == 240;

        public bool IsPeSleepModeWol => Value == 254;

        public bool IsPeReadyToOperate => Value == 255;
    }

    public sealed class ServiceRequestId
    {
        internal ServiceRequestId(byte value)
        {
            Value = value;
        }

        public byte Value { get; }

        public bool IsStartPause => Value == (byte)EServiceRequestId.StartPause;

        public bool IsQueryVersion => Value == (byte)EServiceRequestId.QueryVersion;

        public bool IsQueryMeasurement => Value == (byte)EServiceRequestId.QueryMeasurement;
    }
}

namespace PcapDotNet.Packets.PnioCm.ProfiEnergy
{
    using PcapDotNet.Packets.PnioCm.ProfiEnergy.Enums;

    /// <summary>
    /// The status of a PE answer: 1 ready, 2 ready with error, 3 data incomplete.
    /// </summary>
    public sealed class PeStatus
    {
        internal PeStatus(byte value)
        {
            Value = value;
        }

        public byte Value { get; }

        public bool IsReady => Value == 1;

        public bool IsReadWithError => Value == 2;

        public bool IsDataIncomplete => Value == 3;
    }

    /// <summary>
    /// The header of a PE answer (after block 0x0801's header).
    /// </summary>
    public sealed class ServiceHeaderResponse
    {
        internal ServiceHeaderResponse(byte[] d, int at)
        {
            Status = new PeStatus(d[at + 2]);
        }

        public PeStatus Status { get; }
    }

    public sealed class PeErrorCode
    {
        internal PeErrorCode(byte value)
        {
            Value = value;
        }

        public byte Value { get; }

        public bool IsInvalidServiceRequestId => Value == 0x50;

        public bool IsNoPeEnergySavingModeSupported => Value == 0x55;

        public bool IsNoSuitableEnergySavingModeAvailable => Value == 0x58;

        public bool IsTimeIsNotSupported => Value == 0x59;

        public bool IsNoSwitchToEnergySavingModeBecauseOfStateOperate => Value == 0x5B;

        public bool IsServiceOrFunctionTemporarilyNotAvailable => Value == 0x5C;
    }

    public sealed class FailureServiceDataResponse
    {
        internal FailureServiceDataResponse(byte errorCode)
        {
            ErrorCode = new PeErrorCode(errorCode);
        }

        public PeErrorCode ErrorCode { get; }
    }

    /// <summary>
    /// A PE answer read from record 0x80A0: block header, service header and, by status, the
    /// service data or the error code.
    /// </summary>
    public abstract class PeService<TData> where TData : class
    {
        private protected PeService(byte[] data, int offset, int length, Func<PeReader, TData> readData)
        {
            if (data == null || length < 10 || offset + length > data.Length)
            {
                throw new ArgumentException("PE answer too short", nameof(data));
            }
            ServiceHeaderResponse = new ServiceHeaderResponse(data, offset + 6);
            var reader = new PeReader(data, offset + 10, offset + length);
            if (ServiceHeaderResponse.Status.IsReadWithError)
            {
                FailureServiceDataResponse = new FailureServiceDataResponse(reader.Byte());
            }
            else
            {
                ServiceDataResponse = readData(reader);
            }
        }

        public ServiceHeaderResponse ServiceHeaderResponse { get; }

        public TData ServiceDataResponse { get; }

        public FailureServiceDataResponse FailureServiceDataResponse { get; }

        /// <summary>
        /// A command written to record 0x80A0: block 0x0800, service request id, reference,
        /// modifier, data structure id and data.
        /// </summary>
        private protected static byte[] Request(EServiceRequestId id, byte modifier, params byte[] data) =>
            RecordBlock.Write(0x0800, 0, new byte[] { (byte)id, 1, modifier, 0xFF }.Concat(data).ToArray());
    }

    /// <summary>
    /// Reads big-endian PE fields one after the other.
    /// </summary>
    internal sealed class PeReader
    {
        private readonly byte[] data;
        private readonly int end;
        private int at;

        internal PeReader(byte[] data, int at, int end)
        {
            this.data = data;
            this.at = at;
            this.end = end;
        }

        internal bool More => at < end;

        internal byte Byte() => at < end ? data[at++] : throw new ArgumentException("PE answer too short");

        internal ushort UShort() => (ushort)(Byte() << 8 | Byte());

        internal uint UInt() => (uint)(UShort() << 16 | UShort());

        internal float Float()
        {
            var bytes = BitConverter.GetBytes(UInt());
            return BitConverter.ToSingle(bytes, 0);
        }

        internal byte[] Rest()
        {
            var rest = Bytes.Copy(data, at, end - at);
            at = end;
            return rest;
        }

        internal void Skip(int count) => at += count;
    }

    public sealed class PeIdentifyData
    {
        internal PeIdentifyData(PeReader r)
        {
            int count = r.Byte();
            SupportedRequestIds = Enumerable.Range(0, count).Select(i => new ServiceRequestId(r.Byte())).ToList();
        }

        public IList<ServiceRequestId> SupportedRequestIds { get; }
    }

    public sealed class PeIdentify : PeService<PeIdentifyData>
    {
        public PeIdentify(byte[] data, int offset, int length)
            : base(data, offset, length, r => new PeIdentifyData(r))
        {
        }

        public static byte[] WriteRequest => Request(EServiceRequestId.PeIdentify, 0);
    }

    public sealed class QueryVersionData
    {
        internal QueryVersionData(PeReader r)
        {
            VersionMajor = r.Byte();
            VersionMinor = r.Byte();
        }

        public byte VersionMajor { get; }

        public byte VersionMinor { get; }
    }

    public sealed class QueryVersion : PeService<QueryVersionData>
    {
        public QueryVersion(byte[] data, int offset, int length)
            : base(data, offset, length, r => new QueryVersionData(r))
        {
        }

        public static byte[] WriteRequest => Request(EServiceRequestId.QueryVersion, 1);
    }

    public sealed class ListEnergySavingModesData
    {
        internal ListEnergySavingModesData(PeReader r)
        {
            int count = r.Byte();
            SupportedPeModes = Enumerable.Range(0, count).Select(i => new PeModeId(r.Byte())).ToList();
        }

        public IList<PeModeId> SupportedPeModes { get; }
    }

    public sealed class ListEnergySavingModes : PeService<ListEnergySavingModesData>
    {
        public ListEnergySavingModes(byte[] data, int offset, int length)
            : base(data, offset, length, r => new ListEnergySavingModesData(r))
        {
        }

        public static byte[] WriteRequest => Request(EServiceRequestId.QueryModes, 1);
    }

    public sealed class GetModeData
    {
        internal GetModeData(PeReader r)
        {
            PeModeId = new PeModeId(r.Byte());
            PeModeAttributes = r.Byte();
            TimeMinPause = r.UInt();
            TimeToPause = r.UInt();
            RegularTimeToOperate = r.UInt();
            TimeMinLengthOfStay = r.UInt();
            TimeMaxLengthOfStay = r.UInt();
            ModePowerConsumption = r.Float();
            EnergyConsumptionToPause = r.Float();
            EnergyConsumptionToOperate = r.Float();
        }

        public PeModeId PeModeId { get; }
        public byte PeModeAttributes { get; }
        public uint TimeMinPause { get; }
        public uint TimeToPause { get; }
        public uint RegularTimeToOperate { get; }
        public uint TimeMinLengthOfStay { get; }
        public uint TimeMaxLengthOfStay { get; }
        public float ModePowerConsumption { get; }
        public float EnergyConsumptionToPause { get; }
        public float EnergyConsumptionToOperate { get; }
    }

    public sealed class GetMode : PeService<GetModeData>
    {
        public GetMode(byte[] data, int offset, int length)
            : base(data, offset, length, r => new GetModeData(r))
        {
        }

        public static byte[] GetWriteRequest(byte peModeId) => Request(EServiceRequestId.QueryModes, 2, peModeId, 0);
    }

    public sealed class PemStatusData
    {
        internal PemStatusData(PeReader r)
        {
            PeModeIdSource = new PeModeId(r.Byte());
            PeModeIdDestination = new PeModeId(r.Byte());
            CurrentTimeToOperate = r.UInt();
            CurrentTimeToDestination = r.UInt();
            ModePowerConsumption = r.Float();
            EnergyConsumptionToDestination = r.Float();
            EnergyConsumptionToOperate = r.Float();
        }

        public PeModeId PeModeIdSource { get; }
        public PeModeId PeModeIdDestination { get; }
        public uint CurrentTimeToOperate { get; }
        public uint CurrentTimeToDestination { get; }
        public float ModePowerConsumption { get; }
        public float EnergyConsumptionToDestination { get; }
        public float EnergyConsumptionToOperate { get; }
    }

    public sealed class PemStatus : PeService<PemStatusData>
    {
        public PemStatus(byte[] data, int offset, int length)
            : base(data, offset, length, r => new PemStatusData(r))
        {
        }

        public static byte[] WriteRequest => Request(EServiceRequestId.PemStatus, 0);
    }

    /// <summary>
    /// The mode a pause or sleep command went to.
    /// </summary>
    public sealed class PeModeData
    {
        internal PeModeData(PeReader r)
        {
            PeModeId = new PeModeId(r.Byte());
        }

        public PeModeId PeModeId { get; }
    }

    public sealed class StartPause : PeService<PeModeData>
    {
        public StartPause(byte[] data, int offset, int length)
            : base(data, offset, length, r => new PeModeData(r))
        {
        }

        /// <summary>
        /// The command with the pause time (4 bytes, milliseconds).
        /// </summary>
        public static byte[] GetWriteRequest(byte[] pauseTime) => Request(EServiceRequestId.StartPause, 0, pauseTime);
    }

    public static class EndPause
    {
        public static byte[] WriteRequest => RecordBlock.Write(0x0800, 0, new byte[] { (byte)EServiceRequestId.EndPause, 1, 0, 0xFF });
    }

    public sealed class GoSleepMode : PeService<PeModeData>
    {
        public GoSleepMode(byte[] data, int offset, int length)
            : base(data, offset, length, r => new PeModeData(r))
        {
        }

        public static byte[] WriteRequest => Request(EServiceRequestId.GoSleepModeWol, 0);
    }

    public sealed class InfoSleepModeData
    {
        internal InfoSleepModeData(PeReader r)
        {
            TimeMinPause = r.UInt();
            RegularTimeToOperate = r.UInt();
            WakeUpMethod = (EWakeUpMethod)r.Byte();
            r.Skip(1);
            WakeUpData = r.Rest();
        }

        public uint TimeMinPause { get; }
        public uint RegularTimeToOperate { get; }
        public EWakeUpMethod WakeUpMethod { get; }
        public byte[] WakeUpData { get; }
    }

    public sealed class InfoSleepMode : PeService<InfoSleepModeData>
    {
        public InfoSleepMode(byte[] data, int offset, int length)
            : base(data, offset, length, r => new InfoSleepModeData(r))
        {
        }

        public static byte[] WriteRequest => Request(EServiceRequestId.InfoSleepModeWol, 0);
    }

    public sealed class MeasurementIdObject
    {
        internal MeasurementIdObject(PeReader r)
        {
            Id = r.UShort();
            AccuracyDomain = r.Byte();
            AccuracyClass = r.Byte();
            Range = r.Float();
        }

        public ushort Id { get; }
        public byte AccuracyDomain { get; }
        public byte AccuracyClass { get; }
        public float Range { get; }
    }

    public sealed class GetMeasurementListData
    {
        internal GetMeasurementListData(PeReader r)
        {
            int count = r.Byte();
            r.Skip(1);
            MeasurementIdObjects = Enumerable.Range(0, count).Select(i => new MeasurementIdObject(r)).ToList();
        }

        public IList<MeasurementIdObject> MeasurementIdObjects { get; }
    }

    public sealed class GetMeasurementList : PeService<GetMeasurementListData>
    {
        public GetMeasurementList(byte[] data, int offset, int length)
            : base(data, offset, length, r => new GetMeasurementListData(r))
        {
        }

        public static byte[] WriteRequest => Request(EServiceRequestId.QueryMeasurement, 1);
    }

    /// <summary>
    /// One measurement: structure length, structure id, measurement id, status, data type and
    /// the value.
    /// </summary>
    public sealed class MeasurementValue
    {
        internal MeasurementValue(PeReader r)
        {
            int length = r.UShort();
            r.Skip(1);
            MeasurementId = r.UShort();
            Status = r.Byte();
            r.Skip(1);
            Value = r.Float();
            r.Skip(Math.Max(0, length - 11));
        }

        public ushort MeasurementId { get; }
        public byte Status { get; }
        public float Value { get; }
    }

    public sealed class GetMeasurementValuesData
    {
        internal GetMeasurementValuesData(PeReader r)
        {
            int count = r.Byte();
            r.Skip(1);
            MeasurementValues = Enumerable.Range(0, count).Select(i => new MeasurementValue(r)).ToList();
        }

        public IList<MeasurementValue> MeasurementValues { get; }
    }

    public sealed class GetMeasurementValues : PeService<GetMeasurementValuesData>
    {
        public GetMeasurementValues(byte[] data, int offset, int length)
            : base(data, offset, length, r => new GetMeasurementValuesData(r))
        {
        }

        public static byte[] GetWriteRequest(IList<ushort> measurementIds) =>
            Request(EServiceRequestId.QueryMeasurement, 2, new[] { (byte)measurementIds.Count, (byte)0 }.Concat(measurementIds.SelectMany(id => new[] { (byte)(id >> 8), (byte)id })).ToArray());
    }
}
