/*
 * Hosts the comparison topology graph and forwards user actions on it to the injected view model,
 * which also receives the printable area once loaded. A click on a vertex highlights it, and a
 * double-click also runs the module comparison command. Until the topology is flagged available,
 * each layout pass restarts a quiet-period wait on a background worker that calls
 * IsTopologyBusy(false) when layout updates stop.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

using Dorroro.Gui.Modules.ComparisonModule.ViewModels;
using Dorroro.TopologyControl.CustomGraph;

namespace Dorroro.Gui.Modules.ComparisonModule.Views
{
    /// <summary>
    /// Interaction logic for ComparisonTopologyControl.xaml
    /// </summary>
    public partial class ComparisonTopologyControl : IDisposable
    {
        /// <summary>
        /// The worker waits until this long has passed since the last layout update, checking once
        /// per period.
        /// </summary>
        private readonly TimeSpan notificationLayoutDelay = new TimeSpan(0, 0, 0, 0, 300);

        private readonly ComparisonTopologyControlViewModel viewModel;

        private BackgroundWorker worker;

        private DateTime lastNotificationTimestamp;

        public ComparisonTopologyControl(ComparisonTopologyControlViewModel comparisonTopologyControlViewModel)
        {
            this.DataContext = comparisonTopologyControlViewModel;
            this.viewModel = comparisonTopologyControlViewModel;
            this.InitializeComponent();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.viewModel?.Dispose();
                this.worker?.Dispose();
            }
        }

        private void ComparisonTopologyControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.viewModel.PrintableArea = this.TopologyImage2;
        }

        private void GraphOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A click selects a device of the comparison; a double-click on a device found in both
            // topologies opens the comparison of its modules.
            var vertexControl = DorroroGraphLayout.VertexControlAt(e.OriginalSource);
            if (vertexControl?.Vertex is DorroroVertex vertex)
            {
                this.viewModel.HighlightedVertexControl = vertexControl;
                this.viewModel.HighlightedVertex = vertex;
                if (e.ClickCount == 2)
                {
                    this.viewModel.CompareModulesCommand.Execute(vertex);
                }
            }
        }

        private void GraphOnTargetUpdated(object sender, DataTransferEventArgs e)
        {
            var graph = sender as DorroroGraphLayout;
            // Reacts only to updates of the Graph property on the graph itself, and only when the
            // new value is not null.
            if (graph != null && e.Property.Name == "Graph")
            {
                var newValue = graph.GetValue(e.Property);
                if (newValue != null && e.TargetObject.Equals(graph))
                {
                    this.viewModel.IsTopologyAvailable = true;
                }
            }
        }

        private void GraphOnLayoutUpdated(object sender, EventArgs e)
        {
            if (this.viewModel == null)
            {
                return;
            }
            if (!this.viewModel.IsTopologyAvailable)
            {
                this.DoNotification();
            }
        }

        private void DoNotification()
        {
            // Each layout update moves the timestamp forward; a worker that is already running
            // sees the new value and keeps waiting, so only one worker runs at a time.
            this.lastNotificationTimestamp = DateTime.Now;
            if (this.worker != null)
            {
                return;
            }
            this.worker = new BackgroundWorker();
            this.worker.DoWork += (s, e) =>
                {
                    var backgroundWorker = (BackgroundWorker)s;
                    // Example: updates at 0 and 200 ms; the check at 300 ms sees 100 ms elapsed
                    // and sleeps again, and the check at 600 ms sees 400 ms and ends the loop.
                    while (!backgroundWorker.CancellationPending
                           && DateTime.Now - this.lastNotificationTimestamp < this.notificationLayoutDelay)
                    {
                        Thread.Sleep(this.notificationLayoutDelay);
                    }
                };
            this.worker.RunWorkerCompleted += (s, e) =>
                {
                    // Runs on the UI thread that started the worker; clearing the field lets the
                    // next layout update start a new worker.
                    this.viewModel.IsTopologyBusy(false);
                    this.worker = null;
                };
            this.worker.RunWorkerAsync();
        }
    }
}
