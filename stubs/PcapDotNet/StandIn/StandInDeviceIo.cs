// Stand-in for a PROFINET device on the network: the cyclic side of its AR (IO data and alarms), written for this project.
using System;
using System.Collections.Generic;
using System.Linq;
using PcapDotNet.Packets;
using PcapDotNet.Packets.Ethernet;
using PcapDotNet.Packets.Pn;
using PcapDotNet.Packets.PnioCm;

namespace PcapDotNet.StandIn
{
    /// <summary>
    /// An alarm that the device raises once an AR is up (an Alarm entry of the device).
    /// </summary>
    public sealed class StandInAlarm
    {
        public ushort Type { get; internal set; }

        public ushort Slot { get; internal set; }

        public ushort Subslot { get; internal set; }

        public ushort Specifier { get; internal set; }
    }

    public sealed partial class StandInDevice
    {
        private const ushort AlarmHighFrameId = 0xFC01;
        private readonly Dictionary<Tuple<ushort, ushort>, byte[]> outputs = new Dictionary<Tuple<ushort, ushort>, byte[]>();
        private IoAr ar;

        /// <summary>
        /// The input values of each submodule (slot, subslot) that the device sends its controller.
        /// </summary>
        public IDictionary<Tuple<ushort, ushort>, byte[]> Inputs { get; } = new Dictionary<Tuple<ushort, ushort>, byte[]>();

        public IList<StandInAlarm> Alarms { get; } = new List<StandInAlarm>();

        /// <summary>
        /// Whether an IO controller holds an AR with the device.
        /// </summary>
        public bool HasAr => ar != null;

        /// <summary>
        /// The outputs the controller last wrote to a submodule; null before any.
        /// </summary>
        public byte[] Outputs(ushort slot, ushort subslot)
        {
            lock (outputs)
            {
                return outputs.TryGetValue(Tuple.Create(slot, subslot), out var data) ? data : null;
            }
        }

        /// <summary>
        /// Takes the AR, IOCR and expected submodule blocks of a connect request; the answer gets
        /// a ModuleDiffBlock when the expected submodules differ from the device's.
        /// </summary>
        private void ConnectIo(byte[] blocks, List<byte> answer)
        {
            var connection = new IoAr();
            var expected = new List<Tuple<ushort, uint, ushort, uint, ushort, ushort>>();
            foreach (var block in Blocks(blocks))
            {
                int p = block.Offset + 6;
                if (block.Type == 0x0101)
                {
                    connection.Controller = new MacAddress(blocks, p + 20);
                }
                else if (block.Type == 0x0102)
                {
                    var cr = new IoCr { Type = Bytes.ReadUShort(blocks, p, Endianity.Big), DataLength = Bytes.ReadUShort(blocks, p + 10, Endianity.Big), FrameId = Bytes.ReadUShort(blocks, p + 12, Endianity.Big) };
                    p += 38;
                    int apis = Bytes.ReadUShort(blocks, p, Endianity.Big);
                    p += 2;
                    for (int a = 0; a < apis; a++)
                    {
                        int count = Bytes.ReadUShort(blocks, p + 4, Endianity.Big);
                        p += 6;
                        for (int i = 0; i < count; i++, p += 6)
                        {
                            cr.Objects.Add(Tuple.Create(Bytes.ReadUShort(blocks, p, Endianity.Big), Bytes.ReadUShort(blocks, p + 2, Endianity.Big), (int)Bytes.ReadUShort(blocks, p + 4, Endianity.Big)));
                        }
                        count = Bytes.ReadUShort(blocks, p, Endianity.Big);
                        p += 2;
                        for (int i = 0; i < count; i++, p += 6)
                        {
                            cr.States.Add(Bytes.ReadUShort(blocks, p + 4, Endianity.Big));
                        }
                    }
                    if (cr.Type == 1)
                    {
                        connection.Input = cr;
                    }
                    else
                    {
                        connection.Output = cr;
                    }
                }
                else if (block.Type == 0x0104)
                {
                    p += 2;
                    for (int entries = Bytes.ReadUShort(blocks, p - 2, Endianity.Big), a = 0; a < entries; a++)
                    {
                        ushort slot = Bytes.ReadUShort(blocks, p + 4, Endianity.Big);
                        uint moduleIdent = Bytes.ReadUInt(blocks, p + 6, Endianity.Big);
                        int submodules = Bytes.ReadUShort(blocks, p + 12, Endianity.Big);
                        p += 14;
                        for (int s = 0; s < submodules; s++)
                        {
                            ushort subslot = Bytes.ReadUShort(blocks, p, Endianity.Big);
                            uint ident = Bytes.ReadUInt(blocks, p + 2, Endianity.Big);
                            int type = Bytes.ReadUShort(blocks, p + 6, Endianity.Big) & 3;
                            p += 8;
                            ushort inLength = 0, outLength = 0;
                            for (int d = 0; d < (type == 3 ? 2 : 1); d++, p += 6)
                            {
                                if (Bytes.ReadUShort(blocks, p, Endianity.Big) == 1)
                                {
                                    inLength = Bytes.ReadUShort(blocks, p + 2, Endianity.Big);
                                }
                                else
                                {
                                    outLength = Bytes.ReadUShort(blocks, p + 2, Endianity.Big);
                                }
                            }
                            expected.Add(Tuple.Create(slot, moduleIdent, subslot, ident, inLength, outLength));
                        }
                    }
                }
            }
            foreach (var item in expected)
            {
                connection.Lengths[Tuple.Create(item.Item1, item.Item3)] = Tuple.Create(item.Item5, item.Item6);
            }
            var diff = ModuleDiff(expected);
            if (diff != null)
            {
                answer.AddRange(RecordBlock.Write(0x8104, 0, diff));
            }
            lock (outputs)
            {
                outputs.Clear();
            }
            ar = connection.Input != null && connection.Output != null ? connection : null;
        }

