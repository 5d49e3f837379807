// Stand-in for the network and its PROFINET devices (the PcapDotNet replacement's live device), written for this project.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PcapDotNet.Core;
using PcapDotNet.Packets;
using PcapDotNet.Packets.Ethernet;
using PcapDotNet.Packets.IpV4;

namespace PcapDotNet.StandIn
{
    /// <summary>
    /// The stand-in network: the simulated devices read from an XML file, and the open packet
    /// communicators. The file is named by the environment variable DORRORO_STANDIN_NETWORK, else
    /// it is standin-network.xml beside the program; without a file the network has no devices.
    /// When the variable names another file, the network is read again from that file.
    /// <code>
    /// &lt;Network pcMac="00:1B:1B:00:00:01" pcIp="192.168.0.10" pcMask="255.255.255.0"&gt;
    ///   &lt;Device name="plc-1" mac="00:1B:1B:10:00:01" ip="192.168.0.1" mask="255.255.255.0"
    ///           gateway="0.0.0.0" vendorId="0x002A" deviceId="0x0E01" role="controller"
    ///           instance="0x0064" vendor="S7-1500" orderNumber="6ES7 515-2AM01-0AB0"
    ///           serial="S C-X4U123456" hwRev="3" swRev="V2.9.4"
    ///           function="" location="" date="" descriptor=""&gt;
    ///     &lt;Port id="port-001" mac="00:1B:1B:10:00:02" peerChassis="switch-1" peerPort="port-003"/&gt;
    ///     &lt;Port id="port-002" peerChassis="pc"/&gt;
    ///     &lt;Module slot="0" ident="0x00000001" orderNumber="..." serial="..."&gt;
    ///       &lt;Submodule subslot="1" ident="0x00000001"/&gt;
    ///     &lt;/Module&gt;
    ///   &lt;/Device&gt;
    /// &lt;/Network&gt;
    /// </code>
    /// Numbers are decimal or 0x-hex. role is device, controller, multidevice, supervisor or a
    /// number, several joined by '+'. A port's peerChassis is the name of another device in the
    /// file (peerPort its port id), "pc" for the link to this computer (whose LLDP the device
    /// then reports), or any other name with peerMac. Ports without mac count up from the device
    /// MAC; modules default to slot 0 with subslot 1, the interface (0x8000) and one subslot per
    /// port (0x8001...); a port's powerBudget (tenths of a dB) makes it a fibre-optic port with a
    /// PDPortFODataReal record (0x8060). function, location, date and descriptor are I&amp;M1-3. A ProfiEnergy
    /// element gives the device PROFIenergy (see <see cref="StandInProfiEnergy"/>).
    /// Record entries (StandInDeviceRecords.cs): &lt;Ar uuid="..." type="0x0001" initiator="plc-1"
    /// valid="true" run="true"/&gt; elements are the ARs of the ARData record (0xF820);
    /// &lt;Diagnosis slot="0" subslot="1" channel="0x8000" error="0x0002" maintenance="0" api="0"/&gt;
    /// elements are the channel diagnoses of the diagnosis record (0xF80C, empty without them),
    /// extended ones with extError="0x8001" extValue="0"; &lt;IoLinkPort number="1" mode="1" vendorId="0x0136"
    /// deviceId="0x000102"/&gt; elements under a Module make it an IO-Link master whose port
    /// configuration record (0xB100) lists them. A record the device does not hold is answered
    /// with the PNIO error "invalid index" (error code 1 0xB0).
    /// <para>IO data of an IO controller's AR (see StandInDeviceIo.cs): a Submodule's inputs attribute
    /// holds the input values it sends, hex bytes separated by blanks (inputs="01 00 2A"); the
    /// outputs that the controller writes are kept per submodule (<see cref="StandInDevice.Outputs"/>).
    /// An Alarm element of a device (&lt;Alarm type="1" slot="2" subslot="1" specifier="0x8000"/&gt;,
    /// type 1 diagnosis, 3 pull, 4 plug ...) is raised once on each AR, with the first input frame.
    /// A connect whose expected submodules (slot, subslot and ident numbers) differ from the device's
    /// modules is answered with a ModuleDiffBlock: those submodules wrong or missing, locked
    /// (AR info 2).</para>
    /// A controller's on-board rack, as the OMS stand-in (stubs/Oms) reads it from the entry:
    /// <code>
    ///   &lt;Device ... role="controller" cpuSwitch="run"&gt;
    ///     &lt;CentralModule slot="1" name="CPU" orderNumber="6ES7 ..." serial="..." hwRev="1" swRev="V4.5.0"
    ///                    whiteBaseUnit="false"&gt;
    ///       &lt;CentralSubmodule subslot="2" name="DI 14/DQ 10" inputs="05 00"/&gt;
    ///     &lt;/CentralModule&gt;
    ///     &lt;CpuDiagnostic eventId="0x3942" slot="2" channel="0" text="Module removed"/&gt;
    ///   &lt;/Device&gt;
    /// </code>
    /// cpuSwitch (run or stop, default run) is the mode switch; inputs are the submodule's input
    /// bytes in hex (outputs start at zero and keep what is written); CpuDiagnostic elements are
    /// the diagnostic buffer, oldest first.
    /// </summary>
    public static class StandInNetwork
    {
        private static readonly object Sync = new object();
        private static readonly List<PacketCommunicator> Communicators = new List<PacketCommunicator>();
        private static IList<StandInDevice> loadedDevices;
        private static string loadedPath;

