namespace Velteza.Oms.Managers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Velteza.Common.Base;
    using Velteza.Common.Oms;
    using Velteza.Core.S7Dos;
    using Velteza.Gsdml.Domain;
    using Velteza.Oms.Domain;
    using Velteza.Oms.Logging;
    using Velteza.Oms.Native;
    using Velteza.Oms.OmsErrorDecoders.Domain;
    using Velteza.Oms.OmsLogEntryDecoders.Domain;

    /// <summary>
    /// A session of the OMS stack with one CPU: reads its rack, downloads a configuration of its
    /// on-board IO, reads and writes the IO channels, records and the diagnostic buffer. Failures
    /// carry the stack's error name in their message.
    /// </summary>
    public class OmsSessionManager
    {
        /// <summary>
        /// The oldest PG/PC interface driver the OMS stack works with.
        /// </summary>
        public const string LowestPgPcVersion = "09.03.04.00_01.01.00.37";

        /// <summary>
        /// Guards session, Devices and the channel maps. Members that read session without the lock
        /// first copy it to a local, so a concurrent DisposeSession cannot null it between the
        /// check and the call.
        /// </summary>
        private readonly object sync = new object();
        private readonly Dictionary<OmsChannel, ConfiguredSubmodule> channelSubmodules = new Dictionary<OmsChannel, ConfiguredSubmodule>();
        private readonly List<ConfiguredSubmodule> configured = new List<ConfiguredSubmodule>();
        private OmsStackSession session;

        public bool IsInitialized => session != null;

        /// <summary>
        /// The device of the session (the CPU) with its rack; empty without a session.
        /// </summary>
        public List<OmsDevice> Devices { get; } = new List<OmsDevice>();

        public Result IsPGPCInstalled()
        {
            return string.IsNullOrEmpty(S7OnlineServices.InstalledPgPcVersion) ? Result.Fail("The PG/PC interface is not installed.") : Result.Ok();
        }

        public Result<bool> IsPGPCCorrectVersion()
        {
            var version = S7OnlineServices.InstalledPgPcVersion;
            // A missing interface is a failure. An installed one that is too old is Ok(false).
            return string.IsNullOrEmpty(version)
                ? Result.Fail<bool>("The PG/PC interface is not installed.")
                : Result.Ok(PgPcChecker.CompareVersions(version, LowestPgPcVersion) >= 0);
        }

        /// <summary>
        /// Connects and reads the CPU's rack, without changing the CPU.
        /// </summary>
        public Result OnlyModulesInitialize(OmsConfiguration configuration)
        {
            return Initialize(configuration, false);
        }

        /// <summary>
        /// Connects, formats the CPU's memory card (so a configuration can be downloaded) and reads
        /// the CPU's rack.
        /// </summary>
        public Result InitializeWithFormat(OmsConfiguration configuration, IErrorDecoder errorDecoder)
        {
            var result = Initialize(configuration, true);
            if (result.IsFailure)
            {
                // The decoder only words the log message. The caller gets the undecoded result.
                var error = errorDecoder.GetErrorResult(result);
                OmsLogger.Debug("Initialization failed: " + (error.IsSuccess ? error.Value : error.ErrorMessage));
            }
            return result;
        }

        public void DisposeSession()
        {
            lock (sync)
            {
                session?.Close();
                session = null;
                Devices.Clear();
                ClearChannels();
            }
        }

        /// <summary>
        /// Downloads the configuration of the tested device's on-board IO and builds the channels
        /// of its submodules.
        /// </summary>
        public Result Configure(List<OmsDeviceConfig> configurations)
        {
            lock (sync)
            {
                if (session == null)
                {
                    return Result.Fail(OmsStackSession.SessionClosed);
                }
                // Keeps each submodule paired with its module, since the submodule config carries
                // no slot number.
                var submodules = configurations.SelectMany(d => d.Modules.SelectMany(m => m.Submodules.Select(s => Tuple.Create(m, s)))).ToList();
                var error = session.Download(submodules.Select(t => new OmsStackSubmoduleConfig
                {
                    Slot = t.Item1.SlotNumber,
                    Subslot = t.Item2.SubslotNumber,
                    InputLength = t.Item2.InputLength,
                    OutputLength = t.Item2.OutputLength,
                    Records = t.Item2.ParameterRecords
                }).ToList());
                // On a failed download the channels of the previous configuration stay in place.
                // They are only cleared after success.
                if (error != null)
                {
                    return Result.Fail(error);
                }
                ClearChannels();
                foreach (var t in submodules)
                {
                    // The channels are also listed on the matching submodule of the rack read at
                    // initialization. A configured slot or subslot missing from the rack still
                    // gets working channels, but Devices does not show them.
                    var submodule = Devices.SelectMany(d => d.Modules).FirstOrDefault(m => m.SlotNumber == t.Item1.SlotNumber)
                        ?.Submodules.FirstOrDefault(s => s.SubslotNumber == t.Item2.SubslotNumber);
                    var configuredSubmodule = new ConfiguredSubmodule(t.Item1.SlotNumber, t.Item2);
                    configured.Add(configuredSubmodule);
                    foreach (var channel in CreateChannels(t.Item1.SlotNumber, t.Item2))
                    {
                        // Reads and writes find a channel's submodule only through this map. A
                        // channel not made here reads as null or false, and writes to it are
                        // ignored.
                        channelSubmodules[channel] = configuredSubmodule;
                        submodule?.Channels.Add(channel);
                    }
                }
                return Result.Ok();
            }
        }

        /// <summary>
        /// Keeps the session and Devices, but drops every channel, since the configuration is gone.
        /// </summary>
        public void ResetToFactorySettingsWithoutInit()
        {
            lock (sync)
            {
                session?.ResetToFactorySettings();
                ClearChannels();
            }
        }

        public void StopCpu()
        {
            session?.Stop();
        }

        public Result<int> GetCpuSwitchMode()
        {
            // Copied once so the null check and the call use the same session.
            var current = session;
            if (current == null)
            {
                return Result.Fail<int>(OmsStackSession.SessionClosed);
            }
            var error = current.ReadSwitch(out var isInRun);
            return error != null ? Result.Fail<int>(error) : Result.Ok((int)(isInRun ? CpuSwitchStateEnum.Run : CpuSwitchStateEnum.Stop));
        }

        /// <summary>
        /// The entries of the CPU's diagnostic buffer that came since the last read.
        /// </summary>
        public Result<List<OmsLogEntry>> ReadLogEntries(ILogEntryDecoder decoder)
        {
            var current = session;
            IList<OmsStandInDiagnostic> entries = null;
            // entries is only used when error is null, which means the read succeeded.
            var error = current == null ? OmsStackSession.SessionClosed : current.ReadDiagnosticBuffer(out entries);
            return error != null
                ? Result.Fail<List<OmsLogEntry>>(error)
                : Result.Ok(entries.Select(e => decoder.Decode(e.EventId, (int)e.Slot, (int)e.Channel, e.Text)).ToList());
        }

        public Result<byte[]> ReadRecord(string nameOfStation, uint api, uint slotNumber, uint subslotNumber, ushort index)
        {
            byte[] data = null;
            // The ?? only calls the session when FindSession returned no error, which is when
            // current is set.
            var error = FindSession(nameOfStation, out var current) ?? current.ReadRecord(slotNumber, subslotNumber, index, out data);
            return error != null ? Result.Fail<byte[]>(error) : Result.Ok(data);
        }

        public Result WriteRecord(string nameOfStation, uint api, uint slotNumber, uint subslotNumber, ushort index, byte[] data)
        {
            var error = FindSession(nameOfStation, out var current) ?? current.WriteRecord(slotNumber, subslotNumber, index, data);
            return error != null ? Result.Fail(error) : Result.Ok();
        }

        /// <summary>
        /// Reads the inputs of every configured submodule; the channels give them until the next
        /// refresh.
        /// </summary>
        public void RefreshInputChannels()
        {
            lock (sync)
            {
                foreach (var submodule in configured)
                {
                    byte[] data = null;
                    // Without a session the whole expression is null, but data stays null, so the
                    // last inputs are kept. A failed read also keeps them.
                    if (session?.ReadInputs(submodule.SlotNumber, submodule.Config.SubslotNumber, submodule.Config.InputLength, out data) == null && data != null)
                    {
                        submodule.Inputs = data;
                    }
                }
            }
        }

        public bool GetDigitalChannel(OmsChannel channel)
        {
            var data = Image(channel);
            // A byte offset past the image reads as false. BitOffset 3 tests mask 0x08.
            return data != null && channel.ByteOffset < data.Length && (data[channel.ByteOffset] & (1 << (int)channel.BitOffset)) != 0;
        }

        public void SetDigitalChannel(OmsChannel channel, bool value)
        {
            WriteChannel(channel, data =>
            {
                var mask = (byte)(1 << (int)channel.BitOffset);
                // With BitOffset 3, true ORs 0x08 into the byte, and false ANDs it with 0xF7.
                data[channel.ByteOffset] = (byte)(value ? data[channel.ByteOffset] | mask : data[channel.ByteOffset] & ~mask);
            });
        }

        /// <summary>
        /// The value of a value channel in its units: a number for integer and floating point
        /// types, the bytes for any other type (most significant byte first, as on the wire).
        /// </summary>
        public object GetChannelValue(OmsChannel channel)
        {
            var data = Image(channel);
            // A channel outside the image, or one not configured, gives null.
            if (data == null || channel.ByteOffset + channel.Length > data.Length)
            {
                return null;
            }
            var bytes = data.Skip((int)channel.ByteOffset).Take((int)channel.Length).ToArray();
            switch (KindOf(channel))
            {
                case 'f':
                    // The data is most significant byte first, but BitConverter reads in machine
                    // order. Reversing therefore assumes a little-endian machine. KindOf only
                    // gives 'f' for lengths 4 and 8.
                    return channel.Length == 4 ? BitConverter.ToSingle(bytes.Reverse().ToArray(), 0) : BitConverter.ToDouble(bytes.Reverse().ToArray(), 0);
                case 'b':
                    return bytes;
                default:
                    // Builds the number most significant byte first: bytes 0x01, 0x02 give 258.
                    // For signed kinds the shift pair sign-extends, so 0xFF, 0xFE gives 65534 and
                    // then -2.
                    var number = bytes.Aggregate(0L, (n, b) => (n << 8) | b);
                    var unusedBits = 64 - (8 * bytes.Length);
                    return KindOf(channel) == 's' ? (number << unusedBits) >> unusedBits : number;
            }
        }

        /// <summary>
        /// Writes a value channel: bytes as they are, any other value as a number of the channel's
        /// type.
        /// </summary>
        public void SetChannelValue(OmsChannel channel, object value)
        {
            var bytes = value as byte[];
            if (bytes == null && KindOf(channel) == 'f')
            {
                // Reversed to most significant byte first, the inverse of the read.
                bytes = (channel.Length == 4 ? BitConverter.GetBytes(Convert.ToSingle(value)) : BitConverter.GetBytes(Convert.ToDouble(value))).Reverse().ToArray();
            }
            else if (bytes == null)
            {
                var number = Convert.ToInt64(value);
                // Takes the low Length bytes, most significant first. 258 at length 2 gives 0x01,
                // 0x02, and -2 gives 0xFF, 0xFE. Higher bits are dropped.
                bytes = Enumerable.Range(0, (int)channel.Length).Select(i => (byte)(number >> (8 * ((int)channel.Length - 1 - i)))).ToArray();
            }
            // The copy is cut at the end of the outputs. Four bytes at offset 6 of an 8-byte image
            // copy only two. WriteChannel guarantees the offset is inside, so the count is at
            // least 1.
            WriteChannel(channel, data => Array.Copy(bytes, 0, data, channel.ByteOffset, Math.Min(bytes.Length, data.Length - (int)channel.ByteOffset)));
        }

        private Result Initialize(OmsConfiguration configuration, bool format)
        {
            // Any previous session is dropped first, so a failed initialization leaves no session
            // and an empty Devices.
            DisposeSession();
            configuration.StatusAction?.Invoke(new OmsPhaseStatusArgs(OmsPhaseStatus.Connecting));
            var error = OmsStackSession.Open(configuration.AdapterDescription, configuration.PgPcInterfaceAlias, configuration.IpAddress, configuration.ReadOnly, out var opened);
            if (error == null && format)
            {
                configuration.StatusAction?.Invoke(new OmsPhaseStatusArgs(OmsPhaseStatus.FormattingMemoryCard));
                error = opened.FormatMemoryCard();
            }
            if (error != null)
            {
                // opened is null when Open failed. When formatting failed it is closed here, so no
                // session is left open.
                opened?.Close();
                return Result.Fail(error + ": no OMS session with " + configuration.IpAddress + ".");
            }
            configuration.StatusAction?.Invoke(new OmsPhaseStatusArgs(OmsPhaseStatus.ReadingModules));
            lock (sync)
            {
                // The session and its device are published together, so Devices only ever holds
                // the one CPU of the current session.
                session = opened;
                Devices.Add(ReadDevice(opened.Cpu));
            }
            configuration.StatusAction?.Invoke(new OmsPhaseStatusArgs(OmsPhaseStatus.Connected));
            return Result.Ok();
        }

        private static OmsDevice ReadDevice(OmsStandInCpu cpu)
        {
            var device = new OmsDevice();
            device.NetworkParameters.Add(new OmsNetworkParameters { NameOfStation = cpu.Device.NameOfStation, IpAddress = cpu.Device.IpAddress.ToString() });
            foreach (var m in cpu.Modules)
            {
                var module = new OmsModule { Name = m.Name, SlotNumber = m.Slot, HasWhiteBaseUnit = m.HasWhiteBaseUnit };
                foreach (var s in m.Submodules)
                {
                    module.Submodules.Add(new OmsSubmodule
                    {
                        Name = s.Name,
                        SubslotNumber = s.Subslot,
                        ImData = new OmsImData
                        {
                            VendorId = cpu.Device.VendorId,
                            OrderNumber = m.OrderNumber,
                            SerialNumber = m.SerialNumber,
                            HardwareRevision = m.HardwareRevision,
                            SoftwareRevision = m.SoftwareRevision,
                            ImVersion = "1.1",
                            ImSupported = 0x1E
                        }
                    });
                }
                device.Modules.Add(module);
            }
            return device;
        }

        /// <summary>
        /// Lays the channels out in the submodule's input and output data: a value channel takes
        /// its length, the bits of one data item (numbered from 0) share its bytes.
        /// </summary>
        private static IEnumerable<OmsChannel> CreateChannels(uint slotNumber, OmsSubmoduleConfig submodule)
        {
            // Index 0 is the inputs and index 1 the outputs. Each direction is laid out on its
            // own.
            var offsets = new uint[2];
            var bitItemStart = new uint?[2];
            foreach (var config in submodule.Channels)
            {
                var direction = config.IsOutput ? 1 : 0;
                var channel = new OmsChannel { SlotNumber = slotNumber, SubslotNumber = submodule.SubslotNumber, IsOutput = config.IsOutput, IsBit = config.IsBit, DataType = config.DataType };
                if (config.IsBit)
                {
                    // A bit numbered 0, or the first bit after a value channel, starts a new data
                    // item at the current offset. The later bits sit relative to that start. Bits
                    // 0 to 9 starting at offset 2 put bit 9 at byte 3, bit 1, and leave the offset
                    // at 4.
                    if (config.BitNumber == 0 || bitItemStart[direction] == null)
                    {
                        bitItemStart[direction] = offsets[direction];
                    }
                    channel.ByteOffset = bitItemStart[direction].Value + (uint)(config.BitNumber / 8);
                    channel.BitOffset = (uint)(config.BitNumber % 8);
                    // Max keeps the offset from moving back when bits come out of order.
                    offsets[direction] = Math.Max(offsets[direction], channel.ByteOffset + 1);
                }
                else
                {
                    // A value channel ends the current bit item, so the next bit starts a new one
                    // even if its number is not 0.
                    bitItemStart[direction] = null;
                    // An explicit length overrides the size of the type.
                    channel.Length = config.Length > 0 ? config.Length : SizeOf(config.DataType);
                    channel.ByteOffset = offsets[direction];
                    offsets[direction] += channel.Length;
                }
                yield return channel;
            }
        }

        /// <summary>
        /// Types not listed take 1 byte.
        /// </summary>
        private static uint SizeOf(ModuleParameterDataType dataType)
        {
            switch (dataType)
            {
                case ModuleParameterDataType.Integer16:
                case ModuleParameterDataType.Unsigned16:
                case ModuleParameterDataType.Int16:
                case ModuleParameterDataType.Uint16:
                case ModuleParameterDataType.UnSigned16:
                case ModuleParameterDataType.Short:
                case ModuleParameterDataType.UnsignedShort:
                    return 2;
                case ModuleParameterDataType.Integer32:
                case ModuleParameterDataType.Unsigned32:
                case ModuleParameterDataType.Int32:
                case ModuleParameterDataType.Uint32:
                case ModuleParameterDataType.UnSigned24:
                case ModuleParameterDataType.UnSigned32:
                case ModuleParameterDataType.Int:
                case ModuleParameterDataType.UnsignedInt:
                case ModuleParameterDataType.Float32:
                case ModuleParameterDataType.Single:
                case ModuleParameterDataType.PBoolean:
                    return 4;
                case ModuleParameterDataType.V2:
                    return 5;
                case ModuleParameterDataType.Integer64:
                case ModuleParameterDataType.Unsigned64:
                case ModuleParameterDataType.Int64:
                case ModuleParameterDataType.Uint64:
                case ModuleParameterDataType.Unsigned40:
                case ModuleParameterDataType.UnSigned40:
                case ModuleParameterDataType.Long:
                case ModuleParameterDataType.UnsignedLong:
                case ModuleParameterDataType.Float64:
                case ModuleParameterDataType.Double:
                    return 8;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// How a value channel's bytes read: 'f' floating point, 's' signed or 'u' unsigned
        /// integer, 'b' bytes.
        /// </summary>
        private static char KindOf(OmsChannel channel)
        {
            switch (channel.DataType)
            {
                case ModuleParameterDataType.Float32:
                case ModuleParameterDataType.Single:
                case ModuleParameterDataType.Float64:
                case ModuleParameterDataType.Double:
                    // A float of any other length reads as bytes.
                    return channel.Length == 4 || channel.Length == 8 ? 'f' : 'b';
                case ModuleParameterDataType.Integer8:
                case ModuleParameterDataType.Integer16:
                case ModuleParameterDataType.Integer32:
                case ModuleParameterDataType.Integer64:
                case ModuleParameterDataType.Int16:
                case ModuleParameterDataType.Int32:
                case ModuleParameterDataType.Int64:
                case ModuleParameterDataType.Short:
                case ModuleParameterDataType.Int:
                case ModuleParameterDataType.Long:
                    // Values longer than 8 bytes do not fit a long, so they read as bytes.
                    return channel.Length <= 8 ? 's' : 'b';
                case ModuleParameterDataType.OctetString:
                case ModuleParameterDataType.ArrayOfBytes:
                case ModuleParameterDataType.VisibleString:
                case ModuleParameterDataType.String:
                case ModuleParameterDataType.V2:
                    return 'b';
                default:
                    return channel.Length <= 8 ? 'u' : 'b';
            }
        }

        private byte[] Image(OmsChannel channel)
        {
            lock (sync)
            {
                // Inputs are those of the last refresh. Outputs are the local image as last
                // written, not read back from the CPU.
                return channelSubmodules.TryGetValue(channel, out var submodule) ? (channel.IsOutput ? submodule.Outputs : submodule.Inputs) : null;
            }
        }

        /// <summary>
        /// Changes the channel's bytes in the outputs of its submodule and writes them to the CPU.
        /// </summary>
        private void WriteChannel(OmsChannel channel, Action<byte[]> change)
        {
            lock (sync)
            {
                // Input channels, unknown channels and offsets past the outputs are ignored
                // without an error.
                if (!channel.IsOutput || !channelSubmodules.TryGetValue(channel, out var submodule) || channel.ByteOffset >= submodule.Outputs.Length)
                {
                    return;
                }
                change(submodule.Outputs);
                // The submodule's whole output image is sent, so other output channels of it go
                // out with their current values. Without a session the change stays local.
                session?.WriteOutputs(submodule.SlotNumber, submodule.Config.SubslotNumber, submodule.Outputs);
            }
        }

        private string FindSession(string nameOfStation, out OmsStackSession current)
        {
            current = session;
            if (current == null)
            {
                return OmsStackSession.SessionClosed;
            }
            // The name compares without regard to case. Any other name gives NoConnection.
            return string.Equals(current.Cpu.Device.NameOfStation, nameOfStation, StringComparison.InvariantCultureIgnoreCase) ? null : OmsStackSession.NoConnection;
        }

        private void ClearChannels()
        {
            // Clears the channels listed on the rack too, so Devices never shows channels of an
            // old configuration.
            foreach (var submodule in Devices.SelectMany(d => d.Modules).SelectMany(m => m.Submodules))
            {
                submodule.Channels.Clear();
            }
            channelSubmodules.Clear();
            configured.Clear();
        }

        /// <summary>
        /// A submodule of the downloaded configuration with its last read inputs and its outputs.
        /// </summary>
        private class ConfiguredSubmodule
        {
            public ConfiguredSubmodule(uint slotNumber, OmsSubmoduleConfig config)
            {
                SlotNumber = slotNumber;
                Config = config;
                // Inputs stay zero until the first successful refresh.
                Inputs = new byte[config.InputLength];
                Outputs = new byte[config.OutputLength];
            }

            public uint SlotNumber { get; }

            public OmsSubmoduleConfig Config { get; }

            /// <summary>
            /// Refreshes replace the inputs array. The outputs array stays the same and is changed
            /// in place.
            /// </summary>
            public byte[] Inputs { get; set; }

            public byte[] Outputs { get; }
        }
    }
}
