// Stand-in for a PROFINET device on the network: its PROFIenergy answers, written for this project.
using System;
using System.Collections.Generic;
using System.Linq;
using PcapDotNet.Packets;
using PcapDotNet.Packets.PnioCm;
using PcapDotNet.Packets.PnioCm.ProfiEnergy.Enums;

namespace PcapDotNet.StandIn
{
    /// <summary>
    /// The PROFIenergy part of a simulated device, from its ProfiEnergy element:
    /// <code>
    /// &lt;ProfiEnergy modes="1,254" timeMinPause="10000" timeToPause="1000" timeToOperate="2000" power="0.5" valuesPerAnswer="0"&gt;
    ///   &lt;Measurement id="1" value="230.5"/&gt;
    /// &lt;/ProfiEnergy&gt;
    /// </code>
    /// modes are the energy-saving mode ids (1-31) and 254 for sleep mode WOL; the times (ms) and
    /// the power (kW) hold for each mode. valuesPerAnswer above 0 answers Get_Measurement_Values with
    /// at most that many values, flagged data incomplete while requested ones are left out.
    /// </summary>
    public sealed class StandInProfiEnergy
    {
        public IList<byte> Modes { get; } = new List<byte>();

        public uint TimeMinPause { get; internal set; }

        public uint TimeToPause { get; internal set; }

        public uint TimeToOperate { get; internal set; }

        public float Power { get; internal set; }

        public IDictionary<ushort, float> Measurements { get; } = new Dictionary<ushort, float>();

        public int ValuesPerAnswer { get; internal set; }
    }

    public sealed partial class StandInDevice
    {
        private const ushort PeRecordIndex = 0x80A0;
        private const uint StateConflict = 0xB5;
        private const byte InvalidServiceRequestId = 0x50, NoSuitableEnergySavingMode = 0x58;
        private byte[] peAnswer;
        private bool peDataIncomplete;

        /// <summary>
        /// Null for a device without PROFIenergy.
        /// </summary>
        public StandInProfiEnergy ProfiEnergy { get; internal set; }

        /// <summary>
        /// The PE mode the device is in: 255 ready to operate, else the pause or sleep mode.
        /// </summary>
        public byte PeMode { get; private set; } = 255;

        /// <summary>
        /// The answer to the last PE request, read once; with no request pending the record is in
        /// state conflict.
        /// </summary>
        private byte[] ReadPeRecord(ref uint error)
        {
            if (ProfiEnergy == null)
            {
                return Fail(ref error, InvalidIndex);
            }
            var answer = peAnswer;
            peAnswer = null;
            return answer ?? Fail(ref error, StateConflict);
        }

        /// <summary>
        /// A PE request (block 0x0800: service request id, reference, modifier, structure id,
        /// data) is carried out and its answer kept for the next read.
        /// </summary>
        private uint WritePeRecord(byte[] request)
        {
            if (ProfiEnergy == null)
            {
                return InvalidIndex;
            }
            if (request.Length < 10 || Bytes.ReadUShort(request, 0, Endianity.Big) != 0x0800)
            {
                return InvalidType;
            }
            var data = Bytes.Copy(request, 10, request.Length - 10);
            byte errorCode = 0;
            peDataIncomplete = false;
            var answer = PeAnswer((EServiceRequestId)request[6], request[8], data, ref errorCode);
            var header = new byte[] { request[6], request[7], (byte)(errorCode != 0 ? 2 : peDataIncomplete ? 3 : 1), request[9] };
            peAnswer = RecordBlock.Write(0x0801, 0, header.Concat(errorCode == 0 ? answer : new[] { errorCode }).ToArray());
            return 0;
        }

