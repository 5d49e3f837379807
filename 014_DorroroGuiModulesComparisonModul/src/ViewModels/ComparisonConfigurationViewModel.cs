/*
 * View model for the comparison settings dialog. It copies the shared configuration's criteria and
 * IP range into its own bindable properties at construction, so edits stay local until the user
 * applies them. Applying writes the three values back, publishes a topology comparison refresh
 * event and closes the dialog. The apply command is enabled only while the selected criteria
 * overlap a fixed bitmask.
 */
using System.Net;
using System.Windows.Input;
using Prism.Events;
using Dorroro.Domain.Enums;
using Dorroro.Gui.Common.Events.Topology;
using Dorroro.Gui.Modules.ComparisonModule.DataManagement;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Commands;
namespace Dorroro.Gui.Modules.ComparisonModule.ViewModels
{
	public class ComparisonConfigurationViewModel : DialogViewModelBase
	{
		private readonly IComparisonDataManager comparisonGuiManager;

		private readonly IEventAggregator eventAggregator;

		private RelayCommand setCommand;

		private RelayCommand closeCommand;

		private ComparisonCriteriaEnum criteria;

		private IPAddress devicesFromIpAddress;

		private IPAddress devicesToIpAddress;

		/// <summary>
		/// Fixed mask ANDed with Criteria in CanSet; it is set once in the constructor and never
		/// changed.
		/// </summary>
		private ComparisonCriteriaEnum canSetFlag;

		public RelayCommand SetCommand
		{
			get
			{
				// Created on first access and then cached, so bindings always get the same
				// command; CanSet is passed as its can-execute predicate.
				setCommand = setCommand ?? new RelayCommand((object p) => SetConfiguration(), (object p) => CanSet());
				return setCommand;
			}
		}

		public ICommand CloseCommand
		{
			get
			{
				closeCommand = closeCommand ?? new RelayCommand((object p) => OnCloseWindow());
				return closeCommand;
			}
		}

		public ComparisonCriteriaEnum Criteria
		{
			get
			{
				return criteria;
			}
			set
			{
				criteria = value;
				OnPropertyChanged("Criteria");
			}
		}

		public IPAddress DevicesFromIpAddress
		{
			get
			{
				return devicesFromIpAddress;
			}
			set
			{
				devicesFromIpAddress = value;
				OnPropertyChanged("DevicesFromIpAddress");
			}
		}

		public IPAddress DevicesToIpAddress
		{
			get
			{
				return devicesToIpAddress;
			}
			set
			{
				devicesToIpAddress = value;
				OnPropertyChanged("DevicesToIpAddress");
			}
		}

		public ComparisonConfigurationViewModel(IComparisonDataManager comparisonGuiManager, IEventAggregator eventAggregator)
		{
			this.eventAggregator = eventAggregator;
			this.comparisonGuiManager = comparisonGuiManager;
			canSetFlag = (ComparisonCriteriaEnum)63;
			Initialize();
		}

		/// <summary>
		/// Reads from the shared configuration without changing it, so cancelling the dialog leaves
		/// that configuration untouched.
		/// </summary>
		private void Initialize()
		{
			Criteria = comparisonGuiManager.ComparisonConfiguration.Criteria;
			DevicesFromIpAddress = comparisonGuiManager.ComparisonConfiguration.DevicesFromIpAddress;
			DevicesToIpAddress = comparisonGuiManager.ComparisonConfiguration.DevicesToIpAddress;
		}

		/// <summary>
		/// True when Criteria shares at least one bit with canSetFlag; for example, Criteria equal
		/// to zero always gives false.
		/// </summary>
		private bool CanSet()
		{
			return (uint)(Criteria & canSetFlag) != 0;
		}

		/// <summary>
		/// The values are written back before the event is published, so subscribers that react to
		/// the refresh read the new configuration.
		/// </summary>
		private void SetConfiguration()
		{
			comparisonGuiManager.ComparisonConfiguration.Criteria = Criteria;
			comparisonGuiManager.ComparisonConfiguration.DevicesFromIpAddress = DevicesFromIpAddress;
			comparisonGuiManager.ComparisonConfiguration.DevicesToIpAddress = DevicesToIpAddress;
			((PubSubEvent<object>)eventAggregator.GetEvent<RefreshTopologyComparisonEvent>()).Publish((object)null);
			OnCloseWindow();
		}
	}
}
