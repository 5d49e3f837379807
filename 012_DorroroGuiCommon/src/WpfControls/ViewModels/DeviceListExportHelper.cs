/*
 * Writes device list rows to a delimited text file that the user picks in a save dialog. Each row
 * of strings becomes one DeviceExport record. The record's single Properties value joins the
 * strings with the system culture's list separator, and a FileHelpers engine writes the records
 * using the list separator of the culture given to the helper. If writing fails, the user sees a
 * retry/cancel error; the answer travels back in an ExportToCsvException, and the helper then
 * either writes to the same path again or reopens the save dialog. This repeats until a write
 * succeeds or the dialog is closed without a path.
 */
using FileHelpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using Dorroro.Gui.Common.Properties;
using Velteza.UI.Common.Services;
using Velteza.UI.Common.Services.Events;
using Velteza.Services.Options;

namespace Dorroro.Gui.Common.WpfControls.ViewModels
{
    /// <summary>
    /// The record has only the Properties field, so this delimiter separates nothing inside a
    /// record; the helper also sets the engine's delimiter from the culture.
    /// </summary>
    [DelimitedRecord("\t")]
    public class DeviceExport
    {
        public DeviceExport()
        {
        }

        public DeviceExport(IEnumerable<string> properties)
        {
            // Reads the culture stored globally under "SystemCulture". With a list separator of
            // ";", the row ["a","b","c"] becomes "a;b;c".
            var culture = GlobalPropertiesService.Instance.Properties["SystemCulture"] as CultureInfo;

            this.Properties = string.Join(culture.TextInfo.ListSeparator, properties);
        }

        public string Properties { get; set; }
    }

    public class DeviceListExportHelper<T>
    {
        private readonly DelimitedFileEngine engine;
        private readonly IDialogService dialogService;
        private readonly IMessageBoxService messageBoxService;
        private readonly Regex macRegex;

        public DeviceListExportHelper(CultureInfo culture, IDialogService dialogService, IMessageBoxService messageBoxService)
        {
            this.engine = new DelimitedFileEngine(typeof(T), Encoding.UTF8);
            this.engine.Options.Delimiter = culture.TextInfo.ListSeparator;
            // Tells FileHelpers to save record errors in its ErrorManager and carry on, rather
            // than stop at the first bad record.
            this.engine.ErrorManager.ErrorMode = ErrorMode.SaveAndContinue;

            this.dialogService = dialogService;
            this.messageBoxService = messageBoxService;
            this.macRegex = new Regex("^[a-fA-F0-9]{12}$");
        }

        public void ExportData(IEnumerable<List<string>> data)
        {
            IList<DeviceExport> exports = new List<DeviceExport>();

            foreach (var item in data)
            {
                DeviceExport export = new DeviceExport(item);
                exports.Add(export);
            }

            this.ExportDataToFile(exports);
        }

        public void ExportDataToFile(IList<DeviceExport> exports)
        {
            // The "ExportDeviceListDirectory" key is passed along with the dialog request. If no
            // path is chosen, nothing is written and no message appears.
            DialogResult result = this.dialogService.ShowSaveFileDialog("ExportDeviceListDirectory", DialogType.TextExport);

            if (result.PathSelected)
            {
                this.ExportData(result.FullPath, exports);
            }
        }

        private void ExportData(string fullPath, IList<DeviceExport> exports)
        {
            try
            {
                this.ExportDataToFile(fullPath, exports);
            }
            catch (ExportToCsvException ex)
            {
                // A Yes result retries the same path, which can raise this exception again and
                // loop through another prompt. Any other result returns to the save dialog so the
                // user can choose a different file or give up.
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

        private void ExportDataToFile(string fullPath, IList<DeviceExport> exports)
        {
            try
            {
                this.engine.WriteFile(fullPath, exports);
            }
            catch (Exception ex)
            {
                string caption = Resources.Msg_DorroroGuiCommon_WpfControls_ViewModels_DeviceListExportHelper_ErrorMsgTitle;
                string message = string.Format(Resources.Msg_DorroroGuiCommon_WpfControls_ViewModels_DeviceListExportHelper_ErrorMsg, ex.Message);
                MessageBoxResult result = this.messageBoxService.ShowRetryCancelError(caption, message);

                // The user's choice is carried in the exception so the private ExportData(string,
                // IList) overload can decide between retrying and asking for a new path.
                throw new ExportToCsvException("Export Failed", result);
            }
        }
    }
}
