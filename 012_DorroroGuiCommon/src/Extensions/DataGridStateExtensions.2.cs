namespace Dorroro.Gui.Common.Extensions
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using Velteza.UI.Common.Interfaces;

    public static class DataGridStateExtensions
    {
        /// <summary>
        /// Gets property path of visible column states.
        /// </summary>
        /// <param name="gridState">state of DataGrid</param>
        /// <returns>a list of property paths</returns>
        public static IList<string> GetVisibleColumnStatePropertyPaths(this IDataGridState gridState)
        {
            // Collapsed and Hidden columns are both excluded. The list keeps the order returned by
            // GetColumnStates.
            return gridState.GetColumnStates().Where(p => p.Visibility == Visibility.Visible).Select(p => p.PropertyPath).ToList();
        }
    }
}
