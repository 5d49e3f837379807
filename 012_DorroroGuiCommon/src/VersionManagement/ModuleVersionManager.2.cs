/*
 * Keeps module versions in an observable collection and exposes it only through a read-only
 * wrapper. Views therefore see additions, while only AddModuleVersion can change the list. Adding
 * skips an object that Contains already finds in the list, so each module is listed once.
 */
using Dorroro.Gui.Common.Properties;
using System.Collections.ObjectModel;

namespace Dorroro.Gui.Common.VersionManagement
{
   public class ModuleVersionManager : IModuleVersionManager
   {
      private readonly ReadOnlyObservableCollection<ModuleVersion> moduleDescriptionsReadOnly;

      private readonly ObservableCollection<ModuleVersion> moduleDescriptions;

      public ModuleVersionManager()
      {
         moduleDescriptions = new ObservableCollection<ModuleVersion>();
         moduleDescriptionsReadOnly = new ReadOnlyObservableCollection<ModuleVersion>(moduleDescriptions);
      }

      public ReadOnlyObservableCollection<ModuleVersion> ModuleDescriptions
      {
         get
         {
            return this.moduleDescriptionsReadOnly;
         }
      }

      public void AddModuleVersion(ModuleVersion moduleDescription)
      {
         if (!moduleDescriptions.Contains(moduleDescription))
         {
            moduleDescriptions.Add(moduleDescription);
         }
      }
   }
}
