using Dorroro.Domain;

namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// Handles the manual data read of pien data.
    /// </summary>
    public interface IProfiEnergyDataManager : IProfiEnergyDataReaderManager
    {
        /// <summary>
        /// Initializes the Pien Mode "Ready for Operate" of the given device.
        /// </summary>
        /// <param name="device">The device to set the state for.</param>
        void SetReadyForOperate(IDevice device);

        /// <summary>
        /// Initializes the Pien Mode "Energy saving Mode" of the given device.
        /// </summary>
        /// <param name="device">The device to set the state for.</param>
        void SetEnergySavingMode(IDevice device, uint pauseTime);

        /// <summary>
        /// Sets the Pien Mode "Sleep" of the given device.
        /// </summary>
        /// <param name="device">The device to set the state for.</param>
        void SetToSleep(IDevice device);
    }
}