        /// <summary>
        /// The id that the adapter's name ends with.
        /// </summary>
        public const string AdapterId = "{5A1D0000-0000-4000-8000-00000000D0C0}";

        public static IList<StandInDevice> Devices
        {
            get
            {
                lock (Sync)
                {
                    var path = Environment.GetEnvironmentVariable("DORRORO_STANDIN_NETWORK");
                    if (string.IsNullOrEmpty(path))
                    {
                        path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "standin-network.xml");
                    }
                    if (loadedDevices == null || path != loadedPath)
                    {
                        loadedDevices = Load(path);
                        loadedPath = path;
                    }
                    return loadedDevices;
                }
            }
        }

        /// <summary>
        /// The address of this computer on the stand-in network.
        /// </summary>
        public static MacAddress PcMacAddress { get; private set; } = new MacAddress("02:00:00:00:00:01");

        public static IpV4Address PcIpAddress { get; private set; } = new IpV4Address("192.168.0.10");

        public static IpV4Address PcSubnetMask { get; private set; } = new IpV4Address("255.255.255.0");

        /// <summary>
        /// Answers an SNMP request (the UDP payload sent to port 161 of a device) with the payload
        /// of the reply, or null for none. Without a responder SNMP requests stay unanswered.
        /// </summary>
        public static Func<StandInDevice, byte[], byte[]> SnmpResponder { get; set; } = StandInSnmp.Respond;

        internal static void Attach(PacketCommunicator communicator)
        {
            lock (Sync)
            {
                Communicators.Add(communicator);
            }
        }

        internal static void Detach(PacketCommunicator communicator)
        {
            lock (Sync)
            {
                Communicators.Remove(communicator);
            }
        }

        /// <summary>
        /// The other handles see the frame; every device handles it and its answers reach every
        /// handle, the sender's too.
        /// </summary>
        internal static void Transmit(Packet packet, PacketCommunicator sender)
        {
            List<PacketCommunicator> receivers;
            var answers = new List<Packet>();
            lock (Sync)
            {
                receivers = Communicators.ToList();
                foreach (var device in Devices)
                {
                    answers.AddRange(device.Handle(packet));
                }
            }
            var copy = new Packet(packet.Buffer, DateTime.Now, packet.DataLink);
            foreach (var receiver in receivers.Where(r => r != sender))
            {
                receiver.Deliver(copy);
            }
            foreach (var answer in answers)
            {
                foreach (var receiver in receivers)
                {
                    receiver.Deliver(answer);
                }
            }
        }

        private static IList<StandInDevice> Load(string path)
        {
            if (!File.Exists(path))
            {
                return new List<StandInDevice>();
            }
            var network = XDocument.Load(path).Root;
            PcMacAddress = new MacAddress(Text(network, "pcMac", PcMacAddress.ToString()));
            PcIpAddress = new IpV4Address(Text(network, "pcIp", PcIpAddress.ToString()));
            PcSubnetMask = new IpV4Address(Text(network, "pcMask", PcSubnetMask.ToString()));
            var devices = network.Elements("Device").Select(ReadDevice).ToList();
            foreach (var port in devices.SelectMany(d => d.Ports))
            {
                port.Peer = devices.FirstOrDefault(d => d.NameOfStation.Length > 0 && string.Equals(d.NameOfStation, port.PeerChassis, StringComparison.OrdinalIgnoreCase));
            }
            return devices;
        }

