namespace Velteza.Scanner.Processing.Domain
{
    using Velteza.Network.Communication.PacketCommunication.Domain;

    /// <summary>
    /// The answer to a communication request.
    /// </summary>
    public interface ICommunicationResponse
    {
        ICommunicationRequestParameters Parameters { get; }

        IPacketResponse Response { get; }
    }
}
