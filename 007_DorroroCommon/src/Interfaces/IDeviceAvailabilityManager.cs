namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// Keeps track of the availability of a device.
    /// </summary>
    public interface IDeviceAvailabilityManager
    {
        /// <summary>
        /// Checks if the device is online and available.
        /// 
        /// In case the timeout is reached, the device is considered unavailable.
        /// </summary>
        /// <param name="mac">MAC address of the device to be checked</param>
        /// <param name="timeoutMs">Timeout in milliseconds after which the device is considered unavailable</param>
        /// <returns>True, if the device is online. Returns false if the device is not available or the timeout was reached</returns>
        bool IsDeviceAvailable(string mac, int timeoutMs);

        /// <summary>
        /// Waits for the device to become unavailable, either through shutdown or network issues.
        /// 
        /// In case the timeout is reached, the device will stay online.
        /// </summary>
        /// <param name="mac">MAC address of the device to be checked</param>
        /// <param name="timeoutMs">Timeout in milliseconds after which the device will stay online</param>
        /// <returns>True, if the device is not available anymore (offline through shutdown or network issues). Returns false if the device stayed online due to the timeout</returns>
        bool WaitForUnavailability(string mac, int timeoutMs);
    }
}
