/*
 * Backs a toolbar that saves, loads and clears an IO check protocol and loads tags, turning each
 * button into a dialog and a published Prism event. Each command first counts its use in the
 * statistics manager, then queues its dialog on the dispatcher of the thread that built the view
 * model, so the command returns before the dialog opens. The event carries the chosen path only
 * when a path was selected. IsImportFromAmlVisible follows the data manager's Device and is
 * recomputed whenever the manager raises a Device change.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Prism.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.Gui.Common.Events.IOCheck;
using Dorroro.IoCheckerControls.Properties;
using ModulesInterop;
using Velteza.Common.Extensions;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Commands;
using Velteza.UI.Common.Services;
using Velteza.UI.Common.Services.Events;
using Velteza.Scanner.Domain.Utils;
using System.Windows;
using System.Windows.Threading;

namespace Dorroro.IoCheckerControls.ViewModels
{
    public class ProtocolToolbarViewModel : ViewModelBase
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IMessageBoxService messageBoxService;
        private readonly IDialogService dialogService;
        private readonly Dispatcher dispatcher;
        private readonly IIoCheckDataManager dataManager;
        private readonly IStatisticsManager statisticsManager;
        private bool isImportFromAmlVisible = false;

        public ProtocolToolbarViewModel(IEventAggregator eventAggregator, IMessageBoxService messageBoxService, IDialogService dialogService, IIoCheckDataManager dataManager, IStatisticsManager statisticsManager)
        {
            this.statisticsManager = statisticsManager;
            this.eventAggregator = eventAggregator;
            this.messageBoxService = messageBoxService;
            this.dialogService = dialogService;
            // Dispatcher.CurrentDispatcher belongs to the constructing thread, and every queued
            // dialog runs on that thread.
            this.dispatcher = Dispatcher.CurrentDispatcher;
            this.dataManager = dataManager;
            // A weak subscription, so the data manager does not keep this view model alive.
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(this.dataManager, "PropertyChanged", DataManager_PropertyChanged);
            // Sets the initial visibility from any device already present.
            UpdateImportFromAml();
        }

        private void DataManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Device")
            {
                UpdateImportFromAml();
            }
        }

        private void UpdateImportFromAml()
        {
            // With no device, the flag keeps its last value, which starts as false.
            if (dataManager.Device != null)
            {
                // Hidden when the device's order number matches any listed controller with
                // on-board IOs, as judged by CompareOrderNumbers.
                IsImportFromAmlVisible = !ExtraTreatment.ControllersWithOnBoardIOsOrderNumbers.Any(p => dataManager.Device.ImRecord.OrderID.CompareOrderNumbers(p));
            }
        }

        /// <summary>
        /// Each read creates a new command, and none of these commands passes a CanExecute
        /// delegate.
        /// </summary>
        public RelayCommand SaveProtocolCommand => new RelayCommand(_ => SaveProtocol());

        public RelayCommand LoadProtocolCommand => new RelayCommand(_ => LoadProtocol());

        public RelayCommand ClearProtocolCommand => new RelayCommand(_ => ClearProtocol());

        public RelayCommand LoadTagsCommand => new RelayCommand(_ => LoadTags());

        public bool IsImportFromAmlVisible
        {
            get { return this.isImportFromAmlVisible; }
            set
            {
                this.isImportFromAmlVisible = value;
                OnPropertyChanged("IsImportFromAmlVisible");
            }
        }

        private void SaveProtocol()
        {
            this.statisticsManager.IncrementStatisticsRecord("IoCheck_TestResults_ToolBar_SaveProtocol");
            // BeginInvoke queues the dialog and returns at once, so the statistics count is
            // recorded even if the dialog is cancelled.
            this.dispatcher.BeginInvoke(new Action(() =>
            {
                DialogResult result = dialogService.ShowSaveFileDialog("ProtocolDirectory", DialogType.IoCheck);
                if (result.PathSelected)
                {
                    eventAggregator.GetEvent<SaveProtocolEvent>().Publish(result.FullPath);
                }
            }));
        }

        private void LoadProtocol()
        {
            this.statisticsManager.IncrementStatisticsRecord("IoCheck_TestResults_ToolBar_LoadProtocol");
            this.dispatcher.BeginInvoke(new Action(() =>
            {
                DialogResult result = dialogService.ShowOpenFileDialog("ProtocolDirectory", DialogType.IoCheck, false, true);
                if (result.PathSelected)
                {
                    eventAggregator.GetEvent<LoadProtocolEvent>().Publish(result.FullPath);
                }
            }));
        }

        private void ClearProtocol()
        {
            this.statisticsManager.IncrementStatisticsRecord("IoCheck_TestResults_ToolBar_ResetProtocol");
            this.dispatcher.BeginInvoke(new Action(() =>
            {
                string messageTitle = Resources.Msg_IoCheckerControls_ViewModels_ProtocolToolbar_ClearProtocolTitle;
                string messageText = Resources.Msg_IoCheckerControls_ViewModels_ProtocolToolbar_ClearProtocolMsg;
                // Only a Yes answer publishes the clear event, and it carries false.
                if (messageBoxService.ShowQuestion(messageTitle, messageText) == MessageBoxResult.Yes)
                {
                    eventAggregator.GetEvent<ClearProtocolEvent>().Publish(false);
                }
            }));
        }

        private void LoadTags()
        {
            this.statisticsManager.IncrementStatisticsRecord("IoCheck_TestResults_ToolBar_LoadTags");
            this.dispatcher.BeginInvoke(new Action(() =>
            {
                DialogResult result = dialogService.ShowOpenFileDialog("AmlTagsDirectory", DialogType.Aml, false, true);
                if (result.PathSelected)
                {
                    eventAggregator.GetEvent<LoadTagsEvent>().Publish(result.FullPath);
                }
            }));
        }
    }
}
