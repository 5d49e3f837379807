namespace Dorroro.Gui.Common.Dialogs.ViewModels
{
	using System;
	using System.Windows.Input;

	using Dorroro.Common.Interfaces;
	using Dorroro.Domain;
	using Dorroro.Gui.Common.Properties;

	using Velteza.Common.Interfaces;
	using Velteza.Common.ViewModels;
	using Velteza.Network.Communication.PacketCommunication.Builders;
	using Velteza.Network.Profinet.Utilities;
	using Velteza.Scanner.Common.Interfaces;
	using Velteza.Scanner.Processing.Parameters.Dcp;
	using Velteza.UI.Common.Commands;
	using Velteza.UI.Common.Services;

	/// <summary>
	/// View model of the advanced reset dialog.
	/// </summary>
	public class AdvancedResetViewModel : ViewModelBase
	{
		/// <summary>
		/// The reset command
		/// </summary>
		private ICommand resetCommand;

		/// <summary>
		/// The cancel command
		/// </summary>
		private ICommand cancelCommand;

		/// <summary>
		/// The is interface selected
		/// </summary>
		private bool isInterfaceSelected;

		/// <summary>
		/// The is device selected
		/// </summary>
		private bool isDeviceSelected;

		/// <summary>
		/// The device
		/// </summary>
		private IDevice device;

		/// <summary>
		/// The message box service
		/// </summary>
		private readonly IMessageBoxService messageBoxService;

		/// <summary>
		/// The network core manager
		/// </summary>
		private readonly INetworkCoreManager networkCoreManager;

		/// <summary>
		/// The reset application data
		/// </summary>
		private bool resetApplicationData;

		/// <summary>
		/// The reset communication parameter
		/// </summary>
		private bool resetCommunicationParameter;

		/// <summary>
		/// The reset engineering parameter
		/// </summary>
		private bool resetEngineeringParameter;

		/// <summary>
		/// The reset all
		/// </summary>
		private bool resetAll;

		/// <summary>
		/// The device reset all
		/// </summary>
		private bool deviceResetAll;

		/// <summary>
		/// The device reset and restore
		/// </summary>
		private bool deviceResetAndRestore;

		/// <summary>
		/// The reset result
		/// </summary>
		private short resetResult;

		/// <summary>
		/// Initializes a new instance of the <see cref="AdvancedResetViewModel" /> class.
		/// </summary>
		/// <param name="messageBoxService">The message box service.</param>
		/// <param name="networkCoreManager">The network core manager.</param>
		public AdvancedResetViewModel(IMessageBoxService messageBoxService, INetworkCoreManager networkCoreManager)
		{
			this.messageBoxService = messageBoxService;
			this.networkCoreManager = networkCoreManager;
			// Interface scope is preselected. This class never clears the interface and device
			// flags against each other, so both can be true at once.
			IsInterfaceSelected = true;
		}

		/// <summary>
		/// Occurs when [close window].
		/// </summary>
		public event EventHandler<EventArgs> CloseWindow;

		#region Commands

		/// <summary>
		/// Gets the reset command.
		/// </summary>
		/// <value>
		/// The reset command.
		/// </value>
		public ICommand ResetCommand
		{
			get
			{
				// The command is created on first access and reused afterwards, so bindings always
				// get the same instance.
				return resetCommand ?? (resetCommand = new RelayCommand(
												p =>
												{
													Reset();
												}));
			}
		}

		/// <summary>
		/// Gets the cancel command.
		/// </summary>
		/// <value>
		/// The cancel command.
		/// </value>
		public ICommand CancelCommand
		{
			get
			{
				return cancelCommand ?? (cancelCommand = new RelayCommand(
												p =>
												{
													OnCloseWindow();
												}));
			}
		}
		#endregion

		/// <summary>
		/// Gets or sets the device.
		/// </summary>
		/// <value>
		/// The device.
		/// </value>
		public IDevice Device
		{
			get
			{
				return device;
			}

			set
			{
				// Null is accepted here. Reset then sends nothing and only closes the window.
				device = value;
				OnPropertyChanged(nameof(Device));
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is interface selected.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is interface selected; otherwise, <c>false</c>.
		/// </value>
		public bool IsInterfaceSelected
		{
			get
			{
				return isInterfaceSelected;
			}

			set
			{
				isInterfaceSelected = value;
				OnPropertyChanged("IsInterfaceSelected");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is device selected.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is device selected; otherwise, <c>false</c>.
		/// </value>
		public bool IsDeviceSelected
		{
			get
			{
				return isDeviceSelected;
			}

			set
			{
				isDeviceSelected = value;
				OnPropertyChanged("IsDeviceSelected");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether [reset application data].
		/// </summary>
		/// <value>
		///   <c>true</c> if [reset application data]; otherwise, <c>false</c>.
		/// </value>
		public bool ResetApplicationData
		{
			get
			{
				return resetApplicationData;
			}

			set
			{
				resetApplicationData = value;
				OnPropertyChanged("ResetApplicationData");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether [reset communication parameter].
		/// </summary>
		/// <value>
		///   <c>true</c> if [reset communication parameter]; otherwise, <c>false</c>.
		/// </value>
		public bool ResetCommunicationParameter
		{
			get
			{
				return resetCommunicationParameter;
			}

			set
			{
				resetCommunicationParameter = value;
				OnPropertyChanged("ResetCommunicationParameter");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether [reset engineering parameter].
		/// </summary>
		/// <value>
		///   <c>true</c> if [reset engineering parameter]; otherwise, <c>false</c>.
		/// </value>
		public bool ResetEngineeringParameter
		{
			get
			{
				return resetEngineeringParameter;
			}

			set
			{
				resetEngineeringParameter = value;
				OnPropertyChanged("ResetEngineeringParameter");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether [reset all].
		/// </summary>
		/// <value>
		///   <c>true</c> if [reset all]; otherwise, <c>false</c>.
		/// </value>
		public bool ResetAll
		{
			get
			{
				return resetAll;
			}

			set
			{
				resetAll = value;
				OnPropertyChanged("ResetAll");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether [device reset all].
		/// </summary>
		/// <value>
		///   <c>true</c> if [device reset all]; otherwise, <c>false</c>.
		/// </value>
		public bool DeviceResetAll
		{
			get
			{
				return deviceResetAll;
			}

			set
			{
				deviceResetAll = value;
				OnPropertyChanged("DeviceResetAll");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether [device reset and restore].
		/// </summary>
		/// <value>
		///   <c>true</c> if [device reset and restore]; otherwise, <c>false</c>.
		/// </value>
		public bool DeviceResetAndRestore
		{
			get
			{
				return deviceResetAndRestore;
			}

			set
			{
				deviceResetAndRestore = value;
				OnPropertyChanged("DeviceResetAndRestore");
			}
		}

		/// <summary>
		/// Resets this instance.
		/// </summary>
		private void Reset()
		{
			// This is cleared on every run so a value from an earlier reset is never sent again.
			// If neither scope is selected, 0 is sent as the reset type.
			resetResult = 0;
			if (Device != null)
			{
				if (IsInterfaceSelected)
				{
					ResetInterface();
				}

				// This runs after ResetInterface and overwrites resetResult. When both scopes are
				// selected, only the device reset type is sent.
				if (IsDeviceSelected)
				{
					ResetDevice();
				}

				try
				{
					// resetResult is already the ResetType value shifted left by one. It is
					// reinterpreted as BuilderResetType without any further mapping.
					var request = new ResetToFactoryRequestParameters
									{
										ProfinetInterface = this.Device,
										ResetType = (BuilderResetType)resetResult,
										Priority = PacketPriority.High
									};
					networkCoreManager.ProcessingManager.ProcessRequest(request);
				
				}
				catch (ApplicationException ex)
				{
					// Only ApplicationException is handled. Any other exception escapes before
					// OnCloseWindow, so the window stays open.
					messageBoxService.ShowError(Resources.Msg_DorroroGuiCommon_AdvancedResetViewModel_ResetFailed, ex.Message);
				}
			}

			// The window closes after a successful request, after a reported ApplicationException,
			// or when there is no device.
			OnCloseWindow();
		}

		#region Private members

		/// <summary>
		/// Resets the interface.
		/// </summary>
		private void ResetInterface()
		{
			// Each later check overwrites the earlier ones, so a single type is chosen. The
			// priority is ResetAll, then engineering, then communication, then application data.
			// With no option checked, the type stays Undefined.
			ResetType resetType = ResetType.Undefined;
			if (ResetApplicationData)
			{
				resetType = ResetType.ItfApplicationData;
			}

			if (ResetCommunicationParameter)
			{
				resetType = ResetType.ItfCommunicationParameter;
			}

			if (ResetEngineeringParameter)
			{
				resetType = ResetType.ItfEngineeringParameter;
			}

			if (ResetAll)
			{
				resetType = ResetType.ItfAllStoredData;
			}

			// The enum value is moved up one bit. For example, a value of 3 becomes 6. The result
			// is stored in resetResult and is sent as the reset type.
			resetResult = (short)((short)resetType << 1);
		}

		/// <summary>
		/// Resets the device.
		/// </summary>
		private void ResetDevice()
		{
			resetResult = 0;
			ResetType resetType = ResetType.Undefined;
			// DeviceResetAndRestore is checked last and wins when both options are set. With
			// neither option set, the type stays Undefined.
			if (DeviceResetAll)
			{
				resetType = ResetType.DevAllStoredData;
			}

			if (DeviceResetAndRestore)
			{
				resetType = ResetType.DevResetAndRestore;
			}

			// The same one-bit shift as the interface path is applied, so both scopes produce the
			// sent value the same way.
			resetResult = (short)((short)resetType << 1);
		}

		#endregion

		#region Event Handling Methods

		/// <summary>
		/// Called when [close window].
		/// </summary>
		private void OnCloseWindow()
		{
			// The null-conditional call makes raising safe when no window is subscribed. This can
			// happen before Loaded or after Unloaded.
			CloseWindow?.Invoke(this, new EventArgs());
		}

		#endregion
	}
}
