using Dorroro.Domain;

namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// Handles the manual data read of iol-call data.
    /// </summary>
    public interface IIolCallDataManager
    {
        /// <summary>
        /// Reads iol-call v1.1 data of the given device.
        /// </summary>
        /// <param name="device">The device to read the data for.</param>
        void ReadData(IDevice device);
    }
}
