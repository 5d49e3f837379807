using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PcapDotNet.Packets;
using PcapDotNet.Packets.Rpc;
using Dorroro.Scanner.DataStructures;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner
{
    /// <summary>
    /// Explicit record access: each request sets up an AR (connect), reads or writes the record
    /// and releases the AR. Requests made during a scan wait for the AR phase; SendArRequests sends
    /// them and reports the end once every entry has finished.
    /// </summary>
    public class PnioProcessor : ProcessorBase, IDisposable
    {
        /// <summary>
        /// Interface UUID placed in the RPC header of every request this class sends.
        /// </summary>
        private const string PnioInterfaceUuid = "dea00001-6c97-11d1-8271-00a02442df7d";
        private const ushort ReleaseCommand = 0x0004;

        private readonly EpmProcessor epmProcessor;
        private readonly PnioRecordRequestTable requests;
        private readonly List<IScannerRecordParameters> pendingRequests;
        private readonly HashSet<PnioRecordRequestTableEntry> singleSteps;
        private uint sequenceNumber;
        private ushort sessionKey;
        private bool isPhaseActive;

        public PnioProcessor(ScannerDataManager dataManager, ScannerSettings settings, IScannerUtilities scannerUtilities, EpmProcessor epmProcessor)
            : base(dataManager, settings, scannerUtilities)
        {
            this.epmProcessor = epmProcessor;
            requests = new PnioRecordRequestTable();
            pendingRequests = new List<IScannerRecordParameters>();
            singleSteps = new HashSet<PnioRecordRequestTableEntry>();
        }

        /// <summary>
        /// Sends only the connect (which keeps the AR) or only the release of an AR.
        /// </summary>
        public void SendSingleStep(IScannerRecordParameters parameters, bool connect)
        {
            // Without a local MAC nothing is sent and, unlike SendConnect, the callback is not
            // invoked.
            if (string.IsNullOrEmpty(DataManager.MacAddress))
                return;

            var entry = new PnioRecordRequestTableEntry(parameters, connect ? RpcOperation.Connect : RpcOperation.Release, ++sequenceNumber, Utilities.HandleException);
            entry.TimerElapsed += Entry_TimerElapsed;
            // Membership here makes ProcessPnioResponse complete the entry after its one response
            // instead of moving on to the next step.
            singleSteps.Add(entry);
            requests.Add(entry);
            SendStep(entry);
        }

        /// <summary>
        /// Queues a record read or write; it is sent at once unless a scan is running, when it
        /// waits for SendArRequests.
        /// </summary>
        public void SendRecordRequest(IScannerRecordParameters parameters, bool sendNow)
        {
            if (sendNow)
            {
                SendConnect(parameters);
            }
            else
            {
                // Held until SendArRequests; DiscardRequest can still drop it by its callback.
                pendingRequests.Add(parameters);
            }
        }

        public void SendArRequests()
        {
            isPhaseActive = true;
            // Iterates a copy because the loop removes from pendingRequests, which would break
            // enumeration of the list itself.
            foreach (var parameters in pendingRequests.ToList())
            {
                pendingRequests.Remove(parameters);
                SendConnect(parameters);
            }
            // Also reports the end when nothing was pending, or when every request already
            // completed during SendConnect.
            CheckFinished();
        }

        public bool ContainsRequest(Packet packet)
        {
            var rpc = packet.RpcDatagram();
            // Only responses whose sequence number matches a tracked entry are claimed.
            return rpc != null && rpc.PacketType == RpcPacketType.Response && requests.TryGetRpcEntry(rpc.SequenceNum, out _);
        }

        public void ProcessPnioResponse(Packet packet)
        {
            var rpc = packet.RpcDatagram();
            if (rpc == null || !requests.TryGetRpcEntry(rpc.SequenceNum, out var entry))
                return;

            // The packet is kept even for other operation numbers, but only connect, read, write
            // and release advance the entry.
            entry.AddResponsePacket(packet);
            if (rpc.OpNum != RpcOperation.Connect && rpc.OpNum != RpcOperation.Read && rpc.OpNum != RpcOperation.Write && rpc.OpNum != RpcOperation.Release)
                return;

            // Null when no PNIO body was parsed; that case is handled as success.
            var status = (rpc.PnioConnect ?? rpc.PnioWrite ?? rpc.PnioRelease ?? rpc.PnioRead)?.Status;
            entry.ProcessPnioResponse(packet);
            // A refused release is not treated as a failure; it falls through and completes or
            // advances like any other response.
            if (status != null && status.Status != 0 && rpc.OpNum != RpcOperation.Release)
            {
                // A refused step ends the request: there is nothing more to send on this AR.
                Complete(entry);
                return;
            }

            if (entry.IsFinished || singleSteps.Contains(entry))
            {
                Complete(entry);
            }
            else
            {
                SendStep(entry);
            }
        }

        public void DiscardRequest(FrameCallback callback)
        {
            // The in-flight entry is dropped without invoking its callback and without checking
            // for the end of the phase.
            pendingRequests.RemoveAll(p => p.FrameCallback == callback);
            if (requests.TryGetCallbackEntry(callback, out var entry))
            {
                entry.StopTimer();
                requests.Remove(entry);
            }
        }

        public void Refresh()
        {
            // Cleared first, so dropping the entries here never reports the end of the phase; no
            // callbacks run.
            isPhaseActive = false;
            foreach (var entry in requests.Entries.ToList())
            {
                entry.StopTimer();
                requests.Remove(entry);
            }
        }

        private void SendConnect(IScannerRecordParameters parameters)
        {
            // An unreachable device or missing local MAC answers at once with an empty response,
            // and no entry is created.
            if (!parameters.Device.IsCommunicationPossible() || string.IsNullOrEmpty(DataManager.MacAddress))
            {
                parameters.FrameCallback?.Invoke(new ScannerResponse());
                return;
            }

            if (string.IsNullOrEmpty(parameters.ArUuid))
            {
                // Stored on the parameters so that the read, write and release steps of this
                // request carry the same AR UUID.
                parameters.ArUuid = Guid.NewGuid().ToString();
            }

            var entry = new PnioRecordRequestTableEntry(parameters, RpcOperation.Connect, ++sequenceNumber, Utilities.HandleException);
            entry.TimerElapsed += Entry_TimerElapsed;
            requests.Add(entry);
            SendStep(entry);
        }

        /// <summary>
        /// Sends the request of the entry's current state: connect, read, write or release.
        /// </summary>
        private void SendStep(PnioRecordRequestTableEntry entry)
        {
            var parameters = entry.Parameters;
            if (!DataManager.EpmTable.TryGetEntry(parameters.Device, out var epm))
            {
                // Without an EPM entry for the device the request ends with whatever response it
                // has so far.
                Complete(entry);
                return;
            }

            byte[] blocks;
            switch (entry.CurrentState)
            {
                case RpcOperation.Connect:
                    blocks = ArBlock(parameters);
                    break;
                case RpcOperation.Read:
                    // A non-positive DataLength falls back to the default record length.
                    blocks = RecordHeader(0x0009, parameters, (uint)(parameters.DataLength > 0 ? parameters.DataLength : ScannerSettings.DefaultRecordLength));
                    break;
                case RpcOperation.Write:
                    // A null RecordData sends a write of zero bytes.
                    var data = parameters.RecordData ?? new byte[0];
                    blocks = RecordHeader(0x0008, parameters, (uint)data.Length).Concat(data).ToArray();
                    break;
                default:
                    blocks = ReleaseBlock(parameters);
                    break;
            }

            // The body is a 20-byte header followed by the blocks. For example, 64 bytes of blocks
            // give an 84-byte body. Offsets 4 and 16 then hold 64, and offsets 0 and 8 hold 64 or
            // the default record length if that is larger. Offset 12 stays zero.
            var body = new byte[20 + blocks.Length];
            // BitConverter writes in host order. That is little-endian on the usual platforms,
            // matching the Small endianity given to the RPC layer.
            WriteLittle(body, 0, (uint)Math.Max(blocks.Length, ScannerSettings.DefaultRecordLength));
            WriteLittle(body, 4, (uint)blocks.Length);
            WriteLittle(body, 8, (uint)Math.Max(blocks.Length, ScannerSettings.DefaultRecordLength));
            WriteLittle(body, 16, (uint)blocks.Length);
            blocks.CopyTo(body, 20);

            var rpc = LayerBuilder.BuildRpcLayer(RpcPacketType.Request, epm.ObjectUuid.Uuid, PnioInterfaceUuid, ScannerSettings.PnioActivityUuid,
                entry.CurrentState, 1, (ushort)body.Length, ScannerSettings.RpcDefaultFlags1, PcapDotNet.Packets.Endianity.Small);
            // Every step, including later steps of the same entry, takes a fresh sequence number.
            rpc.SequenceNum = ++sequenceNumber;
            var packet = new PacketBuilder(
                LayerBuilder.BuildEthernetLayer(DataManager.MacAddress, parameters.Device.RoutingGatewayMac),
                LayerBuilder.BuildIpV4Layer(DataManager.IpAddress, parameters.Device.IpAddress),
                LayerBuilder.BuildUdpLayer(ScannerSettings.ProfinetPort, epm.TargetPort == 0 ? (ushort)ScannerSettings.ProfinetPort : epm.TargetPort),
                rpc,
                LayerBuilder.BuildPayloadLayer(body)).Build(DateTime.Now);
            // The previous step's request is cleared before this one is recorded.
            entry.RequestPacket = null;
            entry.AddRequestPacket(packet);
            // The timeout runs per step, not per whole request.
            entry.RestartTimer();
            Utilities.Communication.AboveNormalBuffer.Enqueue(packet);
        }

        private void Complete(PnioRecordRequestTableEntry entry)
        {
            // Unsubscribed first so a timer firing now cannot complete the entry a second time.
            entry.TimerElapsed -= Entry_TimerElapsed;
            singleSteps.Remove(entry);
            entry.StopTimer();
            requests.Remove(entry);
            if (entry.Parameters.Trace)
            {
                Utilities.CaptureController.CaptureResponsePacket(entry.Response, entry.Parameters.TracePath);
            }
            // The callback runs after the entry is removed, so a callback that issues new requests
            // starts from the current table.
            entry.Callback?.Invoke(entry.Response);
            CheckFinished();
        }

        private void Entry_TimerElapsed(object sender, EventArgs e)
        {
            if (sender is PnioRecordRequestTableEntry entry)
            {
                Complete(entry);
            }
        }

        private void CheckFinished()
        {
            // The end is reported once per phase and only when no entry remains, including entries
            // sent outside the phase.
            if (isPhaseActive && !requests.Entries.Any())
            {
                isPhaseActive = false;
                NotifyCommunicationFinished();
            }
        }

        /// <summary>
        /// ARBlockReq (0x0101) of a supervisor AR with the scanner as CM initiator.
        /// </summary>
        private byte[] ArBlock(IScannerRecordParameters parameters)
        {
            var name = Encoding.ASCII.GetBytes("dorroro");
            var content = new List<byte>();
            content.AddRange(BigEndian((ushort)(parameters.UseSupervisorAr ? 0x0006 : 0x0001)));
            content.AddRange(UuidBytes(parameters.ArUuid));
            // A new key for every connect; ReleaseBlock sends the last key issued here.
            content.AddRange(BigEndian(++sessionKey));
            // The MAC must be six hex pairs separated by ':' or '-'.
            content.AddRange(MacBytes(DataManager.MacAddress));
            content.AddRange(UuidBytes(ScannerSettings.CmInitiatorUuid));
            content.AddRange(new byte[] { 0x00, 0x00, 0x01, 0x31 });
            content.AddRange(BigEndian(Settings.CmInitiatorActivityTimeoutFactor));
            content.AddRange(BigEndian((ushort)ScannerSettings.ProfinetPort));
            // The name "dorroro" is 7 ASCII bytes, so the length field is 0x0007.
            content.AddRange(BigEndian((ushort)name.Length));
            content.AddRange(name);
            return Block(0x0101, content);
        }

        private byte[] RecordHeader(ushort type, IScannerRecordParameters parameters, uint length)
        {
            var content = new List<byte>();
            // Only the low 16 bits are sent, so this field wraps after 65535.
            content.AddRange(BigEndian((ushort)sequenceNumber));
            content.AddRange(UuidBytes(parameters.ArUuid));
            // The 32-bit API is written as two big-endian halves. For example, 0x00010002 becomes
            // 00 01 00 02.
            content.AddRange(BigEndian((ushort)(parameters.Api >> 16)));
            content.AddRange(BigEndian((ushort)parameters.Api));
            content.AddRange(BigEndian(parameters.Slot));
            content.AddRange(BigEndian(parameters.Subslot));
            content.AddRange(new byte[2]);
            content.AddRange(BigEndian(parameters.Index));
            content.AddRange(BigEndian((ushort)(length >> 16)));
            content.AddRange(BigEndian((ushort)length));
            // 24 zero bytes of padding after the length.
            content.AddRange(new byte[24]);
            return Block(type, content);
        }

        private byte[] ReleaseBlock(IScannerRecordParameters parameters)
        {
            var content = new List<byte>(new byte[2]);
            content.AddRange(UuidBytes(parameters.ArUuid));
            content.AddRange(BigEndian(sessionKey));
            content.AddRange(new byte[2]);
            content.AddRange(BigEndian(ReleaseCommand));
            content.AddRange(new byte[2]);
            return Block(0x0114, content);
        }

        /// <summary>
        /// Block header (type, length after the length field, version 1.0) and content.
        /// </summary>
        private static byte[] Block(ushort type, List<byte> content)
        {
            var block = new List<byte>();
            block.AddRange(BigEndian(type));
            // The length counts the content plus the two version bytes. For example, 10 bytes of
            // content give 12 here and a 16-byte block.
            block.AddRange(BigEndian((ushort)(content.Count + 2)));
            block.Add(1);
            block.Add(0);
            block.AddRange(content);
            return block.ToArray();
        }

        private static byte[] BigEndian(ushort value)
        {
            return new[] { (byte)(value >> 8), (byte)value };
        }

        /// <summary>
        /// A UUID in network byte order, as the PNIO blocks carry it.
        /// </summary>
        private static byte[] UuidBytes(string uuid)
        {
            // Needs at least 32 hex digits after the hyphens are removed; fewer make Substring
            // throw. Bytes follow the text order without swapping any field.
            var hex = uuid.Replace("-", string.Empty);
            return Enumerable.Range(0, 16).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        private static byte[] MacBytes(string mac)
        {
            return mac.Split(':', '-').Select(p => Convert.ToByte(p, 16)).ToArray();
        }

        private static void WriteLittle(byte[] buffer, int offset, uint value)
        {
            BitConverter.GetBytes(value).CopyTo(buffer, offset);
        }

        public void Dispose()
        {
            // Stops every entry's timer so no timeout completes a request after disposal.
            Refresh();
            GC.SuppressFinalize(this);
        }
    }
}
