namespace Dorroro.IoCheckerApplication.FAddressAssignment
{
    using System.ComponentModel;
    using System.Linq;
    using Dorroro.Common.Events;
    using Dorroro.Domain;
    using Dorroro.Gui.Common.Events;
    using Dorroro.IoCheckerApplication.Events;
    using ModulesInterop;
    using Prism.Events;

    /// <summary>
    /// Answers <c>ResetFAddressesEvent</c>: checks that the station can take an F-address
    /// assignment, runs an IO test with the fail-safe modules taken in and reports each step
    /// (preparing, processing, consistent or failed) as <c>FAddressMessageEvent</c>. The
    /// assignment is done once every fail-safe module reports a consistent F-address.
    /// </summary>
    public class FAddressAssignmentManager : IFAddressAssignmentManager
    {
        private readonly IIoCheckManager ioCheckManager;
        private readonly IIoCheckerStateManager stateManager;
        private readonly IEventAggregator eventAggregator;
        private IDevice device;

        public FAddressAssignmentManager(IIoCheckManager ioCheckManager, IIoCheckerStateManager stateManager, IEventAggregator eventAggregator)
        {
            this.ioCheckManager = ioCheckManager;
            this.stateManager = stateManager;
            this.eventAggregator = eventAggregator;
            this.eventAggregator.GetEvent<ResetFAddressesEvent>().Subscribe(this.ResetFAddresses);
        }

        public void ResetFAddresses(IDevice device)
        {
            // A station without fail-safe modules, one behind a router and one with modules of
            // unknown kind cannot take the assignment; nothing is started for them.
            if (!device.Modules.Any(p => p.IsFailSafe))
            {
                this.Publish(device.GetFailsafeModulesNotAvailableArgs());
                return;
            }

            if (!string.IsNullOrEmpty(device.RoutingGatewayName))
            {
                this.Publish(device.GetIsIpForwardedArgs());
                return;
            }

            if (device.Modules.Any(p => p.Category == Velteza.Gsdml.Domain.ModuleCategory.Unknown))
            {
                this.Publish(device.GetUnknownModulesArgs());
                return;
            }

            if (!this.ioCheckManager.CanInitializeIoCheck(device).IsSuccess)
            {
                this.Publish(device.GetFAddressesPreparationFailedArgs());
                return;
            }

            this.device = device;
            foreach (var module in device.Modules.Where(p => p.IsFailSafe))
            {
                module.IsFAddressConsistent = false;
                module.PropertyChanged -= this.ModulePropertyChanged;
                module.PropertyChanged += this.ModulePropertyChanged;
            }

            this.Publish(device.GetFAddressesPreparationArgs());
            this.ioCheckManager.SetIoCheckMode(true);
            this.stateManager.UseFailSafe = true;
            this.ioCheckManager.IoCheckEvent += this.IoCheckEvent;
            this.ioCheckManager.InitializeIoCheck(device, this.OnInitialized);
        }

        private void OnInitialized()
        {
            this.Publish(this.device.GetFAddressesProcessingArgs());
            this.ioCheckManager.StartIoCheck();
        }

        private void ModulePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.device != null && e.PropertyName == "IsFAddressConsistent"
                && this.device.Modules.Where(p => p.IsFailSafe).All(p => p.IsFAddressConsistent))
            {
                var device = this.device;
                this.Finish();
                this.Publish(device.GetFAddressesConsistantArgs());
            }
        }

        /// <summary>
        /// An error of the IO test ends the assignment; the message lists the modules whose
        /// F-address is still not consistent.
        /// </summary>
        private void IoCheckEvent(object sender, IoCheckEventArgs e)
        {
            if (this.device != null && e.Severity == EventSeverity.Error)
            {
                var device = this.device;
                this.Finish();
                this.Publish(device.GetFAddressesProcessingFailedArgs());
            }
        }

        private void Finish()
        {
            foreach (var module in this.device.Modules.Where(p => p.IsFailSafe))
            {
                module.PropertyChanged -= this.ModulePropertyChanged;
            }

            this.device = null;
            this.ioCheckManager.IoCheckEvent -= this.IoCheckEvent;
            this.ioCheckManager.StopIoCheck();
            this.ioCheckManager.DisposeIoCheck();
            this.ioCheckManager.SetIoCheckMode(false);
            this.stateManager.UseFailSafe = false;
        }

        private void Publish(IoCheckEventArgs args)
        {
            this.eventAggregator.GetEvent<FAddressMessageEvent>().Publish(args);
        }
    }
}