        /// <summary>
        /// The ModuleDiffBlock body: every expected module that is missing or has another ident
        /// number, and every expected submodule that is missing or has another ident number. Such
        /// submodules are reported wrong (or missing) and locked.
        /// </summary>
        private byte[] ModuleDiff(List<Tuple<ushort, uint, ushort, uint, ushort, ushort>> expected)
        {
            var modules = new List<byte>();
            int count = 0;
            foreach (var slot in expected.GroupBy(p => p.Item1))
            {
                var own = Modules.FirstOrDefault(m => m.Slot == slot.Key);
                var moduleIdent = slot.First().Item2;
                var submodules = new List<byte>();
                int submoduleCount = 0;
                foreach (var item in slot)
                {
                    var ownSubmodule = own?.Submodules.FirstOrDefault(s => s.Item1 == item.Item3);
                    int identInfo = own == null || ownSubmodule == null ? 3 : own.Ident != moduleIdent || ownSubmodule.Item2 != item.Item4 ? 2 : 0;
                    if (identInfo != 0)
                    {
                        submoduleCount++;
                        submodules.AddRange(UShort(item.Item3).Concat(UInt(item.Item4)).Concat(UShort((ushort)(0x8000 | identInfo << 11 | 2 << 7))));
                    }
                }
                if (submoduleCount > 0)
                {
                    count++;
                    ushort state = own == null ? (ushort)0 : own.Ident != moduleIdent ? (ushort)1 : (ushort)2;
                    modules.AddRange(UShort(slot.Key).Concat(UInt(moduleIdent)).Concat(UShort(state)).Concat(UShort((ushort)submoduleCount)).Concat(submodules));
                }
            }
            return count == 0 ? null : UShort(1).Concat(UInt(0u)).Concat(UShort((ushort)count)).Concat(modules).ToArray();
        }

