/*
 * Backs the events toolbar's two commands: saving asks for a file path and publishes it as an
 * ExportEventsEvent, which IoCheckDeviceInfoViewModel handles by exporting its event view, and
 * clearing asks for confirmation before emptying the event logger. Each action records a usage
 * statistic first, whether or not the user goes on.
 */
using Prism.Events;
using Dorroro.Common.Interfaces;
using Dorroro.EventLogging;
using Dorroro.Gui.Common.Events.IOCheck;
using Dorroro.IoCheckerControls.Properties;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Commands;
using Velteza.UI.Common.Services;
using System.Windows;

namespace Dorroro.IoCheckerControls.ViewModels
{
    /// <summary>
    /// Contains items which can be bound to the toolbar controls for the Events panel
    /// </summary>
    public class EventsToolbarViewModel : ViewModelBase
    {
        #region Fields

        readonly IMessageBoxService messageBoxService;
        readonly IEventLogger eventLogger;
        readonly IDialogService dialogService;
        readonly IEventAggregator eventAggregator;
        readonly IStatisticsManager statisticsManager;
        RelayCommand saveEventsCommand;
        RelayCommand clearEventsCommand;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the EventsToolbarViewModel class.
        /// </summary>
        public EventsToolbarViewModel(IMessageBoxService messageBoxService, IEventLogger eventLogger, IDialogService dialogService, IEventAggregator eventAggregator, IStatisticsManager statisticsManager)
        {
            this.statisticsManager = statisticsManager;
            this.messageBoxService = messageBoxService;
            this.eventLogger = eventLogger;
            this.dialogService = dialogService;
            this.eventAggregator = eventAggregator;
            Initialize();
        }

        #endregion

        #region Bindable Properties

        /// <summary>
        /// Gets or sets the save events command.
        /// </summary>
        public RelayCommand SaveEventsCommand
        {
            get
            {
                return saveEventsCommand;
            }
            set
            {
                saveEventsCommand = value;
                OnPropertyChanged("SaveEventsCommand");
            }
        }

        /// <summary>
        /// Gets or sets the clear events command.
        /// </summary>
        public RelayCommand ClearEventsCommand
        {
            get
            {
                return clearEventsCommand;
            }
            set
            {
                clearEventsCommand = value;
                OnPropertyChanged("ClearEventsCommand");
            }
        }
        #endregion

        #region Methods
        void Initialize()
        {
            // Both commands ignore their parameter and call straight into the private actions
            // below.
            SaveEventsCommand = new RelayCommand(p =>
            {
                SaveEvents();
            });
            ClearEventsCommand = new RelayCommand(p =>
            {
                ClearEvents();
            });
        }

        void SaveEvents()
        {
            // Counted before the dialog, so a cancelled save still increments the statistic.
            statisticsManager.IncrementStatisticsRecord("IoCheck_IoEventLog_ToolBar_SaveLog");
            var result = dialogService.ShowSaveFileDialog("LogEventsDirectory", DialogType.InitialDir);
            // Nothing is published when the dialog is cancelled; writing the file and reporting
            // errors happen in the subscriber.
            if (result.PathSelected)
            {
                eventAggregator.GetEvent<ExportEventsEvent>().Publish(result.FullPath);
            }
        }

        void ClearEvents()
        {
            // Counted before the question, so answering No still increments the statistic.
            statisticsManager.IncrementStatisticsRecord("IoCheck_IoEventLog_ToolBar_ResetLog");
            var title = Resources.Msg_IoCheckerControls_ViewModels_EventsToolbar_ClearEvemtsTitle;
            var message = Resources.Msg_IoCheckerControls_ViewModels_EventsToolbar_ClearEvemtsMsg;
            var result = messageBoxService.ShowQuestion(title, message);
            // Any answer other than Yes leaves the log untouched.
            if (result == MessageBoxResult.Yes)
            {
                eventLogger.ClearEvents();
            }
        }
        #endregion
    }
}
