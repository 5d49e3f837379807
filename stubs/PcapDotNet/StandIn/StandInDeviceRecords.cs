// Stand-in for a PROFINET device on the network: the AR data, diagnosis and IO-Link port
// configuration records its entry gives (see StandInNetwork for the XML), written for this project.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using PcapDotNet.Packets;
using PcapDotNet.Packets.PnioCm;
using PcapDotNet.Packets.Rpc;

namespace PcapDotNet.StandIn
{
    public sealed partial class StandInDevice
    {
        /// <summary>
        /// The IO-Link master port configuration record of a module.
        /// </summary>
        internal const ushort IoLinkPortConfigurationIndex = 0xB100;

        private readonly List<XElement> arEntries = new List<XElement>();
        private readonly List<XElement> diagnosisEntries = new List<XElement>();
        private readonly Dictionary<ushort, List<XElement>> ioLinkPorts = new Dictionary<ushort, List<XElement>>();

        /// <summary>
        /// Takes the Ar, Diagnosis and (under a Module) IoLinkPort elements of the device's entry.
        /// </summary>
        internal void ReadRecordEntries(XElement entry)
        {
            arEntries.AddRange(entry.Elements("Ar"));
            diagnosisEntries.AddRange(entry.Elements("Diagnosis"));
            foreach (var module in entry.Elements("Module").Where(m => m.Elements("IoLinkPort").Any()))
            {
                ioLinkPorts[(ushort)Number(module, "slot", 0)] = module.Elements("IoLinkPort").ToList();
            }
        }

        /// <summary>
        /// ARData (block 0x0018): per AR its UUID, type, state (active when valid), initiator and
        /// one input CR whose data status says run or stop.
        /// </summary>
        private byte[] ArDataRecordOfEntry()
        {
            var b = new List<byte>(new byte[8]);
            Put(b, 6, (ushort)arEntries.Count);
            foreach (var ar in arEntries)
            {
                int at = b.Count;
                var head = new byte[40];
                new RpcObjectUuid((string)ar.Attribute("uuid") ?? Guid.Empty.ToString(), Endianity.Big).Write(head, 0, Endianity.Big);
                b.AddRange(head);
                Put(b, at + 16, (ushort)Number(ar, "type", 1));
                Put(b, at + 18, (uint)(Flag(ar, "valid", true) ? 1 : 0));
                var name = Encoding.ASCII.GetBytes((string)ar.Attribute("initiator") ?? string.Empty);
                Put(b, at + 38, (ushort)name.Length);
                b.AddRange(name);
                Align(b);
                Put(b, b.Count, (ushort)1);
                Align(b);
                int ioCr = b.Count;
                b.AddRange(new byte[16]);
                Put(b, ioCr, (ushort)IoCrTypeEnum.InputCr);
                b[ioCr + 10] = (byte)(Flag(ar, "run", true) ? 0x35 : 0x25);
                b.AddRange(new byte[22 + 2]);
                Align(b);
                Put(b, b.Count, (ushort)0);
                Align(b);
            }
            var data = b.ToArray();
            Bytes.Write(data, 0, (ushort)0x0018, Endianity.Big);
            Bytes.Write(data, 2, (ushort)(data.Length - 4), Endianity.Big);
            data[4] = 1;
            return data;
        }

        /// <summary>
        /// DiagnosisData blocks (0x0010, version 1.1), one channel diagnosis each, an extended one
        /// when the entry gives extError.
        /// </summary>
        private byte[] DiagnosisRecordOfEntry()
        {
            var data = new List<byte>();
            foreach (var d in diagnosisEntries)
            {
                bool extended = d.Attribute("extError") != null;
                var content = new byte[extended ? 26 : 20];
                var properties = (ushort)(1 << 11 | Number(d, "maintenance", 0) << 9);
                Bytes.Write(content, 0, (uint)Number(d, "api", 0), Endianity.Big);
                Bytes.Write(content, 4, (ushort)Number(d, "slot", DapSlot), Endianity.Big);
                Bytes.Write(content, 6, (ushort)Number(d, "subslot", 1), Endianity.Big);
                Bytes.Write(content, 8, (ushort)Number(d, "channel", 0x8000), Endianity.Big);
                Bytes.Write(content, 10, properties, Endianity.Big);
                Bytes.Write(content, 12, (ushort)(extended ? 0x8002 : 0x8000), Endianity.Big);
                Bytes.Write(content, 14, (ushort)Number(d, "channel", 0x8000), Endianity.Big);
                Bytes.Write(content, 16, properties, Endianity.Big);
                Bytes.Write(content, 18, (ushort)Number(d, "error", 0), Endianity.Big);
                if (extended)
                {
                    Bytes.Write(content, 20, (ushort)Number(d, "extError", 0), Endianity.Big);
                    Bytes.Write(content, 22, (uint)Number(d, "extValue", 0), Endianity.Big);
                }
                data.AddRange(RecordBlock.Write(0x0010, 1, content));
            }
            return data.ToArray();
        }

        /// <summary>
        /// The port configuration list of an IO-Link master module: mode, vendor id and device id
        /// of each port, 10 bytes a port; a module without IO-Link ports does not hold it.
        /// </summary>
        private byte[] IoLinkPortConfigurationOfEntry(ushort slot, ref uint error)
        {
            if (!ioLinkPorts.TryGetValue(slot, out var ports))
            {
                return Fail(ref error, InvalidIndex);
            }
            var data = new byte[10 * ports.Max(p => (int)Number(p, "number", 1))];
            foreach (var p in ports)
            {
                int at = 10 * ((int)Number(p, "number", 1) - 1);
                data[at] = (byte)Number(p, "mode", 1);
                Bytes.Write(data, at + 4, (ushort)Number(p, "vendorId", 0), Endianity.Big);
                Bytes.Write(data, at + 6, (uint)Number(p, "deviceId", 0), Endianity.Big);
            }
            return data;
        }

        private static void Put(List<byte> b, int at, ushort value)
        {
            while (b.Count < at + 2)
            {
                b.Add(0);
            }
            b[at] = (byte)(value >> 8);
            b[at + 1] = (byte)value;
        }

        private static void Put(List<byte> b, int at, uint value)
        {
            Put(b, at, (ushort)(value >> 16));
            Put(b, at + 2, (ushort)value);
        }

        private static void Align(List<byte> b)
        {
            b.AddRange(new byte[Bytes.Pad4(b.Count) - b.Count]);
        }

        private static bool Flag(XElement e, string name, bool fallback) => (string)e.Attribute(name) == null ? fallback : (bool)e.Attribute(name);

        private static long Number(XElement e, string name, long fallback)
        {
            var text = (string)e.Attribute(name);
            return string.IsNullOrEmpty(text) ? fallback
                : text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? long.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture)
                : long.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
