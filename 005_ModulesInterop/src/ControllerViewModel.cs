/*
 * Carries a controller's MAC address, IP address and subnet mask as bindable strings; each setter
 * stores the value and raises a change notification.
 */
using Dorroro.Gui.Common.ViewModels;

namespace ModulesInterop
{
    public class ControllerViewModel : ViewModelBase
    {
        private string macAddress;
        private string ipAddress;
        private string subnetMask;

        public ControllerViewModel(string macAddress, string ipAddress, string subnetMask)
        {
            // Assigns through the properties, so notifications fire at construction; the strings
            // are stored as given, with no format or null check.
            MacAddress = macAddress;
            IpAddress = ipAddress;
            SubnetMask = subnetMask;
        }

        public string MacAddress
        {
            get { return macAddress; }
            set
            {
                macAddress = value;
                OnPropertyChanged("MacAddress");
            }
        }

        public string IpAddress
        {
            get { return ipAddress; }
            set
            {
                ipAddress = value;
                OnPropertyChanged("IpAddress");
            }
        }

        public string SubnetMask
        {
            get { return subnetMask; }
            set
            {
                subnetMask = value;
                OnPropertyChanged("SubnetMask");
            }
        }
    }
}
