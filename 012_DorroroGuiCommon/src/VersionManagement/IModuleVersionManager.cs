/*
 * Module versions are added by method and read through a read-only observable collection.
 */
using System.Collections.ObjectModel;

namespace Dorroro.Gui.Common.VersionManagement
{
    public interface IModuleVersionManager
    {
        ReadOnlyObservableCollection<ModuleVersion> ModuleDescriptions { get; }
        void AddModuleVersion(ModuleVersion moduleDescription);
    }
}
