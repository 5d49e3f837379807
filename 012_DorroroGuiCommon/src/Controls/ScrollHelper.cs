using System.Windows.Controls;

namespace Dorroro.Gui.Common.Controls
{
    /// <summary>
    /// Brings the row at an index of a list into view; an index outside the list does nothing.
    /// </summary>
    public static class ScrollHelper
    {
        public static void ScrollDataGridToItem(DataGrid dataGrid, int index)
        {
            if (dataGrid == null || index < 0 || index >= dataGrid.Items.Count)
            {
                return;
            }

            // The layout is brought up to date first, so rows added just now can be scrolled to.
            dataGrid.UpdateLayout();
            dataGrid.ScrollIntoView(dataGrid.Items[index]);
        }

        public static void ScrollListViewToItem(ListView listView, int index)
        {
            if (listView == null || index < 0 || index >= listView.Items.Count)
            {
                return;
            }

            listView.UpdateLayout();
            listView.ScrollIntoView(listView.Items[index]);
        }
    }
}
