/*
 * Produces PNG and XPS images of a topology on a dedicated STA thread. PrintProjectTopology stores
 * the output settings in fields, loads the result of topology.DeepClone into a container-resolved
 * view model and starts the thread. That thread hosts a PrintableTopology in a Viewbox laid out at
 * 2000 x 2000 and runs a dispatcher loop. When the control raises DelayedRender, the handler saves
 * the files, releases the graph and view model, shuts the dispatcher down and raises PrintFinished
 * with the stored paths. The fields are shared between the caller and the render thread, and
 * renderThread doubles as the in-progress flag.
 */
using Prism.Ioc;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.Gui.Modules.SnapshotModule.ViewModels;
using Dorroro.Print.Events;
using System;
using System.IO;
using System.Security.Permissions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Threading;

namespace Dorroro.Print
{
    /// <summary>
    /// WPF print manager for creating static images (PNG, XPS) of topology. 
    /// It uses snapshot module user control that is independent of the main application,
    /// but it is used in the main application as a standalone single static image creator.
    /// Since it is intended for the main application, PrintFinished event must be handled when print is finished,
    /// preferably for saving of result images to the save directory (e.g. project).
    /// </summary>
    public class WpfPrintManager : IWpfPrintManager
    {
        private readonly IContainerProvider container;

        private Thread renderThread;
        private Viewbox viewbox;
        private readonly PngGenerator pngGenerator;
        private readonly XpsGenerator xpsGenerator;

        private string directory;
        private string name;
        private string pngPath;
        private string xpsPath;
        private bool printPng;
        private bool printXps;

        public WpfPrintManager(IContainerProvider container)
        {
            this.container = container;
            pngGenerator = new PngGenerator();
            xpsGenerator = new XpsGenerator();
        }

        /// <summary>
        /// True from the thread's start until OnPrintFinished resets renderThread, which only
        /// happens when PrintFinished has a subscriber.
        /// </summary>
        public bool PrintInProgress => renderThread != null;
        public event EventHandler<IWpfPrintFinishedArgs> PrintFinished;

        /// <summary>
        /// Asynchronous print of network topology.
        /// </summary>
        public void PrintProjectTopology(Topology topology, string directory, string name, bool printPng = true,
            bool printXps = true)
        {
            // Creates the output folder up front so the generators can write into it; the call
            // does nothing if the folder already exists.
            Directory.CreateDirectory(directory);
            this.directory = directory;
            this.name = name;
            this.printPng = printPng;
            this.printXps = printXps;

            var viewModel = CreateViewModel(topology.DeepClone());

            // Returns as soon as the render thread starts; results arrive through PrintFinished.
            CreateWpfControls(viewModel);
        }

        /// <summary>
        /// Cancel current print in progress.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, ControlThread = true)]
        public void ShutdownPrinting()
        {
            try
            {
                // Abort raises ThreadAbortException on the render thread; any exception thrown by
                // the call itself is only logged.
                renderThread?.Abort();
            }
            catch (Exception ex)
            {
                Common.Logging.DorroroLogger.LogException(ex);
            }
        }

        public void Clear()
        {
            if (PrintInProgress)
            {
                ShutdownPrinting();
                // Waits for the aborted thread before dropping the Viewbox, but only up to the
                // loop limit in WaitForRenderThreadToExit.
                WaitForRenderThreadToExit();
            }
            viewbox = null;
        }

        private void CreateWpfControls(SnapshotTopologyControlViewModel viewModel)
        {
            // WPF objects belong to the thread that creates them, so the Viewbox and the control
            // are built, laid out and served entirely on this thread.
            renderThread = new Thread(() =>
            {
                viewbox = new Viewbox();
                var control = new PrintableTopology();
                control.DelayedRender += ControlToPrintDelayedRender;
                control.DataContext = viewModel;
                viewbox.Child = control;

                viewbox.Measure(new Size(2000, 2000));
                viewbox.Arrange(new Rect(0,0,2000,2000));
                viewbox.UpdateLayout();
                // Dispatcher.Run blocks and processes this thread's queue, keeping the control
                // alive until InvokeShutdown in the handler ends the loop and lets the thread
                // exit.
                Dispatcher.Run();
            });

            // WPF controls need a single-threaded apartment; IsBackground keeps the thread from
            // holding the process open.
            renderThread.SetApartmentState(ApartmentState.STA);
            renderThread.IsBackground = true;
            renderThread.Start();
        }

