namespace Dorroro.Gui.Common.Dialogs.ViewModels
{
    using Dorroro.Domain;

    /// <summary>
    /// ViewModel for a Device.
    /// </summary>
    public class DeviceViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceViewModel"/> class.
        /// </summary>
        /// <param name="device">The device.</param>
        public DeviceViewModel(Device device)
        {
            // The device is stored as given, null included. Label reads DeviceName and IPAddress
            // from it, so Label throws while Device is null. A null name or address is
            // concatenated as empty text, leaving only "/" on that side.
            this.Device = device;
        }

        /// <summary>
        /// Gets the label.
        /// Label is a concatenation of devicename and ipaddress to show in combobox.
        /// </summary>
        public string Label => this.Device.DeviceName + "/" + this.Device.IPAddress;

        /// <summary>
        /// Gets or sets the device.
        /// </summary>
        public Device Device { get; set; }
    }
}
