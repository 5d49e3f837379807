using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Dorroro.Common.Interfaces;
using Dorroro.Gui.Modules.Settings.Properties;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Commands;
using Velteza.UI.Common.Services;

namespace Dorroro.Gui.Modules.Settings.ViewModels
{
    /// <summary>
    /// Backs the GSDML manager toolbar: adds the GSDML files the user picks, or every GSDML file of
    /// a folder, to the GSDML manager and tells how many were added and how many failed.
    /// </summary>
    public class SettingsGsdmlManagerToolbarViewModel : ViewModelBase
    {
        /// <summary>
        /// Both dialogs pass this same key to the dialog service.
        /// </summary>
        private const string GsdmlDirectoryKey = "GsdmlDirectory";
        private readonly IGsdmlManager gsdmlManager;
        private readonly IDialogService dialogService;
        private readonly IMessageBoxService messageBoxService;
        private ICommand addFileCommand;
        private ICommand addFolderCommand;

        public SettingsGsdmlManagerToolbarViewModel(IGsdmlManager gsdmlManager, IDialogService dialogService, IMessageBoxService messageBoxService)
        {
            this.gsdmlManager = gsdmlManager;
            this.dialogService = dialogService;
            this.messageBoxService = messageBoxService;
        }

        public ICommand AddFileCommand => addFileCommand ?? (addFileCommand = new RelayCommand(p => AddFiles()));

        public ICommand AddFolderCommand => addFolderCommand ?? (addFolderCommand = new RelayCommand(p => AddFolder()));

        private void AddFiles()
        {
            var selection = dialogService.ShowOpenFileDialog(GsdmlDirectoryKey, DialogType.SingleFileSelection, true);
            if (!selection.PathSelected)
            {
                return;
            }

            // With multiple selection, FullPaths holds every picked file. When it is null, the
            // single FullPath is used.
            var files = selection.FullPaths ?? new[] { selection.FullPath };
            // AddFile is called once per file. Every file that does not succeed is counted as
            // failed.
            var added = files.Count(file => gsdmlManager.AddFile(file).IsSuccess);
            Report(added, files.Length - added);
        }

        /// <summary>
        /// The folder is the one of the file the user picks in it; a folder without a readable
        /// GSDML file is refused.
        /// </summary>
        private void AddFolder()
        {
            var selection = dialogService.ShowOpenFileDialog(GsdmlDirectoryKey, DialogType.InitialDir, false);
            if (!selection.PathSelected)
            {
                return;
            }

            var result = gsdmlManager.AddDirectory(selection.Directory);
            // With no profile added, only the error is shown, even if there were errors to report.
            if (result.Profiles.Count == 0)
            {
                messageBoxService.ShowError(Resources.Msg_DorroroSettings_ViewModels_GsdmlManagerToolbar_WrongFolderTitle,
                    Resources.Msg_DorroroSettings_ViewModels_GsdmlManagerToolbar_WrongFolderMsg);
                return;
            }

            Report(result.Profiles.Count, result.Errors.Count);
        }

        private void Report(int added, int failed)
        {
            var lines = new List<string>();
            // The messages choose only between singular and plural and carry no counts. With both
            // counts zero, the box still shows with empty text.
            if (added > 0)
            {
                lines.Add(added == 1 ? Resources.Msg_DorroroSettings_ViewModels_GsdmlManagerToolbar_GsdmlFileWasAdded : Resources.Msg_DorroroSettings_ViewModels_GsdmlManagerToolbar_GsdmlFilesWereAdded);
            }

            if (failed > 0)
            {
                lines.Add(failed == 1 ? Resources.Msg_DorroroSettings_ViewModels_GsdmlManagerToolbar_GsdmlFailedFileWasAdded : Resources.Msg_DorroroSettings_ViewModels_GsdmlManagerToolbar_GsdmlFailedFilesWereAdded);
            }

            messageBoxService.ShowInformation(Resources.Msg_DorroroSettings_ViewModels_GsdmlManagerToolbar_AddedGsdmlFilesTitle, string.Join("\n", lines));
        }
    }
}
