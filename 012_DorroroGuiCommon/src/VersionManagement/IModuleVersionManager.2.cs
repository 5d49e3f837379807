using System.Collections.ObjectModel;

namespace Dorroro.Gui.Common.VersionManagement
{
    /// <summary>
    /// manages the version of the available modules
    /// </summary>
    public interface IModuleVersionManager
    {
        /// <summary>
        /// returns all versions of the added module versions
        /// </summary>
        ReadOnlyObservableCollection<ModuleVersion> ModuleDescriptions { get; }

        /// <summary>
        /// adds a module version
        /// </summary>
        void AddModuleVersion(ModuleVersion moduleDescription);
    }
}
