/*
 * Hosts a topology graph beside an overview map whose size the user changes by dragging a
 * rectangle handle. Pressing the handle records the start position and size, captures the mouse
 * and attaches move and release handlers; the move handler resizes column 0 and row 0 within
 * clamped bounds, and release detaches them again. While the view model reports no topology, each
 * graph layout update restarts a debounce worker that waits for 300 ms without further updates and
 * then ends the view model's busy state. A non-null Graph binding update marks the topology
 * available, so later layout updates no longer restart the debounce.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Dorroro.Gui.Modules.SnapshotModule.ViewModels;

namespace Dorroro.Gui.Modules.SnapshotModule.Views
{
    /// <summary>
    /// Interaction logic for SnapShotTopologyControl.xaml
    /// </summary>
    public partial class SnapshotTopologyControl : IDisposable
    {
        /// <summary>
        /// Serves as the quiet period needed before the busy state ends and as the worker's sleep
        /// interval between checks.
        /// </summary>
        private readonly TimeSpan notificationLayoutDelay = new TimeSpan(0, 0, 0, 0, 300);
        private readonly SnapshotTopologyControlViewModel viewModel;
        /// <summary>
        /// Non-null only while a debounce is running, so DoNotification uses it as the running flag
        /// and the completion handler clears it.
        /// </summary>
        private BackgroundWorker worker;
        /// <summary>
        /// Written on the UI thread on every DoNotification call and read by the worker loop to
        /// measure how long layout has been quiet.
        /// </summary>
        private DateTime lastNotificationTimestamp;

        /// <summary>
        /// Screen position and map size captured at the press; the move handler adds the drag
        /// offset to these values.
        /// </summary>
        private double xStart;
        private double yStart;
        private double startWidth;
        private double startHeight;

        /// <summary>
        /// Initializes a new instance of the <see cref="SnapshotTopologyControl" /> class.
        /// </summary>
        /// <param name="snapshotTopologyControlViewModel">The snapshot topology control view model.</param>
        public SnapshotTopologyControl(SnapshotTopologyControlViewModel snapshotTopologyControlViewModel)
        {
            InitializeComponent();

            DataContext = snapshotTopologyControlViewModel;
            viewModel = snapshotTopologyControlViewModel;

            // Only the press handler stays attached; the move and release handlers are attached
            // for each drag.
            Rectangle.PreviewMouseLeftButtonDown += RectangleOnMouseLeftButtonDown;
        }

        ~SnapshotTopologyControl()
        {
            Dispose(false);
        }

        private void RectangleOnMouseLeftButtonUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            // Detaching these ends the drag, so later mouse moves over the control no longer
            // resize the map.
            PreviewMouseMove -= RectangleOnMouseMove;
            PreviewMouseLeftButtonUp -= RectangleOnMouseLeftButtonUp;
            ReleaseMouseCapture();
        }

        private void RectangleOnMouseMove(object sender, MouseEventArgs mouseEventArgs)
        {
            Mouse.SetCursor(Cursors.SizeNWSE);

            var parentPoint = Mouse.GetPosition(Application.Current.MainWindow);
            // The press handler converts the position the same way, so the differences taken in
            // the move handler are consistent.
            var point = PointToScreen(parentPoint);

            // calculate new column widths
            var newCols = new GridLength(startWidth + (point.X - xStart), GridUnitType.Pixel);
            if (newCols.Value < 20)
            {
                // don't allow setting the column less than 20 pixel
                newCols = new GridLength(20, GridUnitType.Pixel);
            }
            else if (newCols.Value > 550)
            {
                // don't allow setting the column over 550 pixel
                newCols = new GridLength(550, GridUnitType.Pixel);
            }

            // calculate new row heights
            var newRows = new GridLength(startHeight + (point.Y - yStart), GridUnitType.Pixel);
            if (newRows.Value < 20)
            {
                // don't allow setting the row less than 20 pixel
                newRows = new GridLength(20, GridUnitType.Pixel);
            }
            else if (newRows.Value > 400)
            {
                // don't allow setting the row over 400 pixel
                newRows = new GridLength(400, GridUnitType.Pixel);
            }

            // Column 0 and row 0 hold the overview map.
            mapGrid.ColumnDefinitions[0].Width = newCols;
            mapGrid.RowDefinitions[0].Height = newRows;
        }

        private void RectangleOnMouseLeftButtonDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            var parentPoint = Mouse.GetPosition(Application.Current.MainWindow);
            var point = PointToScreen(parentPoint);
            xStart = point.X;
            yStart = point.Y;
            startWidth = mapGrid.ColumnDefinitions[0].ActualWidth;
            startHeight = mapGrid.RowDefinitions[0].ActualHeight;

            // Capture keeps move and release events coming to this control even when the pointer
            // leaves it during the drag.
            Mouse.Capture(this);

            PreviewMouseMove += RectangleOnMouseMove;
            PreviewMouseLeftButtonUp += RectangleOnMouseLeftButtonUp;
            Mouse.SetCursor(Cursors.SizeNWSE);

            // Marks the press as handled so later routed handlers ignore it by default.
            mouseButtonEventArgs.Handled = true;
        }

        #region Dispose

        /// <summary>
        /// Dispose (un)managed resources
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose (un)managed resources
        /// </summary>
        /// <param name="disposing"> True to dispose managed resources </param>
        /// <remarks> Boilerplate dispose code </remarks>
        protected virtual void Dispose(Boolean disposing /*(dispose all resources)*/)
        {
            if (disposing)
            {
                Rectangle.PreviewMouseLeftButtonDown -= RectangleOnMouseLeftButtonDown;
                // The view model passed to the constructor is disposed along with the control.
                viewModel?.Dispose();
                worker?.Dispose();
            }
        }

        #endregion Dispose

        private void SnapshotTopologyControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Passes the image element only after load, once the XAML content exists.
            viewModel.PrintableArea = topologyImage;
        }

        private void GraphOnTargetUpdated(object sender, System.Windows.Data.DataTransferEventArgs dataTransferEventArgs)
        {
            var graph = sender as TopologyControl.CustomGraph.DorroroGraphLayout;
            // Requires the sender to be the graph layout, the updated property to be named "Graph"
            // and now hold a value, and the target to be that same graph.
            if (graph != null && dataTransferEventArgs.Property.Name == "Graph" &&
                graph.GetValue(dataTransferEventArgs.Property) != null &&
                dataTransferEventArgs.TargetObject.Equals(graph))
            {
                viewModel.IsTopologyAvailable = true;
            }
        }

        private void GraphOnLayoutUpdated(object sender, EventArgs eventArgs)
        {
            // Once the topology is available, layout updates no longer restart the debounce.
            if (viewModel != null && !viewModel.IsTopologyAvailable)
            {
                DoNotification();
            }
        }

        private void DoNotification()
        {
            // make timeout time shorter each time, that notification countdown restarts
            lastNotificationTimestamp = DateTime.Now;
            if (worker != null) // it is already running
            {
                return;
            }

            // A fresh worker is created for each debounce because the completion handler discards
            // the previous one.
            worker = new BackgroundWorker();
            // do timeout and only update frame, if not notifications in timeout
            worker.DoWork += (s, e) =>
                {
                    var backgroundWorker = (BackgroundWorker)s;

                    while (!backgroundWorker.CancellationPending)
                    {
                        // Example: an update at 0 ms, then a check at 100 ms, a 300 ms sleep and a
                        // check at 400 ms gives a gap of 400 ms, so the loop ends; had another
                        // update come at 250 ms, the gap would be 150 ms and the loop would sleep
                        // again.
                        if (DateTime.Now - lastNotificationTimestamp >= notificationLayoutDelay)
                        {
                            break;
                        }

                        Thread.Sleep(notificationLayoutDelay);
                    }

                    return;
                };

            worker.RunWorkerCompleted += (s, e) =>
                {
                    // Called on the thread that started the worker, it ends the busy state and
                    // clears the worker so the next layout update can start a new one.
                    viewModel.IsTopologyBusy(false);
                    worker = null;
                };

            worker.RunWorkerAsync();
        }
    }
}
