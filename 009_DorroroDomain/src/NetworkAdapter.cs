using Velteza.Scanner.Domain.Configuration;
using Velteza.Scanner.Domain.Interfaces;
using System.Collections.Generic;
using System.ComponentModel;

namespace Dorroro.Domain
{
    /// <summary>
    /// Class that represents physical adapter owned by PC.
    /// </summary>
    public class NetworkAdapter : INetworkAdapter, INotifyPropertyChanged
    {
        /// <summary>
        /// Every setter below raises PropertyChanged with a hard-coded name, even when the new
        /// value equals the old one. Renaming a property without updating its string leaves
        /// bindings on it unrefreshed.
        /// </summary>
        private string connectionName;
        private string deviceDescription;
        private string deviceId;
        private string ipAddress;
        private string subnetMask;
        private string macAddress;
        private string uniqueName;
        private bool isNetworkAvailable;
        private string userIpAddress;
        private string gateway;
        private List<ScannerIpRangeConfiguration> ipRanges;

        private object device;

        public NetworkAdapter()
        {
            // IpRanges starts as an empty list, so readers see no ranges rather than null until a
            // caller assigns null.
            this.IpRanges = new List<ScannerIpRangeConfiguration>();
        }

        /// <summary>
        /// Gets or sets the network connection name.
        /// </summary>
        public string ConnectionName
        {
            get { return this.connectionName; }
            set
            {
                this.connectionName = value;
                this.NotifyPropertyChanged("ConnectionName");
            }
        }

        /// <summary>
        /// Gets or sets the device description.
        /// </summary>
        public string DeviceDescription
        {
            get { return this.deviceDescription; }
            set
            {
                this.deviceDescription = value;
                this.NotifyPropertyChanged("DeviceDescription");
            }
        }

        /// <summary>
        /// Gets or sets the device Id. WdCap, Real adapter or Pcap Device.
        /// </summary>
        public string DeviceId
        {
            get { return this.deviceId; }
            set
            {
                this.deviceId = value;
                this.NotifyPropertyChanged("DeviceId");
            }
        }

        /// <summary>
        /// Gets or sets the IP address.
        /// </summary>
        public string IpAddress
        {
            get { return this.ipAddress; }
            set
            {
                this.ipAddress = value;
                this.NotifyPropertyChanged("IpAddress");
            }
        }

        public string Gateway
        {
            get { return this.gateway; }
            set
            {
                this.gateway = value;
                this.NotifyPropertyChanged("Gateway");
            }
        }

        public string UserIpAddress
        {
            get { return this.userIpAddress; }
            set
            {
                this.userIpAddress = value;
                this.NotifyPropertyChanged("UserIpAddress");
            }
        }

        /// <summary>
        /// Gets or sets the subnet mask.
        /// </summary>
        public string SubnetMask
        {
            get { return this.subnetMask; }
            set
            {
                this.subnetMask = value;
                this.NotifyPropertyChanged("SubnetMask");
            }
        }

        /// <summary>
        /// Gets or sets the MAC address.
        /// </summary>
        public string MacAddress
        {
            get { return this.macAddress; }
            set
            {
                this.macAddress = value;
                this.NotifyPropertyChanged("MacAddress");
            }
        }

        /// <summary>
        /// Gets or sets the unique name. Name of the adapter in Windows OS.
        /// </summary>
        public string UniqueName
        {
            get { return this.uniqueName; }
            set
            {
                this.uniqueName = value;
                this.NotifyPropertyChanged("UniqueName");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a netowrk is available.
        /// </summary>
        public bool IsNetworkAvailable
        {
            get { return this.isNetworkAvailable; }
            set
            {
                this.isNetworkAvailable = value;
                this.NotifyPropertyChanged("IsNetworkAvailable");
            }
        }

        /// <summary>
        /// Gets or sets the list of global Profinet network configurations (0 or multiple).
        /// A Runtime application must provide a place to manage them, so that user can
        /// include/exclude which network segments it wants to be scanned. This can be done by
        /// enabling/disabling  configuration(s) on the list.
        /// </summary>
        public List<ScannerIpRangeConfiguration> IpRanges
        {
            // Only replacing the list raises PropertyChanged. Adding, removing or toggling entries
            // in place is a plain List change and notifies nobody.
            get => ipRanges;
            set
            {
                ipRanges = value;
                NotifyPropertyChanged("IpRanges");
            }
        }

        /// <summary>
        /// Gets or sets an object that represents a network adapter provided by a network driver.
        /// </summary>
        public object Device
        {
            // The stored object's type depends on the driver that supplied it; this class never
            // inspects it.
            get => device;
            set
            {
                this.device = value;
                this.NotifyPropertyChanged("Device");
            }
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invokes the property changed event handler.
        /// </summary>
        /// <param name="info">Property name.</param>
        private void NotifyPropertyChanged(string info)
        {
            // With no subscribers the notification is simply dropped.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
