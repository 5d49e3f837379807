using Dorroro.Gui.Common.Services.Events;

namespace Dorroro.Gui.Common.Services
{
  /// <summary>Dialog service definition</summary>
  public interface IDialogService
  {
    /// <summary>Shows the folder browser dialog with data type Snapshot</summary>
    /// <param name="savePath">the string in the settings file that specifies saveg path</param>
    DorroroDialogResult ShowFolderBrowserDialog(string savePath);

    /// <summary>Shows the open dialog file</summary>
    /// <param name="savePath">the string in the settings file that specifies save path</param>
    /// <param name="type">dialog type for dealing with default path and extension</param>
    /// <param name="multiSelection">flag to set multiselection</param>
    /// <param name="validateNames">flag to set file name validation</param>
    DorroroDialogResult ShowOpenFileDialog(string savePath, DialogType type, bool multiSelection, bool validateNames = true);

    /// <summary>Shows the open dialog file</summary>
    /// <param name="savePath">the string in the settings file that specifies save path</param>
    /// <param name="extension">the extension used for for saving file</param>
    /// <param name="filter">extension that can be opened</param>
    /// <param name="multiSelection">flag to set multiselection</param>
    /// <param name="validateNames">flag to set file name validation</param>
    DorroroDialogResult ShowOpenFileDialog(string savePath, string extension, string filter, bool multiSelection, bool validateNames = true);

    /// <summary>Shows the open dialog file</summary>
    /// <param name="savePath">the string in the settings file that specifies save path</param>
    /// <param name="filterIndex">type of file to save, index</param>
    /// <param name="filter">the allowed extensions formated</param>
    /// <param name="multiSelection">flag to set multiselection</param>
    /// <param name="validateNames">flag to set file name validation</param>
    DorroroDialogResult ShowOpenFileDialog(string savePath, int filterIndex, string filter, bool multiSelection, bool validateNames = true);

    /// <summary>Shows the save dialog file</summary>
    /// <param name="saveKey">the string in the settings file that specifies save option</param>
    /// <param name="extension">the extension used for for saving file</param>
    /// <param name="filter">extension that can be opened</param>
    /// <param name="defaultName">default name for the file to be saved</param>
    DorroroDialogResult ShowSaveFileDialog(string saveKey, string extension, string filter, string defaultName);

    /// <summary>Shows the save dialog file</summary>
    /// <param name="savePath">the string in the settings file that specifies save option</param>
    /// <param name="type">type of file to save</param>
    DorroroDialogResult ShowSaveFileDialog(string savePath, DialogType type);

    /// <summary>
    /// Shows the save dialog file
    /// </summary>
    /// <param name="savePath">The save path.</param>
    /// <param name="type">The type.</param>
    /// <param name="fileName">Default name of the file.</param>
    DorroroDialogResult ShowSaveFileDialog(string savePath, DialogType type, string fileName);

    /// <summary>Shows the save dialog file</summary>
    /// <param name="savePath">the string in the settings file that specifies save option</param>
    /// <param name="type">type of file to save</param>
    /// <param name="dateFormat">The datetime format use for the file name default value.</param>
    /// <param name="showDefaultName">Indicates if  the default name of the file to save should be displayed with the current date time or just the name from settings file.</param>
    DorroroDialogResult ShowSaveFileDialog(string savePath, DialogType type, string dateFormat, bool showDefaultName);

    /// <summary>Shows the save dialog file with current name of the device</summary>
    /// <param name="saveKey">the string in the settings file that specifies save option</param>
    /// <param name="filterKey">the string in the settings file that specifies filter</param>
    /// <param name="dateFormat">The datetime format use for the file name default value.</param>
    /// <param name="showDefaultName">Indicates if  the default name of the file to save should be displayed with the current date time or just the name from settings file.</param>
    DorroroDialogResult ShowSaveFileDialog(string saveKey, string filterKey, string dateFormat, bool showDefaultName);

    /// <summary>Shows the save dialog file.</summary>
    /// <param name="saveKey">The string in the settings file that specifies save option.</param>
    /// <param name="extension">The extension used for for saving file.</param>
    /// <param name="filter">The allowed extensions formated.</param>
    /// <param name="dateFormat">The datetime format use for the file name default value.</param>
    /// <param name="showDefaultName">Indicates if  the default name of the file to save should be displayed with the current date time or just the name from settings file.</param>
    DorroroDialogResult ShowSaveFileDialog(string saveKey, string extension, string filter, string dateFormat = "dd-MM-yyyy", bool showDefaultName = false);

    /// <summary>Shows the save dialog file.</summary>
    /// <param name="saveKey">The save key.</param>
    /// <param name="extension">The extension used for for saving file.</param>
    /// <param name="filter">extension that can be opened</param>
    /// <param name="partOfFileName">The part of file name (it's prefix if isPrefix is <c>true</c> , it's suffix if isPrefix is <c>false</c>).</param>
    /// <param name="dateFormat">The date format.</param>
    /// <param name="isPrefix">if set to <c>true</c> [is prefix].</param>
    DorroroDialogResult ShowSaveFileDialog(string saveKey, string extension, string filter, string partOfFileName, bool isPrefix = true, string dateFormat = "dd-MM-yyyy");

    /// <summary>Shows the save as dialog file.</summary>
    /// <param name="saveKey">The save key.</param>
    /// <param name="path">The path.</param>
    /// <param name="type">The type of dialog box to be open.</param>
    /// <param name="dateFormat">The date time format used in  the default name setting.</param>
    DorroroDialogResult ShowSaveAsFileDialog(string saveKey, string path, DialogType type, string dateFormat = "dd-MM-yyyy");
  }
}
