namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// Handles the navigation to the major workpaces of the application.
    /// </summary>
    public interface INavigationManager
    {
        /// <summary>
        /// Restores the UI to the full application shell
        /// </summary>
        void RestoreShell();

        /// <summary>
        /// Navigates to the license workspace.
        /// Shows the shell application fullscreen.
        /// </summary>
        void NavigateToLicenseWorkspace();

        /// <summary>
        /// Navigates to the comparison page.
        /// </summary>
        void NavigateToComparison();
    }
}
