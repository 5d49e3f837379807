using Dorroro.Domain;

namespace Dorroro.Core.ProfiEnergy.Interfaces
{
    /// <summary>
    /// Processes PE data received from a device.
    /// </summary>
    internal interface IPeDataProcessor
    {
        /// <summary>
        /// Processes the data.
        /// </summary>
        /// <param name="data">
        /// The received data.
        /// </param>
        /// <param name="device">
        /// The device.
        /// </param>
        void Process(byte[] data, IDevice device);
    }
}
