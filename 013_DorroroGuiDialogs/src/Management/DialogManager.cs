using Dorroro.Domain;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Dialogs.ViewModels;
using Dorroro.Gui.Dialogs.Views;
using Prism.Events;
using Prism.Ioc;
using Velteza.UI.Common.Events;

namespace Dorroro.Gui.Dialogs.Management
{
    /// <summary>
    /// Shows the version window, the unified export dialog and the F-address reset dialog and sends bug reports when asked
    /// through the event aggregator; the dialogs run on the UI thread and their view models come
    /// from the container.
    /// </summary>
    public class DialogManager : IDorroroDialogManager
    {
        private readonly IContainerProvider container;
        private readonly IEventAggregator eventAggregator;

        public DialogManager(IEventAggregator eventAggregator, IContainerProvider container)
        {
            this.container = container;
            this.eventAggregator = eventAggregator;
            eventAggregator.GetEvent<ShowVersionEvent>().Subscribe(ShowVersion, ThreadOption.UIThread);
            eventAggregator.GetEvent<ShowBugreportWindowEvent>().Subscribe(SendBugreport, ThreadOption.UIThread);
            eventAggregator.GetEvent<ShowResetFAddressDialogEvent>().Subscribe(ShowResetFAddresses, ThreadOption.UIThread);
            eventAggregator.GetEvent<ShowUnifiedExportDialogEvent>().Subscribe(ShowUnifiedExport, ThreadOption.UIThread);
        }

        private void ShowVersion(object payload)
        {
            var window = new VersionWindow(container.Resolve<VersionViewModel>());
            window.ShowDialog();
        }

        private void ShowResetFAddresses(IDevice device)
        {
            var window = new ResetFAddressesWindow(container.Resolve<ResetFAddressesViewModel>(), eventAggregator);
            window.UpdateData(device);
            window.ShowDialog();
        }

        /// <summary>
        /// The toolbar that publishes the event has put what to export into the export data manager.
        /// </summary>
        private void ShowUnifiedExport(object payload)
        {
            var window = new UnifiedExportWindow(container.Resolve<UnifiedExportViewModel>());
            window.ShowDialog();
        }

        /// <summary>
        /// A payload of true marks the report as one after a crash, which the user confirms first.
        /// </summary>
        private void SendBugreport(object payload)
        {
            container.Resolve<BugreportViewModel>().SendReport(payload is bool isCrash && isCrash);
        }
    }
}
