using System.Linq;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.Gui.Common.Dialogs.ViewModels;
using Dorroro.Gui.Common.Dialogs.Views;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Events.Topology;
using Dorroro.Gui.Dialogs.ViewModels;
using Dorroro.Gui.Dialogs.Views;
using Prism.Events;
using Prism.Ioc;
using Velteza.UI.Common.Events;

namespace Dorroro.Gui.Dialogs.Management
{
    /// <summary>
    /// Shows the version window, the F-address reset dialog and the device dialogs (configuration,
    /// I&amp;M records, advanced reset) and sends bug reports when asked through the event aggregator;
    /// the dialogs run on the UI thread and their view models come from the container.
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
            eventAggregator.GetEvent<ConfigureDeviceEvent>().Subscribe(ConfigureDevice, ThreadOption.UIThread);
            eventAggregator.GetEvent<ShowImRecordDialogEvent>().Subscribe(ShowImRecords, ThreadOption.UIThread);
            eventAggregator.GetEvent<ShowAdvancedResetDialogEvent>().Subscribe(ShowAdvancedReset, ThreadOption.UIThread);
        }

        /// <summary>
        /// The configuration dialog offers the devices of the loaded snapshots as names to take.
        /// </summary>
        private void ConfigureDevice(IPnInterfaceBase device)
        {
            var topologyManager = container.Resolve<ITopologyManager>();
            var window = container.Resolve<DeviceConfigurationWindow>();
            window.UpdateData(device, topologyManager.OnlineTopology,
                topologyManager.OfflineSnapshots.Where(s => s.Topology != null).SelectMany(s => s.Topology.DeviceCollection).OfType<Device>().ToList());
            window.ShowDialog();
        }

        private void ShowImRecords(IDevice device)
        {
            var window = new ImRecordsWindow(container.Resolve<ImRecordsViewModel>());
            window.UpdateData(device);
            window.ShowDialog();
        }

        private void ShowAdvancedReset(IDevice device)
        {
            var window = new AdvancedResetWindow(container.Resolve<AdvancedResetViewModel>());
            window.UpdateData(device);
            window.ShowDialog();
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
        /// A payload of true marks the report as one after a crash, which the user confirms first.
        /// </summary>
        private void SendBugreport(object payload)
        {
            container.Resolve<BugreportViewModel>().SendReport(payload is bool isCrash && isCrash);
        }
    }
}
