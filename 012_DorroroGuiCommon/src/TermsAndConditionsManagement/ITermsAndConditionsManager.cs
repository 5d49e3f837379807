/*
 * Module terms and conditions are added by method and read through a read-only observable
 * collection.
 */
using System.Collections.ObjectModel;

namespace Dorroro.Gui.Common.TermsAndConditionsManagement
{
    public interface ITermsAndConditionsManager
    {
        ReadOnlyObservableCollection<ModuleTermsAndConditions> ModuleTermsAndConditions { get; }
        void AddTermsAndConditions(ModuleTermsAndConditions terms);
    }
}
