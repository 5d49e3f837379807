/*
 * Backs the comparison toolbar with four lazily created commands. Import and print only publish
 * events, with import also recording a statistic. Configuration opens a modal window resolved from
 * the container and owned by the main window. Export fills the shared export data manager with the
 * two compared topologies and the device list's exportable columns, then publishes the event that
 * shows the export dialog. Export is gated on the comparison data manager holding both topologies.
 */
using System.Collections.Generic;
using System.Windows;
using Prism.Events;
using Prism.Ioc;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Static;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Events.Topology;
using Dorroro.Gui.Modules.ComparisonModule.DataManagement;
using Dorroro.Gui.Modules.ComparisonModule.Views;
using Dorroro.Domain;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Commands;
using Velteza.UI.Common.Interfaces;
using Velteza.UI.Common.Services;

namespace Dorroro.Gui.Modules.ComparisonModule.ViewModels
{
    public class ComparisonToolbarViewModel : ViewModelBase
    {
        #region Constructors

        private readonly IEventAggregator eventAggregator;
        private readonly IDialogService dialogService;
        private readonly IContainerProvider container;
        private RelayCommand printTopologyCommand;
        private RelayCommand configureComparisonCommand;
        private RelayCommand exportCommand;
        private RelayCommand importTopologyCommand;
        private readonly IComparisonDataManager comparisonDataManager;
        private readonly IExportDataManager exportDataManager;
        private readonly IStatisticsManager statisticsManager;
        private readonly IDataGridManager dataGridManager;


        public ComparisonToolbarViewModel(IEventAggregator eventAggregator, IDialogService dialogService, IContainerProvider container,
            IComparisonDataManager comparisonDataManager, IExportDataManager exportDataManager, IStatisticsManager statisticsManager, IDataGridManager dataGridManager)
        {
            this.statisticsManager = statisticsManager;
            this.dataGridManager = dataGridManager;
            this.eventAggregator = eventAggregator;
            this.dialogService = dialogService;
            this.container = container;
            this.comparisonDataManager = comparisonDataManager;
            this.exportDataManager = exportDataManager;
            this.statisticsManager = statisticsManager;
        }

        #endregion Constructors

        #region Commands

        public RelayCommand ImportTopologyCommand
        {
            get
            {
                importTopologyCommand = importTopologyCommand ?? new RelayCommand(p => Import());
                return importTopologyCommand;
            }
        }

        public RelayCommand PrintTopologyCommand
        {
            get
            {
                printTopologyCommand = printTopologyCommand ?? new RelayCommand(p => PrintTopology());
                return printTopologyCommand;
            }
        }

        public RelayCommand ExportCommand
        {
            get
            {
                // The second delegate gates execution on IsExportPossible.
                exportCommand = exportCommand ?? new RelayCommand(p => Export(), p => IsExportPossible());
                return exportCommand;
            }
        }

        public RelayCommand ConfigureComparisonCommand
        {
            get
            {
                configureComparisonCommand = configureComparisonCommand ?? new RelayCommand(p => ConfigureComparison());
                return configureComparisonCommand;
            }
        }

        #endregion Commands

        #region Methods

        /// <summary>
        /// True only with a complete pair; the file list clears both slots unless exactly two
        /// snapshots are selected.
        /// </summary>
        private bool IsExportPossible()
        {
            return
                comparisonDataManager.FirstTopology != null &&
                comparisonDataManager.SecondTopology != null;
        }


        private void PrintTopology()
        {
            // The payload is true; its meaning is up to the subscribers of PrintTopologyEvent.
            eventAggregator.GetEvent<PrintTopologyEvent>().Publish(true);
        }


        private void ConfigureComparison()
        {
            statisticsManager.IncrementStatisticsRecord("NetworkAnalysis_Comparison_ToolBar_SetCriteria");
            // Setting Owner keeps the dialog above the main window, and ShowDialog blocks until
            // the user closes it.
            var currentWindow = Application.Current.MainWindow;
            // Resolved from the container so the window's constructor dependencies are supplied.
            var comparisonConfigurationWindow = container.Resolve<ComparisonConfigurationWindow>();
            comparisonConfigurationWindow.Owner = currentWindow;
            comparisonConfigurationWindow.ShowDialog();
        }

        private void Import()
        {
            statisticsManager.IncrementStatisticsRecord("NetworkAnalysis_Comparison_ToolBar_ImportTopo");
            eventAggregator.GetEvent<ShowImportTopologyDialogEvent>().Publish(null);
        }

        private void Export()
        {
            statisticsManager.IncrementStatisticsRecord("NetworkAnalysis_Comparison_ToolBar_ExportTopo");
            // Checked again because Execute can run without CanExecute having been consulted.
            if (comparisonDataManager.FirstTopology != null && comparisonDataManager.SecondTopology != null)
            {
                // First topology then second, matching the order the comparison data manager holds
                // them in.
                exportDataManager.ExportedTopologies = new List<Topology>
                {
                    comparisonDataManager.FirstTopology.Topology,
                    comparisonDataManager.SecondTopology.Topology
                };
                // Column states come from the device list grid, not from a comparison-specific
                // grid.
                exportDataManager.ColumnStates = dataGridManager.GetExportableColumns(DataGridIds.DeviceList);
                // XML and PDF topology exports are switched off for exports started from this
                // toolbar.
                exportDataManager.IsExportTopologyToXmlEnabled = false;
                exportDataManager.IsExportTopologyToPdfEnabled = false;
                // The export settings are assigned before publishing so they are in place when the
                // dialog's handler runs.
                eventAggregator.GetEvent<ShowUnifiedExportDialogEvent>().Publish(null);
            }
        }
        #endregion Methods
    }
}
