/*
 * Holds the details of one network adapter (names, addresses, an availability flag and an attached
 * packet device) as settable properties. Each setter stores the value and then raises
 * PropertyChanged with that property's name, so any listener sees every assignment. Setters do not
 * compare against the old value, so assigning an unchanged value still raises the event.
 */
using Velteza.Scanner.Common.Interfaces;
using System.ComponentModel;
using Velteza.Network.Communication.Domain.NetworkCommunication;

// ReSharper disable once CheckNamespace
namespace Dorroro.Core
{
    public class NetworkAdapter : INetworkAdapter, INotifyPropertyChanged
    {
        private string connectionName;
        private string deviceDescription;
        private string ipAddress;
        private string subnetMask;
        private string macAddress;
        private string uniqueName;
        private bool isNetworkAvailable;
        private string userIpAddress;
        private string gateway;

        /// <summary>
        /// Only holds the reference it is given; nothing in this class creates, checks or disposes
        /// the device.
        /// </summary>
        private INetworkPacketDevice packetDevice;
        public INetworkPacketDevice PacketDevice
        {
            get => packetDevice;
            set
            {
                packetDevice = value;
                // Each setter passes its name as a string literal that must match the property
                // name exactly; renaming a property without updating its string makes listeners
                // ignore or misroute the notification.
                NotifyPropertyChanged("PacketDevice");
            }
        }

        public string ConnectionName
        {
            get => connectionName;
            set
            {
                connectionName = value;
                NotifyPropertyChanged("ConnectionName");
            }
        }

        public string DeviceDescription
        {
            get => deviceDescription;
            set
            {
                deviceDescription = value;
                NotifyPropertyChanged("DeviceDescription");
            }
        }

        public string IpAddress
        {
            get => ipAddress;
            set
            {
                ipAddress = value;
                NotifyPropertyChanged("IpAddress");
            }
        }

        public string Gateway
        {
            get => gateway;
            set
            {
                gateway = value;
                NotifyPropertyChanged("Gateway");
            }
        }

        public string UserIpAddress
        {
            get => userIpAddress;
            set
            {
                userIpAddress = value;
                NotifyPropertyChanged("UserIpAddress");
            }
        }

        public string SubnetMask
        {
            get => subnetMask;
            set
            {
                subnetMask = value;
                NotifyPropertyChanged("SubnetMask");
            }
        }

        public string MacAddress
        {
            get => macAddress;
            set
            {
                macAddress = value;
                NotifyPropertyChanged("MacAddress");
            }
        }

        public string UniqueName
        {
            get => uniqueName;
            set
            {
                uniqueName = value;
                NotifyPropertyChanged("UniqueName");
            }
        }

        /// <summary>
        /// A stored flag only: nothing here reads the real network state, so it stays false until
        /// some caller assigns it.
        /// </summary>
        public bool IsNetworkAvailable
        {
            get => isNetworkAvailable;
            set
            {
                isNetworkAvailable = value;
                NotifyPropertyChanged("IsNetworkAvailable");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            // The null-conditional reads the delegate once, so with no subscribers nothing is
            // raised, and a handler removed mid-call cannot cause a null invocation.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }
    }
}
