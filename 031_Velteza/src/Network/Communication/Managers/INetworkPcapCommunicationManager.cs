namespace Velteza.Network.Communication.Managers
{
    using Velteza.Network.Communication.Domain.NetworkCommunication;

    /// <summary>
    /// Sends and receives frames on the selected packet device.
    /// </summary>
    public interface INetworkPcapCommunicationManager
    {
        INetworkCommunicationUtilities Utilities { get; }
    }
}
