namespace Velteza.Network.Communication.Domain.NetworkCommunication
{
    public class NetworkCommunicationUtilities : INetworkCommunicationUtilities
    {
        /// <summary>
        /// There is no setter, so every holder changes this one object.
        /// </summary>
        public INetworkCommunicationSettings Settings { get; } = new NetworkCommunicationSettings();
    }
}
