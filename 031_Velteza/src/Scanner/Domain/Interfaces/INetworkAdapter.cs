namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// A network adapter of the PC that the scanner can work through.
    /// </summary>
    public interface INetworkAdapter
    {
        string UniqueName { get; }

        string DeviceDescription { get; }

        bool IsNetworkAvailable { get; }

        /// <summary>
        /// The capture device behind the adapter.
        /// </summary>
        object Device { get; }
    }
}
