/*
 * Backs the toolbar shown above the online topology and turns its three commands into events or
 * export setup. Reading AR data records only publishes an event. Refresh records a statistic,
 * hides the AR domain and then publishes the refresh event. Export is enabled only while the
 * network scanner reports a finished scan. It fills the shared export manager with the online
 * topology and the exportable device list columns, turns on XML and PDF export, and then publishes
 * the event that opens the unified export dialog. This class keeps no state of its own; everything
 * lives in the injected managers.
 */
using System.Collections.Generic;
using Prism.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Static;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Events.DeviceList;
using Dorroro.Gui.Common.Events.Topology;
using Dorroro.Domain;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Commands;
using Velteza.UI.Common.Interfaces;
using Velteza.UI.Common.Localization;
using Velteza.UI.Common.Services;
using System.Windows;
using System.Windows.Input;
using static Dorroro.Gui.Modules.TopologyModule.Properties.Resources;
using Dorroro.Gui.Common;

namespace Dorroro.Gui.Modules.TopologyModule.ViewModels;
public class TopologyToolbarViewModel : ViewModelBase
{
    private readonly ITopologyManager topologyManager;
    private IStatisticsManager statisticsManager;
    private readonly IDataGridManager dataGridManager;
    private readonly IEventAggregator eventAggregator;
    private readonly IMessageBoxService messageBoxService;
    private readonly INetworkScannerManager scannerManager;
    private readonly IExportDataManager exportDataManager;

    #region Commands

    private RelayCommand readArDataRecordsCommand;
    private RelayCommand refreshCommand;
    private RelayCommand exportCommand;

    #endregion

    #region Constructors

    public TopologyToolbarViewModel(ITopologyManager topologyManager, IEventAggregator eventAggregator,
        IMessageBoxService messageBoxService, INetworkScannerManager scannerManager, IExportDataManager exportDataManager, IStatisticsManager statisticsManager, IDataGridManager dataGridManager)
    {
        this.topologyManager = topologyManager;
        this.messageBoxService = messageBoxService;
        this.topologyManager = topologyManager;
        this.eventAggregator = eventAggregator;
        this.scannerManager = scannerManager;
        this.exportDataManager = exportDataManager;
        this.statisticsManager = statisticsManager;
        this.dataGridManager = dataGridManager;
    }
    #endregion

    #region Commands

    public ICommand ReadArDataRecordsCommand
    {
        get
        {
            readArDataRecordsCommand = readArDataRecordsCommand ?? new RelayCommand(p => ReadArDataRecords());
            return readArDataRecordsCommand;
        }
    }

    public ICommand RefreshCommand
    {
        get
        {
            refreshCommand = refreshCommand ?? new RelayCommand(p => Refresh());
            return refreshCommand;
        }
    }

    public ICommand ExportCommand
    {
        get
        {
            // The second lambda is the CanExecute predicate, which ties the export button's
            // enabled state to IsTopologyReady.
            exportCommand = exportCommand ?? new RelayCommand(p => this.ExportTopology(), s => CanExportTopology());
            return exportCommand;
        }
    }

    #endregion

    #region Methods

    private bool CanExportTopology()
    {
        return IsTopologyReady;
    }

    /// <summary>
    /// Read live from the scanner manager on every access and never cached, so it always reflects
    /// the current scan state.
    /// </summary>
    public bool IsTopologyReady
    {
        get
        {
            return this.scannerManager.IsScanFinished;
        }
    }

    private bool IsScanFinished()
    {
        return this.IsTopologyReady;
    }

    private void ReadArDataRecords()
    {
        // The payload is null; only the event itself is passed on.
        this.eventAggregator.GetEvent<ReadArDataRecordsEvent>().Publish(null);
    }

    private void Refresh()
    {
        statisticsManager.IncrementStatisticsRecord("NetworkAnalysis_Online_ToolBar_Refresh");

        // Hiding the AR domain is published before the refresh, so any subscriber delivered on the
        // publisher's thread handles the hide first.
        this.eventAggregator.GetEvent<HideArDomainEvent>().Publish();

        this.eventAggregator.GetEvent<RefreshEvent>().Publish(true);
    }

    private void ExportTopology()
    {
        statisticsManager.IncrementStatisticsRecord("NetworkAnalysis_Online_ToolBar_ExportTopo");
        // The statistic is counted even when the scan is unfinished. Readiness is checked again
        // because Execute can be called without asking CanExecute first; in that case nothing else
        // happens.
        if (IsTopologyReady)
        {
            // The export list always holds exactly one topology, the current online one, and it
            // replaces whatever list the manager held before.
            exportDataManager.ExportedTopologies = new List<Topology>() { this.topologyManager.OnlineTopology };
            // Columns are taken from the device list grid's exportable set at the moment of
            // export.
            exportDataManager.ColumnStates = dataGridManager.GetExportableColumns(DataGridIds.DeviceList);
            exportDataManager.IsExportTopologyToXmlEnabled = true;
            exportDataManager.IsExportTopologyToPdfEnabled = true;
            // All export settings must be written before this publish, because the event carries
            // only null and the settings exist only on the shared export manager.
            this.eventAggregator.GetEvent<ShowUnifiedExportDialogEvent>().Publish(null);
        }
    }

    #endregion
}
