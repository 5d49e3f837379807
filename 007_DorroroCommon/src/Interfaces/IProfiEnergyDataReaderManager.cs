using Dorroro.Domain;

namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// Handles the manual data read of pien data.
    /// </summary>
    public interface IProfiEnergyDataReaderManager
    {
        /// <summary>
        /// Reads pien v1.0n data of the given device.
        /// </summary>
        /// <param name="device">The device to read the data for.</param>
        /// <param name="readMeasurementData">Indicator to read measurement data too</param>
        /// <param name="timeoutInMs">Timeout of the read in milliseconds</param>
        void ReadData(IDevice device, bool readMeasurementData = true, int timeoutInMs = 10000);
    }
}
