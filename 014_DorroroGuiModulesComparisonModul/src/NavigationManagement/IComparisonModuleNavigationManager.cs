namespace Dorroro.Gui.Modules.ComparisonModule.NavigationManagement
{
    /// <summary>
    /// Takes the main window to the comparison when asked; resolving it once starts it listening.
    /// </summary>
    public interface IComparisonModuleNavigationManager
    {
    }
}