        private static StandInDevice ReadDevice(XElement e)
        {
            var mac = new MacAddress(Text(e, "mac", null));
            var device = new StandInDevice(mac)
            {
                NameOfStation = Text(e, "name", string.Empty),
                IpAddress = new IpV4Address(Text(e, "ip", "0.0.0.0")),
                SubnetMask = new IpV4Address(Text(e, "mask", "0.0.0.0")),
                Gateway = new IpV4Address(Text(e, "gateway", "0.0.0.0")),
                VendorId = (ushort)Number(e, "vendorId", 0x002A),
                DeviceId = (ushort)Number(e, "deviceId", 0),
                Role = Role(Text(e, "role", "device")),
                Instance = (ushort)Number(e, "instance", 1),
                VendorName = Text(e, "vendor", string.Empty),
                OrderNumber = Text(e, "orderNumber", string.Empty),
                SerialNumber = Text(e, "serial", string.Empty),
                HardwareRevision = (ushort)Number(e, "hwRev", 1),
                SoftwareRevision = Text(e, "swRev", "V1.0.0"),
                Function = Text(e, "function", string.Empty),
                Location = Text(e, "location", string.Empty),
                Date = Text(e, "date", string.Empty),
                Descriptor = Text(e, "descriptor", string.Empty),
                Entry = e
            };
            ulong macValue = ulong.Parse(mac.ToString().Replace(":", string.Empty), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            int number = 0;
            foreach (var p in e.Elements("Port"))
            {
                number++;
                var portMac = p.Attribute("mac") != null ? new MacAddress(Text(p, "mac", null)) : AddToMac(macValue, number);
                device.Ports.Add(new StandInPort(Text(p, "id", "port-" + number.ToString("000")), portMac)
                {
                    Device = device,
                    PeerChassis = Text(p, "peerChassis", string.Empty),
                    PeerPort = Text(p, "peerPort", string.Empty),
                    PeerMac = p.Attribute("peerMac") != null ? new MacAddress(Text(p, "peerMac", null)) : (MacAddress?)null,
                    PowerBudget = p.Attribute("powerBudget") != null ? (uint)Number(p, "powerBudget", 0) : (uint?)null
                });
            }
            foreach (var m in e.Elements("Module"))
            {
                var module = new StandInModule((ushort)Number(m, "slot", 0), (uint)Number(m, "ident", 1))
                {
                    OrderNumber = Text(m, "orderNumber", null),
                    SerialNumber = Text(m, "serial", null)
                };
                foreach (var s in m.Elements("Submodule"))
                {
                    module.Submodules.Add(Tuple.Create((ushort)Number(s, "subslot", 1), (uint)Number(s, "ident", 1)));
                    if (s.Attribute("inputs") != null)
                    {
                        device.Inputs[Tuple.Create(module.Slot, module.Submodules.Last().Item1)] = Text(s, "inputs", string.Empty)
                            .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(b => Convert.ToByte(b, 16)).ToArray();
                    }
                }
                device.Modules.Add(module);
            }
            foreach (var a in e.Elements("Alarm"))
            {
                device.Alarms.Add(new StandInAlarm { Type = (ushort)Number(a, "type", 1), Slot = (ushort)Number(a, "slot", 0), Subslot = (ushort)Number(a, "subslot", 1), Specifier = (ushort)Number(a, "specifier", 0) });
            }
            var pe = e.Element("ProfiEnergy");
            if (pe != null)
            {
                device.ProfiEnergy = new StandInProfiEnergy
                {
                    TimeMinPause = (uint)Number(pe, "timeMinPause", 0),
                    TimeToPause = (uint)Number(pe, "timeToPause", 0),
                    TimeToOperate = (uint)Number(pe, "timeToOperate", 0),
                    Power = float.Parse(Text(pe, "power", "0"), CultureInfo.InvariantCulture),
                    ValuesPerAnswer = (int)Number(pe, "valuesPerAnswer", 0)
                };
                foreach (var mode in Text(pe, "modes", string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    device.ProfiEnergy.Modes.Add(byte.Parse(mode.Trim(), CultureInfo.InvariantCulture));
                }
                foreach (var m in pe.Elements("Measurement"))
                {
                    device.ProfiEnergy.Measurements[(ushort)Number(m, "id", 0)] = float.Parse(Text(m, "value", "0"), CultureInfo.InvariantCulture);
                }
            }
            device.ReadRecordEntries(e);
            if (device.Modules.Count == 0)
            {
                var module = new StandInModule(0, 1);
                module.Submodules.Add(Tuple.Create((ushort)1, 1u));
                module.Submodules.Add(Tuple.Create((ushort)0x8000, 2u));
                for (int i = 0; i < device.Ports.Count; i++)
                {
                    module.Submodules.Add(Tuple.Create((ushort)(0x8001 + i), 3u));
                }
                device.Modules.Add(module);
            }
            return device;
        }

        private static MacAddress AddToMac(ulong mac, int number)
        {
            var hex = (mac + (ulong)number).ToString("X12");
            return new MacAddress(string.Join(":", Enumerable.Range(0, 6).Select(i => hex.Substring(2 * i, 2))));
        }

        private static string Text(XElement e, string name, string fallback) => (string)e.Attribute(name) ?? fallback;

        public static long Number(XElement e, string name, long fallback)
        {
            var text = (string)e.Attribute(name);
            if (string.IsNullOrEmpty(text))
            {
                return fallback;
            }
            return text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? long.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture)
                : long.Parse(text, CultureInfo.InvariantCulture);
        }

        private static byte Role(string text)
        {
            byte role = 0;
            foreach (var part in text.Split('+', ',').Select(p => p.Trim().ToLowerInvariant()))
            {
                switch (part)
                {
                    case "device":
                        role |= 1;
                        break;
                    case "controller":
                        role |= 2;
                        break;
                    case "multidevice":
                        role |= 4;
                        break;
                    case "supervisor":
                        role |= 8;
                        break;
                    default:
                        role |= part.StartsWith("0x") ? Convert.ToByte(part.Substring(2), 16) : byte.Parse(part, CultureInfo.InvariantCulture);
                        break;
                }
            }
            return role;
        }
    }
}
