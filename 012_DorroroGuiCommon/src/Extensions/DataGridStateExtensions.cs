/*
 * Returns the property paths of grid columns whose `Visibility` is `Visible`, in `GetColumnStates`
 * order. Hidden and collapsed columns are both left out.
 */
using System.Collections.Generic;
using System.Linq;
using Velteza.UI.Common.Interfaces;
namespace Dorroro.Gui.Common.Extensions
{
	public static class DataGridStateExtensions
	{
		public static IList<string> GetVisibleColumnStatePropertyPaths(this IDataGridState gridState)
		{
			return gridState.GetColumnStates().Where((IColumnState p) => p.Visibility == System.Windows.Visibility.Visible).Select((IColumnState p) => p.PropertyPath)
				.ToList();
		}
	}
}
