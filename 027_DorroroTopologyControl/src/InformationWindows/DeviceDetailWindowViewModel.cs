/*
 * Defines the device detail window's view model, which has an empty constructor and holds no
 * state.
 */
using Dorroro.TopologyControl.CustomGraph;
using Dorroro.Utilities.Core;
using Dorroro.TopologyControl.Properties;
using Dorroro.TopologyControl.DeviceDetailContainer;

namespace Dorroro.TopologyControl.InformationWindows
{
    public class DeviceDetailWindowViewModel
    {
        public DeviceDetailWindowViewModel()
        {

        }
            
    }
}
