/*
 * Wraps the Win32 open and save dialogs and the Windows Forms folder browser behind a key-based
 * API. Filter strings and default extensions live in the Filters list, keyed by names such as a
 * DialogType member's name. Initialize fills the list at construction, and RegisterFilter can
 * replace entries later. Each Show method takes its starting folder from the option stored under
 * its saveKey, shows the dialog modally and wraps the outcome in a DorroroDialogResult. On success
 * it writes the chosen folder back under the same saveKey, so the next dialog with that key opens
 * there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Win32;
using Dorroro.Gui.Common.Services.Events;
using Dorroro.Utilities;
using Velteza.Common.Extensions;
using Velteza.Services.Interfaces;

namespace Dorroro.Gui.Common.Services
{
    public class DialogService : IDialogService
    {
        /// <summary>
        /// Keeps the last folder per saveKey; ResolveInitialDirectory reads it and SaveDirectory
        /// writes it.
        /// </summary>
        private readonly IOptionsManagerV2 optionsManager;

        public DialogService(IOptionsManagerV2 optionsManager)
        {
            this.optionsManager = optionsManager;
            // The list must exist before Initialize runs, because RegisterFilter searches it and
            // appends to it.
            Filters = new List<DialogServiceExtensionInfo>();
            Initialize();
        }

        /// <summary>
        /// Public and settable: assigning a new list drops every built-in entry, and GetFilter then
        /// searches only the new list, taking the first entry whose key matches.
        /// </summary>
        public IList<DialogServiceExtensionInfo> Filters { get; set; }

        private void Initialize()
        {
            // The enum overloads look filters up by type.ToString(), so a DialogType member finds
            // an entry only if its name equals one of these keys; otherwise filter and extension
            // resolve to empty strings.
            RegisterFilter("Snapshot", "DORRORO Topology files (*.xml)|*.xml", ".xml");
            RegisterFilter("ModuleParams", "Module Parameters File (*.mpr)|*.mpr", ".mpr");
            RegisterFilter("Protocol", "Protocol Files (*.csv)|*.csv", ".csv");
            RegisterFilter("Gsdml", "GSDML Files (*.xml)|*.xml", ".xml");
            // Filter strings are description and pattern pairs separated by '|', with several
            // patterns of one pair joined by ';' as here; UseDefaultExtAsFilterIndex compares
            // whole pattern strings.
            RegisterFilter("Pcap",
                           "PCAP files (*.pcap, *.pcapng)|*.pcap;*.pcapng",
                           ".pcap");
            RegisterFilter("Plugin", "DORRORO Plugin Files (*.dll)|*.dll", ".dll");
            RegisterFilter("Log", "DORRORO Log Files (*.csv)|*.csv", ".csv");
            RegisterFilter("DeviceList", "Dorroro Device List File (*.csv)|*.csv", ".csv");

            // This entry has three description/pattern pairs, so the filter index runs from 1 to
            // 3; the result's FilterIndex tells which pair was selected when the dialog closed.
            RegisterFilter("ImageExport",
                           "PNG (*.png)|*.png|Bitmap (*.bmp)|*.bmp|XML Paper Specification (*.xps)|*.xps",
                           ".png");

            RegisterFilter("Images", "PNG (*.png)|*.png|Bitmap (*.bmp)|*.bmp|JPEG (*.jpg)|*.jpg", ".png");
            RegisterFilter("XmlFile", "XML files (*.xml)|*.xml", ".xml");
            RegisterFilter("Pdf", "PDF (*.pdf)|*.pdf", ".pdf");
            RegisterFilter("Csv", "CSV (*.csv)|*.csv", ".csv");
            RegisterFilter("Tia", "TIA (*.ap14)|*.ap14", ".ap14");
            RegisterFilter("Aml", "TIA Portal project(*.aml)|*.aml", ".aml");
            RegisterFilter("Eds", "EDS (*.eds)|*.eds", ".eds");
            RegisterFilter("Udt", "UDT (*.l5x)|*.l5x", ".l5x");
            RegisterFilter("MfctFile", "MFCT files (*.mfp1)|*.mfp1", ".mfp1");
            RegisterFilter("RecordSetFile", "DORRORO Record Set File (*.xml)|*.xml", ".xml");
            RegisterFilter("FirmwareUpdateFile", "Firmware update files (*.upd, S7_JOB.S7S)|*.upd;S7_JOB.S7S", "*.upd;S7_JOB.S7S");
        }

        /// <summary>
        /// Replaces any entry with the same key instead of adding a duplicate; the new entry is
        /// appended, so a re-registered key moves to the end of Filters.
        /// </summary>
        public void RegisterFilter(string key, string filter, string defaultExtension)
        {
            var filterinfo = GetFilter(key);
            if (filterinfo != null)
                Filters.Remove(filterinfo);

            Filters.Add(new DialogServiceExtensionInfo(key, filter, defaultExtension));
        }

        /// <summary>
        /// A folder counts as chosen only on OK with a non-empty path; the path is returned even on
        /// cancel, but it is stored under saveKey only on success.
        /// </summary>
        public DorroroDialogResult ShowFolderBrowserDialog(string saveKey)
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog
            {
                SelectedPath = ResolveInitialDirectory(saveKey)
            };


            bool result = dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK && !string.IsNullOrEmpty(dialog.SelectedPath);

            var dorroroResult = new DorroroDialogResult(result, dialog.SelectedPath);

            if (result)
                SaveDirectory(saveKey, dorroroResult);

            return dorroroResult;
        }

        /// <summary>
        /// Looks the filter up by the enum member's name, so that name must be a registered key.
        /// </summary>
        public DorroroDialogResult ShowOpenFileDialog(string saveKey, DialogType type, bool multiSelection, bool validateNames = true)
        {
            return ShowOpenFileDialog(saveKey, type.ToString(), multiSelection, validateNames);
        }

        public DorroroDialogResult ShowOpenFileDialog(string saveKey, string filterKey, bool multiSelection, bool validateNames = true)
        {
            // DefaultExt, Filter and FilterIndex all derive from filterKey; with an unknown key
            // the extension and filter are empty and the index falls back to 1.
            var dialog = new OpenFileDialog
            {
                FileName = string.Empty,
                DefaultExt = ResolveDialogExtension(filterKey),
                Filter = ResolveDialogFilter(filterKey),
                FilterIndex = UseDefaultExtAsFilterIndex(ResolveDialogExtension(filterKey), ResolveDialogFilter(filterKey)),
                InitialDirectory = ResolveInitialDirectory(saveKey),
                RestoreDirectory = true,
                Multiselect = multiSelection,
                ValidateNames = validateNames,
                CheckFileExists = true,
                CheckPathExists = true
			};

            // Microsoft.Win32 dialogs return bool?, so comparing with true treats null as a
            // cancel; a success also needs a non-empty FileName.
            bool result = dialog.ShowDialog() == true && !string.IsNullOrEmpty(dialog.FileName);

            // With multiselection the result carries FileNames, otherwise the single FileName;
            // FilterIndex is the value selected at close, not the one the dialog started with.
            var dorroroResult = multiSelection
                                    ? new DorroroDialogResult(result, dialog.FileNames, dialog.FilterIndex)
                                    : new DorroroDialogResult(result, dialog.FileName, dialog.FilterIndex);

            if (result)
                SaveDirectory(saveKey, dorroroResult);

            return dorroroResult;
        }

        /// <summary>
        /// Takes a raw filter string; the extension only picks the starting filter index and is not
        /// set as DefaultExt.
        /// </summary>
        public DorroroDialogResult ShowOpenFileDialog(string saveKey, string extension, string filter, bool multiSelection, bool validateNames = true)
        {
            var filterIndex = UseDefaultExtAsFilterIndex(extension, filter);
            return ShowOpenFileDialog(saveKey, filterIndex, filter, multiSelection, validateNames);
        }

        /// <summary>
        /// For callers that already know the 1-based filter index; DefaultExt is left unset.
        /// </summary>
        public DorroroDialogResult ShowOpenFileDialog(string saveKey, int filterIndex, string filter, bool multiSelection, bool validateNames = true)
        {
            var dialog = new OpenFileDialog
            {
                FileName = string.Empty,
                Filter = filter,
                FilterIndex = filterIndex,
                InitialDirectory = ResolveInitialDirectory(saveKey),
                RestoreDirectory = true,
                Multiselect = multiSelection,
                ValidateNames = validateNames,
                CheckFileExists = true,
                CheckPathExists = true
            };

            var result = dialog.ShowDialog() == true && !string.IsNullOrEmpty(dialog.FileName);

            var dorroroResult = multiSelection
                                    ? new DorroroDialogResult(result, dialog.FileNames, dialog.FilterIndex)
                                    : new DorroroDialogResult(result, dialog.FileName, dialog.FilterIndex);

            if (result)
                SaveDirectory(saveKey, dorroroResult);

            return dorroroResult;
        }

        /// <summary>
        /// Proposes a generated default name in day-month-year format by way of the filterKey
        /// overload, which passes the date format and flag on.
        /// </summary>
        public DorroroDialogResult ShowSaveFileDialog(string saveKey, DialogType type)
        {
            return ShowSaveFileDialog(saveKey, type.ToString(), "dd-MM-yyyy", true);
        }

        /// <summary>
        /// With four string arguments C# picks the overload that has no optional parameters, which
        /// is the one taking defaultName.
        /// </summary>
        public DorroroDialogResult ShowSaveFileDialog(string saveKey, DialogType type, string defaultName)
        {
            var filterKey = type.ToString();
            var extension = ResolveDialogExtension(filterKey);
            var filter = ResolveDialogFilter(filterKey);

            return ShowSaveFileDialog(saveKey, extension, filter, defaultName);
        }

        public DorroroDialogResult ShowSaveFileDialog(string saveKey, DialogType type, string dateFormat, bool showDefaultName)
        {
            return ShowSaveFileDialog(saveKey, type.ToString(), dateFormat, showDefaultName);
        }

        /// <summary>
        /// The five-argument call resolves to the dateFormat/showDefaultName overload, because that
        /// overload needs no defaults filled in while the prefix/suffix overload would.
        /// </summary>
        public DorroroDialogResult ShowSaveFileDialog(string saveKey, string filterKey, string dateFormat, bool showDefaultName)
        {
            var extension = ResolveDialogExtension(filterKey);
            var filter = ResolveDialogFilter(filterKey);

            return ShowSaveFileDialog(saveKey, extension, filter, dateFormat, showDefaultName);
        }

        /// <summary>
        /// With showDefaultName, the proposed name comes from DorroroPath.GetNextDefaultFileName
        /// for the initial folder, date format and extension. Otherwise the name field starts
        /// empty.
        /// </summary>
        public DorroroDialogResult ShowSaveFileDialog(string saveKey, string extension, string filter, string dateFormat = "dd-MM-yyyy", bool showDefaultName = false)
        {
            // Resolved once, so the generated name and the folder the dialog opens in refer to the
            // same directory.
            var initialDirectory = ResolveInitialDirectory(saveKey);

            var dialog = new SaveFileDialog
            {
                FileName = showDefaultName
                               ? DorroroPath.GetNextDefaultFileName(initialDirectory, dateFormat, extension)
                               : string.Empty,
                DefaultExt = extension,
                Filter = filter,
                FilterIndex = UseDefaultExtAsFilterIndex(extension, filter),
                InitialDirectory = initialDirectory,
                RestoreDirectory = true
            };

            var result = dialog.ShowDialog() == true && !string.IsNullOrEmpty(dialog.FileName);

            // The result is built for both outcomes, but only a success stores the folder.
            var dorroroResult = new DorroroDialogResult(result, dialog.FileName, dialog.FilterIndex);

            if (result)
                SaveDirectory(saveKey, dorroroResult);

            return dorroroResult;
        }

        /// <summary>
        /// Shows the save file dialog based on extension and filter parameters. The default name plus the extension
        /// is proposed as filename in the initial directory folder.
        /// </summary>
        public DorroroDialogResult ShowSaveFileDialog(string saveKey, string extension, string filter, string defaultName)
        {
            var initialDirectory = ResolveInitialDirectory(saveKey);
            // FileName is a plain concatenation: defaultName "report" with extension ".pdf" gives
            // "report.pdf", and with "pdf" gives "reportpdf", so the extension must carry its own
            // dot.
            var dialog = new SaveFileDialog
            {
                FileName = defaultName + extension,
                DefaultExt = extension,
                Filter = filter,
                FilterIndex = UseDefaultExtAsFilterIndex(extension, filter),
                InitialDirectory = initialDirectory,
                RestoreDirectory = true
            };

            var result = dialog.ShowDialog() == true && !string.IsNullOrEmpty(dialog.FileName);

            var dorroroResult = new DorroroDialogResult(result, dialog.FileName, dialog.FilterIndex);

            if (result)
                SaveDirectory(saveKey, dorroroResult);

            return dorroroResult;
        }


        /// <summary>
        /// Starts from the folder and name of the given path instead of the folder stored under
        /// saveKey; the chosen folder is still stored under saveKey afterwards.
        /// </summary>
        public DorroroDialogResult ShowSaveAsFileDialog(string saveKey, string path, DialogType type, string dateFormat = "dd-MM-yyyy")
        {
            var filterKey = type.ToString();
            var fileName = Path.GetFileName(path);
            // Path.GetDirectoryName returns null for a root or null path, and only then is
            // ResolveInitialDirectory consulted, with path passed as its key.
            var directory = Path.GetDirectoryName(path) ?? ResolveInitialDirectory(path);
            var extension = ResolveDialogExtension(filterKey);
            var filter = ResolveDialogFilter(filterKey);

            // Path.GetFileName yields null for a null path; the empty string then leaves the name
            // field blank.
            var dialog = new SaveFileDialog
            {
                FileName = fileName ?? "",
                DefaultExt = extension,
                Filter = filter,
                FilterIndex = UseDefaultExtAsFilterIndex(extension, filter),
                InitialDirectory = directory,
                RestoreDirectory = true
            };

            bool result = dialog.ShowDialog() == true && !string.IsNullOrEmpty(dialog.FileName);

            var dorroroResult = new DorroroDialogResult(result, dialog.FileName, dialog.FilterIndex);

            if (result)
                SaveDirectory(saveKey, dorroroResult);

            return dorroroResult;
        }


        /// <summary>
        /// Shows the save file dialog based on extension and filter parameters. The partOfFileName is part of the filename and if isPrefix is specified the showdialog
        /// uses it as prefix else as sufix.
        /// </summary>
        public DorroroDialogResult ShowSaveFileDialog(string saveKey, string extension, string filter, string partOfFileName, bool isPrefix = true, string dateFormat = "dd-MM-yyyy")
        {
            var initialDirectory = ResolveInitialDirectory(saveKey);

            // The name comes from DorroroPath.GetNextFileName, with partOfFileName placed as
            // prefix or suffix according to isPrefix.
            var dialog = new SaveFileDialog
            {
                FileName = DorroroPath.GetNextFileName(initialDirectory, dateFormat, extension, partOfFileName, isPrefix),
                DefaultExt = extension,
                Filter = filter,
                FilterIndex = UseDefaultExtAsFilterIndex(extension, filter),
                InitialDirectory = initialDirectory,
                RestoreDirectory = true
            };

			var result = dialog.ShowDialog() == true && !string.IsNullOrEmpty(dialog.FileName);

            var dorroroResult = new DorroroDialogResult(result, dialog.FileName, dialog.FilterIndex);

            if (result)
                SaveDirectory(saveKey, dorroroResult);

            return dorroroResult;
        }

        /// <summary>
        /// Returns the 1-based index of the pair whose pattern equals "*." plus extension, or 1 if
        /// none matches. Splitting on '|' puts descriptions at even positions and patterns at odd
        /// ones, so position i maps to pair 1 + (i - 1) / 2. Example: filter "PNG
        /// (*.png)|*.png|Bitmap (*.bmp)|*.bmp" with extension "bmp" matches at i = 3, giving 2. The
        /// comparison is exact and case-sensitive.
        /// </summary>
        public int UseDefaultExtAsFilterIndex(string extension, string filter)
        {
            var selectedFilter = "*." + extension;

            var filters = filter.Split('|');
            for (int i = 1; i < filters.Length; i += 2)
            {
                if (filters[i] == selectedFilter)
                {
                    var index = 1 + ((i - 1) / 2);
                    return index;
                }
            }

            // Also the result for an empty filter, which splits into a single element, so the loop
            // never runs.
            return 1;
        }

        /// <summary>
        /// Stores result.Directory only when the result reports PathSelected; callers also check
        /// their own success flag first, so both conditions must hold.
        /// </summary>
        private void SaveDirectory(string saveKey, DorroroDialogResult result)
        {
            if (result.PathSelected)
                optionsManager.SetOptionValue(saveKey, result.Directory, false);
        }

        /// <summary>
        /// A missing key gives an empty string rather than null, so the dialog properties and
        /// UseDefaultExtAsFilterIndex get no null from here.
        /// </summary>
        private string ResolveDialogFilter(string filterKey)
        {
            DialogServiceExtensionInfo info = GetFilter(filterKey);

            return info == null ? string.Empty : info.Filter;
        }

        /// <summary>
        /// Same fallback as ResolveDialogFilter: an unknown key yields an empty extension.
        /// </summary>
        private string ResolveDialogExtension(string filterKey)
        {
            DialogServiceExtensionInfo info = GetFilter(filterKey);

            return info == null ? string.Empty : info.Extension;
        }

        /// <summary>
        /// Fallback order: the stored option if it was read successfully and names an existing
        /// folder, otherwise the user's Personal (Documents) folder. The final check creates that
        /// folder if it is missing, so a normal return always names an existing directory.
        /// </summary>
        private string ResolveInitialDirectory(string saveKey)
        {
            string initDir = string.Empty;

            var result = optionsManager.GetOptionValue<string>(saveKey);
            if (result.IsSuccess)
                initDir = result.Value;

            if (string.IsNullOrEmpty(initDir) || !Directory.Exists(initDir))
                initDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            if (!Directory.Exists(initDir))
                Directory.CreateDirectory(initDir);

            return initDir;
        }

        /// <summary>
        /// Case-sensitive key match using invariant-culture comparison; returns null when no entry
        /// matches, which RegisterFilter and the Resolve methods treat as absent.
        /// </summary>
        private DialogServiceExtensionInfo GetFilter(string key)
        {
            return Filters.FirstOrDefault(p => p.Key.Equals(key, StringComparison.InvariantCulture));
        }
    }
}
