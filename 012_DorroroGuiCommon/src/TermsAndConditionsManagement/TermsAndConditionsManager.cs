/*
 * Collects module terms and conditions without duplicates and exposes them as a read-only live
 * view. The wrapper is built once over the private collection, so bindings to
 * ModuleTermsAndConditions see every later addition.
 */
using System;
using System.Collections.ObjectModel;

namespace Dorroro.Gui.Common.TermsAndConditionsManagement
{
    public class TermsAndConditionsManager : ITermsAndConditionsManager
    {
        private readonly ObservableCollection<ModuleTermsAndConditions> moduleDescriptions;

        public TermsAndConditionsManager()
        {
            this.moduleDescriptions = new ObservableCollection<ModuleTermsAndConditions>();
            ModuleTermsAndConditions = new ReadOnlyObservableCollection<ModuleTermsAndConditions>(moduleDescriptions);
        }

        public ReadOnlyObservableCollection<ModuleTermsAndConditions> ModuleTermsAndConditions { get; }

        public void AddTermsAndConditions(ModuleTermsAndConditions terms)
        {
            // Contains decides what counts as a duplicate, so adding the same instance twice keeps
            // one entry.
            if (!moduleDescriptions.Contains(terms))
            {
                moduleDescriptions.Add(terms);
            }
        }
    }
}
