using System.Collections.ObjectModel;

namespace Dorroro.Gui.Common.TermsAndConditionsManagement
{
    /// <summary>
    /// manages the terms and conditions of the module
    /// </summary>
    public interface ITermsAndConditionsManager
    {
        /// <summary>
        /// read-only, so callers add terms only through AddTermsAndConditions
        /// </summary>
        ReadOnlyObservableCollection<ModuleTermsAndConditions> ModuleTermsAndConditions { get; }

        /// <summary>
        /// adds the terms of a module
        /// </summary>
        void AddTermsAndConditions(ModuleTermsAndConditions terms);
    }
}
