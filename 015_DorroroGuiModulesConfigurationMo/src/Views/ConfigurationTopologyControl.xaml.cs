/*
 * Code-behind for a WPF control that shows an online graph and a configured graph, and passes
 * their mouse input to a view model. Pressing on a configured vertex starts a drag and hooks the
 * main window, so the release is caught anywhere. Releasing over an online vertex records the drop
 * target. Layout updates that arrive before the topology is available restart a background wait,
 * and once layouts stay quiet for about 300 ms the view model is told the topology is no longer
 * busy.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Controls;
using Dorroro.Gui.Modules.ConfigurationModule.ViewModels;
using System.Windows;
using System.Windows.Input;
using System.Windows.Data;
using Dorroro.TopologyControl.CustomGraph;

namespace Dorroro.Gui.Modules.ConfigurationModule.Views {
    /// <summary>
    /// Interaktionslogik für ConfigurationTopologyControl.xaml
    /// </summary>
    public partial class ConfigurationTopologyControl : IDisposable {
        private readonly ConfigurationTopologyControlViewModel viewModel;
        private BackgroundWorker worker;
        /// <summary>
        /// Written on the UI thread by DoNotification and read by the worker's loop on another
        /// thread.
        /// </summary>
        private DateTime lastNotificationTimestamp;
        /// <summary>
        /// Used both as the quiet period and as the length of each sleep.
        /// </summary>
        private readonly TimeSpan notificationLayoutDelay = new TimeSpan(0, 0, 0, 0, 300);

        /// <summary>
        /// DataContext is set before InitializeComponent, so XAML bindings resolve against the view
        /// model as they are created.
        /// </summary>
        public ConfigurationTopologyControl(ConfigurationTopologyControlViewModel configurationTopologyControlViewModel) {
            DataContext = configurationTopologyControlViewModel;
            viewModel = configurationTopologyControlViewModel;
            InitializeComponent();
        }

        private void ConfigurationTopologyControl_Loaded(object sender, RoutedEventArgs e) {
            // The grid is handed over only once the control is loaded, when the named element
            // exists in the visual tree.
            viewModel.PopupElement = controlGrid;
        }

        public void OnlineSubgraph_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            // The device the dragged planned device is dropped on.
            viewModel.OnlineSelectedVertex = DorroroGraphLayout.VertexControlAt(e.OriginalSource);
            // The target can be null when the release misses a vertex, and the drag is stopped
            // either way.
            viewModel.StopDragging();
        }

        public void ConfiguredSubgraph_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // The planned device that is dragged.
            viewModel.ConfiguredSelectedVertex = DorroroGraphLayout.VertexControlAt(e.OriginalSource);
            viewModel.StartDragging();
            // The handlers are attached to the main window, so the drag ends even if the button is
            // released outside this control. Grid_PreviewMouseLeftButtonUp removes them again.
            Application.Current.MainWindow.PreviewMouseLeftButtonUp += Grid_PreviewMouseLeftButtonUp;
            Application.Current.MainWindow.MouseMove += Grid_PreviewMouseMove;
        }

        private void Grid_PreviewMouseMove(object sender, MouseEventArgs e) {
            viewModel.DraggedMouseMove();
        }

        public void OnlineGraph_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            // The highlight is replaced only when the click hits a vertex. Otherwise the previous
            // highlight is selected again.
            if (DorroroGraphLayout.VertexControlAt(e.OriginalSource)?.Vertex is DorroroVertex vertex)
                viewModel.HighlightedVertex = vertex;
            viewModel.SelectOnlineHighlightedVertex();
        }

        public void ConfiguredGraph_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            if (DorroroGraphLayout.VertexControlAt(e.OriginalSource)?.Vertex is DorroroVertex vertex)
                viewModel.ConfiguredHighlightedVertex = vertex;
            viewModel.SelectConfiguredHighlightedVertex();
        }
        
        private void Grid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            viewModel.StopDragging();
            // Without unsubscribing, each new drag would stack another pair of handlers.
            Application.Current.MainWindow.PreviewMouseLeftButtonUp -= Grid_PreviewMouseLeftButtonUp;
            Application.Current.MainWindow.MouseMove -= Grid_PreviewMouseMove;
        }

        private void GraphOnTargetUpdated(object sender, DataTransferEventArgs e) {
            var graphLayout = sender as Dorroro.TopologyControl.CustomGraph.DorroroGraphLayout;
            // Only a non-null Graph value bound onto this layout itself counts as the topology
            // arriving.
            if ((graphLayout != null) && (e.Property.Name == "Graph") && (graphLayout.GetValue(e.Property) != null) && (e.TargetObject.Equals(graphLayout))) {
                viewModel.IsTopologyAvailable = true;
            }
        }

        private void GraphOnLayoutUpdated(object sender, EventArgs e) {
            if (viewModel != null && !viewModel.IsTopologyAvailable) {
                DoNotification();
            }
        }

        private void DoNotification() {
            // Each call moves the deadline forward, and a running worker just sees the newer
            // timestamp. For example, with layouts at 0 and 200 ms: at 300 ms only 100 ms have
            // passed, so it sleeps again, and at 600 ms 400 ms have passed, so it finishes.
            lastNotificationTimestamp = DateTime.Now;

            if (worker != null) {
                return;
            }

            worker = new BackgroundWorker();
            worker.DoWork += (s, e) => {
                var bw = (BackgroundWorker) s;

                while (!bw.CancellationPending && DateTime.Now - lastNotificationTimestamp < notificationLayoutDelay) {
                    Thread.Sleep(notificationLayoutDelay);
                }
            };
            worker.RunWorkerCompleted += (s, e) => {
                viewModel.IsTopologyBusy(false);
                // Clearing the field lets the next layout update start a fresh worker.
                worker = null;
            };
            worker.RunWorkerAsync();
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                viewModel?.Dispose();
                worker?.Dispose();
                // Skips configurationTopologyControl when it is this instance, which would
                // otherwise recurse back into this method.
                if (!ReferenceEquals(configurationTopologyControl, this)) {
                    configurationTopologyControl?.Dispose();
                }
            }
        }
    }
}
