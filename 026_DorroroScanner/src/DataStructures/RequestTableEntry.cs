/*
 * Tracks one scanner request together with the responses that belong to it, keeping every packet
 * in a ScannerResponse without duplicates. Each constructor chains to the packet-only constructor
 * and then attaches a callback, trace flag or record parameters; only the time-limited one creates
 * a timer, which stops itself and raises TimerElapsed unless the entry has been removed.
 * MergeFragments joins the RPC payloads of several response fragments into one rebuilt Read
 * Implicit response packet, or uses the single response as is.
 */
using PcapDotNet.Packets;
using PcapDotNet.Packets.Ethernet;
using PcapDotNet.Packets.IpV4;
using PcapDotNet.Packets.PnioCm;
using PcapDotNet.Packets.Rpc;
using PcapDotNet.Packets.Transport;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorroro.Scanner.DataStructures
{
    public class RequestTableEntry : DataTableEntry, IDisposable
    {
        /// <summary>
        /// Set only by the time-limited constructor; on other entries it stays null, so ResetTimer
        /// and StopTimer must only be used on entries built with a time limit.
        /// </summary>
        private readonly ScannerTimer timer;

        /// <summary>
        /// Every other constructor chains here, so Response exists before the first packet is
        /// recorded as the initial request.
        /// </summary>
        public RequestTableEntry(Packet packet)
        {
            Response = new ScannerResponse();
            AddRequestPacket(packet);
        }
        public RequestTableEntry(Packet packet, DcpCallback dcpCallback) : this(packet)
        {
            DcpCallback = dcpCallback;
        }
        public RequestTableEntry(Packet packet, FrameCallback callback) : this(packet)
        {
            Callback = callback;
        }
        public RequestTableEntry(Packet packet, FrameCallback callback, bool trace) : this(packet)
        {
            Callback = callback;
            Trace = trace;
        }
        public RequestTableEntry(Packet packet, IScannerRecordParameters parameters) : this(packet)
        {
            Callback = parameters.FrameCallback;
            Trace = parameters.Trace;
            Parameters = parameters;
        }
        public RequestTableEntry(Packet packet, FrameCallback callback, int secondsLimit, Action<Exception> logException) : this(packet, callback)
        {
            // The limit is given in seconds and converted to milliseconds, so 5 becomes 5000; the
            // timer starts immediately.
            timer = new ScannerTimer(secondsLimit * 1000, RequestTimerElapsed, logException);
            timer.Start();
        }
        public ScannerResponse Response { get; set; }
        public FrameCallback Callback { get; set; }
        public DcpCallback DcpCallback { get; set; }
        public bool Trace { get; set; }
        public int RequestAttempt { get; set; }
        public IScannerRecordParameters Parameters { get; set; }
        public Packet RequestPacket { get { return Response.RequestPacket; } }
        public Packet ResponsePacket { get { return Response.ResponsePacket; } }
        public List<Packet> RequestPackets { get { return Response.RequestPackets; } }
        public List<Packet> ResponsePackets { get { return Response.ResponsePackets; } }
        public List<Packet> AllPackets { get { return Response.AllPackets; } }
        public event EventHandler<EventArgs> TimerElapsed;
        public Packet MergedFragmentsPacket { get { return Response.MergedFragmentsPacket; } }

        /// <summary>
        /// Contains makes a repeated add a no-op, and AllPackets keeps requests and responses
        /// interleaved in the order they were added.
        /// </summary>
        public void AddRequestPacket(Packet requestPacket)
        {
            if (!RequestPackets.Contains(requestPacket))
            {
                RequestPackets.Add(requestPacket);
            }
            if (!AllPackets.Contains(requestPacket))
            {
                AllPackets.Add(requestPacket);
            }
        }
        public void AddResponsePacket(Packet responsePacket)
        {
            if (!ResponsePackets.Contains(responsePacket))
            {
                ResponsePackets.Add(responsePacket);
            }
            if (!AllPackets.Contains(responsePacket))
            {
                AllPackets.Add(responsePacket);
            }
        }
        public void ResetTimer()
        {
            timer.Reset();
        }
        public void StopTimer()
        {
            timer.Stop();
        }
        /// <summary>
        /// Stopping first keeps the timer from firing again, and the event is suppressed once the
        /// entry is marked Removed.
        /// </summary>
        private void RequestTimerElapsed()
        {
            StopTimer();
            if (!Removed)
            {
                TimerElapsed?.Invoke(this, new EventArgs());
            }
        }
        public void MergeFragments()
        {
            // With zero or one response nothing is merged: the merged packet is the only response,
            // or null when there is none.
            if (ResponsePackets.Count > 1)
            {
                // The first fragment supplies the addresses, port, RPC identifiers, byte order and
                // sequence number of the rebuilt packet.
                Packet firstPacket = ResponsePackets.FirstOrDefault();
                List<byte> packetData = new List<byte>();
                foreach (var responsePacket in ResponsePackets)
                {
                    // Payloads are joined in list order, so fragments must have been added in
                    // their sequence order for the merged data to be correct.
                    var fragmentDatagram = responsePacket.RpcDatagram();
                    packetData.AddRange(fragmentDatagram.Payload);
                }

                var dataLength = packetData.Count;
                var udpDatagram = firstPacket.UdpDatagram();
                var rpcDatagram = udpDatagram.Rpc;
                var readResHeader = rpcDatagram.PnioCmImplicitRead.ReadResHeader;
                var readImplicitLayer = LayerBuilder.BuildMergedReadImplicitLayer(packetData);
                var endinaity = rpcDatagram.DataRepresentation.IntegerRepresentation == RpcByteOrder.BigEndian ? Endianity.Big : Endianity.Small;
                // The length passed is the joined payload size plus 84, for example three
                // 1000-byte fragments give 3084, and the cast to ushort wraps totals above 65535.
                // Addresses keep the response's direction, first-fragment source as source.
                Response.MergedFragmentsPacket = BuildReadImplicitPacket(firstPacket.SourceMacAddress(), firstPacket.SourceIpAddress(), firstPacket.DestinationMacAddress(),
                    firstPacket.DestinationIpAddress(), rpcDatagram.ObjectUuid, rpcDatagram.Interface, udpDatagram.SourcePort, readImplicitLayer, endinaity, (ushort)(dataLength + 44 + 40), rpcDatagram.SequenceNum);
            }
            else
            {
                Response.MergedFragmentsPacket = ResponsePackets.LastOrDefault();
            }
        }
        private Packet BuildReadImplicitPacket(string sourceMacAddress, string sourceIpAddress, string targetMacAddress, string targetIpAddress, RpcObjectUuid objectUuid, RpcObjectUuid interfaceUuid, ushort sourcePort,
            PnioMergedRpcPacketLayer readImplicitLayer, Endianity endianity, ushort dataLength, uint sequenceNum)
        {
            EthernetLayer ethernetLayer = LayerBuilder.BuildEthernetLayer(sourceMacAddress, targetMacAddress);
            IpV4Layer ipLayer = LayerBuilder.BuildIpV4Layer(sourceIpAddress, targetIpAddress);
            // Source port comes from the response's source port, and the destination is always the
            // default RPC port.
            UdpLayer udpLayer = LayerBuilder.BuildUdpLayer(sourcePort, ScannerSettings.DefaultRpcPort);
            RpcLayer rpcLayer = LayerBuilder.BuildRpcLayer(RpcPacketType.Response, objectUuid.Uuid, interfaceUuid.Uuid, "b62ed280-1e55-11b2-0100-080006736828", RpcOperation.ReadImplicit, 1, dataLength, 32, endianity);
            // Set after the layer is built so the merged packet carries the first fragment's
            // sequence number.
            rpcLayer.SequenceNum = sequenceNum;
            // The packet is timestamped with the current time, not the fragments' capture time.
            return new PacketBuilder(ethernetLayer, ipLayer, udpLayer, rpcLayer, readImplicitLayer).Build(DateTime.Now);
        }
        /// <summary>
        /// Only the timer is released; with no finalizer, the path where disposing is false does
        /// nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                timer?.Dispose();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
