using Dorroro.Domain;

namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// This manager class provides methods for indicating or visually identifying devices.
    /// </summary>
    public interface IDeviceIndicationManager
    {
        #region Ip Methods

        /// <summary>
        /// Indicates the given device by IP with and flashes it.
        /// </summary>
        /// <param name="selectedDevice">device which should be indicated.</param>
        void StartIpIndicateDevices(IDevice selectedDevice);

        /// <summary>
        /// Stops indicate the given device by IP.
        /// </summary>
        /// <param name="selectedDevice">device which should indicate stop.</param>
        void StopIpIndicateDevices(IDevice selectedDevice);

        /// <summary>
        /// Stops all activ indications
        /// </summary>
        void StopIpIndicateDevices();

        #endregion

        #region Profinet Methods

        /// <summary>
        /// Indicates the given device and flashes it.
        /// </summary>
        /// <param name="selectedDevice">device which should be indicated.</param>
        void StartIndicateDevice(IDevice selectedDevice);

        /// <summary>
        /// Stops any activ indication
        /// </summary>
        void StopIndicateDevices();

        /// <summary>
        /// Stops any activ indication for the saved previous selected device
        /// </summary>
        void StopIndicatePreviousDevice();

        #endregion
    }
}
