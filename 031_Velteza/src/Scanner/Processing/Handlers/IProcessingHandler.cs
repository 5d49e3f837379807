namespace Velteza.Scanner.Processing.Handlers
{
    using Velteza.Network.Communication.PacketCommunication.Domain;
    using Velteza.Network.Profinet.Managers;
    using Velteza.Scanner.Processing.Domain;

    /// <summary>
    /// Carries out one kind of processing request on the network.
    /// </summary>
    public interface IProcessingHandler
    {
        bool CanHandle(ICommunicationRequestParameters parameters);

        /// <summary>
        /// Sends the request and gives the frames exchanged; no answer frame means no answer came in time.
        /// </summary>
        IPacketResponse Handle(ICommunicationRequestParameters parameters, ProfinetSetup profinetSetup);
    }
}
