namespace Velteza.Network.Communication.Domain.NetworkCommunication
{
    using PcapDotNet.Core;

    /// <summary>
    /// A capture device of the PC with the MAC address of its adapter.
    /// </summary>
    public interface INetworkPacketDevice
    {
        string Name { get; }

        string Description { get; }

        string MacAddress { get; }

        /// <summary>
        /// The first IPv4 address of the adapter; empty when it has none.
        /// </summary>
        string IpAddress { get; }

        IPacketDevice Device { get; }
    }
}
