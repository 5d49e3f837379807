using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Dorroro.Common.Events;
using Dorroro.Common.ExportManager;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.Gui.Common.Properties;
using Velteza.Common.Base;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Commands;
using Velteza.UI.Common.Services;

namespace Dorroro.Gui.Dialogs.ViewModels
{
    /// <summary>
    /// Backs the unified export dialog: the toolbar that opens it has put the topologies and the
    /// device list columns into the export data manager; the user picks the formats and writes a
    /// comment for each topology, then each chosen format is written to a file the user names.
    /// </summary>
    public class UnifiedExportViewModel : DialogViewModelBase
    {
        private readonly IUnifiedExportManager unifiedExportManager;
        private readonly IDialogService dialogService;
        private readonly IMessageBoxService messageBoxService;
        private ICommand exportCommand;
        private ICommand cancelCommand;

        public UnifiedExportViewModel(IExportDataManager exportDataManager, IUnifiedExportManager unifiedExportManager, IDialogService dialogService, IMessageBoxService messageBoxService)
        {
            this.DataManager = exportDataManager;
            this.unifiedExportManager = unifiedExportManager;
            this.dialogService = dialogService;
            this.messageBoxService = messageBoxService;
            this.Topologies = exportDataManager.ExportedTopologies.Where(t => t != null).Select(t => new ExportedTopology(t)).ToList();
        }

        /// <summary>
        /// The choices of the dialog: the formats and whether they hold the additional details.
        /// </summary>
        public IExportDataManager DataManager { get; }

        public IList<ExportedTopology> Topologies { get; }

        public ICommand ExportCommand => this.exportCommand ?? (this.exportCommand = new RelayCommand(p => this.Export()));

        public ICommand CancelCommand => this.cancelCommand ?? (this.cancelCommand = new RelayCommand(p => this.OnCloseWindow()));

        private void Export()
        {
            foreach (var topology in this.Topologies)
            {
                if (this.DataManager.IsExportTopologyToXmlEnabled && this.DataManager.ExportTopologyToXml)
                {
                    this.Export(topology, DialogType.TopologyDialog, this.unifiedExportManager.ExportTopologyToXml);
                }

                if (this.DataManager.ExportTopologyAsCsv)
                {
                    this.Export(topology, DialogType.TextExport, this.unifiedExportManager.ExportTopologyToCsv);
                }

                if (this.DataManager.IsExportTopologyToPdfEnabled && this.DataManager.ExportTopologyAsPdf)
                {
                    // The report is written once the print manager has drawn the topology, after
                    // the dialog has closed; its handler reports a failure then.
                    this.unifiedExportManager.PdfExportIsFinished += this.PdfExportIsFinished;
                    this.Export(topology, DialogType.SingleFileSelection, this.unifiedExportManager.ExportTopologyToPdf);
                }
            }

            // The module and component details of all topologies go to files of their own.
            if (this.DataManager.ExportTopologyAsCsv && this.DataManager.IncludeAdditionalDetailsToCsv)
            {
                this.DataManager.ExportModuleDetails();
                this.DataManager.ExportComponentDetails();
            }

            this.OnCloseWindow();
        }

        /// <summary>
        /// Asks for the file; a cancelled dialog skips this export, a failed one is shown.
        /// </summary>
        private void Export(ExportedTopology topology, DialogType dialogType, System.Func<ExportSettings, Result> export)
        {
            var file = this.dialogService.ShowSaveFileDialog("UnifiedExportDirectory", dialogType);
            if (!file.PathSelected)
            {
                // No report follows: a PDF export's finish handler is not kept.
                this.unifiedExportManager.PdfExportIsFinished -= this.PdfExportIsFinished;
                return;
            }

            var withDetails = this.DataManager.IncludeAdditionalDetailsToPdf;
            var settings = new ExportSettings
            {
                Topology = topology.Topology,
                Topologies = this.DataManager.ExportedTopologies,
                Path = file.FullPath,
                Comment = topology.Comment,
                DeviceListColumnStates = this.DataManager.ColumnStates,
                ExportAdditionalDetails = withDetails,
                ExportModuleDetails = withDetails,
                ExportComponentDetails = withDetails
            };
            var result = export(settings);
            if (result.IsFailure)
            {
                this.unifiedExportManager.PdfExportIsFinished -= this.PdfExportIsFinished;
                this.ShowFailure(result.ErrorMessage);
            }
        }

        private void PdfExportIsFinished(object sender, PdfReportArgs args)
        {
            this.unifiedExportManager.PdfExportIsFinished -= this.PdfExportIsFinished;
            if (!string.IsNullOrEmpty(args.ErrorMessage))
            {
                this.ShowFailure(args.ErrorMessage);
            }
        }

        private void ShowFailure(string error)
        {
            this.messageBoxService.ShowError(Resources.Msg_DorroroGuiCommon_WpfControls_ViewModels_DeviceListExportHelper_ErrorMsgTitle,
                string.Format(Resources.Msg_DorroroGuiCommon_WpfControls_ViewModels_DeviceListExportHelper_ErrorMsg, error));
        }

        /// <summary>
        /// One exported topology with the comment the report's cover page prints.
        /// </summary>
        public class ExportedTopology
        {
            public ExportedTopology(Topology topology)
            {
                this.Topology = topology;
            }

            public Topology Topology { get; }

            public string Name => this.Topology.Name;

            public string Comment { get; set; }
        }
    }
}
