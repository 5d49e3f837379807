namespace Velteza.Network.Communication.PacketCommunication.Domain
{
    using System.Collections.Generic;

    public class PacketResponse : IPacketResponse
    {
        public IList<IPacketData> Requests { get; } = new List<IPacketData>();

        public IList<IPacketData> Responses { get; } = new List<IPacketData>();

        public ICaptureData CaptureData { get; set; }

        public Velteza.Network.Profinet.Domain.Parameters.IRequestParameters Parameters { get; set; }
    }
}
