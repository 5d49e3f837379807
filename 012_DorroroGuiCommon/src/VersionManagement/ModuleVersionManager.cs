/*
 * Keeps the list of module versions without duplicates and exposes it as a read-only live view.
 * Both collections are created once in the constructor, so bindings to ModuleDescriptions see
 * every later AddModuleVersion.
 */
using System.Collections.ObjectModel;

namespace Dorroro.Gui.Common.VersionManagement
{
    public class ModuleVersionManager : IModuleVersionManager
    {
        private readonly ReadOnlyObservableCollection<ModuleVersion> moduleDescriptionsReadOnly;
        private readonly ObservableCollection<ModuleVersion> moduleDescriptions;

        public ModuleVersionManager()
        {
            this.moduleDescriptions = new ObservableCollection<ModuleVersion>();
            this.moduleDescriptionsReadOnly = new ReadOnlyObservableCollection<ModuleVersion>(moduleDescriptions);
        }

        public ReadOnlyObservableCollection<ModuleVersion> ModuleDescriptions => moduleDescriptionsReadOnly;

        public void AddModuleVersion(ModuleVersion moduleDescription)
        {
            // Contains decides what counts as a duplicate, so adding the same instance twice keeps
            // a single entry.
            if (!moduleDescriptions.Contains(moduleDescription))
            {
                moduleDescriptions.Add(moduleDescription);
            }
        }
    }
}