        private void ControlToPrintDelayedRender(object sender, EventArgs e)
        {
            if (sender is PrintableTopology printableTopology)
            {
                SnapshotTopologyControlViewModel viewModel = null;
                try
                {                    
                    // Unsubscribing first means a repeated DelayedRender from the same control
                    // does not save again.
                    printableTopology.DelayedRender -= ControlToPrintDelayedRender;

                    viewModel = printableTopology.DataContext as SnapshotTopologyControlViewModel;
                    if (viewModel != null)
                    {
                        SaveCurrentDocument(viewbox);
                        viewModel.SnapshotTopology.ClearGraph();
                    }
                }
                catch (Exception ex)
                {
                    Common.Logging.DorroroLogger.LogException(ex);
                    // On failure, both paths are reported as empty strings.
                    pngPath = string.Empty;
                    xpsPath = string.Empty;
                }
                finally
                {
                    // Runs whether saving succeeded or not: it releases the graph and topology,
                    // drops the Viewbox, stops the dispatcher loop and raises PrintFinished.
                    viewModel?.SnapshotTopology.ClearGraph();
                    viewModel?.SnapshotTopology.Topology?.Clear();
                    if (viewModel?.SnapshotTopology != null)
                    {
                        viewModel.SnapshotTopology = null;
                    }
                    viewbox = null;
                    printableTopology.Dispatcher?.InvokeShutdown();

                    OnPrintFinished();
                }
            }
        }

        private void SaveCurrentDocument(Viewbox viewBox)
        {
            FixedPage page = CreateFixedPage(viewBox);
            FixedDocument document = CreateFixedDocument(page);

            PrintableTopology printableTopology = viewBox.Child as PrintableTopology;
            if (printXps)
            {
                xpsGenerator.SaveToXps(directory, name, document);
            }

            // A visual can have only one parent, so the Viewbox is removed from the first page
            // before it is placed on a new one; otherwise adding it would throw.
            page.Children.Remove(viewBox);
            page = CreateFixedPage(viewBox);
            document = CreateFixedDocument(page);
            if (printXps)
            {
                xpsGenerator.SaveToXps(directory, name, document);
            }

            pngPath = printPng ? pngGenerator.SaveToPng(directory, name, printableTopology) : string.Empty;
            // XpsGenerator deletes an existing file before writing, so the file left on disk comes
            // from the last call, whose path is returned here.
            xpsPath = printXps ? xpsGenerator.SaveToXps(directory, name, document) : string.Empty;
        }

        private FixedPage CreateFixedPage(Viewbox viewBox)
        {
            // The page takes the child's laid-out RenderSize, not the Viewbox's.
            return new FixedPage
            {
                Children = { viewBox },
                Height = viewBox.Child.RenderSize.Height,
                Width = viewBox.Child.RenderSize.Width
            };
        }

        private FixedDocument CreateFixedDocument(FixedPage fixedPage)
        {
            var document = new FixedDocument();
            // PageContent accepts its FixedPage through IAddChild.AddChild.
            var pageContent = new PageContent();
            ((IAddChild)pageContent).AddChild(fixedPage);
            document.Pages.Add(pageContent);

            return document;
        }

        private SnapshotTopologyControlViewModel CreateViewModel(Topology topology)
        {
            var viewModel = container.Resolve<SnapshotTopologyControlViewModel>();
            viewModel.SubscribeSnapshotEvents(false);
            viewModel.LoadSnapshotTopology(topology);

            return viewModel;
        }

        private void OnPrintFinished()
        {
            var handler = PrintFinished;
            if (handler != null)
            {
                // renderThread is reset before notifying so that PrintInProgress is false inside
                // the handler; the wait before it is bounded by the loop limit.
                WaitForRenderThreadToExit();
                renderThread = null;
                handler.Invoke(this, new WpfPrintFinishedArgs(pngPath, xpsPath));
            }
        }

        private void WaitForRenderThreadToExit()
        {
            try
            {
                var loopCounter = 0;
                const int loopMilliseconds = 3000;
                // Stops when the thread is gone or after 3000 iterations of Sleep(1), which takes
                // at least about three seconds.
                while (renderThread != null && renderThread.IsAlive && loopCounter < loopMilliseconds)
                {
                    Thread.Sleep(1);
                    loopCounter++;
                }
            }
            catch (Exception ex)
            {
                Common.Logging.DorroroLogger.LogException(ex);
            }
        }
    }
}
