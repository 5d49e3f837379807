namespace Velteza.Scanner.Processing.Handlers
{
    using System;

    using PcapDotNet.Packets;
    using PcapDotNet.Packets.Ethernet;
    using PcapDotNet.Packets.PnDcp;

    using Velteza.Network.Communication.PacketCommunication.Domain;
    using Velteza.Network.Profinet.Builders;
    using Velteza.Network.Profinet.Managers;
    using Velteza.Scanner.Processing.Domain;
    using Velteza.Scanner.Processing.Parameters.Dcp;

    /// <summary>
    /// Sends a DCP request to the interface's MAC address and waits for the answer with the same Xid.
    /// </summary>
    public class DcpRequestHandler : IProcessingHandler
    {
        public bool CanHandle(ICommunicationRequestParameters parameters)
        {
            return parameters is DcpRequestParameters;
        }

        public IPacketResponse Handle(ICommunicationRequestParameters parameters, ProfinetSetup profinetSetup)
        {
            var dcpLayer = ((DcpRequestParameters)parameters).BuildDcpLayer();
            if (dcpLayer == null)
            {
                return new PacketResponse();
            }

            var ownDevice = profinetSetup.NetworkCommunicationUtilities.Settings.SelectedPacketDevice ?? throw new InvalidOperationException("No network adapter is selected.");
            var deviceMac = new MacAddress(parameters.ProfinetInterface.ChassisId);
            var request = ProfinetPacketBuilder.BuildDcpPacket(ownDevice.MacAddress, deviceMac.ToString(), dcpLayer);
            return profinetSetup.NetworkCommunicationManager.Exchange(request, p => IsAnswer(p, deviceMac, dcpLayer), parameters.Timeout);
        }

        private static bool IsAnswer(Packet packet, MacAddress deviceMac, PnDcpLayer request)
        {
            var pn = packet.Ethernet.Pn;
            var dcp = request.ServiceId == DcpServiceId.Identify ? pn?.DcpIdentRes : pn?.DcpGetSet;
            return packet.Ethernet.Source == deviceMac && dcp != null && dcp.Xid == request.Xid && dcp.ServiceType != DcpServiceType.Request;
        }
    }
}
