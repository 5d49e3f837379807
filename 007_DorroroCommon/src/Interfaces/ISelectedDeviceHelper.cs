using Dorroro.Domain;

namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// Interface to select a device.
    /// </summary>
    public interface ISelectedDeviceHelper
    {
        /// <summary>
        /// Returns or set the currently selected device
        /// </summary>
        IDevice SelectedDevice { get; set; }
    }
}
