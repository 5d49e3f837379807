/*
 * Turns toolbar button presses into Prism event-aggregator messages, and keeps the toolbar's
 * toggle and enable flags in step with events published elsewhere. The constructor stores its
 * three services and then calls Initialize, which builds the commands and subscribes the handlers.
 * Most actions add a usage counter through the statistics manager and then publish an event with
 * no payload. The set, reset and assign-names commands are gated by flags that change only when a
 * matching "possible" event arrives. Find state runs both ways: incoming search results set
 * IsFindChecked, the new value is passed on to navigation listeners, and the find command reads it
 * to choose what to publish.
 */
using Prism.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Gui.Common.Controls;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Events.Topology;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Commands;
using Velteza.UI.Common.Services;

namespace Dorroro.Gui.Modules.ConfigurationModule.ViewModels
{
    public class ConfigurationToolbarViewModel : ViewModelBase
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IDialogService dialogService;
        private readonly IStatisticsManager statisticsManager;

        private RelayCommand setConfigurationCommand;
        private RelayCommand resetConfigurationCommand;
        private RelayCommand showTopologyCommand;
        private RelayCommand importTopologyCommand;
        private RelayCommand quickFindCommand;
        private RelayCommand assignDeviceNamesCommand;

        /// <summary>
        /// Each setter below raises PropertyChanged every time it runs, even when the new value
        /// equals the old one.
        /// </summary>
        private bool isFindChecked;
        private bool isOnlineTopologyChecked;
        private bool isAssignDeviceNamesPossible;
        private bool isSetConfigurationPossible;
        private bool isResetConfigurationPossible;

        public ConfigurationToolbarViewModel(IEventAggregator eventAggregator, IDialogService dialogService, IStatisticsManager statisticsManager)
        {
            this.statisticsManager = statisticsManager;
            this.eventAggregator = eventAggregator;
            this.dialogService = dialogService;

            // This must run after the fields are assigned, because the subscriptions and command
            // lambdas in Initialize use eventAggregator.
            Initialize();
        }

        public RelayCommand ImportTopologyCommand
        {
            // This command is created lazily on first read, unlike the others built in Initialize.
            // It is given no can-execute predicate.
            get { return this.importTopologyCommand ?? (this.importTopologyCommand = new RelayCommand(p => this.Import())); }
        }

        public RelayCommand SetConfigurationCommand
        {
            get { return this.setConfigurationCommand; }
            set
            {
                this.setConfigurationCommand = value;
                OnPropertyChanged("SetConfigurationCommand");
            }
        }

        public RelayCommand ResetConfigurationCommand
        {
            get { return this.resetConfigurationCommand; }
            set
            {
                this.resetConfigurationCommand = value;
                OnPropertyChanged("ResetConfigurationCommand");
            }
        }

        public RelayCommand ShowTopologyCommand
        {
            get { return this.showTopologyCommand; }
            set
            {
                this.showTopologyCommand = value;
                OnPropertyChanged("ShowTopologyCommand");
            }
        }

        public RelayCommand QuickFindCommand
        {
            get { return this.quickFindCommand; }
            set
            {
                this.quickFindCommand = value;
                OnPropertyChanged("QuickFindCommand");
            }
        }

        public RelayCommand AssignDeviceNamesCommand
        {
            get { return this.assignDeviceNamesCommand; }
            set
            {
                this.assignDeviceNamesCommand = value;
                OnPropertyChanged("AssignDeviceNamesCommand");
            }
        }

        public bool IsFindChecked
        {
            get { return this.isFindChecked; }
            set
            {
                this.isFindChecked = value;
                OnPropertyChanged("IsFindChecked");
            }
        }

        public bool IsOnlineTopologyChecked
        {
            get { return this.isOnlineTopologyChecked; }
            set
            {
                this.isOnlineTopologyChecked = value;
                OnPropertyChanged("IsOnlineTopologyChecked");
            }
        }

        public bool IsAssignDeviceNamesPossible
        {
            get { return this.isAssignDeviceNamesPossible; }
            set
            {
                this.isAssignDeviceNamesPossible = value;
                OnPropertyChanged("IsAssignDeviceNamesPossible");
            }
        }

        public bool IsSetConfigurationPossible
        {
            get { return this.isSetConfigurationPossible; }
            set
            {
                this.isSetConfigurationPossible = value;
                OnPropertyChanged("IsSetConfigurationPossible");
            }
        }

        public bool IsResetConfigurationPossible
        {
            get { return this.isResetConfigurationPossible; }
            set
            {
                this.isResetConfigurationPossible = value;
                OnPropertyChanged("IsResetConfigurationPossible");
            }
        }

