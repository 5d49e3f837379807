namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// A network adapter of the PC that the scanner can work through.
    /// </summary>
    public interface INetworkAdapter
    {
        string UniqueName { get; }

        /// <summary>
        /// The adapter's connection name as Windows shows it.
        /// </summary>
        string ConnectionName { get; }

        string DeviceDescription { get; }

        bool IsNetworkAvailable { get; }

        /// <summary>
        /// The capture device behind the adapter.
        /// </summary>
        object Device { get; }

        string MacAddress { get; }

        string IpAddress { get; }

        string SubnetMask { get; }

        string Gateway { get; }

        /// <summary>
        /// The address the user gave the adapter, as against the one it has now.
        /// </summary>
        string UserIpAddress { get; }

        /// <summary>
        /// Every address and subnet of the adapter.
        /// </summary>
        System.Collections.Generic.List<Velteza.Scanner.Domain.Configuration.ScannerIpRangeConfiguration> IpRanges { get; }
    }
}
