namespace Dorroro.Gui.Common.Dialogs.ViewModels
{
    using System;
    using System.Windows.Input;

    using Dorroro.Domain;
    using Dorroro.Gui.Common.Services;

    using Velteza.UI.Common.Commands;
    using Velteza.UI.Common.ViewModels;

    /// <summary>
    /// ViewModel for the advaced reset dialog.
    /// </summary>
    public class AdvancedResetViewModel : ViewModelBase
    {
        /// <summary>
        /// The reset command.
        /// </summary>
        private ICommand resetCommand;

        /// <summary>
        /// The cancel command.
        /// </summary>
        private ICommand cancelCommand;

        /// <summary>
        /// Determines if interface radio button is selected.
        /// </summary>
        private bool isInterfaceSelected;

        /// <summary>
        /// Determines if device radio button is selected.
        /// </summary>
        private bool isDeviceSelected;

        /// <summary>
        /// The device to be reset.
        /// </summary>
        private IDevice device;

        /// <summary>
        /// The message box service.
        /// </summary>
        private readonly IMessageBoxService messageBoxService;

        /// <summary>
        /// The reset == ResetType.ItfApplicationData.
        /// </summary>
        private bool resetApplicationData;

        /// <summary>
        /// The reset == ResetType.ItfCommunicationParameter.
        /// </summary>
        private bool resetCommunicationParameter;

        /// <summary>
        /// The reset == ResetType.ItfEngineeringParameter.
        /// </summary>
        private bool resetEngineeringParameter;

        /// <summary>
        /// The reset == ResetType.ItfAllStoredData.
        /// </summary>
        private bool resetAll;

        /// <summary>
        /// The reset == ResetType.DevAllStoredData.
        /// </summary>
        private bool deviceResetAll;

        /// <summary>
        /// The reset == ResetType.DevResetAndRestore.
        /// </summary>
        private bool deviceResetAndRestore;

        /// <summary>
        /// The reset result.
        /// </summary>
        private short resetResult;

        /// <summary>
        /// Initializes a new instance of the <see cref="AdvancedResetViewModel"/> class.
        /// </summary>
        /// <param name="messageBoxService">The message box service.</param>
        public AdvancedResetViewModel(IMessageBoxService messageBoxService)
        {
            this.messageBoxService = messageBoxService;
            // The interface option starts selected, so a dialog confirmed without any choice still
            // takes the interface branch in Reset.
            this.IsInterfaceSelected = true;
        }

        /// <summary>
        /// Defines the event of CloseWindow
        /// </summary>
        public event EventHandler<EventArgs> CloseWindow;

        /// <summary>
        /// Gets the reset command.
        /// </summary>
        public ICommand ResetCommand => this.resetCommand ?? (this.resetCommand = new RelayCommand(p => this.Reset()));

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        public ICommand CancelCommand => this.cancelCommand ?? (this.cancelCommand = new RelayCommand(p => this.OnCloseWindow()));

