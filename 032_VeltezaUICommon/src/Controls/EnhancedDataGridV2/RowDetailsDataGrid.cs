using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Velteza.UI.Common.Controls.EnhancedDataGridV2
{
    /// <summary>
    /// A data grid shown in the row details of another grid: it does not scroll by itself, so the
    /// mouse wheel over it is handed on to the grid around it.
    /// </summary>
    public class RowDetailsDataGrid : System.Windows.Controls.DataGrid
    {
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            base.OnPreviewMouseWheel(e);
            if (e.Handled || !(VisualTreeHelper.GetParent(this) is UIElement parent))
            {
                return;
            }

            e.Handled = true;
            parent.RaiseEvent(new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = UIElement.MouseWheelEvent,
                Source = this
            });
        }
    }
}