        private void Initialize()
        {
            // The can-execute lambdas read their flag each time the command is queried. A
            // command's enabled state follows whatever value the last matching event set, and the
            // flag starts as false.
            this.SetConfigurationCommand = new RelayCommand(p => this.SetConfiguration(), o => this.IsSetConfigurationPossible);
            this.ResetConfigurationCommand = new RelayCommand(p => this.ResetConfiguration(), o => this.IsResetConfigurationPossible);
            this.QuickFindCommand = new RelayCommand(p => this.FindDevices());
            this.ShowTopologyCommand = new RelayCommand(p => this.ShowOnlineTopology());
            this.AssignDeviceNamesCommand = new RelayCommand(p => this.AssignDeviceNames(), o => this.IsAssignDeviceNamesPossible);

            // With default Prism subscription options, the handlers run on the publishing thread
            // and are held by weak reference. FindDevices also publishes ShowSearchResultsEvent,
            // so this instance receives its own publication.
            this.eventAggregator.GetEvent<ShowSearchResultsEvent>().Subscribe(this.SetSearchState);
            this.eventAggregator.GetEvent<AssignDeviceNamesPossibleEvent>().Subscribe(this.SetIsAssignDeviceNamesPossible);
            this.eventAggregator.GetEvent<SetConfigurationPossibleEvent>().Subscribe(this.SetIsSetConfigurationPossible);
            this.eventAggregator.GetEvent<ResetConfigurationPossibleEvent>().Subscribe(this.SetIsResetConfigurationPossible);
        }

        private void Import()
        {
            // The counter is recorded before publishing. A press is therefore counted even if no
            // subscriber handles the event.
            this.statisticsManager.IncrementStatisticsRecord("NetworkAnalysis_Configuration_ToolBar_ImportTopo");
            this.eventAggregator.GetEvent<ShowImportTopologyDialogEvent>().Publish(null);
        }

        private void SetSearchState(ShowSearchResultsEventArgs args)
        {
            // Only a null check is made, so any non-null result set, even an empty one, marks the
            // search as active.
            this.IsFindChecked = args.SearchResults != null;
            // Passes the new find state to navigation listeners under a fixed button key, so
            // another toggle control can mirror it.
            this.eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(new ToggleButtonEventArgs("ConfigurationTopologyFind", this.IsFindChecked));
        }

        /// <summary>
        /// These three handlers copy the published flag unchanged. The matching command predicates
        /// then see the new value the next time they are queried.
        /// </summary>
        private void SetIsAssignDeviceNamesPossible(bool isPossible)
        {
            this.IsAssignDeviceNamesPossible = isPossible;
        }

        private void SetIsSetConfigurationPossible(bool isPossible)
        {
            this.IsSetConfigurationPossible = isPossible;
        }

        private void SetIsResetConfigurationPossible(bool isPossible)
        {
            this.IsResetConfigurationPossible = isPossible;
        }

        private void AssignDeviceNames()
        {
            // Counter keys are fixed strings per action. A changed key starts a separate
            // statistics record.
            this.statisticsManager.IncrementStatisticsRecord("NetworkAnalysis_Configuration_ToolBar_Match");
            this.eventAggregator.GetEvent<AssignDeviceNamesEvent>().Publish(null);
        }

        private void SetConfiguration()
        {
            this.statisticsManager.IncrementStatisticsRecord("NetworkAnalysis_Configuration_ToolBar_AssignName");
            this.eventAggregator.GetEvent<SetConfigurationEvent>().Publish(null);
        }

        private void ResetConfiguration()
        {
            this.statisticsManager.IncrementStatisticsRecord("NetworkAnalysis_Configuration_ToolBar_Remove");
            this.eventAggregator.GetEvent<ResetConfigurationEvent>().Publish(null);
        }

        /// <summary>
        /// The choice depends on IsFindChecked, which only SetSearchState changes.
        /// </summary>
        private void FindDevices()
        {
            if (this.IsFindChecked)
            {
                // A press while a search is shown republishes ShowSearchResultsEvent with
                // default-constructed args instead of opening the dialog. SetSearchState in this
                // class receives that publication and recomputes IsFindChecked from its
                // SearchResults.
                eventAggregator.GetEvent<ShowSearchResultsEvent>().Publish(new ShowSearchResultsEventArgs());
            }
            else
            {
                // With no active search, the dialog event is published instead. The checked state
                // changes only once results arrive back through ShowSearchResultsEvent.
                eventAggregator.GetEvent<ShowFindDialogEvent>().Publish(null);
            }
        }

        private void ShowOnlineTopology()
        {
            // The event carries no payload, so the toggle state exists only in
            // IsOnlineTopologyChecked. For example, two presses go from false to true and back to
            // false, and each press publishes the same event. Unlike the other actions, no
            // statistics counter is recorded here or in FindDevices.
            this.IsOnlineTopologyChecked = !this.IsOnlineTopologyChecked;
            eventAggregator.GetEvent<ShowOnlineConfiguredTopologyEvent>().Publish(null);
        }
    }
}
