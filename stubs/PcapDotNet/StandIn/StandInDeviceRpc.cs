// Stand-in for a PROFINET device on the network: its DCE-RPC answers, written for this project.
using System;
using System.Collections.Generic;
using System.Linq;
using PcapDotNet.Packets;
using PcapDotNet.Packets.Epm;
using PcapDotNet.Packets.PnioCm;
using PcapDotNet.Packets.Rpc;

namespace PcapDotNet.StandIn
{
    public sealed partial class StandInDevice
    {
        private const string PnioDeviceInterface = "dea00001-6c97-11d1-8271-00a02442df7d";
        private const int MaxFragmentBody = 1392;
        private const ushort PnioPort = 34964;
        private const uint InvalidIndex = 0xB0, InvalidSlot = 0xB2, AccessDenied = 0xB6, InvalidType = 0xB9;

        private readonly Dictionary<Tuple<uint, ushort, ushort, ushort>, byte[]> writtenRecords = new Dictionary<Tuple<uint, ushort, ushort, ushort>, byte[]>();
        private readonly uint bootTime = (uint)DateTime.UtcNow.Ticks;

        /// <summary>
        /// The answer to an RPC request as RPC header and body layers, one pair per fragment.
        /// </summary>
        private IEnumerable<Layer[]> AnswerRpc(RpcDatagram rpc)
        {
            var e = rpc.Endianity;
            byte[] body = null;
            if (rpc.Interface.Uuid == EpmDatagram.InterfaceUuid && rpc.OpNum == RpcOperation.LookUp)
            {
                body = Lookup(rpc.Payload, e);
            }
            else if (rpc.IsPnio)
            {
                body = Pnio(rpc.OpNum, rpc.Payload, e);
            }
            if (body == null)
            {
                yield break;
            }
            int count = Math.Max(1, (body.Length + MaxFragmentBody - 1) / MaxFragmentBody);
            for (int i = 0; i < count; i++)
            {
                var flags = count == 1 ? 0 : i + 1 < count ? DceRpcFlags1.Fragment : DceRpcFlags1.Fragment | DceRpcFlags1.LastFragment | DceRpcFlags1.NoFack;
                var header = new RpcLayer
                {
                    PacketType = RpcPacketType.Response,
                    Flags1 = (byte)flags,
                    Endianity = e,
                    ObjectUuid = rpc.ObjectUuid.Uuid,
                    InterfaceUuid = rpc.Interface.Uuid,
                    ActivityUuid = rpc.Activity.Uuid,
                    ServerBootTime = bootTime,
                    InterfaceVersion = rpc.InterfaceVersion,
                    SequenceNum = rpc.SequenceNum,
                    OpNum = rpc.OpNum,
                    FragmentNum = (ushort)i,
                    SerialLow = (byte)i
                };
                var chunk = Bytes.Copy(body, i * MaxFragmentBody, Math.Min(MaxFragmentBody, body.Length - i * MaxFragmentBody));
                yield return new Layer[] { header, new PayloadLayer { Data = new Datagram(chunk) } };
            }
        }

        /// <summary>
        /// A lookup with a zero handle gets the PNIO device interface and a handle; the lookup with
        /// that handle gets no more entries.
        /// </summary>
        private byte[] Lookup(byte[] body, Endianity e)
        {
            bool first = body.Skip(52).Take(20).All(b => b == 0);
            if (!first)
            {
                return EpmRes.Write(new byte[20], null, null, null, IpAddress, 0, 0x16C9A0D6, e);
            }
            var handle = new byte[20];
            Guid.NewGuid().ToByteArray().CopyTo(handle, 4);
            var objectUuid = new RpcObjectUuid("dea00000-6c97-11d1-8271-" + Instance.ToString("X4") + DeviceId.ToString("X4") + VendorId.ToString("X4"), e);
            return EpmRes.Write(handle, objectUuid, Annotation(), new RpcObjectUuid(PnioDeviceInterface, e), IpAddress, PnioPort, 0, e);
        }

        /// <summary>
        /// Device type (25), order number (20), hardware revision (5) and software revision, each
        /// separated by a blank.
        /// </summary>
        private string Annotation()
        {
            var sw = (SoftwareRevision ?? "V0.0.0").Trim();
            var numbers = sw.Substring(sw.Length > 0 && char.IsLetter(sw[0]) ? 1 : 0).Split('.').Concat(new[] { "0", "0", "0" }).Take(3);
            return Fit(VendorName, 25) + " " + Fit(OrderNumber, 20) + " " + HardwareRevision.ToString().PadLeft(5) + " "
                   + (sw.Length > 0 && char.IsLetter(sw[0]) ? sw[0] : 'V') + string.Concat(numbers.Select(n => n.PadLeft(3)));
        }

