namespace Dorroro.Gui.Common.DeviceContextMenu
{
    /// <summary>
    /// One controller domain (IO system) offered in the device context menu for highlighting,
    /// named after its controller's station name; rebuilt each time the menu opens.
    /// </summary>
    public class IoSystemViewModel
    {
        public IoSystemViewModel(string deviceName, bool isChecked, bool isEnabled)
        {
            DeviceName = deviceName;
            IsChecked = isChecked;
            IsEnabled = isEnabled;
        }

        public string DeviceName { get; }

        /// <summary>
        /// Whether this domain is the one highlighted now.
        /// </summary>
        public bool IsChecked { get; }

        public bool IsEnabled { get; }
    }
}