        private byte[] PeAnswer(EServiceRequestId service, byte modifier, byte[] data, ref byte errorCode)
        {
            var pe = ProfiEnergy;
            var savingMode = pe.Modes.Where(m => m >= 1 && m <= 31).Select(m => (byte?)m).FirstOrDefault();
            bool sleepMode = pe.Modes.Contains(254);
            switch (service)
            {
                case EServiceRequestId.PeIdentify:
                    var ids = new List<byte> { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06 };
                    ids.AddRange(pe.Measurements.Count > 0 ? new byte[] { 0x10 } : new byte[0]);
                    ids.AddRange(sleepMode ? new byte[] { 0x20, 0x21 } : new byte[0]);
                    return new[] { (byte)ids.Count }.Concat(ids).ToArray();
                case EServiceRequestId.QueryVersion:
                    return new byte[] { 1, 2 };
                case EServiceRequestId.QueryModes when modifier == 1:
                    return new[] { (byte)pe.Modes.Count }.Concat(pe.Modes).ToArray();
                case EServiceRequestId.QueryModes when data.Length > 0 && pe.Modes.Contains(data[0]):
                    return new byte[] { data[0], 1 }.Concat(UInt(pe.TimeMinPause)).Concat(UInt(pe.TimeToPause)).Concat(UInt(pe.TimeToOperate))
                        .Concat(UInt(0)).Concat(UInt(uint.MaxValue)).Concat(Float(pe.Power)).Concat(Float(0)).Concat(Float(0)).ToArray();
                case EServiceRequestId.PemStatus:
                    bool paused = PeMode != 255;
                    return new[] { PeMode, PeMode }.Concat(UInt(paused ? pe.TimeToOperate : 0)).Concat(UInt(0))
                        .Concat(Float(paused ? pe.Power : 0)).Concat(Float(0)).Concat(Float(0)).ToArray();
                case EServiceRequestId.StartPause when savingMode != null && data.Length >= 4 && Bytes.ReadUInt(data, 0, Endianity.Big) >= pe.TimeMinPause:
                    PeMode = savingMode.Value;
                    return new[] { PeMode };
                case EServiceRequestId.StartPause:
                    errorCode = NoSuitableEnergySavingMode;
                    return null;
                case EServiceRequestId.EndPause:
                    PeMode = 255;
                    return new[] { PeMode };
                case EServiceRequestId.InfoSleepModeWol when sleepMode:
                    var mac = new byte[6];
                    MacAddress.Write(mac, 0);
                    return UInt(pe.TimeMinPause).Concat(UInt(pe.TimeToOperate)).Concat(new byte[] { (byte)EWakeUpMethod.WakeOnLan, 0 }).Concat(mac).ToArray();
                case EServiceRequestId.GoSleepModeWol when sleepMode:
                    PeMode = 254;
                    return new[] { PeMode };
                case EServiceRequestId.QueryMeasurement when modifier == 1 && pe.Measurements.Count > 0:
                    return new[] { (byte)pe.Measurements.Count, (byte)0 }
                        .Concat(pe.Measurements.Keys.SelectMany(id => UShort(id).Concat(new byte[] { 1, 1 }).Concat(Float(0)))).ToArray();
                case EServiceRequestId.QueryMeasurement when modifier == 2 && data.Length >= 2 && pe.Measurements.Count > 0:
                    var requested = Enumerable.Range(0, data[0]).Where(i => 2 + 2 * i + 1 < data.Length)
                        .Select(i => Bytes.ReadUShort(data, 2 + 2 * i, Endianity.Big)).Where(pe.Measurements.ContainsKey).ToList();
                    if (pe.ValuesPerAnswer > 0 && requested.Count > pe.ValuesPerAnswer)
                    {
                        peDataIncomplete = true;
                        requested = requested.Take(pe.ValuesPerAnswer).ToList();
                    }
                    return new[] { (byte)requested.Count, (byte)0 }
                        .Concat(requested.SelectMany(id => new byte[] { 0, 11, 1 }.Concat(UShort(id)).Concat(new byte[] { 1, 0 }).Concat(Float(pe.Measurements[id])))).ToArray();
                default:
                    errorCode = InvalidServiceRequestId;
                    return null;
            }
        }

        private static byte[] UShort(ushort value) => new[] { (byte)(value >> 8), (byte)value };

        private static byte[] UInt(uint value) => new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };

        private static byte[] Float(float value) => BitConverter.GetBytes(value).Reverse().ToArray();
    }
}
