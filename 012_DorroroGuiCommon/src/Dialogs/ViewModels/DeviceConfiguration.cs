using Dorroro.Domain;

namespace Dorroro.Gui.Common.Dialogs.ViewModels
{
    /// <summary>
    /// Class DeviceConfiguration
    /// </summary>
    public class DeviceConfiguration
    {
        /// <summary>
        /// Gets the old configuration.
        /// </summary>
        /// <value>The old configuration.</value>
        public IPnInterfaceBase OldConfiguration { get; private set; }

        /// <summary>
        /// Gets the new configuration.
        /// </summary>
        /// <value>The new configuration.</value>
        public IPnInterfaceBase NewConfiguration { get; private set; }

        /// <summary>
        /// Gets the name of the old device.
        /// </summary>
        /// <value>The name of the old device.</value>
        public string OldDeviceName { get; private set; }

        /// <summary>
        /// Gets the name of the new device.
        /// </summary>
        /// <value>The name of the new device.</value>
        public string NewDeviceName { get; private set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether the device configuration went wrong
        /// </summary>
        public bool ParametrizationFailed { get; set; }

        /// <summary>
        /// True only when both the old and the new interface are present.
        /// </summary>
        public bool IsConfigurationPossible
        {
            get { return OldConfiguration != null && NewConfiguration != null; }
        }

        /// <summary>
        /// Either side may be null. The device name for a null side stays an empty string rather
        /// than null.
        /// </summary>
        public DeviceConfiguration(IPnInterfaceBase oldConfiguration, IPnInterfaceBase newConfiguration) 
        {
            OldConfiguration = oldConfiguration;
            NewConfiguration = newConfiguration;
            OldDeviceName = string.Empty;
            NewDeviceName = string.Empty;

            // The name is copied once here, so later changes to the interface's DeviceName are not
            // reflected.
            if(OldConfiguration != null)
            {
                OldDeviceName = OldConfiguration.DeviceName;
            }

            if(NewConfiguration != null)
            {
                NewDeviceName = NewConfiguration.DeviceName;
            }
        }
    }
}
