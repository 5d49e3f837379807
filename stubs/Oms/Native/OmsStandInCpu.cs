// Stand-in for the native OMS stack: a CPU of the stand-in network as the S7 online services reach
// it, read from its entry in the stand-in network file (format: stubs/PcapDotNet/StandIn/StandInNetwork.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using PcapDotNet.StandIn;

namespace Velteza.Oms.Native
{
    /// <summary>
    /// A module of a CPU's rack (its CentralModule element).
    /// </summary>
    public sealed class OmsStandInModule
    {
        public uint Slot { get; internal set; }

        public string Name { get; internal set; }

        public string OrderNumber { get; internal set; }

        public string SerialNumber { get; internal set; }

        public string HardwareRevision { get; internal set; }

        public string SoftwareRevision { get; internal set; }

        public bool HasWhiteBaseUnit { get; internal set; }

        public IList<OmsStandInSubmodule> Submodules { get; } = new List<OmsStandInSubmodule>();
    }

    /// <summary>
    /// A submodule with its process image: the inputs of its entry and the outputs as last written.
    /// </summary>
    public sealed class OmsStandInSubmodule
    {
        public uint Subslot { get; internal set; }

        public string Name { get; internal set; }

        public uint Ident { get; internal set; }

        public byte[] Inputs { get; internal set; } = new byte[0];

        public byte[] Outputs { get; internal set; } = new byte[0];

        /// <summary>
        /// Parameter records written by a configuration or a record write, by index.
        /// </summary>
        public IDictionary<uint, byte[]> Records { get; } = new Dictionary<uint, byte[]>();
    }

    /// <summary>
    /// One entry of the CPU's diagnostic buffer (a CpuDiagnostic element).
    /// </summary>
    public sealed class OmsStandInDiagnostic
    {
        public ushort EventId { get; internal set; }

        public uint Slot { get; internal set; }

        public uint Channel { get; internal set; }

        public string Text { get; internal set; }
    }

    /// <summary>
    /// A controller of the stand-in network as the OMS stack sees it. Its state (configuration,
    /// outputs, operating state) stays with the device across sessions.
    /// </summary>
    public sealed class OmsStandInCpu
    {
        private static readonly Dictionary<StandInDevice, OmsStandInCpu> Cpus = new Dictionary<StandInDevice, OmsStandInCpu>();

        private OmsStandInCpu(StandInDevice device)
        {
            Device = device;
            var entry = device.Entry;
            IsSwitchInRun = !string.Equals((string)entry?.Attribute("cpuSwitch"), "stop", StringComparison.OrdinalIgnoreCase);
            foreach (var m in entry?.Elements("CentralModule") ?? Enumerable.Empty<XElement>())
            {
                var module = new OmsStandInModule
                {
                    Slot = (uint)StandInNetwork.Number(m, "slot", 0),
                    Name = (string)m.Attribute("name") ?? string.Empty,
                    OrderNumber = (string)m.Attribute("orderNumber") ?? string.Empty,
                    SerialNumber = (string)m.Attribute("serial") ?? string.Empty,
                    HardwareRevision = (string)m.Attribute("hwRev") ?? "1",
                    SoftwareRevision = (string)m.Attribute("swRev") ?? "V1.0.0",
                    HasWhiteBaseUnit = string.Equals((string)m.Attribute("whiteBaseUnit"), "true", StringComparison.OrdinalIgnoreCase)
                };
                foreach (var s in m.Elements("CentralSubmodule"))
                {
                    module.Submodules.Add(new OmsStandInSubmodule
                    {
                        Subslot = (uint)StandInNetwork.Number(s, "subslot", 1),
                        Name = (string)s.Attribute("name") ?? module.Name,
                        Ident = (uint)StandInNetwork.Number(s, "ident", 0),
                        Inputs = ((string)s.Attribute("inputs") ?? string.Empty)
                            .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                            .Select(b => byte.Parse(b, NumberStyles.HexNumber, CultureInfo.InvariantCulture)).ToArray()
                    });
                }
                Modules.Add(module);
            }
            foreach (var d in entry?.Elements("CpuDiagnostic") ?? Enumerable.Empty<XElement>())
            {
                DiagnosticBuffer.Add(new OmsStandInDiagnostic
                {
                    EventId = (ushort)StandInNetwork.Number(d, "eventId", 0),
                    Slot = (uint)StandInNetwork.Number(d, "slot", 0),
                    Channel = (uint)StandInNetwork.Number(d, "channel", 0),
                    Text = (string)d.Attribute("text") ?? string.Empty
                });
            }
        }

        public StandInDevice Device { get; }

        public IList<OmsStandInModule> Modules { get; } = new List<OmsStandInModule>();

        public IList<OmsStandInDiagnostic> DiagnosticBuffer { get; } = new List<OmsStandInDiagnostic>();

        /// <summary>
        /// The position of the mode switch (its entry's cpuSwitch).
        /// </summary>
        public bool IsSwitchInRun { get; }

        /// <summary>
        /// True while a downloaded configuration runs; a stop command or a reset ends it.
        /// </summary>
        public bool IsInRun { get; internal set; }

        /// <summary>
        /// True once the memory card was formatted and until a reset to factory settings.
        /// </summary>
        public bool IsFormatted { get; internal set; }

        /// <summary>
        /// The stand-in CPU at this IP address: a controller of the stand-in network whose entry
        /// has central modules; null when there is none.
        /// </summary>
        public static OmsStandInCpu Find(string ipAddress)
        {
            lock (Cpus)
            {
                var device = StandInNetwork.Devices.FirstOrDefault(d => d.IpAddress.ToString() == ipAddress && (d.Role & 2) != 0);
                if (device?.Entry?.Element("CentralModule") == null)
                {
                    return null;
                }
                if (!Cpus.TryGetValue(device, out var cpu))
                {
                    cpu = new OmsStandInCpu(device);
                    Cpus[device] = cpu;
                }
                return cpu;
            }
        }

        public OmsStandInSubmodule FindSubmodule(uint slot, uint subslot)
        {
            return Modules.FirstOrDefault(m => m.Slot == slot)?.Submodules.FirstOrDefault(s => s.Subslot == subslot);
        }
    }
}
