/*
 * Holds the data passed when a device selection changes: a key, the single selected device and the
 * collection of selected devices.
 */
using System.Collections.ObjectModel;

namespace Dorroro.Gui.Common.Events
{
	public class ChangeSelectedDeviceEventArgs
	{
		public ChangeSelectedDeviceEventArgs(string key, Domain.IDevice selectedDevice, ObservableCollection<Domain.IDevice> selectedDevices)
		{
			Key = key;
			SelectedDevice = selectedDevice;
			SelectedDevices = selectedDevices;
		}

		/// <summary>
		/// Key-only form leaves both device properties null, so handlers must check them.
		/// </summary>
		public ChangeSelectedDeviceEventArgs(string key)
		{
			Key = key;
		}

		public string Key { get; private set; }
		public Domain.IDevice SelectedDevice { get; private set; }
		public ObservableCollection<Domain.IDevice> SelectedDevices { get; private set; }


	}
}
