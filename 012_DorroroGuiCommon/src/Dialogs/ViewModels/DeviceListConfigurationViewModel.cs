using Dorroro.Common.Events;
using Velteza.Common.Base;
using Velteza.Common.Interfaces;
using Velteza.UI.Common.Commands;
using Velteza.UI.Common.Localization;
using System;
using System.Windows.Threading;

namespace Dorroro.Gui.Common.Dialogs.ViewModels
{
    /// <summary>
    /// Edit state for one device's name, address, mask and optional gateway. Every setter raises
    /// PropertyChanged under the property's own name.
    /// </summary>
    public class DeviceListConfigurationViewModel : BasicViewModel
    {
        private string deviceName;
        private string ipAddress;
        private string networkMask;
        private string gatewayIpAddress;
        private bool useRouter;
      
        /// <summary>
        /// Gets or sets the device name.
        /// </summary>
        /// <value>
        /// The device name.
        /// </value>
        public string DeviceName
        {
            get { return deviceName; }
            set
            {
                deviceName = value;
                OnPropertyChanged("DeviceName");
            }
        }

        /// <summary>
        /// Gets or sets the IP address.
        /// </summary>
        /// <value>
        /// The IP address.
        /// </value>
        public string IpAddress
        {
            get { return ipAddress; }
            set
            {
                ipAddress = value;
                OnPropertyChanged("IpAddress");
            }
        }

        /// <summary>
        /// Gets or sets the network mask.
        /// </summary>
        /// <value>
        /// The network mask.
        /// </value>
        public string NetworkMask
        {
            get { return networkMask; }
            set
            {
                networkMask = value;
                OnPropertyChanged("NetworkMask");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [use router].
        /// </summary>
        /// <value>
        /// <c>true</c> if [use router]; otherwise, <c>false</c>.
        /// </value>
        public bool UseRouter
        {
            get { return useRouter; }
            set
            {
                useRouter = value;
                OnPropertyChanged("UseRouter");
            }
        }

        /// <summary>
        /// Gets or sets the gateway ip address.
        /// </summary>
        /// <value>
        /// The gateway ip address.
        /// </value>
        public string GatewayIpAddress
        {
            get { return gatewayIpAddress; }
            set
            {
                gatewayIpAddress = value;
                OnPropertyChanged("GatewayIpAddress");
            }
        }

        /// <summary>
        /// Always true; this view model offers no way to make a change temporary.
        /// </summary>
        public bool IsChangePermanent
        {
            get { return true; }
        }

        /// <summary>
        /// Loads the fields from the selected device. The mask and gateway are adjusted on the way
        /// in.
        /// </summary>
        public void UpdateValues(Domain.IPnInterfaceBase selectedDevice)
        {
            DeviceName = selectedDevice.NameOfStation;
            IpAddress = selectedDevice.IpAddress;
            NetworkMask = selectedDevice.NetworkMask;
            if (NetworkMask == "0.0.0.0")
            {
                NetworkMask = "255.255.255.0";
            }

            UseRouter = false;
            // Only an empty gateway means "no router". In that case GatewayIpAddress keeps
            // whatever value it held before. A null GatewayIP is not equal to String.Empty, so it
            // turns UseRouter on.
            if (selectedDevice.GatewayIP == String.Empty)
            {
                return;
            }

            UseRouter = true;
            GatewayIpAddress = selectedDevice.GatewayIP;
        }

        /// <summary>
        /// Builds a separate instance with the same five values. The copy raises its own change
        /// notifications and does not track later edits to this one.
        /// </summary>
        public DeviceListConfigurationViewModel CreateCopy()
        {
            return new DeviceListConfigurationViewModel
            {
                DeviceName = DeviceName,
                IpAddress = IpAddress,
                NetworkMask = NetworkMask,
                UseRouter = UseRouter,
                GatewayIpAddress = GatewayIpAddress
            };
        }



    }
}
