namespace Velteza.Network.Communication.Domain.NetworkCommunication
{
    /// <summary>
    /// What the communication channel sends on and how much.
    /// </summary>
    public interface INetworkCommunicationSettings
    {
        INetworkPacketDevice SelectedPacketDevice { get; set; }

        /// <summary>
        /// Sending pauses once this many bytes went out within one second; 0 sets no limit.
        /// </summary>
        int MaxTrafficInBytesPerSecond { get; set; }
    }
}
