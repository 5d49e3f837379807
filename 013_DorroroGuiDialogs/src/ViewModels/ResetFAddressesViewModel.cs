/*
 * Drives a dialog that resets the F-addresses of the selected device and shows the progress.
 * ResetFAddresses sets the preparing state and publishes ResetFAddressesEvent with SelectedDevice
 * through the event aggregator. Progress comes back as FAddressMessageEvent, which the constructor
 * subscribes to. ProcessMessage runs each event through the message processor and copies the
 * result into bound status flags and text. SelectedDevice has to be set before the reset or
 * configure commands run. Closing unsubscribes and raises CloseWindow, and the GSDML command
 * closes the dialog before navigating to the settings GSDML manager.
 */
using System.Windows.Input;
using Prism.Events;
using Dorroro.Common.Events;
using Dorroro.Domain;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Events.Topology;
using Dorroro.Gui.Dialogs.Messages.Domain;
using Dorroro.Gui.Dialogs.Messages.Factory;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Commands;
using Prism.Regions;
using Dorroro.Gui.Common.Regions;

namespace Dorroro.Gui.Dialogs.ViewModels
{
    public class ResetFAddressesViewModel : DialogViewModelBase
    {
        private ICommand closeCommand;
        private ICommand resetFAddressesCommand;
        private IIoTestMessageProcessor messageProcessor;
        private IEventAggregator eventAggregator;
        private IRegionManager regionManager;
        private string message;
        private bool isProcessing;
        private bool isPreparing;
        private bool isSuccessful;
        private bool isFailed;
        private bool isPreparingOrProcessing;
        private bool showConfiguration;

        public ResetFAddressesViewModel(IEventAggregator eventAggregator, IRegionManager regionManager)
        {
            this.messageProcessor = new IoTestMessageProcessorFactory().Create();
            
            this.eventAggregator = eventAggregator;
            this.regionManager = regionManager;
            // The subscription stays until OnClose removes it, so every way of closing the dialog
            // should pass through OnClose.
            this.eventAggregator.GetEvent<FAddressMessageEvent>().Subscribe(this.ProcessMessage);
        }

        /// <summary>
        /// Each flag of the handled message is copied to a bound property, and each copy raises its
        /// own change notification. IsPreparingOrProcessing is derived here: IsPreparing true with
        /// IsProcessing false gives true, and both false gives false.
        /// </summary>
        private void ProcessMessage(IoCheckEventArgs args)
        {
            var message = this.messageProcessor.Handle(args);
            
            this.Message = message.Message;

            this.IsPreparingOrProcessing = message.IsProcessing || message.IsPreparing;

            this.IsProcessing = message.IsProcessing;

            this.IsPreparing = message.IsPreparing;

            this.IsSuccessful = message.IsSuccessful;

            this.IsFailed = message.IsFailed;

            this.ShowConfiguration = message.ShowConfiguration;

            this.ShowGsdml = message.ShowGsdml;
        }

        /// <summary>
        /// Each command is created on first read and cached in its field, so bindings keep getting
        /// the same instance.
        /// </summary>
        public ICommand ResetFAddressesCommand =>
            this.resetFAddressesCommand ??
            (this.resetFAddressesCommand = new RelayCommand(p => this.ResetFAddresses()));

        public ICommand ConfigureDeviceCommand =>
            this.configureDeviceCommand ??
            (this.configureDeviceCommand = new RelayCommand(p => this.ShowConfigurationDialog()));

        public ICommand GoToGsdmlCommand =>
            this.goToGsdmlCommand ??
            (this.goToGsdmlCommand = new RelayCommand(p => this.ShowGsdmlDialog()));

        /// <summary>
        /// Sets the flags to the preparing state before publishing, so the view shows progress
        /// until the first FAddressMessageEvent replaces them. IsPreparingOrProcessing is not set
        /// here and keeps the value from the last message. SelectedDevice is published as it is,
        /// even if null.
        /// </summary>
        private void ResetFAddresses()
        {
            this.IsPreparing = true;
            this.IsProcessing = false;
            this.IsSuccessful = false;
            this.IsFailed = false;
            this.eventAggregator.GetEvent<ResetFAddressesEvent>().Publish(this.SelectedDevice);
        }