        private static string Fit(string text, int length) => (text ?? string.Empty).PadRight(length).Substring(0, length);

        private byte[] Pnio(RpcOperation operation, byte[] body, Endianity e)
        {
            if (body.Length < 20)
            {
                return null;
            }
            uint argsMaximum = Bytes.ReadUInt(body, 0, e);
            var blocks = Bytes.Copy(body, 20, body.Length - 20);
            switch (operation)
            {
                case RpcOperation.ReadImplicit:
                case RpcOperation.Read:
                    return blocks.Length >= 64 && Bytes.ReadUShort(blocks, 0, Endianity.Big) == 0x0009 ? ReadResponse(blocks, argsMaximum, e) : null;
                case RpcOperation.Write:
                    return blocks.Length >= 64 && Bytes.ReadUShort(blocks, 0, Endianity.Big) == 0x0008 ? WriteResponse(blocks, argsMaximum, e) : null;
                case RpcOperation.Connect:
                    return Response(0, ConnectBlocks(blocks), argsMaximum, e);
                case RpcOperation.Release:
                    ar = null;
                    return Response(0, ControlBlocks(blocks), argsMaximum, e);
                default:
                    return Response(0, ControlBlocks(blocks), argsMaximum, e);
            }
        }

        /// <summary>
        /// The NDR answer: PNIOStatus, args length, array maximum, offset and actual count, then
        /// the blocks.
        /// </summary>
        private static byte[] Response(uint status, byte[] args, uint argsMaximum, Endianity e)
        {
            var body = new byte[20 + args.Length];
            Bytes.Write(body, 0, status, Endianity.Big);
            Bytes.Write(body, 4, (uint)args.Length, e);
            Bytes.Write(body, 8, Math.Max(argsMaximum, (uint)args.Length), e);
            Bytes.Write(body, 16, (uint)args.Length, e);
            args.CopyTo(body, 20);
            return body;
        }

        private byte[] ReadResponse(byte[] request, uint argsMaximum, Endianity e)
        {
            ushort seq = Bytes.ReadUShort(request, 6, Endianity.Big);
            var arUuid = Bytes.Copy(request, 8, 16);
            uint api = Bytes.ReadUInt(request, 24, Endianity.Big);
            ushort slot = Bytes.ReadUShort(request, 28, Endianity.Big);
            ushort subslot = Bytes.ReadUShort(request, 30, Endianity.Big);
            ushort index = Bytes.ReadUShort(request, 34, Endianity.Big);
            uint maximum = Bytes.ReadUInt(request, 36, Endianity.Big);
            uint error = 0;
            var data = ReadRecord(index, api, slot, subslot, ref error);
            if (maximum > 0 && data.Length > maximum)
            {
                data = Bytes.Copy(data, 0, (int)maximum);
            }
            uint status = error == 0 ? 0 : 0xDE800000 | error << 8;
            var header = IodReadResHeader.Write(0x8009, seq, arUuid, api, slot, subslot, index, (uint)data.Length);
            return Response(status, header.Concat(data).ToArray(), argsMaximum, e);
        }

        private byte[] WriteResponse(byte[] request, uint argsMaximum, Endianity e)
        {
            ushort seq = Bytes.ReadUShort(request, 6, Endianity.Big);
            var arUuid = Bytes.Copy(request, 8, 16);
            uint api = Bytes.ReadUInt(request, 24, Endianity.Big);
            ushort slot = Bytes.ReadUShort(request, 28, Endianity.Big);
            ushort subslot = Bytes.ReadUShort(request, 30, Endianity.Big);
            ushort index = Bytes.ReadUShort(request, 34, Endianity.Big);
            uint length = Bytes.ReadUInt(request, 36, Endianity.Big);
            var data = Bytes.Copy(request, 64, (int)Math.Min(length, (uint)(request.Length - 64)));
            uint error = WriteRecord(index, api, slot, subslot, data);
            uint status = error == 0 ? 0 : 0xDF800000 | error << 8;
            var header = IodReadResHeader.Write(0x8008, seq, arUuid, api, slot, subslot, index, length);
            Bytes.Write(header, 44, status, Endianity.Big);
            return Response(status, header, argsMaximum, e);
        }

