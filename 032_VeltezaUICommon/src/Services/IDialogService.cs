using Velteza.UI.Common.Services.Events;

namespace Velteza.UI.Common.Services
{
    /// <summary>
    /// File dialogs that remember the last folder under a caller's options key.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Asks for a file to write, of the kind <paramref name="type"/>, starting in the folder remembered under <paramref name="saveKey"/>.
        /// </summary>
        DialogResult ShowSaveFileDialog(string saveKey, DialogType type);

        /// <summary>
        /// Asks for existing files to read, of the kind <paramref name="type"/>, starting in the folder remembered under <paramref name="saveKey"/>.
        /// </summary>
        DialogResult ShowOpenFileDialog(string saveKey, DialogType type, bool multiSelection, bool validateNames = true);
    }
}
