namespace Velteza.Scanner.Processing.Handlers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using PcapDotNet.Packets;
    using PcapDotNet.Packets.Ethernet;
    using PcapDotNet.Packets.IpV4;
    using PcapDotNet.Packets.Rpc;
    using PcapDotNet.Packets.Transport;

    using Velteza.Network.Communication.PacketCommunication.Domain;
    using Velteza.Network.Profinet.Managers;
    using static Velteza.Network.Profinet.Utilities.PnioBlocks;
    using Velteza.Scanner.Domain.Interfaces;
    using Velteza.Scanner.Processing.Domain;
    using Velteza.Scanner.Processing.Parameters.Pnio;

    /// <summary>
    /// Record accesses through an application relation (DCE-RPC connect, read, write and release
    /// to the device's PNIO port): a generic read through the supervisor AR or a write connects
    /// the AR first, unless it was kept open, and releases it afterwards unless KeepConnection
    /// is set; connect and release stand alone. The frames given back are those of the record
    /// access itself (of the connect when it was not answered).
    /// </summary>
    public class ArRecordHandler : IProcessingHandler
    {
        private const ushort ReleaseCommand = 0x0004;
        private static readonly HashSet<string> OpenArs = new HashSet<string>();
        private static int sessionKey;

        public bool CanHandle(ICommunicationRequestParameters parameters)
        {
            return parameters is ConnectGenericRequestParameters || parameters is ReleaseGenericRequestParameters || parameters is WriteGenericRecordRequestParameters
                   || (parameters as ReadGenericRecordRequestParameters)?.UseSupervisorAr == true;
        }

        public IPacketResponse Handle(ICommunicationRequestParameters parameters, ProfinetSetup profinetSetup)
        {
            var arUuid = ((IArRequestParameters)parameters).ArUuid ?? new Uuid(Guid.NewGuid().ToString());
            var key = parameters.ProfinetInterface.ChassisId + "/" + arUuid;
            switch (parameters)
            {
                case ConnectGenericRequestParameters _:
                    return Connect(parameters, profinetSetup, arUuid, key);
                case ReleaseGenericRequestParameters _:
                    return Release(parameters, profinetSetup, arUuid, key);
            }

            var record = (PnioRecordRequestParameters)parameters;
            bool keepConnection = (parameters as WriteGenericRecordRequestParameters)?.KeepConnection ?? ((ReadGenericRecordRequestParameters)parameters).KeepConnection;
            if (!IsOpen(key))
            {
                var connect = Connect(parameters, profinetSetup, arUuid, key);
                if (connect.Responses.Count == 0)
                {
                    return connect;
                }
            }

            var write = parameters as WriteGenericRecordRequestParameters;
            var data = write?.Data ?? new byte[0];
            var header = RecordHeader(write != null ? (ushort)0x0008 : (ushort)0x0009, arUuid, record, write != null ? (uint)data.Length : record.DataLength);
            var response = Exchange(parameters, profinetSetup, write != null ? RpcOperation.Write : RpcOperation.Read, header.Concat(data).ToArray());
            if (!keepConnection)
            {
                Release(parameters, profinetSetup, arUuid, key);
            }

            return response;
        }

        private static bool IsOpen(string key)
        {
            lock (OpenArs)
            {
                return OpenArs.Contains(key);
            }
        }

        /// <summary>
        /// ARBlockReq (0x0101) of a supervisor AR with this computer as CM initiator.
        /// </summary>
        private static IPacketResponse Connect(ICommunicationRequestParameters parameters, ProfinetSetup profinetSetup, Uuid arUuid, string key)
        {
            var own = profinetSetup.NetworkCommunicationUtilities.Settings.SelectedPacketDevice;
            var name = Encoding.ASCII.GetBytes("dorroro");
            var content = new List<byte>(UShort(0x0006));
            content.AddRange(UuidBytes(arUuid));
            content.AddRange(UShort((ushort)(sessionKey = (ushort)(sessionKey + 1))));
            content.AddRange(new MacAddress(own.MacAddress).ToString().Split(':').Select(p => Convert.ToByte(p, 16)));
            content.AddRange(UuidBytes(new Uuid(Guid.Empty.ToString())));
            content.AddRange(new byte[] { 0x00, 0x00, 0x01, 0x31 });
            content.AddRange(UShort(1000));
            content.AddRange(UShort(ImplicitReadHandler.PnioPort));
            content.AddRange(UShort((ushort)name.Length));
            content.AddRange(name);
            var response = Exchange(parameters, profinetSetup, RpcOperation.Connect, Block(0x0101, content));
            if (response.Responses.Count > 0)
            {
                lock (OpenArs)
                {
                    OpenArs.Add(key);
                }
            }

            return response;
        }

        /// <summary>
        /// IODReleaseBlock (0x0114) with the release command.
        /// </summary>
        private static IPacketResponse Release(ICommunicationRequestParameters parameters, ProfinetSetup profinetSetup, Uuid arUuid, string key)
        {
            var content = new List<byte>(new byte[2]);
            content.AddRange(UuidBytes(arUuid));
            content.AddRange(UShort((ushort)sessionKey));
            content.AddRange(new byte[2]);
            content.AddRange(UShort(ReleaseCommand));
            content.AddRange(new byte[2]);
            lock (OpenArs)
            {
                OpenArs.Remove(key);
            }

            return Exchange(parameters, profinetSetup, RpcOperation.Release, Block(0x0114, content));
        }

        /// <summary>
        /// IODReadReqHeader (0x0009) or IODWriteReqHeader (0x0008) of the record.
        /// </summary>
        private static byte[] RecordHeader(ushort type, Uuid arUuid, PnioRecordRequestParameters record, uint length)
        {
            var content = new List<byte>(UShort((ushort)sessionKey));
            content.AddRange(UuidBytes(arUuid));
            content.AddRange(UShort((ushort)(record.Api >> 16)));
            content.AddRange(UShort((ushort)record.Api));
            content.AddRange(UShort(record.Slot));
            content.AddRange(UShort(record.Subslot));
            content.AddRange(new byte[2]);
            content.AddRange(UShort(record.Index));
            content.AddRange(UShort((ushort)(length >> 16)));
            content.AddRange(UShort((ushort)length));
            content.AddRange(new byte[24]);
            return Block(type, content);
        }

        /// <summary>
        /// Sends the blocks in an NDR body (arguments maximum, length, array maximum, offset,
        /// actual count) and waits for the answer with the same sequence number.
        /// </summary>
        private static IPacketResponse Exchange(ICommunicationRequestParameters parameters, ProfinetSetup profinetSetup, RpcOperation operation, byte[] blocks)
        {
            var own = profinetSetup.NetworkCommunicationUtilities.Settings.SelectedPacketDevice ?? throw new InvalidOperationException("No network adapter is selected.");
            var deviceIp = new IpV4Address(parameters.ProfinetInterface.IpAddress);
            var body = NdrBody(blocks, 0x8000);
            var rpc = ImplicitReadHandler.Rpc(parameters.ProfinetInterface as IScannerDevice, operation);
            var request = new PacketBuilder(
                new EthernetLayer { Source = new MacAddress(own.MacAddress), Destination = new MacAddress(parameters.ProfinetInterface.ChassisId) },
                new IpV4Layer { Source = new IpV4Address(own.IpAddress), Destination = deviceIp },
                new UdpLayer { SourcePort = ImplicitReadHandler.PnioPort, DestinationPort = ImplicitReadHandler.PnioPort },
                rpc,
                new PayloadLayer { Data = new Datagram(body) }).Build(DateTime.Now);
            return profinetSetup.NetworkCommunicationManager.Exchange(request, p => ImplicitReadHandler.IsAnswer(p, deviceIp, rpc.SequenceNum), parameters.Timeout);
        }
    }
}
