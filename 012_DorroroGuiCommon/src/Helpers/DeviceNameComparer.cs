using System.Collections.Generic;
using Dorroro.Common.Interfaces;
using Velteza.UI.Common.Controls.EnhancedDataGridV2.Sorting;
namespace Dorroro.Gui.Common.Helpers
{
	/// <summary>
	/// Delegates entirely to NaturalStringSorter, using one sorter instance per comparer.
	/// </summary>
	public class DeviceNameComparer : IComparer<string>, IProfiEnergyDeviceNameComparer
	{
		private NaturalStringSorter naturalStringSorter;

		public DeviceNameComparer()
		{
			naturalStringSorter = new NaturalStringSorter();
		}

		public int Compare(string x, string y)
		{
			return naturalStringSorter.CompareStrings(x, y);
		}
	}
}
