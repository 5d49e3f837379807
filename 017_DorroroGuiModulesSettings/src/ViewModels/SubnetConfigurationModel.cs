/*
 * Holds one subnet entry for binding: an active flag plus IP address, subnet mask and gateway, all
 * stored as strings exactly as given. Each setter raises property-changed with its property's name
 * so bound views refresh. The class does no validation of its own.
 */
using Dorroro.Domain.Base;

namespace Dorroro.Gui.Modules.Settings.ViewModels
{
    public class SubnetConfigurationModel : NotifyPropertyChanged
    {
        private bool isActive;

        public bool IsActive
        {
            get => isActive;
            set
            {
                isActive = value;
                OnPropertyChanged("IsActive");
            }
        }

        private string ipAddress;
        public string IpAddress
        {
            get => ipAddress;
            set
            {
                ipAddress = value;
                OnPropertyChanged("IpAddress");
            }
        }

        private string subnetMask;
        public string SubnetMask
        {
            get => subnetMask;
            set
            {
                subnetMask = value;
                OnPropertyChanged("SubnetMask");
            }
        }

        private string gateWay;
        public string GateWay
        {
            get => gateWay;
            set
            {
                gateWay = value;
                // The notified name "GateWay", with its capital W, must match the property name or
                // bindings to it will not refresh.
                OnPropertyChanged("GateWay");
            }
        }
    }
}
