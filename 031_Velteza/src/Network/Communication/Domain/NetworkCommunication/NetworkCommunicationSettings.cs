namespace Velteza.Network.Communication.Domain.NetworkCommunication
{
    public class NetworkCommunicationSettings : INetworkCommunicationSettings
    {
        public INetworkPacketDevice SelectedPacketDevice { get; set; }

        /// <summary>
        /// Zero or less turns throttling of sent frames off.
        /// </summary>
        public int MaxTrafficInBytesPerSecond { get; set; }
    }
}