        #region commands

        public ICommand CloseCommand =>
            this.closeCommand ?? (this.closeCommand = new RelayCommand(p => this.OnClose()));

        /// <summary>
        /// Unsubscribes before closing so that later progress messages no longer reach this view
        /// model; the hosting window closes itself on CloseWindow.
        /// </summary>
        private void OnClose()
        {
            this.eventAggregator.GetEvent<FAddressMessageEvent>().Unsubscribe(this.ProcessMessage);
            this.OnCloseWindow();
        }

        #endregion

        /// <summary>
        /// Each of these setters raises PropertyChanged on every assignment, even when the value
        /// does not change.
        /// </summary>
        public bool IsPreparingOrProcessing
        {
            get => this.isPreparingOrProcessing;
            set
            {
                this.isPreparingOrProcessing = value;
                this.OnPropertyChanged(nameof(this.IsPreparingOrProcessing));
            }
        }
        
        public bool ShowConfiguration
        {
            get => this.showConfiguration;
            set
            {
                this.showConfiguration = value;
                this.OnPropertyChanged(nameof(this.ShowConfiguration));
            }
        }

        public bool ShowGsdml
        {
            get => this.showGsdml;
            set
            {
                this.showGsdml = value;
                this.OnPropertyChanged(nameof(this.ShowGsdml));
            }
        }

        public bool IsProcessing
        {
            get => this.isProcessing;
            set
            {
                this.isProcessing = value;
                this.OnPropertyChanged(nameof(this.IsProcessing));
            }
        }

        public bool IsPreparing
        {
            get => this.isPreparing;
            set
            {
                this.isPreparing = value;
                this.OnPropertyChanged(nameof(this.IsPreparing));
            }
        }

        public bool IsSuccessful
        {
            get => this.isSuccessful;
            set
            {
                this.isSuccessful = value;
                this.OnPropertyChanged(nameof(this.IsSuccessful));
            }
        }

        public bool IsFailed
        {
            get => this.isFailed;
            set
            {
                this.isFailed = value;
                this.OnPropertyChanged(nameof(this.IsFailed));
            }
        }

        public string Message
        {
            get => this.message;
            set
            {
                this.message = value;
                this.OnPropertyChanged(nameof(this.Message));
            }
        }

        /// <summary>
        /// Assigned by the dialog window through UpdateData; the internal setter limits assignment
        /// to this assembly.
        /// </summary>
        public IDevice SelectedDevice { get; internal set; }
        private ICommand configureDeviceCommand;
        private bool showGsdml;
        private ICommand goToGsdmlCommand;

        /// <summary>
        /// Closes the dialog, then switches the top toolbar to the settings bar and the workspace
        /// to the settings view. The GSDML manager section is requested in the callback of the
        /// workspace navigation, so it follows that navigation.
        /// </summary>
        private void ShowGsdmlDialog()
        {
            OnClose();
            this.regionManager.RequestNavigate(MainWindowRegions.TopToolbarRegion, "SettingsNavigationBarView");
            this.regionManager.RequestNavigate("WorkspaceRegion", "SettingsWorkspaceView", p => ShowGsdmlManager());
        }

        private void ShowGsdmlManager()
        {
            this.regionManager.RequestNavigate("SettingsSectionRegion", "SettingsGsdmlManagerSectionView");
        }

        /// <summary>
        /// The explicit cast throws InvalidCastException for a device that is not an
        /// IPnInterfaceBase; a null device passes through as null.
        /// </summary>
        private void ShowConfigurationDialog()
        {
            this.eventAggregator.GetEvent<ConfigureDeviceEvent>().Publish((IPnInterfaceBase)SelectedDevice);
        }
    }
}