        /// <summary>
        /// The record the device holds at an index: what was written there, its identification,
        /// I&amp;M and interface data; anything else is an invalid index.
        /// </summary>
        private byte[] ReadRecord(ushort index, uint api, ushort slot, ushort subslot, ref uint error)
        {
            if (writtenRecords.TryGetValue(Tuple.Create(api, slot, subslot, index), out var written))
            {
                return written;
            }
            var module = Modules.FirstOrDefault(m => m.Slot == slot);
            bool isDap = slot == DapSlot;
            switch (index)
            {
                case 0xAFF0:
                    if (module == null)
                    {
                        break;
                    }
                    return Im0Record.Write(VendorId, module.OrderNumber ?? OrderNumber, module.SerialNumber ?? SerialNumber, HardwareRevision, SoftwareRevision,
                        (ushort)(isDap ? 0x000E : 0));
                case 0xAFF1:
                    return isDap ? new Im1Record { ImTagFunction = Function, ImTagLocation = Location }.GetBytes() : Fail(ref error, InvalidIndex);
                case 0xAFF2:
                    return isDap ? new Im2Record { ImDate = Date }.GetBytes() : Fail(ref error, InvalidIndex);
                case 0xAFF3:
                    return isDap ? new Im3Record { ImDescriptor = Descriptor }.GetBytes() : Fail(ref error, InvalidIndex);
                case 0xF000:
                    return RecordBlock.Write(0x0013, 1, IdentificationApi.Write(0, Modules.Select(m => Tuple.Create(m.Slot, m.Ident, m.Submodules.AsEnumerable()))));
                case 0xF821:
                    return ApiDataRecord.Write(new List<uint> { 0 });
                case 0xF840:
                    return Im0FilterData();
                case 0xF841:
                    return PdRealData();
                case 0x8060:
                    var port = subslot > 0x8000 && subslot - 0x8001 < Ports.Count ? Ports[subslot - 0x8001] : null;
                    return port?.PowerBudget != null ? PdPortFoDataRealStructure.Write(port.PowerBudget.Value) : Fail(ref error, InvalidIndex);
                case 0xF820:
                    return ArDataRecordOfEntry();
                case 0xF80C:
                    return DiagnosisRecordOfEntry();
                case IoLinkPortConfigurationIndex:
                    return IoLinkPortConfigurationOfEntry(slot, ref error);
                case PeRecordIndex:
                    return ReadPeRecord(ref error);
                default:
                    return Fail(ref error, InvalidIndex);
            }
            return Fail(ref error, InvalidSlot);
        }

        private static byte[] Fail(ref uint error, uint code)
        {
            error = code;
            return new byte[0];
        }

        /// <summary>
        /// I&amp;M1-3 of the head module change the device's texts; other indexes below 0x8000 keep
        /// what is written for later reads.
        /// </summary>
        private uint WriteRecord(ushort index, uint api, ushort slot, ushort subslot, byte[] data)
        {
            if (Modules.All(m => m.Slot != slot))
            {
                return InvalidSlot;
            }
            if (index >= 0xAFF1 && index <= 0xAFF3)
            {
                if (slot != DapSlot)
                {
                    return InvalidIndex;
                }
                try
                {
                    if (index == 0xAFF1)
                    {
                        var im1 = new Im1Record(data);
                        Function = im1.ImTagFunction;
                        Location = im1.ImTagLocation;
                    }
                    else if (index == 0xAFF2)
                    {
                        Date = new Im2Record(data).ImDate;
                    }
                    else
                    {
                        Descriptor = new Im3Record(data).ImDescriptor;
                    }
                    return 0;
                }
                catch (ArgumentException)
                {
                    return InvalidType;
                }
            }
            if (index == PeRecordIndex)
            {
                return WritePeRecord(data);
            }
            if (index >= 0x8000)
            {
                return index >= 0xAFF0 ? AccessDenied : InvalidIndex;
            }
            writtenRecords[Tuple.Create(api, slot, subslot, index)] = data;
            return 0;
        }

