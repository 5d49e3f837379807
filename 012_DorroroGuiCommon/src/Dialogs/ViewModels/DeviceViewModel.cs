/*
 * Wraps a Device for display. Label joins the device's NameOfStation and IPAddress with a slash
 * and reads both from Device on every access.
 */
using Dorroro.Common;
using System;
using Dorroro.Domain;

namespace Dorroro.Gui.Common.Dialogs.ViewModels
{
    public class DeviceViewModel
    {
        public DeviceViewModel(Device device)
        {
            Device = device;
        }

        public String Label
        {
            get
            {
                return Device.NameOfStation + "/" + Device.IPAddress;
            }
        }

        public Device Device { get; set; }
    }
}
