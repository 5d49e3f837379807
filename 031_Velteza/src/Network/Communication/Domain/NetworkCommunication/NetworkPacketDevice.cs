namespace Velteza.Network.Communication.Domain.NetworkCommunication
{
    using System.Linq;

    using PcapDotNet.Core;
    using PcapDotNet.Core.Extensions;

    /// <summary>
    /// A live capture device of the PC.
    /// </summary>
    public class NetworkPacketDevice : INetworkPacketDevice
    {
        private readonly LivePacketDevice device;

        public NetworkPacketDevice(LivePacketDevice device)
        {
            this.device = device;
        }

        public string Name => this.device.Name;

        public string Description => this.device.Description;

        /// <summary>
        /// GetMacAddress comes from PcapDotNet.Core.Extensions.
        /// </summary>
        public string MacAddress => this.device.GetMacAddress().ToString();

        /// <summary>
        /// Gives the first IPv4 address, or empty text when the adapter has none.
        /// </summary>
        public string IpAddress => this.device.Addresses.Select(a => a.Address).OfType<IpV4SocketAddress>().FirstOrDefault()?.ToString() ?? string.Empty;

        public IPacketDevice Device => this.device;
    }
}
