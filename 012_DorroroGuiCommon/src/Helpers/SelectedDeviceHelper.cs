using Prism.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.Gui.Common.Events.DeviceList;
using Dorroro.Gui.Common.Events.Topology;
namespace Dorroro.Gui.Common.Helpers
{
	/// <summary>
	/// Holds the device last highlighted in either the topology or the device list; the latest
	/// event wins. Subscriptions are never removed.
	/// </summary>
	public class SelectedDeviceHelper : ISelectedDeviceHelper
	{
		public IDevice SelectedDevice { get; set; }

		public SelectedDeviceHelper(IEventAggregator eventAggregator)
		{
			eventAggregator.GetEvent<HighlightDeviceInTopologyEvent>().Subscribe(SelectDevice);
			eventAggregator.GetEvent<HighlightDeviceInDeviceListEvent>().Subscribe(SelectDevice);
		}

		private void SelectDevice(IDevice device)
		{
			SelectedDevice = device;
		}
	}
}
