namespace Dorroro.Gui.Modules.TopologyModule.NavigationManagement
{
    /// <summary>
    /// Takes the main window to network analysis when asked; resolving it once starts it listening.
    /// </summary>
    public interface ITopologyModuleNavigationManager
    {
    }
}
