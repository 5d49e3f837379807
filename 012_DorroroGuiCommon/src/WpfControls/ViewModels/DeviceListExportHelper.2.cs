/*
 * Turns rows of device property strings into one-column export records and writes them with a
 * FileHelpers engine after asking the user for a save path. DeviceExport joins each row into a
 * single string using the list separator of the global "SystemCulture". The engine uses the list
 * separator of the culture passed to the helper. A failed write shows a retry/cancel box, and the
 * answer travels back in an ExportToCsvException. That answer decides whether the same path is
 * written again or the save dialog is shown again.
 */
using FileHelpers;
using Dorroro.Gui.Common.Services;
using Velteza.Services.Options;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System;
using Dorroro.Gui.Common.Properties;

namespace Dorroro.Gui.Common.WpfControls.ViewModels
{
    /// <summary>
    /// Device Export File
    /// </summary>
    [DelimitedRecord("\t")]
    public class DeviceExport
    {
        public DeviceExport()
        {
        }

        /// <summary>
        /// Takes the culture from the global property "SystemCulture"; with en-US culture data, a
        /// row of "A" and "B" becomes the single string "A,B".
        /// </summary>
        public DeviceExport(IEnumerable<string> properties)
        {
            var culture = GlobalPropertiesService.Instance.Properties["SystemCulture"] as CultureInfo;
            Properties = string.Join(culture.TextInfo.ListSeparator, properties);
        }

        public string Properties { get; set; }
    }

    /// <summary>
    /// Device List Export Features
    /// </summary>
    public class DeviceListExportHelper<T>
    {
        private readonly DelimitedFileEngine engine;
        private readonly IDialogService dialogService;
        private readonly IMessageBoxService messageBoxService;
        private readonly Regex macRegex;

         public DeviceListExportHelper(CultureInfo culture, IDialogService dialogService, IMessageBoxService messageBoxService)
         {
            this.engine = new DelimitedFileEngine(typeof(T));
            this.engine.Options.Delimiter = culture.TextInfo.ListSeparator;
            // FileHelpers skips records that fail and carries on instead of throwing for them.
            this.engine.ErrorManager.ErrorMode = ErrorMode.IgnoreAndContinue;
            this.dialogService = dialogService;
            this.messageBoxService = messageBoxService;
            // Matches exactly twelve hexadecimal characters of either case, with nothing before or
            // after them.
            this.macRegex = new Regex("^[a-fA-F0-9]{12}$");
        }

        public void ExportData(IEnumerable<List<string>> data)
        {
            var exports = new List<DeviceExport>();

            foreach (var list in data)
            {
                var export = new DeviceExport(list);
                exports.Add(export);
            }

            this.ExportDataToFile(exports);
        }

        public void ExportDataToFile(List<DeviceExport> exports)
        {
            var result = this.dialogService.ShowSaveFileDialog("ExportDeviceListDirectory", DialogType.DeviceList);
      
            if (result.PathSelected)
            {
                this.ExportData(result.FullPath, exports);
            }
        }

        /// <summary>
        /// A Yes answer repeats the write to the same path by calling this method again, so each
        /// further failure nests one more call. Any other answer goes back to the save dialog,
        /// where the user can pick another path or cancel.
        /// </summary>
        private void ExportData(string fullPath, List<DeviceExport> exports)
        {
            try
            {
                this.ExportDataToFile(fullPath, exports);
            }
            catch (ExportToCsvException ex)
            {
                if (ex.Result == MessageBoxResult.Yes)
                {
                    this.ExportData(fullPath, exports);
                }
                else
                {
                    this.ExportDataToFile(exports);
                }
            }
        }

        /// <summary>
        /// Any exception from the engine is shown to the user with its message text, and the user's
        /// choice is rethrown inside ExportToCsvException for the caller above to act on.
        /// </summary>
        private void ExportDataToFile(string fullPath, List<DeviceExport> exports)
        {
            try
            {
                this.engine.WriteFile(fullPath, exports);
            }
            catch (Exception e)
            {
                 var caption = Resources.Msg_DorroroGuiCommon_WpfControls_ViewModels_DeviceListExportHelper_ErrorMsgTitle;
                 var message = string.Format(Resources.Msg_DorroroGuiCommon_WpfControls_ViewModels_DeviceListExportHelper_ErrorMsg, e.Message);
                 var result = this.messageBoxService.ShowRetryCancelError(caption, message);
                 throw new ExportToCsvException("Export Failed", result);
            }
        }
    }
}