        /// <summary>
        /// An output frame of the controller: the device keeps the outputs and answers with its
        /// inputs, and with the alarms of its entry once per AR.
        /// </summary>
        private void AnswerCyclic(EthernetDatagram ethernet, bool toMe, List<Packet> answers)
        {
            var connection = ar;
            var pn = ethernet.Pn;
            if (connection == null || !toMe || pn == null || (ushort)pn.FrameId != connection.Output.FrameId || ethernet.Source != connection.Controller)
            {
                return;
            }
            var frame = Bytes.Copy(pn.Buffer, pn.StartOffset + 2, pn.Length - 2);
            lock (outputs)
            {
                foreach (var item in connection.Output.Objects)
                {
                    var length = Length(connection, item, false);
                    if (item.Item3 + length <= frame.Length)
                    {
                        outputs[Tuple.Create(item.Item1, item.Item2)] = Bytes.Copy(frame, item.Item3, length);
                    }
                }
            }
            var data = new byte[connection.Input.DataLength + 4];
            foreach (var item in connection.Input.Objects)
            {
                var length = Length(connection, item, true);
                if (Inputs.TryGetValue(Tuple.Create(item.Item1, item.Item2), out var values))
                {
                    Array.Copy(values, 0, data, item.Item3, Math.Min(values.Length, length));
                }
                data[item.Item3 + length] = 0x80;
            }
            foreach (var offset in connection.Input.States)
            {
                data[offset] = 0x80;
            }
            // The counter steps by one per answered frame, whereas a PROFINET device advances its
            // cycle counter in units of 31.25 µs.
            connection.Cycle++;
            Bytes.Write(data, data.Length - 4, connection.Cycle, Endianity.Big);
            data[data.Length - 2] = 0x35;
            // Inputs go out only in answer to an output frame of the controller, whereas a
            // PROFINET device sends them on its own cycle.
            answers.Add(new PacketBuilder(Ethernet(connection.Controller), new PnLayer { FrameId = (PnioFrameId)connection.Input.FrameId }, new PayloadLayer { Data = new Datagram(data) }).Build(DateTime.Now));
            if (!connection.AlarmsSent)
            {
                connection.AlarmsSent = true;
                // Each alarm is sent once with no wait for an acknowledgement, whereas a PROFINET
                // device repeats an alarm until the controller acknowledges it.
                answers.AddRange(Alarms.Select((alarm, i) => Alarm(connection.Controller, alarm, (ushort)i)));
            }
        }

        private static int Length(IoAr connection, Tuple<ushort, ushort, int> item, bool input) =>
            connection.Lengths.TryGetValue(Tuple.Create(item.Item1, item.Item2), out var lengths) ? (input ? lengths.Item1 : lengths.Item2) : 0;

        /// <summary>
        /// An RTA data frame with an AlarmNotification (high) block.
        /// </summary>
        private Packet Alarm(MacAddress controller, StandInAlarm alarm, ushort sequence)
        {
            var module = Modules.FirstOrDefault(m => m.Slot == alarm.Slot);
            var submodule = module?.Submodules.FirstOrDefault(s => s.Item1 == alarm.Subslot);
            var notification = UShort(alarm.Type).Concat(UInt(0u)).Concat(UShort(alarm.Slot)).Concat(UShort(alarm.Subslot))
                .Concat(UInt(module?.Ident ?? 0)).Concat(UInt(submodule?.Item2 ?? 0)).Concat(UShort(alarm.Specifier)).ToArray();
            var block = RecordBlock.Write(0x0001, 0, notification);
            var pdu = UShort(1).Concat(UShort(1)).Concat(new byte[] { 0x11, 0x11 }).Concat(UShort(sequence)).Concat(UShort(0xFFFF)).Concat(UShort((ushort)block.Length)).Concat(block).ToArray();
            return new PacketBuilder(Ethernet(controller), new PnLayer { FrameId = (PnioFrameId)AlarmHighFrameId }, new PayloadLayer { Data = new Datagram(pdu) }).Build(DateTime.Now);
        }

        private sealed class IoCr
        {
            public ushort Type { get; set; }

            public ushort DataLength { get; set; }

            public ushort FrameId { get; set; }

            /// <summary>
            /// Slot, subslot and frame offset of each IO data object.
            /// </summary>
            public List<Tuple<ushort, ushort, int>> Objects { get; } = new List<Tuple<ushort, ushort, int>>();

            /// <summary>
            /// Frame offsets of the consumer states (IOCS).
            /// </summary>
            public List<int> States { get; } = new List<int>();
        }

        private sealed class IoAr
        {
            public MacAddress Controller { get; set; }

            public IoCr Input { get; set; }

            public IoCr Output { get; set; }

            /// <summary>
            /// Input and output data length of each expected submodule (slot, subslot).
            /// </summary>
            public Dictionary<Tuple<ushort, ushort>, Tuple<ushort, ushort>> Lengths { get; } = new Dictionary<Tuple<ushort, ushort>, Tuple<ushort, ushort>>();

            public ushort Cycle { get; set; }

            public bool AlarmsSent { get; set; }
        }
    }
}
