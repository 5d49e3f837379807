namespace Velteza.Network.Communication.Managers
{
    using System.Collections.Generic;

    using Velteza.Network.Communication.Domain.NetworkCommunication;

    /// <summary>
    /// Knows the capture devices of the PC.
    /// </summary>
    public interface INetworkPacketDeviceManager
    {
        IList<INetworkPacketDevice> GetPacketDevices();
    }
}
