namespace Velteza.Network.Communication.Domain.NetworkCommunication
{
    /// <summary>
    /// The settings shared by the communication channel and its users.
    /// </summary>
    public interface INetworkCommunicationUtilities
    {
        INetworkCommunicationSettings Settings { get; }
    }
}
