using System;
using System.IO;
using Microsoft.Win32;
using Velteza.UI.Common.Services.Events;
using IOptionsManagerV2 = Velteza.Services.Interfaces.IOptionsManagerV2;

namespace Velteza.UI.Common.Services
{
    /// <summary>
    /// The WPF file dialogs. Each kind of dialog has its filter and default extension; the start
    /// folder is read from the options under the caller's key and a chosen folder is stored there.
    /// </summary>
    public class DialogService : IDialogService
    {
        private readonly IOptionsManagerV2 optionsManager;

        public DialogService(IOptionsManagerV2 optionsManager)
        {
            this.optionsManager = optionsManager;
        }

        public DialogResult ShowSaveFileDialog(string saveKey, DialogType type)
        {
            var extension = ExtensionOf(type);
            // With no extension for the type, nothing is appended and the name starts empty.
            // Otherwise it is today's day-month-year plus the extension. RestoreDirectory puts
            // back the process's current folder after the dialog; the start folder comes from the
            // options instead.
            var dialog = new SaveFileDialog
            {
                Filter = FilterOf(type),
                DefaultExt = extension,
                AddExtension = extension.Length > 0,
                FileName = extension.Length > 0 ? DateTime.Now.ToString("dd-MM-yyyy") + extension : string.Empty,
                InitialDirectory = InitialDirectory(saveKey),
                OverwritePrompt = true,
                RestoreDirectory = true
            };

            // ShowDialog gives bool?, so both null and false count as cancel.
            var selected = dialog.ShowDialog() == true && !string.IsNullOrEmpty(dialog.FileName);
            // The result is built even on cancel; Remember stores nothing unless a path was
            // selected.
            var result = new DialogResult(selected, dialog.FileName, dialog.FilterIndex);
            Remember(saveKey, result);
            return result;
        }

        public DialogResult ShowOpenFileDialog(string saveKey, DialogType type, bool multiSelection, bool validateNames = true)
        {
            // CheckFileExists and CheckPathExists keep the dialog open until existing files are
            // picked.
            var dialog = new OpenFileDialog
            {
                Filter = FilterOf(type),
                DefaultExt = ExtensionOf(type),
                InitialDirectory = InitialDirectory(saveKey),
                Multiselect = multiSelection,
                ValidateNames = validateNames,
                CheckFileExists = true,
                CheckPathExists = true,
                RestoreDirectory = true
            };

            var selected = dialog.ShowDialog() == true && !string.IsNullOrEmpty(dialog.FileName);
            // With multi-selection, all picked names are passed on, not only the first.
            var result = multiSelection
                ? new DialogResult(selected, dialog.FileNames, dialog.FilterIndex)
                : new DialogResult(selected, dialog.FileName, dialog.FilterIndex);
            Remember(saveKey, result);
            return result;
        }

        private static string FilterOf(DialogType type)
        {
            switch (type)
            {
                case DialogType.TopologyDialog:
                    // Filters are label|pattern pairs. FilterIndex counts these pairs from 1, so
                    // for TextExport, 1 is CSV and 2 is Text.
                    return "Topology files (*.xml)|*.xml";
                case DialogType.TextExport:
                    return "CSV (*.csv)|*.csv|Text (*.txt)|*.txt";
                case DialogType.IoCheck:
                    return "Protocol files (*.csv)|*.csv";
                case DialogType.Aml:
                    return "AutomationML (*.aml)|*.aml";
                default:
                    return "All files (*.*)|*.*";
            }
        }

        private static string ExtensionOf(DialogType type)
        {
            switch (type)
            {
                case DialogType.TopologyDialog:
                    return ".xml";
                case DialogType.TextExport:
                // Both kinds share the .csv extension, but their filters differ.
                case DialogType.IoCheck:
                    return ".csv";
                case DialogType.Aml:
                    return ".aml";
                default:
                    return string.Empty;
            }
        }

        private string InitialDirectory(string saveKey)
        {
            // A null or empty key skips the options lookup and falls back to Documents.
            var stored = string.IsNullOrEmpty(saveKey) ? null : optionsManager.GetOptionValue<string>(saveKey);
            var directory = stored != null && stored.IsSuccess ? stored.Value : null;
            // A stored folder that no longer exists is ignored, and the user's Documents folder is
            // used instead.
            return !string.IsNullOrEmpty(directory) && Directory.Exists(directory)
                ? directory
                : Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }

        private void Remember(string saveKey, DialogResult result)
        {
            // A cancelled dialog or a missing key leaves the stored folder unchanged.
            if (result.PathSelected && !string.IsNullOrEmpty(saveKey))
                optionsManager.SetOptionValue(saveKey, result.Directory, false);
        }
    }
}
