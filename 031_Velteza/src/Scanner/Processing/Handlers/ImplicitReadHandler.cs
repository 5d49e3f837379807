namespace Velteza.Scanner.Processing.Handlers
{
    using System;
    using System.Threading;

    using PcapDotNet.Packets;
    using PcapDotNet.Packets.Ethernet;
    using PcapDotNet.Packets.IpV4;
    using PcapDotNet.Packets.PnioCm;
    using PcapDotNet.Packets.Rpc;
    using PcapDotNet.Packets.Transport;

    using Velteza.Network.Communication.PacketCommunication.Domain;
    using Velteza.Network.Profinet.Managers;
    using Velteza.Scanner.Processing.DataProcessors;
    using Velteza.Scanner.Domain.Interfaces;
    using Velteza.Scanner.Processing.Domain;
    using Velteza.Scanner.Processing.Parameters.Pnio;

    /// <summary>
    /// Reads a record without a connection (DCE-RPC read implicit to the device's PNIO port) and
    /// waits for the answer with the same sequence number. One answer frame is awaited: records
    /// that come in fragments are cut to the first. The data processor given fills the answer
    /// into the device's domain objects.
    /// </summary>
    public class ImplicitReadHandler : IProcessingHandler
    {
        internal const ushort PnioPort = 34964;
        internal const string PnioDeviceInterface = "dea00001-6c97-11d1-8271-00a02442df7d";
        private static int sequenceNumber;
        private readonly PnioRecordDataProcessor dataProcessor;

        public ImplicitReadHandler(PnioRecordDataProcessor dataProcessor = null)
        {
            this.dataProcessor = dataProcessor;
        }

        public bool CanHandle(ICommunicationRequestParameters parameters)
        {
            return parameters is PnioRecordRequestParameters;
        }

        public IPacketResponse Handle(ICommunicationRequestParameters parameters, ProfinetSetup profinetSetup)
        {
            var record = (PnioRecordRequestParameters)parameters;
            var ownDevice = profinetSetup.NetworkCommunicationUtilities.Settings.SelectedPacketDevice ?? throw new InvalidOperationException("No network adapter is selected.");
            var deviceIp = new IpV4Address(record.ProfinetInterface.IpAddress);
            var device = record.ProfinetInterface as IScannerDevice;
            var rpc = Rpc(device, RpcOperation.ReadImplicit);
            var read = new PnioReadImplicitLayer { Api = record.Api, Slot = record.Slot, Subslot = record.Subslot, Index = record.Index, RecordDataLength = record.DataLength };
            var request = new PacketBuilder(
                new EthernetLayer { Source = new MacAddress(ownDevice.MacAddress), Destination = new MacAddress(record.ProfinetInterface.ChassisId) },
                new IpV4Layer { Source = new IpV4Address(ownDevice.IpAddress), Destination = deviceIp },
                new UdpLayer { SourcePort = PnioPort, DestinationPort = PnioPort },
                rpc,
                read).Build(DateTime.Now);

            var response = profinetSetup.NetworkCommunicationManager.Exchange(request, p => IsAnswer(p, deviceIp, rpc.SequenceNum), parameters.Timeout);
            this.dataProcessor?.Process(record, response);
            return response;
        }

        /// <summary>
        /// A PNIO request header to the device interface of the device, with the next sequence
        /// number.
        /// </summary>
        internal static RpcLayer Rpc(IScannerDevice device, RpcOperation operation)
        {
            return new RpcLayer
            {
                PacketType = RpcPacketType.Request,
                SequenceNum = (uint)Interlocked.Increment(ref sequenceNumber),
                ObjectUuid = "dea00000-6c97-11d1-8271-0001" + (device?.DeviceID ?? 0).ToString("x4") + (device?.ManufacturerID ?? 0).ToString("x4"),
                InterfaceUuid = PnioDeviceInterface,
                ActivityUuid = Guid.NewGuid().ToString(),
                OpNum = operation,
                InterfaceVersion = 1,
                Flags1 = 32,
                Endianity = Endianity.Small
            };
        }

        internal static bool IsAnswer(Packet packet, IpV4Address deviceIp, uint sequence)
        {
            var ip = packet.Ethernet.IpV4;
            var answer = ip?.Udp?.Rpc;
            return ip != null && ip.Source == deviceIp && answer != null && answer.PacketType == RpcPacketType.Response && answer.SequenceNum == sequence;
        }
    }
}
