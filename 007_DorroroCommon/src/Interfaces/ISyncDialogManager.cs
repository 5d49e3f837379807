using Velteza.Common.Base;

namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// Handles the sync dialog.
    /// </summary>
    public interface ISyncDialogManager
    {
        /// <summary>
        /// Initializes the ui elements.
        /// </summary>
        void Init();

        /// <summary>
        /// Starts the refresh process of the scanner.
        /// </summary>
        Result<bool> RefreshScanner();
    }
}
