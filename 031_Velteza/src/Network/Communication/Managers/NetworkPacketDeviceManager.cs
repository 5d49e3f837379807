namespace Velteza.Network.Communication.Managers
{
    using System.Collections.Generic;
    using System.Linq;

    using PcapDotNet.Core;

    using Velteza.Network.Communication.Domain.NetworkCommunication;

    public class NetworkPacketDeviceManager : INetworkPacketDeviceManager
    {
        public IList<INetworkPacketDevice> GetPacketDevices()
        {
            // Each call builds new wrappers. Open compares devices by reference, so selecting one
            // from a new list reopens the adapter.
            return LivePacketDevice.AllLocalMachine.Select(d => (INetworkPacketDevice)new NetworkPacketDevice(d)).ToList();
        }
    }
}
