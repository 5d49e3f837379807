namespace Velteza.Scanner.Processing.Domain
{
    using Velteza.Network.Communication.PacketCommunication.Domain;

    public class CommunicationResponse : ICommunicationResponse
    {
        public CommunicationResponse(ICommunicationRequestParameters parameters, IPacketResponse response)
        {
            this.Parameters = parameters;
            this.Response = response;
        }

        public ICommunicationRequestParameters Parameters { get; }

        public IPacketResponse Response { get; }
    }
}