        /// <summary>
        /// Gets or sets the device.
        /// </summary>
        public IDevice Device
        {
            get => this.device;

            set
            {
                this.device = value;
                // Bindings refresh only if this name string matches the property name exactly. The
                // same holds for every setter below.
                this.OnPropertyChanged("Device");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether interface is selected.
        /// </summary>
        public bool IsInterfaceSelected
        {
            get => this.isInterfaceSelected;

            set
            {
                this.isInterfaceSelected = value;
                this.OnPropertyChanged("IsInterfaceSelected");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether device is selected.
        /// </summary>
        public bool IsDeviceSelected
        {
            get => this.isDeviceSelected;

            set
            {
                this.isDeviceSelected = value;
                this.OnPropertyChanged("IsDeviceSelected");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether interface ResetApplicationData is selected.
        /// </summary>
        public bool ResetApplicationData
        {
            get => this.resetApplicationData;

            set
            {
                this.resetApplicationData = value;
                this.OnPropertyChanged("ResetApplicationData");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether interface ResetCommunicationParameter is selected.
        /// </summary>
        public bool ResetCommunicationParameter
        {
            get => this.resetCommunicationParameter;

            set
            {
                this.resetCommunicationParameter = value;
                this.OnPropertyChanged("ResetCommunicationParameter");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether interface ResetEngineeringParameter is selected.
        /// </summary>
        public bool ResetEngineeringParameter
        {
            get => this.resetEngineeringParameter;

            set
            {
                this.resetEngineeringParameter = value;
                this.OnPropertyChanged("ResetEngineeringParameter");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether interface ResetAll is selected.
        /// </summary>
        public bool ResetAll
        {
            get => this.resetAll;

            set
            {
                this.resetAll = value;
                this.OnPropertyChanged("ResetAll");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether device ResetAll is selected.
        /// </summary>
        public bool DeviceResetAll
        {
            get => this.deviceResetAll;

            set
            {
                this.deviceResetAll = value;
                this.OnPropertyChanged("DeviceResetAll");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether device DeviceResetAndRestore is selected.
        /// </summary>
        public bool DeviceResetAndRestore
        {
            get => this.deviceResetAndRestore;

            set
            {
                this.deviceResetAndRestore = value;
                this.OnPropertyChanged("DeviceResetAndRestore");
            }
        }

        /// <summary>
        /// Resets the selected device.
        /// </summary>
        private void Reset()
        {
            // Cleared on every call so a value from an earlier reset never carries over. If
            // neither radio option is selected, 0 is what gets sent.
            this.resetResult = 0;

            // With no device nothing is sent, but the window still closes below.
            if (this.Device != null)
            {
                // Reset Interface
                if (this.IsInterfaceSelected)
                {
                    this.ResetInterface();
                }

                // Reset Device
                if (this.IsDeviceSelected)
                {
                    // This runs after the interface branch, and ResetDevice starts by clearing
                    // resetResult. So when both flags are true, only the device value is sent.
                    this.ResetDevice();
                }

                // Only ApplicationException is turned into an error message. Any other exception
                // leaves Reset here, before the window is closed.
                try
                {
                    // Send reset command to the given device
                    this.Device.ResetToFactory(this.resetResult);
                }
                catch (ApplicationException ex)
                { 
                    this.messageBoxService.ShowError(Properties.Resources.Msg_DorroroGuiCommon_AdvancedResetViewModel_ResetFailed, ex.Message);
                }
            }

            // Reached after success, after a shown error and when Device is null, so the dialog
            // closes on all of these paths.
            this.OnCloseWindow();
        }

        /// <summary>
        /// Resets the interface.
        /// </summary>
        private void ResetInterface()
        {
            var type = ResetType.Undefined;

            // The checks are not exclusive and each overwrites type. If several flags are true the
            // last one wins: ResetAll, then EngineeringParameter, then CommunicationParameter,
            // then ApplicationData. If none is true, Undefined is encoded.
            if (this.ResetApplicationData)
            {
                type = ResetType.ItfApplicationData;
            }

            if (this.ResetCommunicationParameter)
            {
                type = ResetType.ItfCommunicationParameter;
            }

            if (this.ResetEngineeringParameter)
            {
                type = ResetType.ItfEngineeringParameter;
            }

            if (this.ResetAll)
            {
                type = ResetType.ItfAllStoredData;
            }

            // The enum value is shifted left by one bit, so the lowest bit is always 0. An enum
            // value of 3 gives 6.
            this.resetResult = (short)((short)type << 1);
        }

        /// <summary>
        /// Resets the device.
        /// </summary>
        private void ResetDevice()
        {
            // Discards any value already written by ResetInterface in the same Reset call.
            this.resetResult = 0;
            var type = ResetType.Undefined;

            if (this.DeviceResetAll)
            {
                type = ResetType.DevAllStoredData;
            }

            // Checked after DeviceResetAll, so DeviceResetAndRestore wins when both are true.
            if (this.DeviceResetAndRestore)
            {
                type = ResetType.DevResetAndRestore;
            }

            // Same encoding as the interface branch: the enum value shifted left by one bit.
            this.resetResult = (short)((short)type << 1);
        }

        /// <summary>
        /// Called when [close window].
        /// </summary>
        private void OnCloseWindow()
        {
            if (this.CloseWindow != null)
            {
                // With no subscriber nothing happens, so the dialog closes only when its view has
                // attached a handler.
                this.CloseWindow(this, new EventArgs());
            }
        }
    }
}