        /// <summary>
        /// Every module's first submodule carries its own I&amp;M0; the head module's stands for
        /// the device.
        /// </summary>
        private byte[] Im0FilterData()
        {
            var withIm0 = Modules.Where(m => m.Submodules.Any()).Select(m => Tuple.Create(m.Slot, m.Ident, m.Submodules.Take(1)));
            var dap = Modules.First(m => m.Slot == DapSlot);
            return RecordBlock.Write(0x0030, 0, IdentificationApi.Write(0, withIm0))
                .Concat(RecordBlock.Write(0x0031, 0, new byte[2]))
                .Concat(RecordBlock.Write(0x0032, 0, IdentificationApi.Write(0, new[] { Tuple.Create(dap.Slot, dap.Ident, dap.Submodules.Take(1)) })))
                .ToArray();
        }

        /// <summary>
        /// The interface (subslot 0x8000) with its name and IP suite, and each port (0x8001...) with
        /// its neighbour and link.
        /// </summary>
        private byte[] PdRealData()
        {
            ushort slot = DapSlot;
            var data = new List<byte>(MultipleBlockDataStructure.Write(0, slot, 0x8000,
                new[] { PdInterfaceDataRealStructure.Write(NameOfStation, MacAddress, IpAddress, SubnetMask, Gateway) }));
            for (int i = 0; i < Ports.Count; i++)
            {
                var port = Ports[i];
                var subslot = (ushort)(0x8001 + i);
                var peers = string.IsNullOrEmpty(port.RemoteChassisId)
                    ? new List<PdPortPeer>()
                    : new List<PdPortPeer> { new PdPortPeer(port.RemotePortId, port.RemoteChassisId, port.RemoteMacAddress ?? default(Packets.Ethernet.MacAddress)) };
                data.AddRange(MultipleBlockDataStructure.Write(0, slot, subslot, new[]
                {
                    PdPortDataRealStructure.Write(slot, subslot, port.Id, peers, 0x0010, port.IsLinkUp),
                    PdPortStatisticStructure.Write(0, 0)
                }));
            }
            return data.ToArray();
        }

        /// <summary>
        /// Answers the AR, IOCR and alarm CR blocks of a connect request.
        /// </summary>
        private byte[] ConnectBlocks(byte[] blocks)
        {
            var answer = new List<byte>();
            foreach (var block in Blocks(blocks))
            {
                switch (block.Type)
                {
                    case 0x0101:
                        var ar = new byte[26];
                        Array.Copy(blocks, block.Offset + 6, ar, 0, 20);
                        MacAddress.Write(ar, 20);
                        answer.AddRange(RecordBlock.Write(0x8101, 0, ar.Concat(new byte[] { 0x88, 0x92 }).ToArray()));
                        break;
                    case 0x0102:
                        var iocr = new byte[6];
                        Array.Copy(blocks, block.Offset + 6, iocr, 0, 4);
                        Array.Copy(blocks, block.Offset + 18, iocr, 4, 2);
                        answer.AddRange(RecordBlock.Write(0x8102, 0, iocr));
                        break;
                    case 0x0103:
                        var alarm = new byte[6];
                        Array.Copy(blocks, block.Offset + 6, alarm, 0, 2);
                        alarm[3] = 1;
                        Array.Copy(blocks, block.Offset + 20, alarm, 4, 2);
                        answer.AddRange(RecordBlock.Write(0x8103, 0, alarm));
                        break;
                }
            }
            ConnectIo(blocks, answer);
            return answer.ToArray();
        }

        /// <summary>
        /// Release and control requests are confirmed: each block comes back as its response
        /// block with the command done.
        /// </summary>
        private byte[] ControlBlocks(byte[] blocks)
        {
            var answer = new List<byte>();
            foreach (var block in Blocks(blocks))
            {
                var copy = Bytes.Copy(blocks, block.Offset, block.Length + 4);
                Bytes.Write(copy, 0, (ushort)(block.Type | 0x8000), Endianity.Big);
                if (copy.Length >= 30)
                {
                    Bytes.Write(copy, 28, (ushort)0x0008, Endianity.Big);
                }
                answer.AddRange(copy);
            }
            return answer.ToArray();
        }

        /// <summary>
        /// The blocks of a request, which follow each other without padding.
        /// </summary>
        private static IEnumerable<RecordBlock> Blocks(byte[] data)
        {
            int offset = 0;
            while (offset + 6 <= data.Length)
            {
                var block = new RecordBlock(data, offset);
                yield return block;
                offset = block.End;
            }
        }
    }
}
